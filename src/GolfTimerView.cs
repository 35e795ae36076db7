/*
 * Extends the game timer view with golf bonus popups whose values end up in the score. Each
 * setScore call works out the delta from currentScore and spawns a pooled popup parented two
 * levels above this view. The popup is either a combo-sprite stack bonus or a GolfStreakBonusView
 * streak bonus. The call then stores the new score at once. When the popup's move finishes and a
 * further delay passes, the callback spawns the score delta effect at the popup's label and starts
 * collecting the delta. warmup adds streak prefabs to the base pool and must run before any popup
 * spawns.
 */
using UnityEngine;
using UnityEngine.UI;

public class GolfTimerView : GameTimerView {
  public float bonusDelayMin = 0f;
  public Sprite[] streakSpriteSubtext;
  public GameObject streakPrefab;
  public float bonusScaleTime = 1f;
  public Anims.Modes bonusScaleMode = Anims.Modes.Spring;
  public float bonusMoveTime = 1f;
  public Anims.Modes bonusMoveMode = Anims.Modes.EaseOut;
  public float bonusCenterRange = 0.3f;
  public Vector2 bonusMove = new Vector2(0f, 100f);
  public Vector2 streakMove = new Vector2(0f, -200f);

  public override void warmup() {
    base.warmup();
    prefabPool.warmupPrefabPool(streakPrefab, 3);
  }

  public void setScoreWithStackBonus(float newScore, Vector3 startPos, int bonusIndex, bool sideMove) {
    // Changes smaller than Mathf.Epsilon are ignored, so no popup spawns and currentScore stays as
    // it was.
    if (Mathf.Abs(currentScore - newScore) < Mathf.Epsilon) {
      return;
    }

    float delta = newScore - currentScore;
    spawnStackBonusEffect(delta, startPos, bonusIndex, sideMove, (pos) => {
      spawnScoreDeltaEffect(delta, pos, string.Empty);
      startCollecting(delta);
    });
    // currentScore is updated while the popup is still animating. A second call before onDone
    // therefore measures its delta from the new score: going 10 to 15 and then 15 to 20 gives two
    // +5 popups.
    currentScore = newScore;
  }

  public void spawnStackBonusEffect(float delta, Vector3 startPos, int bonusIndex, bool sideMove,
      System.Action<Vector3> onDone) {
    DeviceMonitor.highFPS();
    float delay = bonusDelayMin;
    lastInfoEffectTime = Time.timeSinceLevelLoad;

    GameObject go = prefabPool.getInstance(bonusAddPrefab);
    Transform xform = go.transform;
    // worldPositionStays is false, and scale and local position are reset, so a reused pooled
    // instance starts at the grandparent's origin at scale one.
    xform.SetParent(transform.parent.parent, false);
    xform.localScale = Vector3.one;
    xform.localPosition = Vector3.zero;

    Text txt = go.GetComponentInChildren<Text>();
    if (txt != null) {
      // The delta is rounded for display, so 12.6 shows as +13.
      string s = "+" + Mathf.RoundToInt(delta).ToString();
      txt.text = s;
      txt.color = ColorController.textPrimary();
    }

    Image img = go.GetComponentInChildren<Image>();
    int i = Mathf.Clamp(bonusIndex, 0, comboSprites.Length - 1);
    img.sprite = comboSprites[i];

    Vector3 src = startPos;
    // The popup moves down by bonusMove.y, and with sideMove it also shifts by bonusMove.x toward
    // x = 0. For example, startPos (2, 5) with bonusMove (1, 100) ends at (1, -95).
    Vector3 dest = startPos - (Vector3.up * bonusMove.y);
    if (sideMove) {
      if (src.x > 0) {
        dest.x -= bonusMove.x;
      } else {
        dest.x += bonusMove.x;
      }
    }

    float scaleMax = 1f;

    float fadeInTime = 0.25f;
    float fadeOutTime = 0.15f;
    float fadeOutDelay = 0.5f;

    StartCoroutine(Anims.fadeIn(txt, fadeInTime, delay, Anims.Modes.EaseInOut));
    StartCoroutine(Anims.scale(xform, 0f, scaleMax, bonusScaleTime, delay, bonusScaleMode));
    // Once the move ends, the text fades out and the popup scales down, both after fadeOutDelay.
    // onDone fires after that same delay with the text's position, and the object is deactivated
    // when its scale reaches 0.
    StartCoroutine(Anims.move(xform, src, dest, bonusMoveTime, delay, bonusMoveMode, () => {
      DeviceMonitor.highFPS();
      StartCoroutine(Anims.fadeOut(txt, fadeOutTime, fadeOutDelay, Anims.Modes.EaseInOut));

      if (onDone != null) {
        StartCoroutine(Anims.delay(fadeOutDelay, () => {
          onDone(txt.transform.position);
        }));
      }

      float scaleOutTime = 0.4f;
      StartCoroutine(Anims.scale(xform, scaleMax, 0f, scaleOutTime, fadeOutDelay, Anims.Modes.EaseIn, () => {
        go.Deactivate();
      }));
    }));
  }

