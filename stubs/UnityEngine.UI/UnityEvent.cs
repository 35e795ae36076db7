// Stands in for Unity's UnityEvent and UnityAction (UnityEngine.Events): a list of listeners called in order.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke() {
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}
}
