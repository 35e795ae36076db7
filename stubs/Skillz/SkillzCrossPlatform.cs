// Stands in for the Skillz SDK's SkillzCrossPlatform: a local match with no server, its scores printed, and its seeded Random.
using System;
using System.Collections;
using SkillzSDK;
using UnityEngine;

public static class SkillzCrossPlatform {
	// Host's hook: the rules the host was started with (none by default).
	public static Hashtable HostMatchRules = new Hashtable();
	// Host's hook: the seed of the match random (the clock unless the host gives one); each match
	// takes the next seed, so each deals its own cards.
	public static int HostRandomSeed = System.Environment.TickCount;

	static SkillzMatchDelegate matchDelegate;
	static bool matchInProgress;

	public static void LaunchSkillz(SkillzMatchDelegate skillzDelegate) {
		matchDelegate = skillzDelegate;
		matchInProgress = true;
		Random.rng = new System.Random(HostRandomSeed++);
		Console.WriteLine("Skillz: match begins");
		skillzDelegate.OnMatchWillBegin(new Match());
	}

	public static bool IsMatchInProgress() {
		return matchInProgress;
	}

	public static Hashtable GetMatchRules() {
		return HostMatchRules;
	}

	public static void AbortMatch() {
		Console.WriteLine("Skillz: match aborted");
		EndMatch();
	}

	public static void UpdatePlayersCurrentScore(int score) {
		Console.WriteLine("Skillz: current score " + score);
	}

	public static void UpdatePlayersCurrentScore(float score) {
		Console.WriteLine("Skillz: current score " + score);
	}

	public static void ReportFinalScore(int score) {
		Console.WriteLine("Skillz: final score " + score);
		EndMatch();
	}

	public static void ReportFinalScore(float score) {
		Console.WriteLine("Skillz: final score " + score);
		EndMatch();
	}

	// The match ends and the player goes back to Skillz, i.e. the delegate's OnSkillzWillExit.
	static void EndMatch() {
		matchInProgress = false;
		if (matchDelegate != null)
			matchDelegate.OnSkillzWillExit();
	}

	public static Player GetPlayer() {
		return new Player();
	}

	// Skillz's own sounds; there are none here.
	public static void setSFXVolume(float volume) {
	}

	public static void setSkillzMusicVolume(float volume) {
	}

	public static class Random {
		internal static System.Random rng = new System.Random(HostRandomSeed);

		public static float Value() {
			return (float)rng.NextDouble();
		}

		public static float Range(float min, float max) {
			return min + Value() * (max - min);
		}

		public static int Range(int min, int max) {
			return min + (int)(rng.NextDouble() * (max - min));
		}

		public static Vector3 InsideUnitSphere() {
			float x, y, z;
			do {
				x = Range(-1f, 1f); y = Range(-1f, 1f); z = Range(-1f, 1f);
			} while (x * x + y * y + z * z > 1f);
			return new Vector3(x, y, z);
		}

		public static Vector2 InsideUnitCircle() {
			float x, y;
			do {
				x = Range(-1f, 1f); y = Range(-1f, 1f);
			} while (x * x + y * y > 1f);
			return new Vector2(x, y);
		}

		public static Vector3 OnUnitSphere() {
			float x, y, z, d;
			do {
				x = Range(-1f, 1f); y = Range(-1f, 1f); z = Range(-1f, 1f);
				d = x * x + y * y + z * z;
			} while (d > 1f || d < 1e-6f);
			d = (float)Math.Sqrt(d);
			return new Vector3(x / d, y / d, z / d);
		}

		// Uniform over rotations (Shoemake's method).
		public static Quaternion RotationUniform() {
			double u = rng.NextDouble(), a = 2 * Math.PI * rng.NextDouble(), b = 2 * Math.PI * rng.NextDouble();
			double s = Math.Sqrt(1 - u), t = Math.Sqrt(u);
			return new Quaternion((float)(s * Math.Sin(a)), (float)(s * Math.Cos(a)), (float)(t * Math.Sin(b)), (float)(t * Math.Cos(b)));
		}

		public static Quaternion Rotation() {
			return RotationUniform();
		}
	}
}
