/// <summary>
/// Layering requests passed to CardStack.requestReorder.
/// </summary>
public static class Depths {
	// The same value the other controllers pass for their drag stack: midway from BG and MODAL.
	public const int Dragging = 2;
}
