/// <summary>
/// Told which action sheet entry was chosen, or that the sheet was cancelled.
/// </summary>
public interface IActionSheetDelegate
{
	void actionSheetSelected(int index);

	void actionSheetCanceled();
}
