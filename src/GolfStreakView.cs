/*
 * Displays the current streak count and spawns pooled popups that show a bonus score. warmup must
 * run first, because it creates the pool that spawnStreakScore draws from. Each popup shows the
 * score and one of bonusSprites. Its sprite fades in and then out, it slides along one axis, and
 * it springs between two scales. When the scale tween ends and a further delay passes, it reports
 * the world position of its text to the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class GolfStreakView : MonoBehaviour {
  public Sprite[] bonusSprites;
  public GameObject bonusPrefab;
  private PrefabPool prefabPool;
  public Transform fxParent;
  public Text streakLabel;
  public Image streakBG;
  private int streak;

  public float bonusAnimDelay = 0.5f;
  public float bonusAnimTime = 0.6f;
  public Vector2 bonusScale = Vector2.one;
  public Vector2 bonusMove = Vector2.zero;
  public bool bonusMoveVertical = true;

  public void warmup() {
    prefabPool = new PrefabPool(fxParent);
    prefabPool.warmupPrefabPool(bonusPrefab, 4);
  }

  /// <summary>
  /// The animated flag is ignored here. The streak goes back to zero and the label shows a dash.
  /// </summary>
  public void reset(bool animated = false) {
    streak = 0;
    streakLabel.text = "-";
  }

  public void setStreak(int newStreak, bool animated = false) {
    this.streak = newStreak;
    // Zero and negative streaks both show a dash, the same as after reset. Positive streaks are
    // formatted with Formatter.commaSep.
    if (streak <= 0) {
      streakLabel.text = "-";
    } else {
      streakLabel.text = Formatter.commaSep(streak);
    }
  }

  public void spawnStreakScore(int bonusIndex, int score, System.Action<Vector3> onDone) {
    GameObject bonusObj = prefabPool.getInstance(bonusPrefab);
    if (bonusObj != null) {
      Text bonusText = bonusObj.GetComponent<Text>();
      if (bonusText != null) {
        bonusText.text = Formatter.commaSep(score);
      }
      SpriteRenderer bonusImg = bonusObj.GetComponent<SpriteRenderer>();

      // The index is clamped to the sprite array. For example, with 3 sprites, index 5 uses the
      // last sprite and index -1 uses the first.
      int i = Mathf.Clamp(bonusIndex, 0, bonusSprites.Length - 1);
      bonusImg.sprite = bonusSprites[i];

      Transform xform = bonusObj.transform;
      xform.SetAsLastSibling();
      // The popup starts at its pool parent's position, and SetAsLastSibling draws it above its
      // siblings.
      xform.position = xform.parent.position;

      Vector3 a, b;
      if (bonusMoveVertical) {
        // bonusMove.x and bonusMove.y are the start and end offsets along the chosen axis. For
        // example, (0, 50) on the vertical axis moves the popup from the parent's position to 50
        // units up.
        a = xform.position + Vector3.up * bonusMove.x;
        b = xform.position + Vector3.up * bonusMove.y;
      } else {
        a = xform.position + Vector3.right * bonusMove.x;
        b = xform.position + Vector3.right * bonusMove.y;
      }

      float colorFadeIn = 0.2f;
      float fadeOutTime = 0.3f;
      float fadeOutDelay = 0.5f;

      if (bonusImg != null) {
        StartCoroutine(
            Anims.color(bonusImg, Colors.white(0f), Colors.white(1f), colorFadeIn, 0f, Anims.Modes.EaseInOut, () => {
              StartCoroutine(Anims.color(bonusImg, Colors.white(1f), Colors.white(0f), fadeOutTime, fadeOutDelay,
                  Anims.Modes.EaseInOut, () => {}));
            }));
      }

      StartCoroutine(Anims.move(xform, a, b, bonusAnimTime, 0f, Anims.Modes.EaseOut, null));
      float scaleAnimTime = 1.0f;
      Anims.Modes scaleMode = Anims.Modes.Spring;
      // onDone fires bonusAnimDelay seconds after the scale tween finishes, not after the move.
      // The move takes bonusAnimTime, while the scale always takes 1 second.
      StartCoroutine(Anims.scale(xform, bonusScale.x, bonusScale.y, scaleAnimTime, 0f, scaleMode, () => {
        if (onDone != null) {
          StartCoroutine(Anims.delay(bonusAnimDelay, () => {
            onDone(bonusText.transform.position);
          }));
        }
      }));
    }
  }
}
