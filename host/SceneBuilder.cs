using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Makes scene objects in code as a scene file would hold them. A component's serialized fields
/// (Unity's rule: public, not static, const, readonly or [NonSerialized]) that are still empty get
/// new objects of the field's type, named after the field: GameObject and Transform fields a new
/// child, component fields a new child with that component (its own fields filled in turn),
/// Sprites and other assets a blank named placeholder, [Serializable] classes a new instance,
/// arrays and lists an empty one; a field of the type of an object being built above it points
/// back to that object. Values already set, numbers, strings and enums are kept. A field whose
/// name ends in "Prefab" gets a prefab. What the code cannot tell (array lengths, stack rules,
/// shared references) the scene sets itself.
/// </summary>
public static class SceneBuilder {
	const int MaxDepth = 6;

	/// <summary>
	/// "Type.field" of public fields that hold run-time state rather than inspector references;
	/// a scene leaves them empty.
	/// </summary>
	public static readonly HashSet<string> Unset = new HashSet<string> {
		"PlayingCard.parentStack", "PlayingCard.childStack", "PlayingCard.originStack",
	};

	/// <summary>"Type.field" of Transform fields that point to the object's own transform.</summary>
	public static readonly HashSet<string> Self = new HashSet<string> {
		"PlayingCard.mTransform", "CardStack.mTransform", "CardStack.cardTransform",
	};

	/// <summary>
	/// Components the code looks up beside another (what a [RequireComponent] would say), keyed by
	/// the type that needs it, or by "Type.field" for the object made for that field.
	/// </summary>
	public static readonly Dictionary<string, Type> Beside = new Dictionary<string, Type> {
		{ "InstructionsView", typeof(CanvasGroup) },
		{ "AlertDialog", typeof(CanvasGroup) },
		{ "ActionSheet", typeof(CanvasGroup) },
		{ "InstructionPage.button", typeof(CanvasGroup) },
		{ "PlayingCard.shadow", typeof(Image) },
		{ "PageControl.pagePrefab", typeof(Image) },
		{ "GameTimerView.infoPrefab", typeof(Text) },
		{ "GameTimerView.scoreAddPrefab", typeof(Text) },
		{ "GameTimerView.bonusAddPrefab", typeof(Text) },
		{ "GolfTimerView.streakPrefab", typeof(GolfStreakBonusView) },
	};

	/// <summary>A new object under parent (a root without one) with a T, its fields filled.</summary>
	public static T Make<T>(string name, Transform parent = null) where T : Component {
		T c = Add<T>(name, parent);
		Fill(c);
		return c;
	}

	/// <summary>A new object with a T and its fields not filled yet, so the scene can set some first.</summary>
	public static T Add<T>(string name, Transform parent = null) where T : Component {
		return (T)Add(typeof(T), name, parent);
	}

	static Component Add(Type type, string name, Transform parent) {
		var go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		Component c = go.AddComponent(type);
		if (Beside.TryGetValue(type.Name, out Type beside)) {
			go.AddComponent(beside);
		}
		return c;
	}

	/// <summary>count objects named name[0], name[1]… under parent.</summary>
	public static T[] Array<T>(string name, int count, Transform parent) where T : Component {
		var items = new T[count];
		for (int i = 0; i < count; i++) {
			items[i] = Make<T>(name + "[" + i + "]", parent);
		}
		return items;
	}

	public static GameObject[] Objects(string name, int count, Transform parent) {
		var items = new GameObject[count];
		for (int i = 0; i < count; i++) {
			items[i] = Child(name + "[" + i + "]", parent);
		}
		return items;
	}

	public static GameObject Child(string name, Transform parent) {
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>Takes the object out of the scene as a prefab asset.</summary>
	public static T Prefab<T>(T obj) where T : Object {
		GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
		go.transform.SetParent(null, false);
		EngineHost.MakePrefab(go);
		return obj;
	}

	public static Sprite Sprite(string name) {
		Sprite s = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		s.name = name;
		return s;
	}

	/// <summary>count placeholders named name[0], name[1]…</summary>
	public static Sprite[] Sprites(string name, int count) {
		var sprites = new Sprite[count];
		for (int i = 0; i < count; i++) {
			sprites[i] = Sprite(name + "[" + i + "]");
		}
		return sprites;
	}

	/// <summary>Stretches a RectTransform over its parent (or the screen).</summary>
	public static RectTransform Stretch(Component c) {
		var rt = (RectTransform)c.transform;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;
		return rt;
	}

	/// <summary>Fills the empty serialized fields of target (a component or a [Serializable] object).</summary>
	public static void Fill(Component target) {
		fill(target, target.transform, new List<Component> { target }, 0);
	}

	static void fill(object target, Transform owner, List<Component> chain, int depth) {
		for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || Unset.Contains(t.Name + "." + f.Name)) {
					continue;
				}
				object value = f.GetValue(target);
				if (value is Object o ? (bool)o : value != null) {
					continue;
				}
				object made = Self.Contains(t.Name + "." + f.Name) ? owner : make(f.FieldType, f.Name, owner, chain, depth);
				if (made is Object o2 && Beside.TryGetValue(t.Name + "." + f.Name, out Type beside)) {
					(o2 is Component c ? c.gameObject : (GameObject)o2).AddComponent(beside);
				}
				f.SetValue(target, made);
			}
		}
	}

	static object make(Type type, string name, Transform owner, List<Component> chain, int depth) {
		if (type.IsArray) {
			return System.Array.CreateInstance(type.GetElementType(), 0);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
			return Activator.CreateInstance(type);
		}
		if (!typeof(Object).IsAssignableFrom(type)) {
			if (!type.IsClass || type.IsAbstract || !type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "System") {
				return null;
			}
			object plain = Activator.CreateInstance(type, true);
			if (depth < MaxDepth) {
				fill(plain, owner, chain, depth + 1);
			}
			return plain;
		}
		// A field of a type being built above it points back to that object.
		if (typeof(MonoBehaviour).IsAssignableFrom(type)) {
			Component above = chain.FindLast(c => type.IsInstanceOfType(c));
			if (above != null) {
				return above;
			}
		}
		if (depth >= MaxDepth || type.IsAbstract) {
			return null;
		}
		Object made;
		if (type == typeof(GameObject)) {
			made = Child(name, owner);
		} else if (typeof(Transform).IsAssignableFrom(type)) {
			made = Child(name, owner).transform;
		} else if (typeof(Component).IsAssignableFrom(type)) {
			Component c = Add(type, name, owner);
			chain.Add(c);
			fill(c, c.transform, chain, depth + 1);
			chain.RemoveAt(chain.Count - 1);
			made = c;
		} else if (type == typeof(Sprite)) {
			made = Sprite(name);
		} else {
			made = (Object)Activator.CreateInstance(type, true);
		}
		made.name = name;
		if (name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase) || name.EndsWith("Perfab", StringComparison.OrdinalIgnoreCase)) {
			Prefab(made);
		}
		return made;
	}
}
