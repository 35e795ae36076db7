// Stands in for Unity's Color, ColorUtility and Gradient: plain RGBA floats.
using System;

namespace UnityEngine {
	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92f, 0.016f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		public static Color Lerp(Color a, Color b, float t) {
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color HSVToRGB(float h, float s, float v) {
			h = (h - (float)Math.Floor(h)) * 6f;
			int i = (int)h % 6;
			float f = h - (float)Math.Floor(h);
			float p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
			switch (i) {
				case 0: return new Color(v, t, p);
				case 1: return new Color(q, v, p);
				case 2: return new Color(p, v, t);
				case 3: return new Color(p, q, v);
				case 4: return new Color(t, p, v);
				default: return new Color(v, p, q);
			}
		}
	}

	public static class ColorUtility {
		static int byteOf(float f) { return (int)Math.Round(Mathf.Clamp01(f) * 255f); }

		public static string ToHtmlStringRGB(Color c) { return byteOf(c.r).ToString("X2") + byteOf(c.g).ToString("X2") + byteOf(c.b).ToString("X2"); }
	}

	public struct GradientColorKey {
		public Color color;
		public float time;
	}

	public class Gradient {
		public GradientColorKey[] colorKeys = new GradientColorKey[0];

		// Linear between the keys (kept in time order, as Unity keeps them), held past the ends; no keys give white.
		public Color Evaluate(float time) {
			// Here the alpha comes from the colors of the color keys. Unity's Gradient takes alpha
			// from separate alpha keys, which this stub does not have.
			GradientColorKey[] keys = colorKeys;
			if (keys.Length == 0) return Color.white;
			if (time <= keys[0].time) return keys[0].color;
			for (int i = 1; i < keys.Length; i++) {
				if (time <= keys[i].time) {
					return Color.Lerp(keys[i - 1].color, keys[i].color, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
				}
			}
			return keys[keys.Length - 1].color;
		}
	}
}
