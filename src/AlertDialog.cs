/*
 * Pops a modal dialog in and out by fading its CanvasGroup and scaling dialogTransform between 0.9
 * and 1. On show it starts each ButtonFuse child that sits on a Button, with a callback that
 * clicks that button, and hide stops every fuse before animating out.
 */
using UnityEngine;
using UnityEngine.UI;


public class AlertDialog : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Transform dialogTransform;


    // animation
    bool shown;
    public float animSpeed = 0.25f;
    float scale = 0.9f;

    // visibility
    void Awake()
    {
        canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
    }


    // ring around a button and do an action when full
    void startFuses(float delay = 0f)
    {
        var fuses = this.gameObject.GetComponentsInChildren<ButtonFuse>();
        if (fuses.Length <= 0) return;

        foreach (var fuse in fuses)
        {
            var btn = fuse.gameObject.GetComponent<UnityEngine.UI.Button>();
            if (btn == null) continue;

            // The lambda captures this iteration's button, so each fuse clicks its own button when
            // it completes.
            fuse.startFuse(delay, () => { btn.onClick.Invoke(); });
        }
    }
    void stopFuses()
    {
        var fuses = this.gameObject.GetComponentsInChildren<ButtonFuse>();
        if (fuses.Length <= 0) return;

        foreach (var fuse in fuses)
        {
            fuse.stopFuse();
        }
    }

    public void show(bool animated = true)
    {
        this.gameObject.SetActive(true);

        if (this.shown) return;
        this.shown = true;

        // Stops a hide animation that may still be running, whose completion callback would
        // otherwise deactivate the dialog right after this show.
        StopAllCoroutines();

        if (animated)
        {
            StartCoroutine(Anims.interp(this.animSpeed, 0f, Anims.Modes.EaseOut, (float pct) => {
                if (this.canvasGroup != null) this.canvasGroup.alpha = pct;
                // At pct 0.5 the scale is 0.95 and alpha is 0.5.
                dialogTransform.localScale = Vector3.Lerp(Vector3.one * scale, Vector3.one, pct);
            }));
        }
        else
        {
            this.canvasGroup.alpha = 1f;
        }

        startFuses();
    }
    public void hide(bool animated = true)
    {
        if (!this.shown) return;
        this.shown = false;

        stopFuses();

        if (animated)
        {
            StartCoroutine(Anims.interp(this.animSpeed, 0f, Anims.Modes.EaseIn, (float pct) => {
                if (this.canvasGroup != null) this.canvasGroup.alpha = 1 - pct;
                dialogTransform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * scale, pct);
            }, null, () => {
                // Resets the scale to 1 so a later non-animated show does not leave the dialog at
                // 0.9.
                dialogTransform.localScale = Vector3.one;
                this.gameObject.SetActive(false);
            }));
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
