using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// The signal UI of the Freecell build (the only build whose SharedSignalsInitializer registers
	/// signals): signal buttons for pause, settings, help steps and end; the Common dialogs with
	/// their CanvasGroups and their own signal buttons (resume, end); the countdown label.
	/// </summary>
	static void FreecellSignals(Transform root) {
		if (AppModel.ActiveConfig != AppModel.GameConfig.Freecell) {
			return;
		}
		signalButton("pauseButton", nameof(PauseGameSignal), root);
		signalButton("settingsButton", nameof(RequestSettingsSignal), root);
		signalButton("helpStepsButton", nameof(RequestHelpStepsSignal), root);
		signalButton("requestEndButton", nameof(RequestEndGameSignal), root);

		CommonPauseGameDialog pause = SceneBuilder.Add<CommonPauseGameDialog>("commonPauseDialog", root);
		pause.CanvasGroup = pause.gameObject.AddComponent<CanvasGroup>();
		SceneBuilder.Fill(pause);
		signalButton("pauseResumeButton", nameof(ResumeGameSignal), pause.DialogTransform);
		signalButton("pauseEndButton", nameof(RequestEndGameSignal), pause.DialogTransform);

		CommonEndGameDialog end = SceneBuilder.Add<CommonEndGameDialog>("commonEndGameDialog", root);
		end.CanvasGroup = end.gameObject.AddComponent<CanvasGroup>();
		SceneBuilder.Fill(end);
		signalButton("endResumeButton", nameof(ResumeGameSignal), end.DialogTransform);
		signalButton("endConfirmButton", nameof(EndGameSignal), end.DialogTransform);

		CommonSettingsDialog settings = SceneBuilder.Add<CommonSettingsDialog>("commonSettingsDialog", root);
		settings.CanvasGroup = settings.gameObject.AddComponent<CanvasGroup>();
		SceneBuilder.Fill(settings);
		SceneBuilder.Make<CommonSettingsPanel>("settingsPanel", settings.DialogTransform);
		signalButton("settingsResumeButton", nameof(ResumeGameSignal), settings.DialogTransform);

		// The help steps dialog deactivates its own object on Awake and shows and hides the
		// instructions view beside it through that view's CanvasGroup.
		CommonHelpStepsDialog help = SceneBuilder.Add<CommonHelpStepsDialog>("commonHelpStepsDialog", root);
		help.InstructionsView = SceneBuilder.Make<InstructionsView>("helpStepsView", root);
		help.CanvasGroup = help.InstructionsView.GetComponent<CanvasGroup>();
		Help(help.InstructionsView);
		signalButton("helpStepsResumeButton", nameof(ResumeGameSignal), help.InstructionsView.transform);
		help.InstructionsView.gameObject.SetActive(false);

		SceneBuilder.Make<CountDownView>("countDownView", root);
	}

	static void signalButton(string name, string signal, Transform parent) {
		SceneBuilder.Add<SignalButton>(name, parent).InvokeOnClick = signal;
	}
}
