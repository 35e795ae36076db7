/// <summary>
/// Told when a paged scroll view settles on a page.
/// </summary>
public interface IPagedScrollDelegate
{
	void pageUpdated(int page);
}
