// Stands in for Unity's Transform and RectTransform: a tree of local position / rotation / scale, world
// values composed through the parents, sibling order, and the RectTransform's anchors, pivot and size.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp;
		Quaternion lr = Quaternion.identity;
		Vector3 ls = Vector3.one;

		public virtual Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentT == null ? lr : parentT.rotation * lr; }
			set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 lossyScale {
			get {
				if (parentT == null) return ls;
				Vector3 p = parentT.lossyScale;
				return new Vector3(p.x * ls.x, p.y * ls.y, p.z * ls.z);
			}
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 q = localPosition + lr * new Vector3(ls.x * p.x, ls.y * p.y, ls.z * p.z);
			return parentT == null ? q : parentT.TransformPoint(q);
		}

		// A zero scale gives zero on that axis instead of an infinity.
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 q = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition);
			return new Vector3(div(q.x, ls.x), div(q.y, ls.y), div(q.z, ls.z));
		}

		static float div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }

		public void SetParent(Transform p) { SetParent(p, true); }

		// Keeping the world position turns the old world values into local values under the new parent.
		// Moving under an inactive parent (or out of one) sends OnDisable / OnEnable as in Unity.
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == parentT) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			siblings().Remove(this);
			attachTo(p);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
			EngineHost.Refresh(gameObject);
		}

		internal void attachTo(Transform p) {
			EngineHost.roots.Remove(this);
			parentT = p;
			siblings().Add(this);
		}

		internal void siblingsRemove() { siblings().Remove(this); }

		// A prefab root is outside the scene and has no siblings.
		List<Transform> siblings() {
			if (parentT != null) return parentT.children;
			return gameObject.isAsset ? new List<Transform>() : EngineHost.roots;
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index) {
			List<Transform> list = siblings();
			if (!list.Remove(this)) return;
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		// Walks a copy, so children may be destroyed or moved while iterating.
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		internal virtual void copyFrom(Transform src) {
			lp = src.lp;
			lr = src.lr;
			ls = src.ls;
		}
	}

	// Unity's rect model: the size is sizeDelta plus the anchors' share of the parent's size; the pivot sits
	// at anchoredPosition from the anchor reference point (the anchors interpolated by the pivot). A root
	// measures its anchors against a screen-sized rect centred on the origin.
	public class RectTransform : Transform {
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchoredPosition;

		Rect parentRect() {
			if (parentT is RectTransform p) return p.rect;
			return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
		}

		Vector2 anchorRef() {
			Rect p = parentRect();
			return new Vector2(p.xMin + p.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
				p.yMin + p.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
		}

		public override Vector3 localPosition {
			get {
				Vector2 r = anchorRef();
				return new Vector3(r.x + anchoredPosition.x, r.y + anchoredPosition.y, lp.z);
			}
			set {
				Vector2 r = anchorRef();
				anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
				lp.z = value.z;
			}
		}

		public Rect rect {
			get {
				Rect p = parentRect();
				float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * p.width;
				float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * p.height;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		public Vector2 offsetMin {
			get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
			set {
				Vector2 d = value - offsetMin;
				sizeDelta -= d;
				anchoredPosition += new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
			}
		}

		public Vector2 offsetMax {
			get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
			set {
				Vector2 d = value - offsetMax;
				sizeDelta += d;
				anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
			}
		}

		// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] corners) {
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}

		internal override void copyFrom(Transform src) {
			base.copyFrom(src);
			var r = (RectTransform)src;
			anchorMin = r.anchorMin;
			anchorMax = r.anchorMax;
			pivot = r.pivot;
			sizeDelta = r.sizeDelta;
			anchoredPosition = r.anchoredPosition;
		}
	}
}
