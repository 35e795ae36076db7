// Stands in for Unity UI's GridLayoutGroup (places its children in cells) and AspectRatioFitter (no resizing).

namespace UnityEngine.UI {
	public class GridLayoutGroup : MonoBehaviour {
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing = Vector2.zero;

		// Unity lays out before each frame is drawn; here LateUpdate does it.
		// Active children fill the cells row by row from the top-left, as many to a row as the width holds,
		// each anchored at the top-left and sized to its cell, as Unity does.
		void LateUpdate() {
			Rect area = ((RectTransform)transform).rect;
			int cols = Mathf.Max(1, Mathf.FloorToInt((area.width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
			int n = 0;
			for (int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				if (!child.gameObject.activeSelf) continue;
				RectTransform crt = (RectTransform)child;
				crt.anchorMin = crt.anchorMax = new Vector2(0f, 1f);
				crt.sizeDelta = cellSize;
				float x = area.xMin + (n % cols) * (cellSize.x + spacing.x) + cellSize.x * crt.pivot.x;
				float y = area.yMax - (n / cols) * (cellSize.y + spacing.y) - cellSize.y * (1f - crt.pivot.y);
				child.localPosition = new Vector3(x, y, child.localPosition.z);
				n++;
			}
		}
	}

	public class AspectRatioFitter : MonoBehaviour {
	}
}
