using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// pokerGameScene: the controller over the whole screen, its fields filled by the generic builder;
	/// its own timer view is also the base timerView. Stacks, rules and array
	/// lengths are not set yet.
	/// </summary>
	static void Poker() {
		PokerGameController game = SceneBuilder.Add<PokerGameController>("PokerGameController");
		SceneBuilder.Stretch(game);
		game.timerView = game.pokerTimerView = SceneBuilder.Make<PokerTimerView>("pokerTimerView", game.transform);
		SceneBuilder.Fill(game);
		Help(game.helpView);
	}
}
