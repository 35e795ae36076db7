// Stands in for Unity UI's Selectable, Button and Slider: state only; a Button's click runs its onClick listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : MonoBehaviour {
		public bool interactable = true;
		public Graphic targetGraphic;

		// Interactable unless it or a CanvasGroup above it says otherwise.
		public bool IsInteractable() {
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent) {
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable) return false;
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler {
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData) {
			if (enabled && gameObject.activeInHierarchy && IsInteractable()) onClick.Invoke();
		}
	}

	public class Slider : Selectable {
		public float value;
	}
}
