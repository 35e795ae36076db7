/*
 * Displays a streak bonus as a text label with a streak sprite. Callers fill it with show, fade
 * the label in or out with optional delays, read the label's world position, and recolor or
 * rescale the sprite with customize.
 */
using UnityEngine;
using UnityEngine.UI;

public class PokerStreakBonusView : MonoBehaviour {

    //	============================================================
    //	EDITOR PROPS

    public Text label;
    public Image streakImg;
    
    //	============================================================
    //	FUNCTIONS

    public void show(string txt, Sprite streak) {
        this.label.text = txt;
        // The label colour is taken from ColorController's primary text colour each time the bonus
        // is shown.
        this.label.color = ColorController.textPrimary();
        this.streakImg.sprite = streak;
    }
    public void fadeInLabel(float time, float delay) {
        this.StartCoroutine(Anims.fadeIn(this.label, time, delay));
    }
    public void fadeOutLabel(float time, float delay) {
        this.StartCoroutine(Anims.fadeOut(this.label, time, delay));
    }
    public Vector3 getLabelPosition() {
        return this.label.transform.position;
    }
    public void customize(Color newColor, float newScale) {
        this.streakImg.color = newColor;
        this.streakImg.transform.localScale = Vector3.one * newScale;
    }
}
