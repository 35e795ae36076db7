using UnityEngine;

/// <summary>
/// Keeps the frame rate high for a while when animations start (highFPS). There is no display
/// here, so it has no rate to change.
/// </summary>
public class DeviceMonitor : MonoBehaviour {
	public float updateDelay;
	public bool alwaysOn;

	public static void highFPS(int seconds = 1) {
	}
}
