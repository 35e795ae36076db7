using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// triPeaksSolitaireScene: the controller over the whole screen, its fields filled by the generic builder;
	/// its own timer view is also the base timerView. Stacks, rules and array
	/// lengths are not set yet.
	/// </summary>
	static void TriPeaks() {
		TriPeaksSolitaireGameController game = SceneBuilder.Add<TriPeaksSolitaireGameController>("TriPeaksSolitaireGameController");
		SceneBuilder.Stretch(game);
		game.timerView = game.golfTimerView = SceneBuilder.Make<GolfTimerView>("golfTimerView", game.transform);
		SceneBuilder.Fill(game);
		Help(game.helpView);
	}
}
