/*
 * Keeps a row of page-indicator dots, one child object per page, in line with a page count, and
 * colors the dot for the current page. A dot's index is its position among the children that have
 * an Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageControl : MonoBehaviour
{
    public int      page;                                   // The page we're currently on.
    /// <summary>
    /// Starts at -1 so that the first setPageCount call with any count of zero or more builds the
    /// dots.
    /// </summary>
    public int      numPages = -1;

    public GameObject   pagePrefab;
    public Color        inactivePageColor;
    public Color        activePageColor;

    public void setPageCount(int newNumPages)
    {
        if (numPages == newNumPages)
            return;

        numPages = newNumPages;
        int childCount = transform.childCount;

        if (numPages > childCount)
        {
            for (int i = childCount; i < numPages; i++)
            {
                GameObject newPage = Instantiate(pagePrefab);
                // New dots are added as the last children, and the scale is reset because
                // reparenting keeps the world scale and not the prefab's local scale.
                newPage.transform.SetParent(transform);
                newPage.transform.localScale = Vector3.one;
            }
        }
        else if (numPages < transform.childCount)
        {
            // Removal starts from the first children. Destroy takes effect at the end of the
            // frame, so childCount does not drop right away.
            int numToRemove = childCount - numPages;
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
                numToRemove--;

                if (numToRemove <= 0)
                    break;
            }
        }
    }

    public void setPage(int newPage)
    {
        page = newPage;
        int curPage = 0;
        foreach (Transform child in transform)
        {
            Image cImage = child.gameObject.GetComponent<Image>();
            // Children without an Image are skipped and do not take up an index.
            if (cImage != null)
            {
                cImage.color = curPage == page ? activePageColor : inactivePageColor;
                curPage++;
            }
        }
    }
}
