/// <summary>
/// Layering requests passed to CardStack.requestReorder.
/// </summary>
public static class Depths {
	// The depth the controllers give their drag stack: midway from BG and MODAL.
	public const int Dragging = 2;
}
