/*
 * Fills a streak bonus popup with its text, its two icons and the theme text color. The fade
 * methods animate only the label, and getLabelPosition reports where that label sits in world
 * space.
 */
using UnityEngine;
using UnityEngine.UI;

public class GolfStreakBonusView : MonoBehaviour {
  public Text label;
  public Image streakImg;
  public Image bonusImg;

  /// <summary>
  /// The argument order is text, then bonus, then streak. For example, GolfTimerView passes
  /// streakSprites[i] as bonus, so that sprite goes to bonusImg.
  /// </summary>
  public void show(string txt, Sprite bonus, Sprite streak) {
    label.text = txt;
    // Color is assigned again on every show, so a reused instance does not keep the color from its
    // last use.
    label.color = ColorController.textPrimary();
    streakImg.sprite = streak;
    bonusImg.sprite = bonus;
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
