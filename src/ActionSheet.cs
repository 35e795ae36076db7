/*
 * Shows and hides an option dialog. show stores the delegate, activates the object, slides
 * dialogTransform up from 100 units below and fades the CanvasGroup in; hide does the reverse and
 * then deactivates. The button handlers pass the chosen index, or a cancel, to the delegate from
 * the last show call. The shown flag stops repeated show or hide calls from restarting an
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;


public class ActionSheet : MonoBehaviour
{
    // set when the parent presents the action sheet
    public IActionSheetDelegate del;

    public CanvasGroup canvasGroup;
    public Transform dialogTransform;
    public GameObject buttonPrefab;
    public Text header;

    // animation
    bool shown;
    public float animSpeedIn = 0.6f;
    public float animSpeedOut = 0.3f;

    void Awake()
    {
        canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
    }
    // ----------------------------------------
    // setup
    // ----------------------------------------

    public void setup(string[] options)
    {
        // remove all the existing buttons
        foreach (Transform child in this.transform)
        {
            // The header is kept across rebuilds; every other child of this transform is
            // destroyed.
            if (child.gameObject != this.header.gameObject) GameObject.Destroy(child.gameObject);
        }
    }


    // ----------------------------------------
    // button actions
    // ----------------------------------------

    public void optionSelected(int index)
    {
        if (this.del != null) this.del.actionSheetSelected(index);
    }

    public void cancel()
    {
        if (this.del != null) this.del.actionSheetCanceled();
    }


    // ----------------------------------------
    // show / hide
    // ----------------------------------------

    public void show(bool animated, IActionSheetDelegate delIn = null)
    {
        // The delegate is replaced even when the sheet is already shown, so a repeated show still
        // redirects selections; calling show without one clears it, and later selections and
        // cancels go nowhere.
        this.del = delIn;
        this.gameObject.SetActive(true);

        if (this.shown) return;
        this.shown = true;

        if (animated)
        {
            // Slides up from 100 units below the resting position; at pct 0.5 the dialog sits 50
            // units below it with alpha 0.5.
            var start = dialogTransform.position + new Vector3(0, -100, 0);
            var end = dialogTransform.position;

            StartCoroutine(Anims.interp(this.animSpeedIn, 0f, Anims.Modes.EaseOut, (float pct) => {
                if (this.canvasGroup != null) this.canvasGroup.alpha = pct;
                dialogTransform.position = Vector3.Lerp(start, end, pct);
            }));
        }
        else
        {
            if (this.canvasGroup != null) this.canvasGroup.alpha = 1f;
        }
    }
    public void hide(bool animated)
    {
        if (!this.shown) return;
        this.shown = false;

        if (animated)
        {
            var start = dialogTransform.position;
            var end = dialogTransform.position + new Vector3(0, -100, 0);

            StartCoroutine(Anims.interp(this.animSpeedOut, 0f, Anims.Modes.EaseIn, (float pct) => {
                if (this.canvasGroup != null) this.canvasGroup.alpha = 1 - pct;
                dialogTransform.position = Vector3.Lerp(start, end, pct);
            }, null, () => {
                // Puts back the position captured before the slide so the next show starts from
                // the resting spot rather than 100 units lower.
                dialogTransform.position = start;
                this.gameObject.SetActive(false);
            }));
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
