/*
 * Shows a single full-screen loading overlay with a text label and a spinning icon, and hides it
 * again. The static Show and Hide calls go through the one instance that Awake registers. Show
 * activates the object, makes it block input, records the time and can start entry animations.
 * Hide undoes this and returns how long the exit will take, so callers can wait for it. The
 * activated flag makes repeat calls do nothing, and slideHome lets a new Show put the panel back
 * if it arrives while a slide-out is still running.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenView : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, and the last instance to wake replaces any earlier one. Until then it is
    /// null, and Show and Hide do nothing.
    /// </summary>
    public static LoadingScreenView Instance;

    public float         spinSpeed = 180;      // Degrees per second.
    public float         entrySpeed = 0.25f;   // Time it takes to slide in.
    public float         exitSpeed = 0.25f;    // Time it takes to slide out.
    /// <summary>
    /// Hide compares this against the time since Show and delays the exit by whatever time remains.
    /// </summary>
    public float         minShowTime = 0.5f;   // Min. amount of time to show the loading spinner for once shown.
    public EntryStyle    entryStyle = EntryStyle.None;
    public EntryStyle    exitStyle = EntryStyle.Slide;

    public enum EntryStyle
    {
        Fade,
        Slide,
        None,
    }

    public CanvasGroup  canvasGroup;
    public Text         label;
    public Image        icon;

    private float       timeActivated;
    private bool        activated;
    /// <summary>
    /// Holds the panel's resting position while a slide-out is running, and is null otherwise.
    /// </summary>
    private Vector3?    slideHome;

    private void Awake()
    {
        Instance = this;

        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        // The overlay starts hidden and inactive, so Update does not spin the icon until Show
        // runs.
        gameObject.SetActive(false);

    }

    private void Start()
    {
    }

    public static void Show(string text, bool animated)
    {
        if (Instance != null)
            Instance.showInstance(text, animated);

    }

    /// <summary>
    /// Returns the seconds until the overlay is gone, or 0 when there is no instance or it was not
    /// showing.
    /// </summary>
    public static float Hide(bool animated = true)
    {
        if (Instance != null)
            return Instance.hideInstance(animated);
        return 0;
    }

    private void showInstance(string text, bool animated)
    {
        // A Show while the overlay is already up is ignored, and the label text is not replaced.
        if (activated)
            return;

        // Cancels any exit animation still pending from an earlier Hide.
        StopAllCoroutines();
        // A slide-out that was cut short left the panel off to the side, so it is snapped back to
        // the position saved before the slide began.
        if (slideHome.HasValue)
        {
            transform.position = slideHome.Value;
            slideHome = null;
        }

        gameObject.SetActive(true);
        Instance.label.text = text;
        canvasGroup.blocksRaycasts = true;
        activated = true;
        // Hide measures against the same clock, and the result is only used for the minimum
        // display time.
        timeActivated = Time.timeSinceLevelLoad;

        if (animated)
        {
            // When animated, the label always slides in, whatever entryStyle is set to.
            StartCoroutine(Anims.slideIn(label, Anims.SlideDir.Left, entrySpeed, 0, Anims.Modes.EaseInOut));

            switch (entryStyle)
            {
                case EntryStyle.Fade:
                    StartCoroutine(Anims.fadeIn(gameObject, entrySpeed, 0, Anims.Modes.EaseInOut));
                    break;
                case EntryStyle.Slide:
                    StartCoroutine(Anims.slideIn(transform, Anims.SlideDir.Right, entrySpeed, 0, Anims.Modes.EaseInOut));
                    break;
                default:
                    // Just show it right away.
                    canvasGroup.alpha = 1;
                    break;
            }
        }
        else
        {
            canvasGroup.alpha = 1;
        }
    }

    private float hideInstance(bool animated)
    {
        if (!activated)
            return 0;

        canvasGroup.blocksRaycasts = false;
        activated = false;

        float delay = 0;

        if (animated)
        {
            // Always take at least a little bit of time.
            float curTime = Time.timeSinceLevelLoad;
            // With minShowTime 0.5, a Hide 0.2 s after Show gives 0.3, so the exit waits 0.3 s. A
            // Hide 0.8 s after Show gives -0.3, which is clamped to no delay.
            float timeToShow = minShowTime - (curTime - timeActivated);
            delay = Mathf.Max(0, timeToShow);

            switch (exitStyle)
            {
                case EntryStyle.Fade:
                    StartCoroutine(Anims.fadeOut(gameObject, exitSpeed, delay, Anims.Modes.Linear, delegate ()
                    {
                        gameObject.SetActive(false);
                    }));
                    break;
                case EntryStyle.Slide:
                    Vector3 startPos = transform.position;
                    // Saved so that a Show arriving during the slide can restore the panel.
                    slideHome = startPos;
                    Vector3 endPos = startPos;
                    // The panel moves right by the width reported by worldRect.
                    endPos.x += transform.worldRect().width;
                    StartCoroutine(Anims.move(transform, startPos, endPos, exitSpeed, delay, Anims.Modes.EaseIn, delegate ()
                    {
                        // On completion, the panel is made transparent and returned to its start
                        // position before it is deactivated, so the next Show finds it in place.
                        canvasGroup.alpha = 0;
                        transform.position = startPos;
                        slideHome = null;
                        gameObject.SetActive(false);
                    }));
                    break;
                default:
                    // Just hide it right away.
                    canvasGroup.alpha = 0;
                    gameObject.SetActive(false);
                    break;
            }
        }
        else
        {
            canvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }

        // Every path that reaches here returns delay plus exitSpeed, so a non-animated Hide
        // reports exitSpeed. For example, a delay of 0.3 with exitSpeed 0.25 returns 0.55.
        return delay + exitSpeed;
    }

    private void updateIcon()
    {
        Vector3 eulerAngles = icon.transform.eulerAngles;
        // Frame-rate independent rotation: at 180 degrees per second and 60 fps, each frame adds 3
        // degrees.
        eulerAngles.z += Time.deltaTime * spinSpeed;
        icon.transform.eulerAngles = eulerAngles;
    }

    void Update()
    {
        // The icon spins whenever the overlay is at all visible, including partway through a fade.
        if (canvasGroup.alpha > 0)
        {
            updateIcon();
        }
    }
}
