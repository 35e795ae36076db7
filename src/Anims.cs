using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coroutine tweens. Each one sets its start value at once (so a delayed tween shows its start
/// during the delay), waits the delay, steps every frame by Time.deltaTime, sets the end value
/// exactly and then calls done.
/// </summary>
public static class Anims {
	public enum Modes { Linear, EaseIn, EaseOut, EaseInOut, Spring, SpringLoose, SpringTight }
	public enum SlideDir { Left, Right }

	public static float getPct(float t, float dur, Modes mode = Modes.EaseInOut, AnimationCurve curve = null) {
		float p = dur > 0f ? Mathf.Clamp01(t / dur) : 1f;
		switch (mode) {
		case Modes.EaseIn: p = p * p; break;
		case Modes.EaseOut: p = 1f - (1f - p) * (1f - p); break;
		case Modes.EaseInOut: p = p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p); break;
		case Modes.Spring: p = spring(p, 4f, 3f); break;
		case Modes.SpringLoose: p = spring(p, 1.5f, 2f); break;
		case Modes.SpringTight: p = spring(p, 8f, 5f); break;
		}
		// An inspector curve without keys counts as no curve.
		return (curve != null && curve.keys.Length > 0) ? curve.Evaluate(p) : p;
	}

	// Damped sine that overshoots 1 and settles on it: 0 at p = 0, exactly 1 at p = 1.
	static float spring(float p, float damping, float halfWaves) {
		return 1f - (1f - p) * (float)Math.Exp(-damping * p) * Mathf.Cos(halfWaves * Mathf.PI * p);
	}

	public static IEnumerator delay(float time, Action done) {
		if (time > 0f) {
			yield return new WaitForSeconds(time);
		}
		done();
	}

	public static IEnumerator interp(float time, float delay, Modes mode, Action<float> step, Action done = null) {
		return run(time, delay, mode, step, null, done, null);
	}

	/// <summary>
	/// wait is called once with 0 before the delay, to put things in their start state.
	/// </summary>
	public static IEnumerator interp(float time, float delay, Modes mode, Action<float> step, Action<float> wait, Action done) {
		return run(time, delay, mode, step, wait, done, null);
	}

	static IEnumerator run(float time, float delay, Modes mode, Action<float> step, Action<float> wait, Action done, AnimationCurve curve) {
		if (wait != null) {
			wait(0f);
		}
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		for (float t = 0f; t < time; t += Time.deltaTime) {
			step(getPct(t, time, mode, curve));
			yield return null;
		}
		step(getPct(time, time, mode, curve));
		if (done != null) {
			done();
		}
	}

	// A tween from a start value: step is also the wait step, so the start shows during the delay.
	static IEnumerator from(float time, float delay, Modes mode, Action<float> step, Action done, AnimationCurve curve = null) {
		return run(time, delay, mode, step, step, done, curve);
	}

	// GameObjects and Graphics fade through Tools.setAlpha (the CanvasGroup, else the Graphic),
	// the same parts Tools.Hide hides. Activation is left to the callers.
	public static IEnumerator fadeIn(GameObject go, float time, float delay = 0f, Modes mode = Modes.EaseInOut, Action done = null) {
		return from(time, delay, mode, (p) => Tools.setAlpha(go, p), done);
	}

	public static IEnumerator fadeOut(GameObject go, float time, float delay = 0f, Modes mode = Modes.EaseInOut, Action done = null) {
		return from(time, delay, mode, (p) => Tools.setAlpha(go, 1f - p), done);
	}

	public static IEnumerator fadeOut(GameObject go, Action done) {
		return fadeOut(go, 0.3f, 0f, Modes.Linear, done);
	}

	public static IEnumerator fadeIn(Graphic g, float time, float delay = 0f, Modes mode = Modes.EaseInOut, Action done = null) {
		return from(time, delay, mode, (p) => Tools.setAlpha(g, p), done);
	}

	public static IEnumerator fadeIn(Graphic g, float time, float delay, Action done) {
		return fadeIn(g, time, delay, Modes.EaseInOut, done);
	}

	public static IEnumerator fadeOut(Graphic g, float time, float delay = 0f, Modes mode = Modes.EaseInOut, Action done = null) {
		return from(time, delay, mode, (p) => Tools.setAlpha(g, 1f - p), done);
	}

	public static IEnumerator fadeIn(AudioSource src, float volume, float time, float delay, Modes mode) {
		return from(time, delay, mode, (p) => src.volume = volume * p, null);
	}

	public static IEnumerator fadeOut(AudioSource src, float time, float delay, Modes mode, Action done) {
		float volume = src.volume;
		return from(time, delay, mode, (p) => src.volume = volume * (1f - p), done);
	}

	public static IEnumerator scale(Transform t, float a, float b, float time, float delay, Modes mode, Action done = null, AnimationCurve curve = null) {
		return from(time, delay, mode, (p) => t.localScale = Vector3.one * (a + (b - a) * p), done, curve);
	}

	public static IEnumerator scale2(Transform t, Vector2 a, Vector2 b, float time, float delay, Modes mode) {
		return from(time, delay, mode, (p) => t.localScale = new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, 1f), null);
	}

	public static IEnumerator move(Transform t, Vector3 a, Vector3 b, float time, float delay = 0f, Modes mode = Modes.EaseInOut, Action done = null) {
		return from(time, delay, mode, (p) => t.position = Vector3.LerpUnclamped(a, b, p), done);
	}

	public static IEnumerator localMove(Transform t, Vector3 a, Vector3 b, float time, float delay, Modes mode, Action done = null) {
		return from(time, delay, mode, (p) => t.localPosition = Vector3.LerpUnclamped(a, b, p), done);
	}

	public static IEnumerator rotate(Transform t, Vector3 a, Vector3 b, float time, float delay, Modes mode) {
		return from(time, delay, mode, (p) => t.eulerAngles = Vector3.LerpUnclamped(a, b, p), null);
	}

	public static IEnumerator color(Graphic g, Color to, float time, float delay, Modes mode, Action done = null) {
		return color(g, g.color, to, time, delay, mode, done);
	}

	public static IEnumerator color(Graphic g, Color a, Color b, float time, float delay, Modes mode, Action done = null) {
		return from(time, delay, mode, (p) => g.color = Color.Lerp(a, b, p), done);
	}

	public static IEnumerator color(SpriteRenderer r, Color a, Color b, float time, float delay, Modes mode, Action done) {
		return from(time, delay, mode, (p) => r.color = Color.Lerp(a, b, p), done);
	}

	/// <summary>
	/// Slides in from one screen width off to the given side, ending where the transform is now.
	/// </summary>
	public static IEnumerator slideIn(Transform t, SlideDir dir, float time, float delay = 0f, Modes mode = Modes.EaseOut) {
		Vector3 end = t.position;
		Vector3 start = end + Vector3.right * (dir == SlideDir.Left ? -Screen.width : Screen.width);
		return move(t, start, end, time, delay, mode);
	}

	/// <summary>
	/// A Graphic also fades in while it slides.
	/// </summary>
	public static IEnumerator slideIn(Graphic g, SlideDir dir, float time, float delay = 0f, Modes mode = Modes.EaseOut) {
		Transform t = g.transform;
		Vector3 end = t.position;
		Vector3 start = end + Vector3.right * (dir == SlideDir.Left ? -Screen.width : Screen.width);
		return from(time, delay, mode, (p) => {
			t.position = Vector3.LerpUnclamped(start, end, p);
			Tools.setAlpha(g, Mathf.Clamp01(p));
		}, null);
	}
}
