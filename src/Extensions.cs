using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension forms of common GameObject and Transform helpers.
/// </summary>
public static class Extensions {
	public static void Activate(this GameObject go) {
		go.SetActive(true);
	}

	public static void Deactivate(this GameObject go) {
		go.SetActive(false);
	}

	/// <summary>
	/// The world-space box around the RectTransform's corners, as CardStack.worldRect measures its
	/// cards.
	/// </summary>
	public static Rect worldRect(this Transform t) {
		Vector3[] corners = new Vector3[4];
		((RectTransform)t).GetWorldCorners(corners);
		return bounds(corners);
	}

	/// <summary>
	/// The same box in screen pixels, seen by the camera.
	/// </summary>
	public static Rect screenRect(this Transform t, Camera cam) {
		Vector3[] corners = new Vector3[4];
		((RectTransform)t).GetWorldCorners(corners);
		for (int i = 0; i < 4; i++) {
			corners[i] = cam.WorldToScreenPoint(corners[i]);
		}
		return bounds(corners);
	}

	static Rect bounds(Vector3[] corners) {
		float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
		foreach (Vector3 c in corners) {
			xMin = Mathf.Min(xMin, c.x);
			xMax = Mathf.Max(xMax, c.x);
			yMin = Mathf.Min(yMin, c.y);
			yMax = Mathf.Max(yMax, c.y);
		}
		return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
	}

	public static void Hide(this GameObject go) {
		Tools.Hide(go);
	}

	public static void Hide(this Graphic g) {
		Tools.Hide(g);
	}

	public static void setAlpha(this GameObject go, float alpha) {
		Tools.setAlpha(go, alpha);
	}
}
