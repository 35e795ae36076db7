/// <summary>
/// Told when the audio panel is shown or hidden.
/// </summary>
public interface IAudioPanelDelegate
{
	void audioPanelShown();

	void audioPanelHidden();
}
