// Stands in for Unity's player loop, Time, coroutines and yield instructions. EngineHost is the stand-in's
// own hook (not a Unity type): the host and the tests call it to step frames, load scenes, register assets
// and reset, standing in for the Unity player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();
		// While above zero (a scene being built, a clone being made) objects get no Awake/OnEnable yet.
		internal static int suspend;
		internal static double now;
		static int frame;
		static string pendingScene;

		public static string ActiveSceneName { get; private set; }

		// One frame: a scene asked for by LoadScene is loaded first (Unity loads it at the end of the frame
		// that asked, so the caller finishes its frame), then Start, Update, coroutines, LateUpdate and the
		// destroys of the frame.
		public static void Step(float deltaTime) {
			if (pendingScene != null) {
				string name = pendingScene;
				pendingScene = null;
				loadScene(name);
			}
			flushDestroy();
			frame++;
			now += deltaTime;
			Time.deltaTime = deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.timeSinceLevelLoad += deltaTime;
			while (pendingStart.Count > 0) {
				MonoBehaviour[] starting = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in starting) {
					if (!mb.live || mb.started) continue;
					mb.started = true;
					send(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && mb.started) send(mb, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && ready(c)) Advance(c);
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && mb.started) send(mb, "LateUpdate");
			flushDestroy();
		}

		public static void SetApplicationPause(bool paused) {
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live) send(mb, "OnApplicationPause", paused);
		}

		// For Resources.LoadAll: the asset is found under its path and every folder above it.
		public static void RegisterAsset(Object asset, string resourcesPath) {
			assets.Add(new KeyValuePair<string, Object>(resourcesPath, asset));
		}

		// The builder makes the scene's objects; they get Awake/OnEnable once it returns, as a loaded
		// scene's objects do, so the builder can fill their fields first.
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static void LoadScene(string name) {
			if (!scenes.ContainsKey(name)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			pendingScene = name;
		}

		static void loadScene(string name) {
			foreach (Transform root in roots.ToArray())
				if (!root.gameObject.dontDestroy) DestroyNow(root.gameObject);
			ActiveSceneName = name;
			Time.timeSinceLevelLoad = 0f;
			suspend++;
			try {
				scenes[name]();
			} finally {
				suspend--;
			}
			foreach (Transform root in roots.ToArray()) Refresh(root.gameObject);
		}

		// Takes a root object (and its children) out of the scene, as a prefab asset: no messages, never
		// active in the hierarchy, not in RootObjects, kept across scene loads. Its clones are scene objects.
		public static void MakePrefab(GameObject root) {
			roots.Remove(root.transform);
			root.isAsset = true;
			prefabs.Add(root);
			Refresh(root);
		}

		// Forgets everything between tests: the objects, prefabs and registered assets count as destroyed
		// (no messages are sent), scenes, coroutines, time, input and the in-memory PlayerPrefs are cleared,
		// and Random gets a new seed.
		public static void Reset() {
			foreach (Transform root in roots) markDestroyed(root.gameObject);
			foreach (GameObject p in prefabs) markDestroyed(p);
			foreach (KeyValuePair<string, Object> a in assets) a.Value.destroyed = true;
			roots.Clear();
			prefabs.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			scenes.Clear();
			assets.Clear();
			suspend = 0;
			now = 0;
			frame = 0;
			pendingScene = null;
			ActiveSceneName = null;
			Time.deltaTime = Time.realtimeSinceStartup = Time.timeSinceLevelLoad = 0f;
			Random.InitState(Environment.TickCount);
			PlayerPrefs.forget();
			Input.mousePosition = Vector3.zero;
			Input.SetMouseButton(0, false);
		}

		public static IEnumerable<GameObject> RootObjects {
			get {
				foreach (Transform t in roots.ToArray()) yield return t.gameObject;
			}
		}

		// Components of type T (a class or an interface) in the scene, depth first in sibling order.
		public static List<T> FindAll<T>(bool includeInactive = false) {
			var found = new List<T>();
			foreach (Transform t in roots.ToArray()) t.gameObject.collect(found, includeInactive, false);
			return found;
		}

		// Brings the behaviours of go and its children in line with their active/enabled state.
		internal static void Refresh(GameObject go) {
			if (suspend > 0 || go.destroyed) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) RefreshOne(mb);
			foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
		}

		// Awake the first time the object is active; OnEnable / OnDisable as it starts or stops running;
		// Start is queued for the next frame step. Unity stops the coroutines of a deactivated object.
		internal static void RefreshOne(MonoBehaviour mb) {
			if (suspend > 0 || mb.destroyed) return;
			if (!mb.awoken && mb.gameObject.activeInHierarchy) {
				mb.awoken = true;
				send(mb, "Awake");
				if (mb.destroyed) return;
			}
			bool active = mb.gameObject.activeInHierarchy;
			bool run = active && mb.enabledFlag;
			if (run && !mb.live) {
				mb.live = true;
				send(mb, "OnEnable");
				if (!mb.started) pendingStart.Add(mb);
			} else if (!run && mb.live) {
				mb.live = false;
				send(mb, "OnDisable");
			}
			if (!active) StopCoroutines(mb);
		}

		static void flushDestroy() {
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		// OnDisable first, then the objects count as destroyed. Destroy is given GameObjects, DestroyImmediate a MonoBehaviour.
		internal static void DestroyNow(Object o) {
			if (!o) return;
			if (o is GameObject go) {
				notifyDestroy(go);
				if (go.destroyed) return;
				go.transform.siblingsRemove();
				markDestroyed(go);
			} else {
				var mb = (MonoBehaviour)o;
				notifyOne(mb);
				mb.gameObject.components.Remove(mb);
				behaviours.Remove(mb);
				mb.destroyed = true;
			}
		}

		static void notifyDestroy(GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) notifyOne(mb);
			foreach (Transform child in go.transform.children.ToArray()) notifyDestroy(child.gameObject);
		}

		static void notifyOne(MonoBehaviour mb) {
			StopCoroutines(mb);
			if (mb.live) {
				mb.live = false;
				send(mb, "OnDisable");
			}
		}

		static void markDestroyed(GameObject go) {
			go.destroyed = true;
			foreach (Component c in go.components) {
				c.destroyed = true;
				if (c is MonoBehaviour mb) {
					mb.live = false;
					behaviours.Remove(mb);
				}
			}
			foreach (Transform child in go.transform.children) markDestroyed(child.gameObject);
		}

		static readonly string[] messages = { "Awake", "OnEnable", "OnDisable", "Start", "Update", "LateUpdate", "OnApplicationPause" };
		static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();

		// Messages are found by name on the behaviour's own classes, public or not, the most derived first.
		static void send(MonoBehaviour mb, string message, object arg = null) {
			Type type = mb.GetType();
			if (!methodCache.TryGetValue(type, out MethodInfo[] methods)) {
				methods = new MethodInfo[messages.Length];
				for (int i = 0; i < messages.Length; i++) {
					Type[] args = messages[i] == "OnApplicationPause" ? new[] { typeof(bool) } : Type.EmptyTypes;
					for (Type t = type; methods[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
						methods[i] = t.GetMethod(messages[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
				}
				methodCache[type] = methods;
			}
			MethodInfo m = methods[Array.IndexOf(messages, message)];
			if (m == null) return;
			try {
				m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb) {
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)mb) c.done = true;
		}

		static bool ready(Coroutine c) {
			if (frame < c.notBeforeFrame || now < c.resumeAt) return false;
			if (c.wait is Coroutine other) return other.done;
			return true;
		}

		// Runs the routine on top of the stack until it yields something to wait for. A yielded IEnumerator
		// (a nested routine, a CustomYieldInstruction) runs inside; when it ends its caller goes on at once.
		// An exception is logged and ends the coroutine, as in Unity.
		internal static void Advance(Coroutine c) {
			while (true) {
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (c.done) return;
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) {
						c.done = true;
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) {
					c.stack.Push(nested);
					continue;
				}
				c.wait = y;
				c.notBeforeFrame = frame + 1;
				c.resumeAt = y is WaitForSeconds w ? now + w.seconds : 0;
				return;
			}
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)EngineHost.now; } }
		// Advanced by the stepped time, not the wall clock.
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int notBeforeFrame;
		internal double resumeAt;
		internal bool done;
	}

	// Waits in scaled time; the same object may be yielded again.
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Done at once: the only one is a web request, which fails at once.
	public class AsyncOperation : YieldInstruction { }

	// Yielded, it runs as a nested routine until keepWaiting is false.
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
}
