/*
 * Rotates the transform either at a constant spinSpeed or by oscillating its Euler angles between
 * animMin and animMax.
 */
using UnityEngine;

namespace Tether {
public class AnimAutoSpin : AnimAutoBase {
	public Vector3 animMin = Vector3.zero;
	public Vector3 animMax = Vector3.one * Mathf.PI;
	public Vector3 spinSpeed = Vector3.zero;
	
	private Vector3 startAngles;

    protected override void init() {
        base.init();
        // The angles captured at Awake are restored on every enable, so spins restart from the
        // same pose.
        startAngles = mTransform.localEulerAngles;
    }

    void OnEnable() {
        mTransform.localEulerAngles = startAngles;

        if (looping || autoPlay) {
            play();
        } else {
            stop();
        }
    }

    void Update () {
		if (playing) {
			// For a constant spin with a Rigidbody2D, only the z speed is applied to its rotation.
			if (spinSpeed.sqrMagnitude > Mathf.Epsilon) {
				updateTime (animPeriod, false);
				if (mRB2D != null) {
					mRB2D.rotation += spinSpeed.z * Time.deltaTime;
				} else {
					mTransform.localEulerAngles += spinSpeed * Time.deltaTime;
				}
			} else {
				// Here updateTime only stops a non-looping spin once its cycle has passed.
				updateTime (animPeriod, animReflected);
				mTransform.localEulerAngles = updateVector (animPeriod, animMode, animReflected, animMin, animMax, animPeriodOffset);
			}
		}
	}
}
}
