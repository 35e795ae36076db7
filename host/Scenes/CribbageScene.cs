/*
 * Builds the Cribbage game scene in code in three passes. The controller and timer view are added
 * unfilled so the scene can set fields first; SceneBuilder's Fill keeps values already set and
 * makes the rest. The card stacks and their anchored areas come next, then the controller is
 * filled and its dialogs hidden. Arrays whose lengths the builder cannot tell are made last, under
 * parent objects that the Fill calls created, so they must stay after those calls.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// cribbageGameScene: the controller over the whole screen; from the top the peg board (71 holes,
	/// two pegs, three strikes), the CPU's cards (the crib), the deck, flop and done piles, the two
	/// play rows over the play area, and the hand at the bottom. The play rows interleave: each
	/// card played on one row leaves a gap of one card step on the other (gapSize 1).
	/// </summary>
	static void Cribbage() {
		CribbageGameController game = SceneBuilder.Add<CribbageGameController>("CribbageGameController");
		Transform root = SceneBuilder.Stretch(game);
		CribbageTimerView timer = SceneBuilder.Add<CribbageTimerView>("cribbageTimerView", root);
		game.timerView = game.cribbageTimerView = timer;
		Place(timer, new Vector2(0f, 0.85f), Vector2.one);
		// Set before Fill(timer), so Fill keeps this prefab instead of making one from the field's
		// own type.
		timer.bonusPrefab = SceneBuilder.Prefab(SceneBuilder.Make<PokerStreakBonusView>("bonusPrefab").gameObject);
		SceneBuilder.Fill(timer);
		timer.maxPegs = CribbageGameSession.MaxPegScore;
		// Built only after Fill(timer), which creates parentRow1; before it this parent would
		// still be empty.
		timer.parentHoles71 = transforms("parentHoles71", timer.maxPegs, timer.parentRow1);
		timer.pegs = SceneBuilder.Objects("pegs", 2, timer.transform);
		// Each Image is added to its own peg object, so pegImages[i] sits on pegs[i].
		timer.pegImages = new[] { timer.pegs[0].AddComponent<Image>(), timer.pegs[1].AddComponent<Image>() };
		timer.strikeParents = SceneBuilder.Objects("strikeParents", 3, timer.transform);
		timer.strikeChildren = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			// All three children share one name, so a plain "strike" in Find gives the first
			// active one; a path such as "strikeParents[1]/strike" picks a given one.
			timer.strikeChildren[i] = SceneBuilder.Child("strike", timer.strikeParents[i].transform);
		}
		timer.comboSprites = SceneBuilder.Sprites("comboSprites", 11);
		timer.streakSprites = SceneBuilder.Sprites("streakSprites", 2);

		game.cpuStack = Stack("cpuStack", root, CardStack.StackType.Hand, CardStack.Rule.Random, CardStack.StackStyle.Horizontal);
		Place(game.cpuStack, new Vector2(0f, 0.72f), new Vector2(0.2f, 0.82f));
		game.dealStack = Stack("dealStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.drawStack = Stack("drawStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		Place(game.drawStack, new Vector2(0f, 0.58f), new Vector2(0.2f, 0.7f));
		game.flopStack = Stack("flopStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		Place(game.flopStack, new Vector2(0.4f, 0.58f), new Vector2(0.6f, 0.7f));
		game.doneStack = Stack("doneStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		Place(game.doneStack, new Vector2(0.8f, 0.58f), new Vector2(1f, 0.7f));
		game.playStackCPU = Stack("playStackCPU", root, CardStack.StackType.Table, CardStack.Rule.Random, CardStack.StackStyle.Horizontal, hasGaps: true);
		Place(game.playStackCPU, new Vector2(0f, 0.47f), new Vector2(1f, 0.57f));
		game.playStackPlayer = Stack("playStackPlayer", root, CardStack.StackType.Table, CardStack.Rule.Random, CardStack.StackStyle.Horizontal, moveable: true, hasGaps: true);
		Place(game.playStackPlayer, new Vector2(0f, 0.37f), new Vector2(1f, 0.47f));
		game.playStackCPU.gapSize = game.playStackPlayer.gapSize = 1f;
		game.playArea = Place(SceneBuilder.Child("playArea", root).transform, new Vector2(0f, 0.3f), new Vector2(1f, 0.36f));
		game.handStack = Stack("handStack", root, CardStack.StackType.Hand, CardStack.Rule.Random, CardStack.StackStyle.Horizontal, moveable: true);
		Place(game.handStack, new Vector2(0f, 0.1f), new Vector2(0.15f, 0.2f));
		game.handStack.offsetUpH = 100f;
		game.dragStack = Stack("dragStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.cardFillSpace = SceneBuilder.Stretch(SceneBuilder.Child("cardFillSpace", root).transform);
		game.nextBtnLabel = SceneBuilder.Make<Text>("nextBtnLabel", root);
		game.nextBtnIcon = SceneBuilder.Make<Image>("nextBtnIcon", root);
		// Runs after every stack and label above is set, so Fill only adds what is still empty:
		// help view, dialogs, round parent, phase tracker, tip view and hand summary used below.
		SceneBuilder.Fill(game);
		Help(game.helpView);
		// the controller opens these itself (SetActive(true) before show)
		game.scoreSummaryView.gameObject.SetActive(false);
		game.endGameDialog.gameObject.SetActive(false);
		game.pauseGameDialog.gameObject.SetActive(false);

		// One marker per stage, counted from a fresh session's stageMax.
		game.roundMarkers = SceneBuilder.Objects("roundMarkers", new CribbageGameSession().stageMax, game.roundParent.transform);
		CribbagePhaseTracker phases = game.phaseTracker;
		phases.stages = SceneBuilder.Array<CribbagePhaseTrackerStage>("stages", 5, phases.transform);
		phases.stageHelp = SceneBuilder.Objects("stageHelp", 5, phases.helpParent.transform);
		game.tipView.pointerPositions = transforms("pointerPositions", 2, game.tipView.transform);
		// Text components, so show prints each formula row's text.
		game.handSummaryView.formulaRows = SceneBuilder.Array<TMPro.TMP_Text>("formulaRows", 8, game.handSummaryView.formulaParent);
	}
}
