// Stands in for Unity UI's Graphic, Image and Text: they keep their values and draw nothing.

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic {
		public string text = "";
	}
}
