/*
 * Cycles through toggleObjects, keeping only the one whose index matches the current animation
 * percent active. It keeps its own copy of the base animator's timing: time runs forward to
 * animPeriod, then back again if reflected, and it always loops.
 */
using UnityEngine;

public class AutoAnimObjectSwitcher : MonoBehaviour {
	public GameObject[] toggleObjects;
	
	public bool animReflected = true;

	public Anims.Modes animMode = Anims.Modes.Linear;
	public float animPeriod = 1f;
	public AnimationCurve animCurve;
	public float animPeriodOffset = 0f;

	private bool animReverse = false;
	private float localTime = 0;
	private int activeObject = -1;

	void Awake() {
		resetTime ();
	}

	void OnEnable() {
		resetTime ();
	}

	void resetTime() {
		localTime = 0f;
		animReverse = false;
	}

	void Update () {
		if (animReverse) {
			localTime -= Time.deltaTime;
			// Bounces off zero, so time that overshoots to -0.03 resumes forward at 0.03.
			if (localTime <= 0f) {
				localTime = -localTime;
				animReverse = false;
			}
		} else {
			localTime += Time.deltaTime;
			if (localTime >= animPeriod && animReflected) {
				localTime = animPeriod - (localTime - animPeriod);
				animReverse = true;
            }
        }

        float adjustedTime = getOffsetTime();
        float colorPct = Anims.getPct(adjustedTime, animPeriod, animMode, animCurve);

        // Example: with five objects and a percent of 0.6 this gives round(2.4) = 2.
        int maxId = Mathf.RoundToInt(colorPct * (toggleObjects.Length - 1));
        // Objects are toggled only when the index changes, not every frame.
        if (activeObject != maxId) {
            activeObject = maxId;

            for (int i = 0; i < toggleObjects.Length; i++)
            {
                if (maxId == i)
                {
                    if (toggleObjects[i] != null) {
                        toggleObjects[i].Activate();
                    }
                }
                else
                {
                    if (toggleObjects[i] != null) {
                        toggleObjects[i].Deactivate();
                    }
                }
            }
        }
	}

	float getOffsetTime() {
		float adjustedTime = localTime;
		// The offset is a fraction of the period, so a period of 2 and an offset of 0.25 shift
		// time by 0.5 seconds.
		float offsetTime = animPeriod * animPeriodOffset;

		if (animReverse) {
			adjustedTime -= offsetTime;
			if (adjustedTime <= 0) {
				adjustedTime = -adjustedTime;
			}
		} else {
			adjustedTime += offsetTime;
			if (adjustedTime >= animPeriod) {
				if (animReflected) {
					adjustedTime = animPeriod - (adjustedTime - animPeriod);
				} else {
					adjustedTime = adjustedTime % animPeriod;
				}
			}
		}

		return adjustedTime;
	}
}
