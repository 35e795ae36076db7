using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The start: does the Unity player's part. It registers the build config asset and the scenes,
/// loads the config's home scene, steps frames at a fixed rate and runs commands, one a line:
/// tap, drag, press, wait, pause, resume, show, quit.
/// </summary>
public static class HostApp {
	public const float FrameTime = 1f / 30f;
	/// <summary>Every command is followed by this much stepped time.</summary>
	public const float CommandTime = 0.5f;

	public static bool Quit { get; private set; }

	/// <summary>
	/// dotnet run --project host -- [game] [--rule Key=Value ...] [--noskillz] [--seed N]
	/// </summary>
	public static int Main(string[] args) {
		AppModel.GameConfig? config = null;
		bool skillz = true;
		int? seed = null;
		var rules = new Hashtable();
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--noskillz") {
				skillz = false;
			} else if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out int n)) {
				seed = SkillzCrossPlatform.HostRandomSeed = n;
				i++;
			} else if (args[i] == "--rule" && i + 1 < args.Length && args[i + 1].Contains('=')) {
				string[] kv = args[++i].Split('=', 2);
				rules[kv[0]] = kv[1];
			} else if (Enum.TryParse(args[i], true, out AppModel.GameConfig c)) {
				config = c;
			} else {
				Console.Error.WriteLine("usage: Host [game] [--rule Key=Value ...] [--noskillz] [--seed N]; games: " + string.Join(", ", Enum.GetNames(typeof(AppModel.GameConfig))));
				return 2;
			}
		}
		Start(config, skillz, rules, seed);
		string line;
		while (!Quit && (line = Console.In.ReadLine()) != null) {
			if (line.Trim().Length == 0) {
				continue;
			}
			Console.WriteLine("> " + line);
			Execute(line);
		}
		return 0;
	}

	/// <summary>
	/// A fresh start: the config asset as the build would have it (the asset's own ActiveConfig
	/// unless one is given; SkillzEnabled), the match rules for the Skillz stand-in, the screen in
	/// the build's orientation, the scenes, Random's seed if one is given, then the home scene and a
	/// second of frames. Returns what was printed meanwhile.
	/// </summary>
	public static string Start(AppModel.GameConfig? config = null, bool skillz = true, Hashtable rules = null, int? seed = null) {
		return capture(() => {
			EngineHost.Reset();
			if (seed.HasValue) {
				UnityEngine.Random.InitState(seed.Value);
			}
			Quit = false;
			var asset = ScriptableObject.CreateInstance<TetherBuildConfig>();
			asset.name = "TetherBuildConfig";
			if (config.HasValue) {
				asset.ActiveConfig = config.Value;
			}
			asset.SkillzEnabled = skillz;
			EngineHost.RegisterAsset(asset, "TetherBuildConfig");
			SkillzCrossPlatform.HostMatchRules = rules ?? new Hashtable();
			bool landscape = AppModel.OrientationLandscape(AppModel.ActiveConfig);
			Screen.width = landscape ? 1920 : 1080;
			Screen.height = landscape ? 1080 : 1920;
			Scenes.Register();
			SceneManager.LoadScene(AppModel.HomeScene);
			Wait(1f);
		});
	}

	public static void Wait(float seconds) {
		for (int i = 0; i < Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)); i++) {
			EngineHost.Step(FrameTime);
		}
	}

	/// <summary>Runs one command line, then steps CommandTime; returns what was printed.</summary>
	public static string Execute(string line) {
		return capture(() => {
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try {
				run(words[0], words.Skip(1).ToArray());
			} catch (Exception e) {
				Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException.ToString() : e.Message));
			}
		});
	}

	static void run(string command, string[] args) {
		switch (command) {
		case "tap":
			tap(Find(args[0]));
			break;
		case "drag":
			drag(Find(args[0]), Find(args[1]));
			break;
		case "press":
			press(args[0], args.Skip(1).ToArray());
			break;
		case "wait":
			Wait(float.Parse(args[0], CultureInfo.InvariantCulture));
			return;
		case "pause":
		case "resume":
			EngineHost.SetApplicationPause(command == "pause");
			break;
		case "show":
			Console.Write(Show());
			return;
		case "quit":
			Quit = true;
			return;
		default:
			Console.WriteLine("commands: tap <object>, drag <object> <object>, press <Component>.<method> [args], wait <seconds>, pause, resume, show, quit");
			return;
		}
		Wait(CommandTime);
	}

	/// <summary>
	/// An active object by name, by path ("a/b/c", the end of the path) or, for a card, by the name
	/// show prints ("QH", "10S"; a face-up card first).
	/// </summary>
	public static GameObject Find(string name) {
		var all = new List<GameObject>();
		foreach (GameObject root in EngineHost.RootObjects) {
			collect(root.transform, all);
		}
		GameObject found = all.FirstOrDefault(go => go.name == name || (name.Contains('/') && path(go.transform).EndsWith(name)));
		if (found != null) {
			return found;
		}
		PlayingCard card = EngineHost.FindAll<PlayingCard>().Where(c => c.model != null && CardName(c.model) == name).OrderBy(c => c.faceUp ? 0 : 1).FirstOrDefault();
		if (card == null) {
			throw new ArgumentException("no active object '" + name + "'");
		}
		return card.gameObject;
	}

	static void collect(Transform t, List<GameObject> all) {
		if (!t.gameObject.activeInHierarchy) {
			return;
		}
		all.Add(t.gameObject);
		foreach (Transform child in t) {
			collect(child, all);
		}
	}

	static string path(Transform t) {
		return t.parent == null ? t.name : path(t.parent) + "/" + t.name;
	}

	public static string CardName(Card card) {
		return card.ToString() + card.SuitString();
	}

	// Unity sends an event to the first object from the target up its parents that handles it.
	static void send<T>(GameObject go, Action<T> call) {
		for (Transform t = go.transform; t != null; t = t.parent) {
			List<T> handlers = t.GetComponentsInChildren<T>().Where(h => ((Component)(object)h).transform == t).ToList();
			if (handlers.Count > 0) {
				foreach (T h in handlers) {
					call(h);
				}
				return;
			}
		}
	}

	// What a pointer at the object hits: the object, or what is drawn over it (its last active
	// descendant that takes pointer events, e.g. the top card of a stack).
	static GameObject hit(GameObject go) {
		MonoBehaviour top = go.GetComponentsInChildren<MonoBehaviour>().LastOrDefault(m => m is IPointerDownHandler || m is IPointerClickHandler || m is IBeginDragHandler);
		return top != null ? top.gameObject : go;
	}

	static void tap(GameObject go) {
		go = hit(go);
		var data = new PointerEventData();
		Input.mousePosition = go.transform.position;
		Input.SetMouseButton(0, true);
		send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
		EngineHost.Step(FrameTime);
		Input.SetMouseButton(0, false);
		send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
	}

	// Press on the first object, begin the drag, move to the second object's position over a few
	// frames, end the drag there and release.
	static void drag(GameObject from, GameObject to) {
		from = hit(from);
		var data = new PointerEventData();
		Vector3 start = from.transform.position, end = to.transform.position;
		Input.mousePosition = start;
		Input.SetMouseButton(0, true);
		send<IPointerDownHandler>(from, h => h.OnPointerDown(data));
		send<IBeginDragHandler>(from, h => h.OnBeginDrag(data));
		for (int i = 1; i <= 5; i++) {
			EngineHost.Step(FrameTime);
			Input.mousePosition = Vector3.Lerp(start, end, i / 5f);
			send<IDragHandler>(from, h => h.OnDrag(data));
		}
		send<IEndDragHandler>(from, h => h.OnEndDrag(data));
		Input.SetMouseButton(0, false);
	}

	// What a button wired in the inspector calls: a public method of the first active component of
	// that type (or a type derived from it; else an inactive one, as a button may show a hidden
	// panel), with literal arguments.
	static void press(string target, string[] args) {
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		MonoBehaviour mb = EngineHost.FindAll<MonoBehaviour>(true).OrderBy(m => m.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault(m => isA(m.GetType(), typeName));
		if (mb == null) {
			throw new ArgumentException("no " + typeName);
		}
		MethodInfo method = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == methodName
			&& m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
		if (method == null) {
			throw new ArgumentException(typeName + " has no public " + methodName + " taking " + args.Length + " arguments");
		}
		ParameterInfo[] ps = method.GetParameters();
		object[] values = ps.Select((p, i) => i < args.Length ? literal(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		object result = method.Invoke(mb, values);
		if (method.ReturnType != typeof(void)) {
			Console.WriteLine("=> " + result);
		}
	}

	static bool isA(Type t, string name) {
		for (; t != null; t = t.BaseType) {
			if (t.Name == name) {
				return true;
			}
		}
		return false;
	}

	static object literal(string s, Type type) {
		if (type.IsEnum) {
			return Enum.Parse(type, s, true);
		}
		return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The active objects of the scene as an indented tree: each with its text and the cards of its
	/// CardStack (face-down cards in brackets). Plain objects (panels, buttons) without children are
	/// listed on their parent's line; cards show in their stacks; sounds and other bare components
	/// are left out.
	/// </summary>
	public static string Show() {
		var sb = new StringBuilder("scene " + EngineHost.ActiveSceneName + "\n");
		foreach (GameObject root in EngineHost.RootObjects) {
			if (worth(root.transform)) {
				show(root.transform, 0, sb);
			}
		}
		return sb.ToString();
	}

	static string describe(Transform t) {
		var s = new StringBuilder();
		string text = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<Text>()?.text;
		if (!string.IsNullOrEmpty(text)) {
			s.Append(" \"" + text.Replace("\n", " ") + "\"");
		}
		CardStack stack = t.GetComponent<CardStack>();
		if (stack != null) {
			s.Append(":" + string.Concat(stack.cards.Select(c => " " + (c.faceUp ? CardName(c.model) : "(" + CardName(c.model) + ")"))));
		}
		return s.ToString();
	}

	static bool plain(Transform t) {
		return t.GetComponentsInChildren<Component>(true).Count(c => c.transform == t) == 1 || t.GetComponent<Selectable>() != null;
	}

	static bool worth(Transform t) {
		return t.gameObject.activeInHierarchy && t.GetComponent<PlayingCard>() == null && t.GetComponent<AudioModel>() == null
			&& (plain(t) || describe(t).Length > 0 || t.Cast<Transform>().Any(worth));
	}

	static void show(Transform t, int depth, StringBuilder sb) {
		List<Transform> children = t.Cast<Transform>().Where(worth).ToList();
		List<Transform> leaves = children.Where(c => describe(c).Length == 0 && !c.Cast<Transform>().Any(worth)).ToList();
		sb.Append(new string(' ', depth * 2) + t.name + describe(t) + (leaves.Count > 0 ? " [" + string.Join(", ", leaves.Select(c => c.name)) + "]" : "") + "\n");
		foreach (Transform child in children.Except(leaves)) {
			show(child, depth + 1, sb);
		}
	}

	// Runs the action with standard output also copied into the returned string.
	static string capture(Action action) {
		TextWriter original = Console.Out;
		var copy = new StringWriter();
		Console.SetOut(new Tee(original, copy));
		try {
			action();
		} finally {
			Console.SetOut(original);
		}
		return copy.ToString();
	}

	class Tee : TextWriter {
		readonly TextWriter a, b;
		public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
		public override Encoding Encoding { get { return a.Encoding; } }
		public override void Write(char value) { a.Write(value); b.Write(value); }
		public override void Write(string value) { a.Write(value); b.Write(value); }
	}
}
