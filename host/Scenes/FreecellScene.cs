using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// freecellSolitaireScene: the controller over the whole screen; along the top the free-cell
	/// grid (4 free cells, left half) and the foundation grid (4 foundations, right half); below them
	/// the table grid with the eight table columns, which take any card when empty; then the
	/// build's signal UI (FreecellSignalsScene.cs).
	/// </summary>
	static void Freecell() {
		FreecellSolitaireGameController game = SceneBuilder.Add<FreecellSolitaireGameController>("FreecellSolitaireGameController");
		Transform root = SceneBuilder.Stretch(game);

		game.freeStackGridH = SceneBuilder.Make<GridLayoutGroup>("freeStackGridH", root);
		Place(game.freeStackGridH, new Vector2(0f, 0.85f), new Vector2(0.5f, 1f));
		game.freeStacks = Stacks("freeStacks", 4, game.freeStackGridH.transform, CardStack.StackType.Free, CardStack.Rule.OnlyOne, moveable: true);

		game.foundationStackGridH = SceneBuilder.Make<GridLayoutGroup>("foundationStackGridH", root);
		Place(game.foundationStackGridH, new Vector2(0.5f, 0.85f), Vector2.one);
		game.foundationStacks = Stacks("foundationStacks", 4, game.foundationStackGridH.transform, CardStack.StackType.Foundation, CardStack.Rule.SuitInOrderAK, moveable: true);

		game.tableStackGrid = SceneBuilder.Make<GridLayoutGroup>("tableStackGrid", root);
		Place(game.tableStackGrid, Vector2.zero, new Vector2(1f, 0.85f));
		game.tableStacks = Stacks("tableStacks", 8, game.tableStackGrid.transform, CardStack.StackType.Table, CardStack.Rule.AlternatingColors, CardStack.StackStyle.Vertical, allowAnyRoot: true, moveable: true);

		game.dealStack = Stack("dealStack", root, CardStack.StackType.Hand, CardStack.Rule.Random);
		game.doneStack = Stack("doneStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.dragStack = Stack("dragStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random, CardStack.StackStyle.Vertical);
		game.undoStack = Stack("undoStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		SceneBuilder.Fill(game);
		Help(game.helpView);
		game.endGameDialog.gameObject.SetActive(false);
		game.pauseGameDialog.gameObject.SetActive(false);
		game.scoreSummaryView.gameObject.SetActive(false);
		FreecellSignals(root);
	}
}
