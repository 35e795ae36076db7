/*
 * Fixed RGB palette as factory methods, each taking an alpha that defaults to 1 (opaque), plus an
 * extension that swaps the alpha of any Color.
 */
using UnityEngine;

/// <summary>
/// Named colours, each with an optional alpha.
/// </summary>
public static class Colors {
	// The same values as ColorTheme's defaults; no theme instance is reachable statically.
	public static float randomSat = .725f;
	public static float randomVal = .9f;

	/// <summary>
	/// Returns a new Color with c's red, green and blue and the given alpha:
	/// Colors.red().alpha(0.5f) gives (0.9, 0.2, 0.2, 0.5).
	/// </summary>
	public static Color alpha(this Color c, float a) {
		return new Color(c.r, c.g, c.b, a);
	}

	/// <summary>
	/// Channels are floats from 0 to 1, so black(0.4f) gives (0, 0, 0, 0.4).
	/// </summary>
	public static Color white(float a = 1f) { return new Color(1f, 1f, 1f, a); }
	public static Color black(float a = 1f) { return new Color(0f, 0f, 0f, a); }
	public static Color gray(float a = 1f) { return new Color(0.5f, 0.5f, 0.5f, a); }
	public static Color grayVeryLight(float a = 1f) { return new Color(0.9f, 0.9f, 0.9f, a); }
	public static Color green(float a = 1f) { return new Color(0.2f, 0.8f, 0.3f, a); }
	public static Color blue(float a = 1f) { return new Color(0.2f, 0.5f, 1f, a); }
	public static Color red(float a = 1f) { return new Color(0.9f, 0.2f, 0.2f, a); }
	public static Color redLt(float a = 1f) { return new Color(1f, 0.5f, 0.5f, a); }
	public static Color orange(float a = 1f) { return new Color(1f, 0.55f, 0.1f, a); }
	public static Color orangeLt(float a = 1f) { return new Color(1f, 0.75f, 0.45f, a); }
	public static Color yellowLt(float a = 1f) { return new Color(1f, 1f, 0.6f, a); }
}
