/*
 * Wraps SkillzCrossPlatform calls behind AppModel.SkillzEnabled: when it is set each call
 * forwards, and otherwise the random helpers fall back to UnityEngine.Random while match calls do
 * nothing or return false or empty results. GetPlayer is the one member that calls
 * SkillzCrossPlatform without checking the flag. The Seeded helpers always use UnityEngine.Random,
 * so after SetSeed they repeat the same sequence whatever the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerModel
{
	public static class Random
	{
		public static bool Bool()
		{
			return Value() >= 0.5f;
		}

		/// <summary>
		/// Scales a value from 0 to 1 to the int range, e.g. 0.5 gives 1073741823.
		/// </summary>
		public static int ValueInt()
		{
			if (AppModel.SkillzEnabled)
			{
				return (int)(Value() * 2.147483647E+09);
			}
			return UnityEngine.Random.Range(0, int.MaxValue);
		}

		public static float Value()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.Value();
			}
			return UnityEngine.Random.value;
		}

		public static Vector3 InsideUnitSphere()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.InsideUnitSphere();
			}
			// Picks a radius, a polar angle from 0 to π and an azimuth from 0 to 2π, then converts
			// those spherical coordinates to x, y and z.
			float radius = Value();
			float polarAngle = (float)System.Math.PI * Value();
			float azimuthAngle = (float)System.Math.PI * 2f * Value();
			float x = radius * Mathf.Cos(azimuthAngle) * Mathf.Sin(polarAngle);
			float y = radius * Mathf.Sin(azimuthAngle) * Mathf.Sin(polarAngle);
			float z = radius * Mathf.Cos(polarAngle);
			return new Vector3(x, y, z);
		}

		public static Vector2 InsideUnitCircle()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.InsideUnitCircle();
			}
			float radius = 1f;
			float angle = Value() * 2f * (float)System.Math.PI;
			return new Vector2
			{
				x = radius * Mathf.Cos(angle),
				y = radius * Mathf.Sin(angle)
			};
		}

		public static Vector3 OnUnitSphere()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.OnUnitSphere();
			}
			// Draws x and y from -1 to 1 until they fall inside the unit disk (s = x² + y² ≤ 1),
			// then maps them onto the sphere, e.g. x 0.6 and y 0 give s 0.36, scale 1.6 and the
			// point (0.96, 0, -0.28), whose length is 1.
			Vector3 point = new Vector3();
			float sqrRadius;
			do
			{
				point.x = 2f * Value() - 1f;
				point.y = 2f * Value() - 1f;
				sqrRadius = Mathf.Pow(point.x, 2f) + Mathf.Pow(point.y, 2f);
			}
			while (sqrRadius > 1f);
			float scale = 2f * Mathf.Sqrt(1f - sqrRadius);
			point.x *= scale;
			point.y *= scale;
			point.z = 2f * sqrRadius - 1f;
			return point;
		}

		public static Quaternion RotationUniform()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.RotationUniform();
			}
			// Builds a quaternion from three uniform draws; its squared length is (1 - u1) + u1 =
			// 1, so it is always a unit rotation.
			float u1 = Value();
			float u2 = Value();
			float u3 = Value();
			float sqrtU1 = Mathf.Sqrt(u1);
			float sqrtOneMinusU1 = Mathf.Sqrt(1f - u1);
			float x = sqrtOneMinusU1 * Mathf.Sin(Mathf.PI * 2f * u2);
			float y = sqrtOneMinusU1 * Mathf.Cos(Mathf.PI * 2f * u2);
			float z = sqrtU1 * Mathf.Sin(Mathf.PI * 2f * u3);
			float w = sqrtU1 * Mathf.Cos(Mathf.PI * 2f * u3);
			return new Quaternion(x, y, z, w);
		}

		public static Quaternion Rotation()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.Rotation();
			}
			return RotationUniform();
		}

		public static float Range(float min, float max)
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.Range(min, max);
			}
			float draw = Value();
			return min + draw * (max - min);
		}

		public static int Range(int min, int max)
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.Range(min, max);
			}
			// The cast truncates, e.g. Range(2, 5) with draw 0.5 gives 2 + (int)1.5 = 3.
			float draw = Value();
			return min + (int)(draw * (max - min));
		}

		/// <summary>
		/// Seeds only UnityEngine.Random, so it affects the Seeded helpers and the fallbacks used
		/// when the flag is off, not the SkillzCrossPlatform generator.
		/// </summary>
		public static void SetSeed(int seed)
		{
			UnityEngine.Random.InitState(seed);
		}

		public static bool SeededBool()
		{
			return SeededValue() >= 0.5f;
		}

		public static int SeededValueInt()
		{
			return UnityEngine.Random.Range(0, int.MaxValue);
		}

		public static float SeededValue()
		{
			return UnityEngine.Random.value;
		}

		public static float SeededRange(float min, float max)
		{
			float draw = SeededValue();
			return min + draw * (max - min);
		}

		public static int SeededRange(int min, int max)
		{
			float draw = SeededValue();
			return min + (int)(draw * (max - min));
		}
	}

	public static void Launch()
	{
		if (AppModel.SkillzEnabled)
		{
			SkillzCrossPlatform.LaunchSkillz(TetherSkillzDelegateCommon.instance);
		}
	}

	public static bool IsMatchInProgress()
	{
		if (AppModel.SkillzEnabled)
		{
			return SkillzCrossPlatform.IsMatchInProgress();
		}
		return false;
	}

	/// <summary>
	/// Returns a new dictionary on each call, empty when the flag is off or no rules come back;
	/// values are turned into strings, and each key must be a string because foreach casts it.
	/// </summary>
	public static Dictionary<string, string> GetMatchRules()
	{
		Dictionary<string, string> rules = new Dictionary<string, string>();
		if (AppModel.SkillzEnabled)
		{
			Hashtable matchRules = SkillzCrossPlatform.GetMatchRules();
			if (matchRules != null)
			{
				foreach (string key in matchRules.Keys)
				{
					rules[key] = matchRules[key].ToString();
				}
			}
		}
		return rules;
	}

	public static void AbortMatch()
	{
		if (AppModel.SkillzEnabled)
		{
			SkillzCrossPlatform.AbortMatch();
		}
	}

	public static void UpdatePlayersCurrentScore(int score)
	{
		if (AppModel.SkillzEnabled)
		{
			SkillzCrossPlatform.UpdatePlayersCurrentScore(score);
		}
	}

	public static void UpdatePlayersCurrentScore(float score)
	{
		if (AppModel.SkillzEnabled)
		{
			SkillzCrossPlatform.UpdatePlayersCurrentScore(score);
		}
	}

	public static void ReportScore(int score)
	{
		if (AppModel.SkillzEnabled)
		{
			SkillzCrossPlatform.ReportFinalScore(score);
		}
	}

	public static void ReportScore(float score)
	{
		if (AppModel.SkillzEnabled)
		{
			SkillzCrossPlatform.ReportFinalScore(score);
		}
	}

	public static SkillzSDK.Player GetPlayer()
	{
		return SkillzCrossPlatform.GetPlayer();
	}
}
