// Stands in for Unity's Object, GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject:
// the object tree with Unity's "a destroyed object equals null", Instantiate (clones a hierarchy and points
// references inside it to the clones) and Destroy (at the end of the frame). Messages and coroutines are run
// by EngineHost (CoreRuntime.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		static bool isNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y) {
			if (isNull(x) || isNull(y)) return isNull(x) && isNull(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Unity destroys at the end of the frame; EngineHost.Step does it after LateUpdate.
		public static void Destroy(Object obj) {
			EngineHost.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

		// A scene load keeps the root objects so marked; marking a child keeps nothing, as in Unity.
		public static void DontDestroyOnLoad(Object target) {
			((GameObject)target).dontDestroy = true;
		}

		// The first one on an active object, in the order of EngineHost.FindAll.
		public static T FindObjectOfType<T>() where T : Object {
			List<T> found = EngineHost.FindAll<T>();
			return found.Count > 0 ? found[0] : null;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			return (T)Clone(original, parent, true, position, rotation);
		}

		// The clone keeps the original's local position, rotation and scale (under the given parent, if any),
		// its active state and every component with its fields. References to objects inside the cloned
		// hierarchy point to their clones; those outside stay. Awake/OnEnable run once the clone is complete.
		static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
			GameObject clone;
			EngineHost.suspend++;
			try {
				clone = cloneTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) copyFields(pair.Key, pair.Value, map, 0);
				clone.name = source.name + "(Clone)";
				if (parent != null) clone.transform.SetParent(parent, false);
				if (placed) {
					clone.transform.position = position;
					clone.transform.rotation = rotation;
				}
			} finally {
				EngineHost.suspend--;
			}
			EngineHost.Refresh(clone);
			return map[original];
		}

		static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map) {
			var go = new GameObject(source.name);
			go.activeSelfFlag = source.activeSelfFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.copyFrom(source.transform);
			for (int i = 1; i < source.components.Count; i++) {
				Component c = go.attach(source.components[i].GetType());
				if (c is Behaviour b) b.enabledFlag = ((Behaviour)source.components[i]).enabledFlag;
				map[source.components[i]] = c;
			}
			foreach (Transform child in source.transform.children)
				cloneTree(child.gameObject, map).transform.attachTo(go.transform);
			return go;
		}

		// Copies the fields of every class in the chain below the engine's own base classes.
		static void copyFields(object from, object to, Dictionary<Object, Object> map, int depth) {
			for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					f.SetValue(to, copyValue(f.GetValue(from), map, depth));
				}
			}
		}

		// Objects are remapped; arrays and lists are new copies; Unity's serializable classes (marked
		// [Serializable], or the engine's own such as UnityEvent) are copied to a depth of 10, as Unity does;
		// anything else is shared.
		static object copyValue(object v, Dictionary<Object, Object> map, int depth) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (v is Array a && a.Rank == 1) {
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(copyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(copyValue(e, map, depth + 1));
				return nl;
			}
			if (t.IsValueType || v is string || v is Delegate || depth >= 10) return v;
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") || t.Assembly == typeof(Object).Assembly) {
				object n = RuntimeHelpers.GetUninitializedObject(t);
				copyFields(v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component {
		internal bool enabledFlag = true;

		// Turning a MonoBehaviour on or off sends OnEnable / OnDisable; its coroutines go on running.
		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb) EngineHost.RefreshOne(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, live, started;

		// Runs the routine at once up to its first yield, as Unity does. A routine cannot start on an
		// inactive object: Unity logs an error and returns null.
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this };
			c.stack.Push(routine);
			EngineHost.coroutines.Add(c);
			EngineHost.Advance(c);
			return c;
		}

		public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		readonly RectTransform rect;
		internal bool activeSelfFlag = true, dontDestroy, isAsset;

		public GameObject() : this("New Game Object") { }

		// Every object gets a RectTransform, so `transform as RectTransform` works for UI and others alike.
		public GameObject(string name) {
			this.name = name;
			rect = (RectTransform)attach(typeof(RectTransform));
			EngineHost.roots.Add(rect);
		}

		public Transform transform { get { return rect; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfFlag; } }

		// A prefab made with EngineHost.MakePrefab is outside the scene: never active in the hierarchy.
		public bool activeInHierarchy {
			get {
				Transform p = rect.parentT;
				return activeSelfFlag && (p != null ? p.gameObject.activeInHierarchy : !isAsset);
			}
		}

		public void SetActive(bool value) {
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			EngineHost.Refresh(this);
		}

		internal Component attach(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Components named by [RequireComponent] come first. Awake and OnEnable run at once when the
		// object is active; Start comes before its first Update.
		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = attach(type);
			if (c is MonoBehaviour mb) EngineHost.RefreshOne(mb);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// Depth first, this object first; inactive objects only when asked, as in Unity.
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			var found = new List<T>();
			collect(found, includeInactive, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var found = new List<T>();
			collect(found, includeInactive, false);
			return found.ToArray();
		}

		internal bool collect<T>(List<T> found, bool includeInactive, bool firstOnly) {
			if (includeInactive || activeInHierarchy) {
				foreach (Component c in components) {
					if (c is T t) {
						found.Add(t);
						if (firstOnly) return true;
					}
				}
			}
			foreach (Transform child in rect.children)
				if (child.gameObject.collect(found, includeInactive, firstOnly) && firstOnly) return true;
			return false;
		}
	}
}
