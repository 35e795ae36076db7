/*
 * Lets the user drag content to scroll it and makes it settle on whole pages. The drag handlers
 * move the content with the pointer and track its speed. At the end of a drag, a slide distance is
 * worked out from that speed and used to choose a target page. setPage turns a page into a
 * position and starts a spring transition, which Update moves forward each frame. Update also
 * steps pages automatically when idle, refreshes pageWidth and passes the page under the content
 * to pageDelegate and PageControl. Dragging stops any transition that is running.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//
// Handles drag-scrolling with paging.
//
// This component should be attached to your scroll view.
//
public class PagedScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public RectTransform content;

    public bool scrollHorizontal = true;
    public bool scrollVertical = false;

    public bool clampHorizontal = false;
    public bool clampVertical = false;

    public float rectWidth;
    public float parentWidth;
    public float worldWidth;

    public Vector3 vectorSz;

    /// <summary>
    /// Rewritten every frame from this object's rect width, and used to map positions to page
    /// numbers.
    /// </summary>
    public float pageWidth;
    /// <summary>
    /// Pages run from 0 to maxPages - 1.
    /// </summary>
    public int maxPages = 5;
    private int curPage = 0;

    public PageControl pageControl;
    public IPagedScrollDelegate pageDelegate;

    private int dragFinger = -1;
    /// <summary>
    /// The content position minus the pointer position at drag start, so the content keeps the
    /// point where it was grabbed.
    /// </summary>
    private Vector2 dragOffset;
    private Vector3 dragVel;
    private Vector3 lastDragPos;
    private Vector2 targetPos;
    public bool dragging;
    public bool transActive = false;
    private float transTime;
    private float transTimeMax;
    private Vector3 transPosStart;
    private Vector3 transPosTgt;

    public Vector3 transVel;

    public float slideFriction = 500;
    public float springStiffness = 333;
    /// <summary>
    /// Negative, so multiplying it by the velocity gives a force against the motion.
    /// </summary>
    public float springDamping = -25;
    public float springRestVel = 1;

    //~ Auto transitioning.
    public float timeNow;
    /// <summary>
    /// Seconds between automatic page steps. A value of 0 or less turns auto-paging off.
    /// </summary>
    public float autoTime;
    /// <summary>
    /// True steps forward. It flips at either end, so the pages go back and forth.
    /// </summary>
    public bool autoDir = true;

    //~ Events
    //************************************************************************************************************************************

    Vector2 getLocalInputPos(Vector2 inputPos)
    {
        RectTransform parent = (RectTransform)transform.parent;

        Rect rect = parent.worldRect();
        Vector2 localCoordinate = new Vector2(rect.width / Screen.width, rect.height / Screen.height);

        // Subtracts half the parent's world size from the pointer, then scales by the ratio of the
        // parent's world size to the screen's pixel size.
        Vector2 pos = new Vector2(inputPos.x - (0.5f * rect.width), inputPos.y - (0.5f * rect.height));
        pos.x = pos.x * localCoordinate.x;
        pos.y = pos.y * localCoordinate.y;

        return pos;
    }

    Vector2 getDragInputPos()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.touches[i];

                // The finger that started the drag is used if it is still down, otherwise the
                // newest touch, and with no touches, the mouse.
                if (touch.fingerId == dragFinger)
                    return touch.position;
            }

            Touch lastTouch = Input.touches[Input.touchCount - 1];
            return lastTouch.position;
        }

        return Input.mousePosition;
    }


    void computeDragVel()
    {
        Vector3 delta = content.position - lastDragPos;
        lastDragPos = content.position;

        // Clamping the frame time stops very short frames from inflating the speed. For example,
        // 0.5 units moved in 0.005 s counts as 0.5/0.01667, or about 30 units/s, not 100.
        float timeStep = Mathf.Clamp(Time.deltaTime, 0.01667f, 0.5f);
        dragVel = new Vector3(scrollHorizontal ? delta.x / timeStep : 0, scrollVertical ? delta.y / timeStep : 0, 0);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (content == null)
            return;

        DeviceMonitor.highFPS();

        dragging = true;
        if (Input.touchCount > 0)
        {
            // The most recent touch is taken to be the one that began this drag.
            dragFinger = Input.touches[Input.touchCount - 1].fingerId;
        }

        Vector2 inputPos = getDragInputPos();
        Vector2 localPos = getLocalInputPos(inputPos);

        dragOffset = new Vector2(content.position.x - localPos.x, content.position.y - localPos.y);

        // Resets the baseline, so the first velocity reading counts only motion after the drag
        // began.
        lastDragPos = content.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (content == null)
            return;

        DeviceMonitor.highFPS();

        Vector2 inputPos = getDragInputPos();
        Vector2 localPos = getLocalInputPos(inputPos);

        Vector2 targetPos = localPos + dragOffset;
        moveContent(targetPos);

        computeDragVel();
        // Stops any running spring so it does not pull against the pointer.
        stopTransition();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        dropContent();
    }

    // Handlers.
    //************************************************************************************************************************************
    private void moveContent(Vector2 targetPos)
    {
        Rect rect = content.worldRect();

        // Clamping keeps the coordinate between minus the content's world width and 0.
        float newX = clampHorizontal ? Mathf.Clamp(targetPos.x, -rect.width, 0) : targetPos.x;
        float newY = clampVertical ? Mathf.Clamp(targetPos.y, -rect.height, 0) : targetPos.y;

        content.position = new Vector3(scrollHorizontal ? newX : content.position.x,
                                       scrollVertical ? newY : content.position.y,
                                       content.position.z);
    }

    private void dropContent()
    {
        Vector3 tgtPos = content.position;

        float dragSpeed = dragVel.magnitude;
        // This treats the content as slowing at a constant rate, so the slide covers half of speed
        // times time. With speed 1000 and friction 500 that is 2 s and 1000 units, capped at half
        // the screen width.
        float slideTime = dragSpeed / slideFriction;

        float slideDist = Mathf.Min(dragSpeed * 0.5f * slideTime, Screen.width * 0.5f);

        // Only x is moved forward. A zero x velocity goes to the subtracting branch.
        if (dragVel.x > 0)
        {
            tgtPos.x += slideDist;
        }
        else
        {
            tgtPos.x -= slideDist;
        }

        int destPage = getPageForPosition(tgtPos);

        setPage(destPage);
    }

    // Helpers.
    //************************************************************************************************************************************
    private int getPageForPosition(Vector3 pos)
    {
        Vector3 localPos = transform.InverseTransformPoint(pos);
        // Pages lie at negative x, so with pageWidth 800 a local x of -1300 gives 1.625, which
        // rounds to page 2 before clamping.
        int page = Mathf.RoundToInt(-localPos.x / pageWidth);
        return Mathf.Clamp(page, 0, maxPages - 1);
    }

    private Vector3 getPagePosition(int page)
    {
        Rect worldRect = transform.worldRect();
        int maxPage = maxPages;
        // With maxPages 0 this stays 0, so the clamp range is still valid.
        if (maxPage > 0) maxPage--;

        int finalPage = Mathf.Clamp(page, 0, maxPage);

        if (scrollHorizontal)
        {
            // The result is in the content parent's space, which beginTransition converts to world
            // space. Page 2 at width 800 gives (-1600, 0, 0).
            return new Vector3(finalPage * - pageWidth, 0, 0);
        }
        else if (scrollVertical)
        {
            return new Vector3(0, finalPage * -worldRect.height, 0);
        }

        return new Vector3(finalPage * -pageWidth, finalPage * -worldRect.height, 0);
    }

    private void updateScrollPage()
    {
        int page = getPageForPosition(content.position);
        if (curPage != page)
        {
            curPage = page;

            if (pageDelegate != null)
            {
                // The delegate is told only when the page under the content changes.
                pageDelegate.pageUpdated(curPage);
            }
        }

        // Checked separately, so the indicator catches up even if its page was set from elsewhere.
        if (pageControl != null && pageControl.page != curPage)
        {
            pageControl.setPage(curPage);
        }
    }

    // Transitions.
    //************************************************************************************************************************************
    private void beginTransition(Vector3 tgtPos, bool animated=true)
    {
        if (animated)
        {
            transActive = true;
            transTime = 0;
            transTimeMax = 0.25f;
            transPosStart = content.position;
            transPosTgt = content.parent.TransformPoint(tgtPos);
            // Starting the spring with the drag velocity carries the fling's momentum into the
            // settle.
            transVel = dragVel;
        }
        else
        {
            stopTransition();
            content.position = content.parent.TransformPoint(tgtPos);
        }
    }

    private void stopTransition()
    {
        transActive = false;
    }

    private void updateTimedTransition()
    {
        transTime += Time.deltaTime;
        // pct moves from 0 to 1 over transTimeMax. Once it reaches 1, the content lands exactly on
        // the target and the transition ends.
        float pct = Anims.getPct(transTime, transTimeMax, Anims.Modes.EaseOut);

        Vector3 pos;
        if (pct >= 1)
        {
            // Transition is over.
            transActive = false;
            pos = transPosTgt;
        }
        else
        {
            // Figure out where we are in the transition.
            pos = transPosStart + (pct * (transPosTgt - transPosStart));
        }

        content.position = pos;
    }

    private void updateSpringTransition()
    {
        Vector3 posOffset = transPosTgt - content.position;

        Vector3 springForce = (posOffset * springStiffness);
        Vector3 dampingForce = transVel * springDamping; 

        Vector3 accel = (springForce + dampingForce);
        // The velocity is updated before the position. With an offset of 100, stiffness 333 and dt
        // 0.016, the velocity becomes 532.8 and the content moves about 8.5 units.
        transVel += accel * Time.deltaTime;
        content.position += transVel * Time.deltaTime;

        // Once the speed falls below springRestVel, the content snaps onto the target so the
        // spring does not drift on forever.
        if (transVel.magnitude < springRestVel)
        {
            content.position = transPosTgt;
            transActive = false;
        }
    }

    private void updateTransition()
    {
        updateSpringTransition();
    }

    private void updatePageSize()
    {
        RectTransform rect = (RectTransform)transform;
        Rect r = rect.rect;
        // Read every frame so that page mapping follows changes in layout size.
        pageWidth = r.width;
    }

    void Start()
    {
        updatePageSize();

        if (pageControl != null)
        {
            pageControl.setPageCount(maxPages);
            pageControl.setPage(0);
        }
    }

    void Update()
    {
        // Check auto scrolling.
        bool timeCountingHappens = false;
        if (transActive)
        {
            updateTransition();
        }
        else if (!dragging && autoTime > 0)
        {
            // The timer runs only when nothing is dragging or moving, so any drag or transition
            // restarts the wait.
            timeCountingHappens = true;
        }

        if (timeCountingHappens)
        {
            timeNow += Time.deltaTime;
            if (timeNow > autoTime)
            {
                timeNow = 0;

                if (autoDir)
                {
                    // At an end, the step only flips direction, so turning around takes one extra
                    // interval. With 3 pages the order is 0, 1, 2, a pause, then 1, 0.
                    if (curPage >= maxPages - 1)
                    {
                        autoDir = false;
                    }
                    else
                    {
                        nextPage();
                    }
                }
                else
                {
                    if (curPage <= 0)
                    {
                        autoDir = true;
                    }
                    else
                    {
                        prevPage();
                    }
                }
            }
        }
        else
        {
            timeNow = 0;
        }

        updatePageSize();
        updateScrollPage();
    }
    
    // Public API.
    //************************************************************************************************************************************
    public void setPage(int page, bool animated=true)
    {
        Vector3 tgtPos = getPagePosition(page);
        beginTransition(tgtPos, animated);
    }

    public void nextPage(bool animated=true)
    {
        // curPage is the page under the content at the last Update. During a transition it can
        // still be the old page, so a second call may target the same page again.
        if (curPage < maxPages - 1)
            setPage(curPage + 1, animated);
    }

    public void prevPage(bool animated=true)
    {
        if (curPage > 0)
            setPage(curPage - 1, animated);
    }
}
