using UnityEngine;

/// <summary>
/// Canvas size and safe-area choice.
/// </summary>
public static class SmartCanvas {
	public static float width { get { return Screen.width; } }
	public static float height { get { return Screen.height; } }

	/// <summary>
	/// False: the host has no notch, so layouts take the non-safe-area offsets.
	/// </summary>
	public static bool useSafeArea() {
		return false;
	}
}
