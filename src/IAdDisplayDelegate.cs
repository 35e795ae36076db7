/// <summary>
/// Told when an ad is shown, hidden or fails.
/// </summary>
public interface IAdDisplayDelegate
{
	void adShown();

	void adHidden();

	void adFailed();
}
