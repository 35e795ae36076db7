/// <summary>
/// Told when the instructions view is closed.
/// </summary>
public interface IInstructionViewDelegate
{
	void instructionsDone();
}
