/*
 * Shows or hides a node's bonus icon, either at once or with a scale tween whose duration and
 * easing come from the inspector fields. Showing tweens the scale from 0 to 1, and hiding tweens
 * it from 1 to 0, after which the icon's object is deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

public class GolfStreakNode : MonoBehaviour {
  public Text label;
  public Image tickImg;
  public Image bonusImg;
  public float scaleTime = 1f;
  public Anims.Modes scaleMode = Anims.Modes.Spring;

  public float scaleOutTime = 0.5f;
  public Anims.Modes scaleOutMode = Anims.Modes.EaseIn;

  /// <summary>
  /// Does nothing when bonusImg is unassigned. Without animation the icon appears at full scale.
  /// </summary>
  public void showBonus(bool animated) {
    if (bonusImg == null) {
      return;
    }

    bonusImg.gameObject.Activate();
    if (animated) {
      bonusImg.gameObject.Activate();
      // The tween grows the icon from 0 to 1 over scaleTime with no delay, and it runs on this
      // node's coroutines.
      StartCoroutine(Anims.scale(bonusImg.transform, 0f, 1f, scaleTime, 0f, scaleMode));
    } else {
      // Scale is set back to one because an earlier animated hide ends with the icon at scale 0.
      bonusImg.transform.localScale = Vector3.one;
    }
  }

  public void hideBonus(bool animated) {
    if (bonusImg == null) {
      return;
    }

    if (animated) {
      // The icon is activated before the scale-out so the tween plays even if it was already
      // hidden. The callback deactivates the icon only after it reaches scale 0.
      bonusImg.gameObject.Activate();
      StartCoroutine(Anims.scale(bonusImg.transform, 1f, 0f, scaleOutTime, 0f, scaleOutMode, () => {
        bonusImg.gameObject.Deactivate();
      }));
    } else {
      bonusImg.gameObject.Deactivate();
    }
  }
}
