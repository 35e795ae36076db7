// Stands in for TextMeshPro's TMP_Text: a Graphic that keeps its text and draws nothing.
using UnityEngine.UI;

namespace TMPro {
	public class TMP_Text : Graphic {
		public string text = "";
	}
}
