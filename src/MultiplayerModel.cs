using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerModel
{
	/// <summary>
	/// With Skillz, draws come from the Skillz random source shared within a match. Otherwise they
	/// come from UnityEngine.Random.
	/// </summary>
	public static class Random
	{
		public static bool Bool()
		{
			return Value() >= 0.5f;
		}

		public static int ValueInt()
		{
			if (AppModel.SkillzEnabled)
			{
				// Value() scaled to the int range; 0.5 gives about 1073741823.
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
			float f = Value();
			float f2 = (float)System.Math.PI * Value();
			float f3 = (float)System.Math.PI * 2f * Value();
			float x = f * Mathf.Cos(f3) * Mathf.Sin(f2);
			float y = f * Mathf.Sin(f3) * Mathf.Sin(f2);
			float z = f * Mathf.Cos(f2);
			return new Vector3(x, y, z);
		}

		public static Vector2 InsideUnitCircle()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.InsideUnitCircle();
			}
			float num = 1f;
			float num2 = Value() * 2f * (float)System.Math.PI;
			return new Vector2
			{
				x = num * Mathf.Cos(num2),
				y = num * Mathf.Sin(num2)
			};
		}

		public static Vector3 OnUnitSphere()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.OnUnitSphere();
			}
			// Draws a point in the unit disk, retrying while x²+y² > 1, then lifts it onto the
			// sphere.
			Vector3 vector = new Vector3();
			float num;
			do
			{
				vector.x = 2f * Value() - 1f;
				vector.y = 2f * Value() - 1f;
				num = Mathf.Pow(vector.x, 2f) + Mathf.Pow(vector.y, 2f);
			}
			while (num > 1f);
			float num2 = 2f * Mathf.Sqrt(1f - num);
			vector.x *= num2;
			vector.y *= num2;
			vector.z = 2f * num - 1f;
			return vector;
		}

		public static Quaternion RotationUniform()
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.RotationUniform();
			}
			float num = Value();
			float num2 = Value();
			float num3 = Value();
			// The squares of the four parts sum to (1-u) + u = 1, so the quaternion is unit
			// length.
			float num4 = Mathf.Sqrt(num);
			float num5 = Mathf.Sqrt(1f - num);
			float x = num5 * Mathf.Sin(Mathf.PI * 2f * num2);
			float y = num5 * Mathf.Cos(Mathf.PI * 2f * num2);
			float z = num4 * Mathf.Sin(Mathf.PI * 2f * num3);
			float w = num4 * Mathf.Cos(Mathf.PI * 2f * num3);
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
			float num = Value();
			// With min 2, max 6 and a draw of 0.25, the result is 3.
			return min + num * (max - min);
		}

		public static int Range(int min, int max)
		{
			if (AppModel.SkillzEnabled)
			{
				return SkillzCrossPlatform.Random.Range(min, max);
			}
			float num = Value();
			// Truncation keeps max out whenever the draw is below 1: min 0, max 10 and a draw of
			// 0.99 give 9.
			return min + (int)(num * (float)(max - min));
		}

		/// <summary>
		/// Seeded* calls read UnityEngine.Random whatever the Skillz setting, so one seed gives one
		/// sequence. This also reseeds the non-Skillz path above.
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
			float num = SeededValue();
			return min + num * (max - min);
		}

		public static int SeededRange(int min, int max)
		{
			float num = SeededValue();
			return min + (int)(num * (float)(max - min));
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
	/// Always returns a dictionary, empty without Skillz or rules; values are stored as strings.
	/// </summary>
	public static Dictionary<string, string> GetMatchRules()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		if (AppModel.SkillzEnabled)
		{
			Hashtable matchRules = SkillzCrossPlatform.GetMatchRules();
			if (matchRules != null)
			{
				foreach (string key in matchRules.Keys)
				{
					dictionary[key] = matchRules[key].ToString();
				}
			}
		}
		return dictionary;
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
