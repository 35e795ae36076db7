using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// triPeaksSolitaireScene: the controller over the whole screen; four row grids, each lower than
	/// the one before, holding the 28 table places in the order the controller's cover rule reads
	/// (3 peak tops, 6, 9, then the 10 of the bottom row); below them one grid with the draw pile,
	/// the waste and the free cell. The Golf timer view is also the base timerView.
	/// </summary>
	static void TriPeaks() {
		TriPeaksSolitaireGameController game = SceneBuilder.Add<TriPeaksSolitaireGameController>("TriPeaksSolitaireGameController");
		Transform root = SceneBuilder.Stretch(game);
		game.timerView = game.golfTimerView = SceneBuilder.Make<GolfTimerView>("golfTimerView", root);
		GolfTimer(game.golfTimerView);

		int[] rows = { 3, 6, 9, 10 };
		game.tableStackGrids = new GridLayoutGroup[rows.Length];
		game.tableStacks = new CardStack[28];
		for (int row = 0, index = 0; row < rows.Length; row++) {
			game.tableStackGrids[row] = SceneBuilder.Make<GridLayoutGroup>("tableStackGrids[" + row + "]", root);
			float top = 1f - row * 0.13f;
			Place(game.tableStackGrids[row], new Vector2(0f, top - 0.3f), new Vector2(1f, top));
			for (int col = 0; col < rows[row]; col++, index++) {
				game.tableStacks[index] = Stack("tableStacks[" + index + "]", game.tableStackGrids[row].transform, CardStack.StackType.Table, CardStack.Rule.Random);
			}
		}

		game.drawStackGridV = SceneBuilder.Make<GridLayoutGroup>("drawStackGridV", root);
		Place(game.drawStackGridV, new Vector2(0.3f, 0f), new Vector2(0.7f, 0.25f));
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
}