  public void setScoreWithStreakBonus(float newScore, Vector3 startPos, int bonusIndex, float extraScale = 1f) {
    if (Mathf.Abs(currentScore - newScore) < Mathf.Epsilon) {
      return;
    }

    float delta = newScore - currentScore;
    spawnStreakBonusEffect(delta, startPos, bonusIndex, extraScale, (pos) => {
      spawnScoreDeltaEffect(delta, pos, string.Empty);
      startCollecting(delta);
    });
    currentScore = newScore;
  }

  public void spawnStreakBonusEffect(float delta, Vector3 startPos, int bonusIndex, float extraScale,
      System.Action<Vector3> onDone) {
    DeviceMonitor.highFPS();
    float delay = bonusDelayMin;
    lastInfoEffectTime = Time.timeSinceLevelLoad;

    GameObject go = prefabPool.getInstance(streakPrefab);
    Transform xform = go.transform;
    xform.SetParent(transform.parent.parent, false);
    xform.localScale = Vector3.one;
    xform.localPosition = Vector3.zero;

    string s = "+" + Mathf.RoundToInt(delta).ToString();
    int i = Mathf.Clamp(bonusIndex, 0, streakSprites.Length - 1);
    GolfStreakBonusView bonusView = go.GetComponent<GolfStreakBonusView>();
    // Both sprite arrays use the index clamped to streakSprites, so streakSpriteSubtext needs at
    // least as many entries as streakSprites.
    bonusView.show(s, streakSprites[i], streakSpriteSubtext[i]);

    // streakMove.x sets the start height above startPos, and streakMove.y is then added to that
    // start. With the defaults (0, -200), the popup starts at startPos and moves 200 units down.
    Vector3 src = startPos + (Vector3.up * streakMove.x);
    Vector3 dest = src + (Vector3.up * streakMove.y);
    // extraScale is the peak size, used both as the end of the spring-in and as the start of the
    // scale-out.
    float scaleMax = extraScale;

    float fadeInTime = 0.25f;
    float fadeOutTime = 0.15f;
    float fadeOutDelay = 0.5f;

    bonusView.fadeInLabel(fadeInTime, delay);
    StartCoroutine(Anims.scale(xform, 0f, scaleMax, bonusScaleTime, delay, bonusScaleMode));
    StartCoroutine(Anims.move(xform, src, dest, bonusMoveTime, delay, bonusMoveMode, () => {
      DeviceMonitor.highFPS();
      bonusView.fadeOutLabel(fadeOutTime, fadeOutDelay);

      if (onDone != null) {
        StartCoroutine(Anims.delay(fadeOutDelay, () => {
          onDone(bonusView.getLabelPosition());
        }));
      }

      float scaleOutTime = 0.4f;
      StartCoroutine(Anims.scale(xform, scaleMax, 0f, scaleOutTime, fadeOutDelay, Anims.Modes.EaseIn, () => {
        go.Deactivate();
      }));
    }));
  }
}
