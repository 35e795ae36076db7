using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// freecellSolitaireScene: the controller over the whole screen, its fields filled by the generic builder. Stacks, rules and array
	/// lengths are not set yet.
	/// </summary>
	static void Freecell() {
		FreecellSolitaireGameController game = SceneBuilder.Add<FreecellSolitaireGameController>("FreecellSolitaireGameController");
		SceneBuilder.Stretch(game);
		SceneBuilder.Fill(game);
		Help(game.helpView);
	}
}
