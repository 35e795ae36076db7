using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// pyramidSolitaireScene: the controller over the whole screen; seven row grids, each as wide as
	/// its cards and half a card below the row above, holding the 28 table places in pyramid order;
	/// below them one grid with the draw pile, the waste, a spacer and the free (foundation) place.
	/// The clear sounds are indexed by the clear count, so there is one for each card. The dialogs and
	/// the summary start hidden.
	/// </summary>
	static void Pyramid() {
		PyramidGameController game = SceneBuilder.Add<PyramidGameController>("PyramidGameController");
		Transform root = SceneBuilder.Stretch(game);

		game.tableStackGrids = new GridLayoutGroup[7];
		game.tableStacks = new CardStack[28];
		for (int row = 0, index = 0; row < 7; row++) {
			game.tableStackGrids[row] = SceneBuilder.Make<GridLayoutGroup>("tableStackGrids[" + row + "]", root);
			float half = (row + 1) / 14f, top = 0.95f - row * 0.06f;
			Place(game.tableStackGrids[row], new Vector2(0.5f - half, top - 0.115f), new Vector2(0.5f + half, top));
			for (int col = 0; col <= row; col++, index++) {
				game.tableStacks[index] = Stack("tableStacks[" + index + "]", game.tableStackGrids[row].transform, CardStack.StackType.Table, CardStack.Rule.OnlyOne, moveable: true);
			}
		}

		game.drawStackGridV = SceneBuilder.Make<GridLayoutGroup>("drawStackGridV", root);
		Place(game.drawStackGridV, new Vector2(0.1f, 0.25f), new Vector2(0.9f, 0.4f));
		Transform bottom = game.drawStackGridV.transform;
		game.drawStack = Stack("drawStack", bottom, CardStack.StackType.Hand, CardStack.Rule.Random);
		game.wasteStack = Stack("wasteStack", bottom, CardStack.StackType.Waste, CardStack.Rule.Random, moveable: true);
		game.drawStackVSpacer = SceneBuilder.Child("drawStackVSpacer", bottom);
		game.foundationStacks = Stacks("foundationStacks", 1, bottom, CardStack.StackType.Foundation, CardStack.Rule.OnlyOne, moveable: true);

		game.doneStack = Stack("doneStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.dragStack = Stack("dragStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.undoStack = Stack("undoStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.audioModel = SceneBuilder.Add<SolitaireAudioModel>("audioModel", root);
		game.audioModel.clearStack = SceneBuilder.Array<AudioSource>("clearStack", 52, game.audioModel.transform);
		SceneBuilder.Fill(game.audioModel);
		SceneBuilder.Fill(game);
		game.endGameDialog.gameObject.SetActive(false);
		game.pauseGameDialog.gameObject.SetActive(false);
		game.scoreSummaryView.gameObject.SetActive(false);
		Help(game.helpView);
	}
}
