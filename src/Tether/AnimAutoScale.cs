using UnityEngine;

namespace Tether {
/// <summary>
/// Swings the local scale between animMin and animMax on a clock measured from play.
/// </summary>
public class AnimAutoScale : AnimAutoBase {
	public Vector3 animMin = Vector3.one;
	public Vector3 animMax = Vector3.one * 1.1f;

	void Update () {
		if (playing) {
			updateTime (animPeriod, animReflected);
			mTransform.localScale = updateVector (animPeriod, animMode, animReflected, animMin, animMax, animPeriodOffset);
		}
	}
}
}
