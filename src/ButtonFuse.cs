/*
 * Runs a countdown that is drawn as a foreground bar shrinking from the right. startFuse shows
 * both bars and loads time with timeMax plus a delay. Update then counts down while the timer is
 * flowing and not paused, and calls the stored callback when time reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonFuse : MonoBehaviour
{
    public float time;
    public float timeMax = 4;
    public float timeDelayDefault = 2;
    
    public bool timeFlowing;

    public bool timePaused;

    public Image fuseFG;
    public Image fuseBG;

    System.Action onDone;

    public void startFuse(float delay = 0, System.Action actionOnDone = null)
    {
        timeFlowing = true;
        
        if(delay > 0)
        {
            // With timeMax 4 and no delay, time becomes 6. The bar stays full, since time/timeMax
            // is clamped to 1, for 2 seconds and then drains over 4.
            time = timeMax + delay;
        }
        else
        {
            time = timeMax + timeDelayDefault;
        }
        onDone = actionOnDone;

        fuseFG.gameObject.SetActive(true);
        fuseBG.gameObject.SetActive(true);
        
        updateFuseGraphic(1);
    }
    public void stopFuse()
    {
        timeFlowing = false;
    }
    public void reset()
    {
        // Refills only once the bar has started draining, so any remaining delay is kept.
        if(time < timeMax)
        {
            time = timeMax;
        }
    }
    public void pause()
    {
        timePaused = true;
    }
    public void resume()
    {
        timePaused = false;
    }



    private void Awake()
    {
        // Both bars stay hidden until the first startFuse.
        fuseFG.gameObject.SetActive(false);
        fuseBG.gameObject.SetActive(false);
    }

    private void Update()
    {
        if(timeFlowing && !timePaused)
        {
            updateFuse();
        }
    }

    void updateFuse()
    {
        time -= Time.deltaTime;

        if(time <= 0)
        {
            // Clearing the flag stops further updates, so onDone fires once per start.
            timeFlowing = false;

            if(onDone != null)
            {
                onDone();
            }
        }

        updateFuseGraphic(Mathf.Clamp01( time / timeMax));
    }

    void updateFuseGraphic(float pct)
    {
        RectTransform rt = fuseFG.rectTransform;
        // The bar's right anchor is set to the fraction left, and the zero offset keeps its right
        // edge on that anchor.
        rt.anchorMax = new Vector2(pct, rt.anchorMax.y);
        rt.offsetMax =Vector2.zero;
    }

}
