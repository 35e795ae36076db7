/*
 * Shows a streak bonus text and sprite. The caller can fade the label in or out and read its world
 * position.
 */
using UnityEngine;
using UnityEngine.UI;


public class Blitz21StreakBonusView : MonoBehaviour {

	public Text label;
	public Image streakImg;

    public void show(string txt, Sprite streak) {
    	label.text = txt;
        // Resets the color on each show, so a label left faded out starts over from the primary
        // text color.
        label.color = ColorController.textPrimary();
    	streakImg.sprite = streak;
    }

    public void fadeInLabel(float time, float delay) {
        StartCoroutine(Anims.fadeIn(label, time, delay, Anims.Modes.EaseInOut));
    }

    public void fadeOutLabel(float time, float delay) {
    	StartCoroutine(Anims.fadeOut(label, time, delay, Anims.Modes.EaseInOut));
    }

    public Vector3 getLabelPosition() {
    	return label.transform.position;
    }
}
