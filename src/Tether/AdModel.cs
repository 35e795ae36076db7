/*
 * Lazily created singleton that owns one banner control and one video control, forwards load, show
 * and release requests to them, and itself receives ad events as an IAdDisplayDelegate. Callers
 * register a display delegate through reset. Then adShown, adHidden and adFailed update adVisible,
 * run any pending video callback once, and pass the event on to that delegate. A games-started
 * counter decides when an interstitial video is due, and adShown clears it.
 */
using System;
using UnityEngine;

namespace Tether {
    public class AdModel : IAdDisplayDelegate {
        public static bool adsDisabled;

        /// <summary>
        /// Created on first access; init runs before Instance returns, so both controls already
        /// exist for callers.
        /// </summary>
        private static AdModel _instance = null;
        public static AdModel Instance {
            get {
                if (_instance == null) {
                    _instance = new AdModel();
                    _instance.init();
                }
                return _instance;
            }
        }

        // General
        public IAdDisplayDelegate displayDelegate;
        public AdBannerControl bannerControl;
        public AdVideoControl videoControl;
        public bool adVisible;
        public bool ready;
        /// <summary>
        /// Number of game starts after the counter is cleared that must pass before trackGameStart
        /// and shouldShowVideo return true.
        /// </summary>
        private int gamesUntilInterstitial = 3;
        private int gamesStarted;

        // Video
        private Action<bool> actionOnVideoDone;

        #region Interface methods

        // This is where implementations get setup
       private void init() {
            // Captures adsDisabled as it is when the singleton is first built; later changes to
            // adsDisabled don't update ready.
            ready = !adsDisabled;
            actionOnVideoDone = null;
            bannerControl = new AdBannerControlAdMob();
            videoControl = new AdVideoControlAdMob();
        }

        public void reset(IAdDisplayDelegate del) {
            // Called everytime we enter the menu screen
            displayDelegate = del;
        }

        /// <summary>
        /// Releases both controls and clears their delegates, but leaves this model's own
        /// displayDelegate set.
        /// </summary>
        public void releaseDelegate() {
            // Called when we navigate out of the menus, take down the ads...
            if (videoControl != null) {
                videoControl.release();
                videoControl.displayDelegate = null;
            }

            if (bannerControl != null) {
                bannerControl.release();
                bannerControl.displayDelegate = null;
            }
        }

        public void releaseVideo() {
            if (videoControl != null) {
                videoControl.release();
                videoControl.displayDelegate = null;
            }
        }

        /// <summary>
        /// Writes straight to videoControl, which init assigns.
        /// </summary>
        public void setVideoDelegate(IAdDisplayDelegate del) {
            videoControl.displayDelegate = del;
        }

        public void loadVideo() {
            if (videoControl != null) {
                videoControl.loadVideo();
            }
        }

        /// <summary>
        /// Storing onDone replaces any callback still pending from an earlier show; it fires on the
        /// next adHidden or adFailed.
        /// </summary>
        public void showVideo(Action<bool> onDone = null) {
            actionOnVideoDone = onDone;

            if (videoControl != null) {
                videoControl.showVideo();
            }
        }

        public void loadRewardVideo() {
            if (videoControl != null) {
                videoControl.loadReward();
            }
        }

        public void showRewardVideo(Action<bool> onDone = null) {
            actionOnVideoDone = onDone;

            if (videoControl != null) {
                videoControl.showReward();
            }
        }

        public void setBannerDelegate(IAdDisplayDelegate del) {
            bannerControl.displayDelegate = del;
        }

        public void showBanner() {
            if (bannerControl != null) {
                bannerControl.loadBanner();
            }
        }

        public void releaseBanner() {
            if (bannerControl != null) {
                bannerControl.release();
                bannerControl.displayDelegate = null;
            }
        }

        /// <summary>
        /// Counts a game start and reports whether an interstitial is due: after the count is
        /// zeroed, starts one to three return false and the fourth returns true, since 4 &gt; 3.
        /// </summary>
        public bool trackGameStart() {
            gamesStarted++;
            return gamesStarted > gamesUntilInterstitial;
        }

        /// <summary>
        /// Same test as trackGameStart without counting a game.
        /// </summary>
        public bool shouldShowVideo() {
            return gamesStarted > gamesUntilInterstitial;
        }

        #endregion

        #region Banner/Ad events from the coder classes

        /// <summary>
        /// Any shown ad, banner or video, zeroes the counter, so the next interstitial waits for
        /// four more game starts.
        /// </summary>
        public void adShown() {
            gamesStarted = 0;

            adVisible = true;
            if (displayDelegate != null) {
                displayDelegate.adShown();
            }
        }

        public void adHidden() {
            adVisible = false;

            // For video...
            if (actionOnVideoDone != null) {
                // True reports the ad was hidden rather than failed; clearing the callback after
                // one call keeps a later event from running it again.
                actionOnVideoDone(true);
                actionOnVideoDone = null;
            }

            if (displayDelegate != null) {
                displayDelegate.adHidden();
            }
        }

        public void adFailed() {
            adVisible = false;

            // For video...
            if (actionOnVideoDone != null) {
                // Same one-shot callback, with false to signal failure; it runs before the display
                // delegate hears of it.
                actionOnVideoDone(false);
                actionOnVideoDone = null;
            }

            if (displayDelegate != null) {
                displayDelegate.adFailed();
            }
        }

        #endregion
    }
}
