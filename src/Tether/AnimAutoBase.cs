/*
 * Shared timing for the auto-animations. Awake caches the transform and any rigidbodies, then
 * calls init for subclasses, and OnEnable plays or stops. Subclasses call updateLocalTime once per
 * frame, then getOffsetTime to get a position within the period that either runs forward and back
 * (reflected) or wraps. updateTime and updateVector work from time since play instead.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Tether {
public class AnimAutoBase : MonoBehaviour {
	protected Transform mTransform;
	protected Rigidbody mRB;
	protected Rigidbody2D mRB2D;
	
    public bool looping = true;
    public bool autoPlay = false;
	[Header("Time Controls")]
	public float animPeriod = 1f;
	public Anims.Modes animMode = Anims.Modes.Linear;
	public bool animReflected = true;

	/// <summary>
	/// Starts true, so animation runs even before play is called.
	/// </summary>
	protected bool playing = true;
	protected bool animReverse = false;

	protected float startTime;
	protected float localTime = 0;

	public float animPeriodOffset = 0f;
	public AnimationCurve animCurve;

	void Awake() {
		mTransform = transform;

		mRB = GetComponent<Rigidbody>();
		mRB2D = GetComponent<Rigidbody2D>();

		init ();
	}

	protected virtual void init() {}

    void OnEnable() {
        // Components that neither loop nor autoplay are stopped on enable until play is called.
        if (looping || autoPlay) {
            play();
        } else {
            stop();
        }
    }

    public virtual void play() {
        startTime = Time.timeSinceLevelLoad;

        playing = true;

        localTime = 0f;
        animReverse = false;
    }

    public virtual void stop() {
        playing = false;
    }

    protected float getTimeDelta() {
        return Time.timeSinceLevelLoad - startTime;
    }

    public virtual void updateLocalTime() {
        if (animReverse) {
            localTime -= Time.deltaTime;
            // Reaching zero on the way back either bounces forward again or, without looping, ends
            // playback.
            if (localTime <= 0f) {
                if (looping) {
                    localTime = -localTime;
                    animReverse = false;
                } else {
                    stop();
                }
            }
        } else {
            localTime += Time.deltaTime;
            if (localTime >= animPeriod) {
                if (animReflected) {
                    // Reflects the overshoot: with a period of 1, a time of 1.03 becomes 0.97
                    // running backward.
                    localTime = animPeriod - (localTime - animPeriod);
                    animReverse = true;
                } else if (!looping) {
                    stop();
                }
            }
        }
    }

    protected float getOffsetTime() {
		float adjustedTime = localTime;

        // The offset is a fraction of the period: a period of 2 and an offset of 0.25 give 0.5
        // seconds. A forward time of 1.8 then becomes 2.3, which is reflected to 1.7 or wrapped to
        // 0.3.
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

	protected virtual bool updateTime(float period, bool reflected) {
		// Returns true only while a non-looping animation is playing. It stops that animation once
		// one full cycle has passed since play, with the cycle doubled when reflected.
		if (playing && !looping) {
			float elapsed = getTimeDelta();
			float cycleTime = period * (reflected ? 2f : 1f);
			if (elapsed >= cycleTime) {
				stop();
			}
			return true;
		}
		return false;
	}
	
	protected Vector3 updateVector(float period, Anims.Modes mode, bool reflected, Vector3 minVec, Vector3 maxVec, float periodOffset = 0f) {
		float elapsedTime = Time.timeSinceLevelLoad - startTime;
		float adjustedTime = elapsedTime + periodOffset;
		// periodOffset here is in seconds and is added directly to the elapsed time.
		float remainder = (adjustedTime) % period;
		float pctSpin;
		if (reflected) {
			int cycles = (int)Mathf.Floor (adjustedTime / period);
			// Odd cycles run mirrored: with a period of 1, a time of 1.25 is cycle 1, so the
			// percent is taken at 0.75.
			if ((cycles & 1) == 1) {
				pctSpin = Anims.getPct(period - remainder, period, mode);
			} else {
				pctSpin = Anims.getPct(remainder, period, mode);
			}
		} else {
			pctSpin = Anims.getPct(remainder, period, mode);
		}
		return Vector3.LerpUnclamped (minVec, maxVec, pctSpin);
	}
}
}
