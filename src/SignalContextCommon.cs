/*
 * Lists the signal types the common SignalManager accepts, and GlobalContext.RegisterSignals
 * passes it to RegisterSignalTypes. HelpStepsCompleteSignal and TimerCountdownSignal are
 * registered but are not offered by SignalButton.
 */
using UnityEngine;
using SimpleSignals;

public class SignalContextCommon : SignalContext {

	public override void OnRegister() {
		RegisterSignal(typeof(PauseGameSignal));
		RegisterSignal(typeof(ResumeGameSignal));
		RegisterSignal(typeof(RequestEndGameSignal));
		RegisterSignal(typeof(EndGameSignal));
		RegisterSignal(typeof(SubmitScoreSignal));
		RegisterSignal(typeof(ExitGameSignal));
		RegisterSignal(typeof(NewGameSignal));
		RegisterSignal(typeof(RequestSettingsSignal));
		RegisterSignal(typeof(RequestHelpStepsSignal));
		RegisterSignal(typeof(HelpStepsCompleteSignal));
		RegisterSignal(typeof(TimerCountdownSignal));

	}
}
