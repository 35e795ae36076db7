/*
 * Shows the last five seconds of a countdown: for TimerCountdownSignal values 5 down to 1 it sets
 * the label and runs a quick fade in, a spring scale and a fade out, while other values leave the
 * label unchanged.
 */
using System.Collections;
using UnityEngine;
using SimpleSignals;
using TMPro;

public class CountDownView : MonoBehaviour {
    public TMP_Text Label;
    public AudioModel audioModel;

    void Start () {
        GlobalContext.BindSignals(this);
        Label.text = "";
    }

    [ListenTo(typeof(TimerCountdownSignal))]
    public void OnTimerCountdownSignal(int secondsRemaining) {
        if (secondsRemaining < 6 && secondsRemaining > 0) {
            Label.text = secondsRemaining.ToString();
            StartCoroutine(AnimateIn());
        }
    }

    IEnumerator AnimateIn() {
        StartCoroutine(Anims.fadeIn(this.Label, 0.1f));
        yield return Anims.scale(this.Label.transform, 0.2f, 1f, 0.7f, 0, Anims.Modes.SpringTight);
        yield return Anims.fadeOut(this.Label, 0.3f);
    }
}
