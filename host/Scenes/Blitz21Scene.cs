using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// blitz21GameScene: the controller over the whole screen, the card area filling it; the four
	/// Blackjack table stacks side by side in the upper part, each with its stack view below it (the
	/// total, or the low/high pair under its split parent, and the hint); the draw pile in its grid
	/// at the lower left, the waste beside it, the dealer stack in the middle and the done pile
	/// aside. Its own timer view is also the base timerView, with three strikes, the stack-clear
	/// pop-ups (sprites 0-3: wild, full, exact, sevens) and the streak pop-ups (streak steps,
	/// 5 no-bust, 6 perfect). The dialogs and the summary start hidden.
	/// </summary>
	static void Blitz21() {
		Blitz21GameController game = SceneBuilder.Add<Blitz21GameController>("Blitz21GameController");
		Transform root = SceneBuilder.Stretch(game);
		game.cardFillSpace = SceneBuilder.Stretch(SceneBuilder.Child("cardFillSpace", root).transform);
		game.inPlayPanel = root;

		game.tableStacks = new CardStack[4];
		game.tableStackViews = new Blitz21StackView[4];
		for (int i = 0; i < 4; i++) {
			game.tableStacks[i] = Stack("tableStacks[" + i + "]", root, CardStack.StackType.Table, CardStack.Rule.Blackjack, CardStack.StackStyle.Vertical);
			Place(game.tableStacks[i], new Vector2(i / 4f, 0.35f), new Vector2((i + 1) / 4f, 0.95f));
			game.tableStackViews[i] = SceneBuilder.Add<Blitz21StackView>("tableStackViews[" + i + "]", root);
			game.tableStackViews[i].stack = game.tableStacks[i];
			game.tableStackViews[i].scoreSplitParent = SceneBuilder.Child("scoreSplitParent", game.tableStackViews[i].transform);
			game.tableStackViews[i].scoreSplitLow = SceneBuilder.Make<Text>("scoreSplitLow", game.tableStackViews[i].scoreSplitParent.transform);
			game.tableStackViews[i].scoreSplitHi = SceneBuilder.Make<Text>("scoreSplitHi", game.tableStackViews[i].scoreSplitParent.transform);
			SceneBuilder.Fill(game.tableStackViews[i]);
			Place(game.tableStackViews[i], new Vector2(i / 4f, 0.3f), new Vector2((i + 1) / 4f, 0.35f));
		}

		game.drawStackGridV = SceneBuilder.Make<GridLayoutGroup>("drawStackGridV", root);
		Place(game.drawStackGridV, new Vector2(0.05f, 0.05f), new Vector2(0.3f, 0.25f));
		game.drawStack = Stack("drawStack", game.drawStackGridV.transform, CardStack.StackType.Hand, CardStack.Rule.Random);
		game.wasteStack = Stack("wasteStack", root, CardStack.StackType.Waste, CardStack.Rule.Random);
		Place(game.wasteStack, new Vector2(0.4f, 0.05f), new Vector2(0.65f, 0.25f));
		game.dealStack = Stack("dealStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.doneStack = Stack("doneStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		Place(game.doneStack, new Vector2(0.75f, 0.05f), new Vector2(0.95f, 0.25f));

		Blitz21TimerView timer = SceneBuilder.Add<Blitz21TimerView>("blitzTimerView", root);
		game.timerView = game.blitzTimerView = timer;
		timer.strikeParents = SceneBuilder.Objects("strikeParents", 3, timer.transform);
		timer.strikeChildren = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			timer.strikeChildren[i] = SceneBuilder.Child("strikeChildren[" + i + "]", timer.strikeParents[i].transform);
		}
		timer.comboSprites = SceneBuilder.Sprites("comboSprites", 4);
		timer.streakSprites = SceneBuilder.Sprites("streakSprites", 7);
		timer.streakPrefab = SceneBuilder.Prefab(SceneBuilder.Make<Blitz21StreakBonusView>("streakPrefab").gameObject);
		SceneBuilder.Fill(timer);

		SceneBuilder.Fill(game);
		Help(game.helpView);
		game.endGameDialog.gameObject.SetActive(false);
		game.pauseGameDialog.gameObject.SetActive(false);
		game.scoreSummaryView.gameObject.SetActive(false);
	}
}
