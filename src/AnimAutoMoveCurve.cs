/*
 * Moves the transform's local position between animMin and animMax along per-axis curves, using
 * the base class's reflected or looping time.
 */
using UnityEngine;

public class AnimAutoMoveCurve : Tether.AnimAutoBase {	
	public Vector3 animMin = Vector3.zero;
	public Vector3 animMax = Vector3.one;

    public AnimationCurve animCurveX;
    public AnimationCurve animCurveY;
    public AnimationCurve animCurveZ;

	void Update () {
		if (playing) {
			updateLocalTime();
			updateMove();
		}
	}

	void updateMove() {
		float adjustedTime = getOffsetTime();
		float movePct = Anims.getPct (adjustedTime, animPeriod, animMode, animCurveX);
		// Y and Z reuse the X percent when their curve is unset, so one curve can drive all three
		// axes.
		float movePctY = animCurveY == null ? movePct : Anims.getPct (adjustedTime, animPeriod, animMode, animCurveY);
		float movePctZ = animCurveZ == null ? movePct : Anims.getPct (adjustedTime, animPeriod, animMode, animCurveZ);
		// Unclamped, so curves that leave the 0 to 1 range push the position past the bounds.
		Vector3 updatePos = new Vector3 (Mathf.LerpUnclamped (animMin.x, animMax.x, movePct),
		                                 Mathf.LerpUnclamped (animMin.y, animMax.y, movePctY),
		                                 Mathf.LerpUnclamped (animMin.z, animMax.z, movePctZ));
		mTransform.localPosition = updatePos;
	}
}
