/// <summary>
/// Asked by the pause view to close it.
/// </summary>
public interface IPauseViewDelegate
{
	void hidePauseView();
}
