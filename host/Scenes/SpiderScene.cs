using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// spiderSolitaireScene: the controller over the whole screen, its own timer view also the base
	/// timerView (6 runs to clear); along the top the draw pile, below it the table grid with the eight
	/// table stacks (same-suit runs down from any card on an empty one); the dialogs and summary start hidden.
	/// </summary>
	static void Spider() {
		SpiderSolitaireGameController game = SceneBuilder.Add<SpiderSolitaireGameController>("SpiderSolitaireGameController");
		Transform root = SceneBuilder.Stretch(game);
		game.timerView = game.spiderTimerView = SceneBuilder.Make<SpiderGameTimerView>("spiderTimerView", root);
		game.spiderTimerView.stacksMax = 6;

		game.drawStackGridH = SceneBuilder.Make<GridLayoutGroup>("drawStackGridH", root);
		Place(game.drawStackGridH, new Vector2(0f, 0.85f), Vector2.one);
		game.drawStacks = Stacks("drawStacks", 1, game.drawStackGridH.transform, CardStack.StackType.Hand, CardStack.Rule.Random);

		game.tableStackGrid = SceneBuilder.Make<GridLayoutGroup>("tableStackGrid", root);
		Place(game.tableStackGrid, Vector2.zero, new Vector2(1f, 0.85f));
		game.tableStacks = Stacks("tableStacks", 8, game.tableStackGrid.transform, CardStack.StackType.Table, CardStack.Rule.SuitInOrderKA, CardStack.StackStyle.Vertical, allowAnyRoot: true, moveable: true);

		game.dealStack = Stack("dealStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.doneStack = Stack("doneStack", root, CardStack.StackType.Foundation, CardStack.Rule.Random);
		game.dragStack = Stack("dragStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		game.undoStack = Stack("undoStack", root, CardStack.StackType.Unknown, CardStack.Rule.Random);
		SceneBuilder.Fill(game);
		Help(game.helpView);
		game.endGameDialog.gameObject.SetActive(false);
		game.pauseGameDialog.gameObject.SetActive(false);
		game.scoreSummaryView.gameObject.SetActive(false);
	}
}
