/*
 * Fades the volume of the AudioSource on this GameObject toward a target over time and stops
 * playback when the target is 0 or below. Each fadeTo restarts the clock from the current volume.
 * Only one manageVolume coroutine runs, guarded by fadeActive, and it picks up the new start,
 * target and duration on its next frame.
 */
using System.Collections;
using UnityEngine;

public class CrossfadeControl : MonoBehaviour {
    float fadeTarget = 1;
    float fadeStart = 1;
    public Anims.Modes fadeMode = Anims.Modes.EaseIn;

    AudioSource src;
    float fadeTime;
    float fadeTimeMax;
    bool fadeActive;

    void init() {
        if (src == null) {
            src = GetComponent<AudioSource>();
        }
    }

    public void fadeTo(float newTarget, float newFadeTime) {
        init();

        fadeStart = src.volume;
        fadeTarget = newTarget;

        fadeTime = 0;
        fadeTimeMax = newFadeTime;

        if (!fadeActive) {
            fadeActive = true;
            StartCoroutine(manageVolume());
        }
    }

    IEnumerator manageVolume() {
        while (fadeTime < fadeTimeMax) {
            fadeTime += Time.deltaTime;
            float pct = Anims.getPct(fadeTime, fadeTimeMax, fadeMode);

            src.volume = Mathf.Lerp(fadeStart, fadeTarget, pct);
            yield return null;
        }
        // The fade ends on its target, also when its time is 0.
        src.volume = fadeTarget;

        if (fadeTarget <= 0)
            src.Stop();
        
        fadeActive = false;
    }
}
