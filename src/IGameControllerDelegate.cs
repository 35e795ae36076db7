/// <summary>
/// What a score summary asks of its game controller.
/// </summary>
public interface IGameControllerDelegate
{
	void saveGame();

	void startNewGame();
}
