/*
 * Names the two kinds of move an undo entry can describe: a single card or a whole stack.
 */
using UnityEngine;
using UnityEngine.UI;

public class UndoModel {
	
	#region Properties
	public enum Actions {
		MoveCard,
		MoveStack
	}
	#endregion

	#region Public Methods
	public UndoModel () {
	}
	#endregion

	#region Private Methods
	void saveAction() {
	}
	void clearAction() {
	}
	void getAction() {
	}
	#endregion
}
