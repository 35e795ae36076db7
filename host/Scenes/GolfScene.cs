using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// golfSolitaireScene: the controller over the whole screen; along the top the table grid with
	/// the eight columns (each with its flare), below it one grid with the draw pile, the waste and
	/// the free cell. Its own timer view is also the base timerView; its bonus pop-ups carry the
	/// Image and the streak bonus view that the timer view fills in.
	/// </summary>
	static void Golf() {
		GolfSolitaireGameController game = SceneBuilder.Add<GolfSolitaireGameController>("GolfSolitaireGameController");
		Transform root = SceneBuilder.Stretch(game);
		game.timerView = game.golfTimerView = SceneBuilder.Make<GolfTimerView>("golfTimerView", root);
		GolfTimer(game.golfTimerView);

		game.tableStackGrids = new GridLayoutGroup[] { SceneBuilder.Make<GridLayoutGroup>("tableStackGrids[0]", root) };
		Place(game.tableStackGrids[0], new Vector2(0f, 0.35f), Vector2.one);
		game.tableStacks = Stacks("tableStacks", 8, game.tableStackGrids[0].transform, CardStack.StackType.Table, CardStack.Rule.Random, CardStack.StackStyle.Vertical);
		game.tableFlares = new Transform[8];
		for (int i = 0; i < 8; i++) {
			game.tableFlares[i] = SceneBuilder.Child("tableFlares[" + i + "]", game.tableStacks[i].transform).transform;
		}

		game.drawStackGridV = SceneBuilder.Make<GridLayoutGroup>("drawStackGridV", root);
		Place(game.drawStackGridV, new Vector2(0.3f, 0f), new Vector2(0.7f, 0.3f));
		Transform bottom = game.drawStackGridV.transform;
		game.drawStack = Stack("drawStack", bottom, CardStack.StackType.Hand, CardStack.Rule.Random);
		game.wasteStack = Stack("wasteStack", bottom, CardStack.StackType.Waste, CardStack.Rule.Random);
		game.freeStack = Stack("freeStack", bottom, CardStack.StackType.Free, CardStack.Rule.OnlyOne);
		game.dealStack = Stack("dealStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.doneStack = Stack("doneStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		SceneBuilder.Fill(game);
		Help(game.helpView);
		game.endGameDialog.gameObject.SetActive(false);
		game.pauseGameDialog.gameObject.SetActive(false);
		game.scoreSummaryView.gameObject.SetActive(false);
	}

	/// <summary>The Golf timer view (Golf and TriPeaks): one combo and streak sprite each, the stack bonus pop-up's Image.</summary>
	static void GolfTimer(GolfTimerView view) {
		view.comboSprites = SceneBuilder.Sprites("comboSprites", 1);
		view.streakSprites = SceneBuilder.Sprites("streakSprites", 1);
		view.streakSpriteSubtext = SceneBuilder.Sprites("streakSpriteSubtext", 1);
		SceneBuilder.Make<Image>("image", view.bonusAddPrefab.transform);
		SceneBuilder.Fill(view.streakPrefab.GetComponent<GolfStreakBonusView>());
	}
}
