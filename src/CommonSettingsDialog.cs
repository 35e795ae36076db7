/*
 * Opens a settings dialog with a fade and grow on RequestSettingsSignal and closes it on
 * ResumeGameSignal or EndGameSignal. Visibility and input go through one CanvasGroup:
 * blocksRaycasts and interactable switch at once, while alpha and DialogTransform scale follow the
 * coroutine started with Anims.interp. While signalsEnabled is false, set by disableSignals, every
 * responder returns early, so only direct Show and Hide calls move the dialog.
 */
using UnityEngine;
using SimpleSignals;

public class CommonSettingsDialog : MonoBehaviour {
    #region Public references
    public CanvasGroup CanvasGroup;
    public Transform DialogTransform;
    public float animSpeed = 0.25f;
    #endregion

    #region Private references
    /// <summary>
    /// Scale at which the show starts and the hide ends; at pct 0.25 the show gives 0.9 + 0.1 ×
    /// 0.25 = 0.925.
    /// </summary>
    float scale = 0.9f;
    bool signalsEnabled = true;
    bool isVisible = false;
    public bool IsVisible { get { return isVisible; } }
    #endregion

    #region Monobehaviour lifecycle
    void Start () {
        GlobalContext.BindSignals(this);
        Hide(false);
	}
    #endregion

    #region Custom methods
    public void disableSignals() {
        signalsEnabled = false;
    }

    public void enableSignals() {
        signalsEnabled = true;
    }
    #endregion

    #region Signal responders
    [ListenTo(typeof(RequestSettingsSignal))]
    public void OnRequestSettingsSignal() {
        if (!signalsEnabled) return;

        Show(true);
    }

    [ListenTo(typeof(ResumeGameSignal))]
    public void OnResumeGameSignal() {
        if (!signalsEnabled) return;

        // Hides with animation only if the dialog is open.
        Hide(isVisible);
    }

    [ListenTo(typeof(EndGameSignal))]
    public void OnEndGameSignal() {
        if (!signalsEnabled) return;

        Hide(isVisible);
    }
    #endregion

    #region Private methods
    public void Show(bool animated) {
        CanvasGroup.blocksRaycasts = true;
        CanvasGroup.interactable = true;
        isVisible = true;

        if (animated) {
            StartCoroutine(Anims.interp(animSpeed, 0, Anims.Modes.EaseOut, (pct) => {
                if (CanvasGroup != null) CanvasGroup.alpha = pct;
                DialogTransform.localScale = Vector3.Lerp(Vector3.one * scale, Vector3.one, pct);
            }));
        }
        else {
            // StopAllCoroutines halts any fade still running, so it cannot overwrite the alpha set
            // next.
            StopAllCoroutines();
            CanvasGroup.alpha = 1;
        }
    }

    public void Hide(bool animated) {
        CanvasGroup.blocksRaycasts = false;
        CanvasGroup.interactable = false;
        isVisible = false;

        if (animated) {
            StartCoroutine(Anims.interp(animSpeed, 0, Anims.Modes.EaseIn, (pct) => {
                if (CanvasGroup != null) CanvasGroup.alpha = 1 - pct;
                DialogTransform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * scale, pct);
            }, () => {
                this.DialogTransform.localScale = Vector3.one;
            }));
        }
        else {
            StopAllCoroutines();
            CanvasGroup.alpha = 0;
        }
    }
    #endregion
}
