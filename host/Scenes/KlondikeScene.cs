using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// solitaireScene: the controller over the whole screen; along the top the foundation grid
	/// holding the four foundations, a spacer, the waste and the draw pile (7 cells, like the
	/// table); below it the table grid with the seven table stacks.
	/// </summary>
	static void Klondike() {
		SolitaireGameController game = SceneBuilder.Add<SolitaireGameController>("SolitaireGameController");
		Transform root = SceneBuilder.Stretch(game);

		game.foundationStackGridH = SceneBuilder.Make<GridLayoutGroup>("foundationStackGridH", root);
		Place(game.foundationStackGridH, new Vector2(0f, 0.85f), Vector2.one);
		Transform top = game.foundationStackGridH.transform;
		game.foundationStacks = Stacks("foundationStacks", 4, top, CardStack.StackType.Foundation, CardStack.Rule.SuitInOrderAK, moveable: true);
		game.foundationSpacer = SceneBuilder.Child("foundationSpacer", top);
		game.wasteStack = Stack("wasteStack", top, CardStack.StackType.Waste, CardStack.Rule.Random, CardStack.StackStyle.Horizontal, moveable: true);
		game.wasteStack.maxVisibleCards = 3;
		game.drawStack = Stack("drawStack", top, CardStack.StackType.Hand, CardStack.Rule.Random);

		game.tableStackGrid = SceneBuilder.Make<GridLayoutGroup>("tableStackGrid", root);
		Place(game.tableStackGrid, Vector2.zero, new Vector2(1f, 0.85f));
		game.tableStacks = Stacks("tableStacks", 7, game.tableStackGrid.transform, CardStack.StackType.Table, CardStack.Rule.AlternatingColors, CardStack.StackStyle.Vertical, moveable: true);

		game.doneStack = Stack("doneStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.dragStack = Stack("dragStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.undoStack = Stack("undoStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		SceneBuilder.Fill(game);
		game.endGameDialog.gameObject.SetActive(false);
		game.pauseGameDialog.gameObject.SetActive(false);
		game.scoreSummaryView.gameObject.SetActive(false);
		Help(game.helpView);
	}
}
