/*
 * Shows the help steps on RequestHelpStepsSignal by making its CanvasGroup opaque and interactive
 * and asking InstructionsView for its instructions, then hides them on ResumeGameSignal. Awake
 * binds its signals and deactivates its GameObject before anything is shown.
 */
using UnityEngine;
using SimpleSignals;
using UnityEngine.UI;

public class CommonHelpStepsDialog : MonoBehaviour {
    #region Public references
    public CanvasGroup CanvasGroup;
    public InstructionsView InstructionsView;
    #endregion

    #region Private references
    bool isVisible = false;
    public bool IsVisible { get { return isVisible; } }
    #endregion

    #region Monobehaviour lifecycle
    void Awake() {
        GlobalContext.BindSignals(this);
        CanvasGroup.alpha = 0;
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;
        gameObject.SetActive(false);
    }
    #endregion
    
    #region Signal responders

    [ListenTo(typeof(RequestHelpStepsSignal))]
    public void OnRequestHelpStepsSignal() {
        CanvasGroup.interactable = true;
        CanvasGroup.blocksRaycasts = true;
        CanvasGroup.alpha = 1;
        InstructionsView.showInstructions(null);
        isVisible = true;
    }

    [ListenTo(typeof(ResumeGameSignal))]
    public void OnResumeGameSignal() {
        if (isVisible) { // only hide if currently visible
            InstructionsView.hideInstructions();
            // Raised only when the steps were open, so a resume coming from another dialog does
            // not report help completion.
            GlobalContext.Invoke<HelpStepsCompleteSignal>();
        }
        CanvasGroup.alpha = 0;
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;
        isVisible = false;
    }
    #endregion
}
