using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// pokerGameScene: the controller over the whole screen, the card area filling it; along the top
	/// the timer view (also the base timerView: four stage markers, one hand-bonus sprite per hand
	/// type); below it the five shared stacks in a row, the four hands (table stacks) side by side,
	/// then the two play stacks between the draw pile and the done pile. Each hand and play stack
	/// has its stack view (arrow, spotlight) over it; the optimal-hand banner holds its title and
	/// text. The summary has one row per hand type and the best-hand view five card slots per hand.
	/// The dialogs and the summary start hidden.
	/// </summary>
	static void Poker() {
		PokerGameController game = SceneBuilder.Add<PokerGameController>("PokerGameController");
		Transform root = SceneBuilder.Stretch(game);
		game.cardFillSpace = SceneBuilder.Stretch(SceneBuilder.Child("cardFillSpace", root).transform);
		game.inPlayPanel = root;

		PokerTimerView timer = SceneBuilder.Add<PokerTimerView>("pokerTimerView", root);
		game.timerView = game.pokerTimerView = timer;
		Place(timer, new Vector2(0f, 0.9f), Vector2.one);
		timer.stageParents = SceneBuilder.Objects("stageParents", 4, timer.transform);
		timer.stageChildren = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			timer.stageChildren[i] = SceneBuilder.Child("stageChildren[" + i + "]", timer.stageParents[i].transform);
		}
		timer.comboSprites = SceneBuilder.Sprites("comboSprites", 10);
		timer.bonusPrefab = SceneBuilder.Prefab(SceneBuilder.Make<PokerStreakBonusView>("bonusPrefab").gameObject);
		timer.stagePrefab = SceneBuilder.Prefab(SceneBuilder.Make<PokerStageView>("stagePrefab").gameObject);
		SceneBuilder.Fill(timer);

		game.sharedStacks = new CardStack[5];
		for (int i = 0; i < 5; i++) {
			game.sharedStacks[i] = Stack("sharedStacks[" + i + "]", root, CardStack.StackType.Unknown, CardStack.Rule.Poker);
			Place(game.sharedStacks[i], new Vector2(0.05f + i * 0.18f, 0.75f), new Vector2(0.05f + (i + 1) * 0.18f, 0.88f));
		}
		game.tableStacks = new CardStack[4];
		game.tableStackViews = new PokerStackView[4];
		for (int i = 0; i < 4; i++) {
			game.tableStacks[i] = Stack("tableStacks[" + i + "]", root, CardStack.StackType.Table, CardStack.Rule.Poker, CardStack.StackStyle.Vertical);
			game.tableStackViews[i] = PokerView("tableStackViews[" + i + "]", game.tableStacks[i], root,
				new Vector2(i / 4f, 0.35f), new Vector2((i + 1) / 4f, 0.72f));
		}
		game.playStacks = new CardStack[2];
		game.playStackViews = new PokerStackView[2];
		for (int i = 0; i < 2; i++) {
			game.playStacks[i] = Stack("playStacks[" + i + "]", root, CardStack.StackType.Hand, CardStack.Rule.Poker, moveable: true);
			game.playStackViews[i] = PokerView("playStackViews[" + i + "]", game.playStacks[i], root,
				new Vector2(0.25f + i * 0.25f, 0.1f), new Vector2(0.5f + i * 0.25f, 0.3f));
		}
		game.drawStack = Stack("drawStack", root, CardStack.StackType.Hand, CardStack.Rule.Random);
		Place(game.drawStack, new Vector2(0.02f, 0.1f), new Vector2(0.22f, 0.3f));
		game.doneStack = Stack("doneStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		Place(game.doneStack, new Vector2(0.78f, 0.1f), new Vector2(0.98f, 0.3f));
		game.dealStack = Stack("dealStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.dragStack = Stack("dragStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);

		PokerScoreSummaryView summary = SceneBuilder.Add<PokerScoreSummaryView>("scoreSummaryView", root);
		game.scoreSummaryView = summary;
		summary.handViewRows = SceneBuilder.Objects("handViewRows", 10, summary.transform);
		summary.handViews = new PokerSummaryHandView[10];
		for (int i = 0; i < 10; i++) {
			summary.handViews[i] = SceneBuilder.Make<PokerSummaryHandView>("handViews[" + i + "]", summary.handViewRows[i].transform);
		}
		SceneBuilder.Fill(summary);
		PokerSummaryBestHandView best = summary.bestHandView;
		best.spriteC = SceneBuilder.Sprites("spriteC", 13);
		best.spriteD = SceneBuilder.Sprites("spriteD", 13);
		best.spriteH = SceneBuilder.Sprites("spriteH", 13);
		best.spriteS = SceneBuilder.Sprites("spriteS", 13);
		best.bestCardsGame = SceneBuilder.Array<Image>("bestCardsGame", 5, best.bestGameParent.transform);
		best.bestCardsToday = SceneBuilder.Array<Image>("bestCardsToday", 5, best.bestTodayParent.transform);
		best.bestCardsAlltime = SceneBuilder.Array<Image>("bestCardsAlltime", 5, best.bestAlltimeParent.transform);
		best.cardStartAng = new float[5];
		best.cardEndAng = new float[5];
		best.cardStartPos = new Vector2[5];
		best.cardEndPos = new Vector2[5];

		game.optimalHandParent = SceneBuilder.Child("optimalHandParent", root);
		game.optimalHandTitle = SceneBuilder.Make<Text>("optimalHandTitle", game.optimalHandParent.transform);
		game.optimalHandText = SceneBuilder.Make<Text>("optimalHandText", game.optimalHandParent.transform);
		SceneBuilder.Fill(game);
		game.endGameDialog.gameObject.SetActive(false);
		game.pauseGameDialog.gameObject.SetActive(false);
		summary.gameObject.SetActive(false);
		game.tipView.pointerPositions = new Transform[4];
		for (int i = 0; i < 4; i++) {
			game.tipView.pointerPositions[i] = game.tableStacks[i].transform;
		}
		Help(game.helpView);
	}

	/// <summary>A Poker stack view over its stack, the arrow held while active (the view's hint mode).</summary>
	static PokerStackView PokerView(string name, CardStack stack, Transform parent, Vector2 anchorMin, Vector2 anchorMax) {
		Place(stack, anchorMin, anchorMax);
		PokerStackView view = SceneBuilder.Add<PokerStackView>(name, parent);
		view.stack = stack;
		view.holdHintActive = true;
		SceneBuilder.Fill(view);
		Place(view, anchorMin, anchorMax);
		return view;
	}
}
