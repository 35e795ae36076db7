/*
 * Shows a banner with the stage number out of four and an optional bonus percentage, then moves it
 * vertically while fading it in, fades it out after a pause, and deactivates it.
 */
using UnityEngine;

using UnityEngine.UI;

public class PokerStageView : MonoBehaviour {
    public Text stageText;
    public Text bonusText;
    float moveTime  = 0.5f;
    Anims.Modes moveMode = Anims.Modes.EaseOut;
    public Vector2 stageEffectDist = new Vector2 (-50, -100);

    public void show (int stage, float bonus) {
        stageText.text = "STAGE " + stage + " of 4";
        stageText.color = Colors.white();
        if (bonus > 1) {
            // Bonus is a multiplier: 1.25 gives round(0.25 × 100) = 25, shown as "bonus +25%".
            var bonusPercent = Mathf.RoundToInt( (bonus - 1) * 100);
            bonusText.text = "bonus +" + bonusPercent + "%";
        }
        else {
            bonusText.text = string.Empty;
        }
        
        // With the default distances, local y goes from -50 to -100.
        var from = Vector3.up * stageEffectDist.x;
        var to = Vector3.up * stageEffectDist.y;
        StartCoroutine( Anims.localMove (transform, from, to, moveTime, 0, moveMode));
        float fadeInTime = 0.3f;
        float fadeOutDelay = 1;
        float fadeOutTime = 0.5f; 

        // Fade-out is started in the fade-in callback, so it begins only after fade-in ends: 0.3 s
        // in, a 1 s hold, then 0.5 s out.
        StartCoroutine (Anims.fadeIn (gameObject, fadeInTime, 0, Anims.Modes.EaseOut, delegate {
            StartCoroutine( Anims.fadeOut (gameObject, fadeOutTime, fadeOutDelay, Anims.Modes.EaseIn, delegate {
                gameObject.Deactivate();
            }));
        }));
    }
}
