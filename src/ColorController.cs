using UnityEngine;

/// <summary>
/// Colours of the ColorTheme in the scene.
/// </summary>
public static class ColorController {
	public static Color textPrimary() {
		ColorTheme theme = Object.FindObjectOfType<ColorTheme>();
		// Without a theme in the scene, text is black.
		return theme != null ? theme.textPrimary : Colors.black();
	}
}
