/*
 * Raises one chosen signal when the attached Button is clicked. The signal is picked in the
 * inspector from a dropdown of type names and stored as a string in InvokeOnClick, and
 * InvokeSignal maps that string back to a typed GlobalContext.Invoke call.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

[RequireComponent(typeof(Button))]
public class SignalButton : MonoBehaviour {
    /// <summary>
    /// Entry labels and values are both the type name, matching the nameof cases in InvokeSignal,
    /// so a signal added here also needs a case there.
    /// </summary>
    ValueDropdownList<string> signalTypes = new ValueDropdownList<string>{
		{typeof(PauseGameSignal).Name, typeof(PauseGameSignal).Name},
		{typeof(ResumeGameSignal).Name, typeof(ResumeGameSignal).Name},
		{typeof(RequestEndGameSignal).Name, typeof(RequestEndGameSignal).Name},
		{typeof(EndGameSignal).Name, typeof(EndGameSignal).Name},
		{typeof(SubmitScoreSignal).Name, typeof(SubmitScoreSignal).Name},
		{typeof(ExitGameSignal).Name, typeof(ExitGameSignal).Name},
		{typeof(NewGameSignal).Name, typeof(NewGameSignal).Name},
		{typeof(RequestSettingsSignal).Name, typeof(RequestSettingsSignal).Name},
		{typeof(RequestHelpStepsSignal).Name, typeof(RequestHelpStepsSignal).Name},
	};
    [ValueDropdown("signalTypes")]
    public string InvokeOnClick;

    Button button;
    void Start() {
        button = GetComponent<Button>();
        button.onClick.AddListener(() => { InvokeSignal(); });
    }

    public void InvokeSignal() {
        // A string that matches no case raises nothing, and GlobalContext.Invoke throws if no
        // SignalManager is registered yet.
        switch (InvokeOnClick) {
            case nameof(PauseGameSignal): GlobalContext.Invoke<PauseGameSignal>(); break;
            case nameof(ResumeGameSignal): GlobalContext.Invoke<ResumeGameSignal>(); break;
            case nameof(RequestEndGameSignal): GlobalContext.Invoke<RequestEndGameSignal>(); break;
            case nameof(EndGameSignal): GlobalContext.Invoke<EndGameSignal>(); break;
            case nameof(SubmitScoreSignal): GlobalContext.Invoke<SubmitScoreSignal>(); break;
            case nameof(ExitGameSignal): GlobalContext.Invoke<ExitGameSignal>(); break;
            case nameof(NewGameSignal): GlobalContext.Invoke<NewGameSignal>(); break;
            case nameof(RequestSettingsSignal): GlobalContext.Invoke<RequestSettingsSignal>(); break;
            case nameof(RequestHelpStepsSignal): GlobalContext.Invoke<RequestHelpStepsSignal>(); break;
        }
    }
}
