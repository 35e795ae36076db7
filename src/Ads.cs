/*
 * Decides when an interstitial ad may be shown by combining a count of started games with a
 * minimum time gap, and passes show, hide and failure events on to an IAdDisplayDelegate. One
 * lazily created instance holds this state. listenerEventShown resets both the game count and the
 * timer that trackGameStart and shouldShowInterstitial read. The banner methods return inactive
 * defaults.
 */
using UnityEngine;

public class Ads
{
    public static bool adsEnabled = true;

    /// <summary>
    /// Seconds, measured against Time.timeSinceLevelLoad, that must pass after the last shown
    /// interstitial.
    /// </summary>
    float minInterstitialTime = 30;
    float lastInterstitialTime;

    /// <summary>
    /// trackGameStart returns true once gamesStarted exceeds this value, which is from the fourth
    /// start after the last shown ad.
    /// </summary>
    int gamesUntilInterstitial = 3;
    int gamesStarted;

    static Ads instance;

    public bool adsReady;
    public bool adVisible;

    public IAdDisplayDelegate adDelegate;

    #region Construction

    Ads()
    {
        init();
    }

    public static Ads Instance
    {
        get
        {
            return instance != null ? instance : (instance = new Ads());
        }
    }

    #endregion

    #region Internal Administration

    void init()
    {
        // adsReady depends on adsEnabled as it was when the singleton was built; later changes to
        // adsEnabled don't affect it.
        if(!adsEnabled)
            return;
            
        adsReady = true;
    }

    #endregion

    #region External Functions

    public void reset()
    {
        lastInterstitialTime = 0;
    }

    public bool trackGameStart()
    {
        gamesStarted++;

        return gamesStarted > gamesUntilInterstitial;
    }

    #endregion

    #region Interstitial functions
    
    void listenerEventShown()
    {
        // Recording the show time and zeroing the game count restart both gates at once.
        lastInterstitialTime = Time.timeSinceLevelLoad;
        gamesStarted = 0;
        adVisible = true;

        if(adDelegate != null)
            adDelegate.adShown();
    }

    void listenerEventHide()
    {
        adVisible = false;
        if(adDelegate != null)
            adDelegate.adHidden();
    }

    void listenerEventClick()
    {

    }

    void listenerEventFailed()
    {
        adVisible = false;
        if(adDelegate != null)
            adDelegate.adFailed();
    }

    void listenerEventAvailable()
    {
    }
    
    void listenerEventFetchFailed()
    {
    }

    void listenerEventAudioStarting()
    {

    }

    void listenerEventAudioFinished()
    {

    }

    public void showInterstitial(IAdDisplayDelegate del)
    {
        adDelegate = del;
        // Stores the delegate and goes straight to the failure path, so adVisible ends false and
        // the delegate, if set, gets adFailed.
        listenerEventFailed();
    }

    public bool shouldShowInterstitial()
    {
        if(AppModel.SkillzEnabled)
            return false;

        // Time.timeSinceLevelLoad restarts at zero on a level load, so an older stored time would
        // block ads until the new level caught up with it.
        if(lastInterstitialTime > Time.timeSinceLevelLoad) // restarted...
            lastInterstitialTime = 0;

        // Example: last shown at 10 s and now 45 s gives 45 > 40, so true; at exactly 40 s it is
        // false.
        if (Time.timeSinceLevelLoad > (lastInterstitialTime + minInterstitialTime))
            return true;

        return false;
    }

    public void showTest()
    {
        // Runs the interstitial path with no delegate, so only adVisible changes.
        showInterstitial(null);
    }

    #endregion

    #region Banner functions

    public void showBanner(IAdDisplayDelegate del)
    {
    }

    public void releaseBanner()
    {
    }

    public float getBannerOffset()
    {
        return 0;
    }

    public bool isBannerActive()
    {
        return false;
    }

    #endregion
}
