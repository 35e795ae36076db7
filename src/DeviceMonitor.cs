using UnityEngine;

/// <summary>
/// Keeps the frame rate high for a while when animations start (highFPS). There is no display
/// here, so it only keeps the time until which the rate is to stay high.
/// </summary>
public class DeviceMonitor : MonoBehaviour {
	public float updateDelay = 0.2f;
	public bool alwaysOn = true;

	public static float highUntil;

	public static void highFPS(int seconds = 1) {
		highUntil = Mathf.Max(highUntil, Time.realtimeSinceStartup + seconds);
	}
}
