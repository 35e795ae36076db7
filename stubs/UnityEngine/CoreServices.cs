// Stands in for Unity's static services (Random, PlayerPrefs, Debug, Application, Screen, Input, Resources,
// Social), the inspector attributes, UnityEngine.Serialization and UnityEngine.Analytics. Devices are inert:
// nothing is pressed, touched or sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static float value { get { return (float)rng.NextDouble(); } }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		// The upper bound is excluded; an empty range gives min.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	// Kept in a JSON file at FilePath (the stand-in's own; null keeps them in memory only), read on first
	// use and written on each change.
	public static class PlayerPrefs {
		public static string FilePath = "playerprefs.json";
		static Dictionary<string, int> ints;

		static Dictionary<string, int> data {
			get {
				if (ints == null)
					ints = FilePath != null && File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
						: new Dictionary<string, int>();
				return ints;
			}
		}

		static void save() {
			if (FilePath != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(ints));
		}

		internal static void forget() { ints = null; }

		public static int GetInt(string key, int defaultValue = 0) { return data.TryGetValue(key, out int v) ? v : defaultValue; }

		public static void SetInt(string key, int value) {
			data[key] = value;
			save();
		}

		public static void DeleteKey(string key) {
			if (data.Remove(key)) save();
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Console.WriteLine(string.Format(format, args)); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine(exception); }
		// Pauses the editor in Unity; a player goes on.
		public static void Break() { }
	}

	public static class Application {
		public static string persistentDataPath {
			get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-standin")).FullName; }
		}

		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
		public static void Quit() { Console.WriteLine("Application.Quit"); }
	}

	public enum RuntimePlatform { Android = 11 }

	// A portrait phone; the host may set another size.
	public static class Screen {
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	// No touches and no keys. The mouse position and button are the stand-in's own settable values, so the
	// host can place the pointer for a drag.
	public static class Input {
		static readonly bool[] buttons = new bool[3];

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static void SetMouseButton(int button, bool held) { buttons[button] = held; }
	}

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began }

	public enum KeyCode { Escape = 27, D = 100 }

	public static class Resources {
		public static T[] LoadAll<T>(string path) where T : Object {
			string folder = path.TrimEnd('/');
			return EngineHost.assets
				.Where(a => folder == "" || a.Key == folder || a.Key.StartsWith(folder + "/"))
				.Select(a => a.Value).OfType<T>().ToArray();
		}
	}

	public static class Social {
		public static ILocalUser localUser { get; } = new LocalUser();

		class LocalUser : ILocalUser {
			public bool authenticated { get { return false; } }
		}
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) { }
	}

	public class HideInInspector : Attribute { }

	public class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class CreateAssetMenuAttribute : Attribute {
		public string fileName { get; set; }
		public string menuName { get; set; }
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		bool authenticated { get; }
	}
}

// The project only names this namespace (in a using); one type makes it exist.
namespace UnityEngine.Serialization {
	public class FormerlySerializedAsAttribute : Attribute {
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

namespace UnityEngine.Analytics {
	// Prints the event instead of sending it.
	public static class Analytics {
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			Console.WriteLine("Analytics.CustomEvent " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
		}
	}
}
