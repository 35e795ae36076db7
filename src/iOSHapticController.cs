using UnityEngine;

/// <summary>
/// Haptic impacts. The device is not here, so each impact is logged.
/// </summary>
public class iOSHapticController : MonoBehaviour {
	public static iOSHapticController instance;

	void Awake() {
		instance = this;
	}

	public void TriggerImpactLight() {
		Debug.Log("Haptic impact: Light");
	}

	public void TriggerImpactMedium() {
		Debug.Log("Haptic impact: Medium");
	}

	public void TriggerImpactHeavy() {
		Debug.Log("Haptic impact: Heavy");
	}
}
