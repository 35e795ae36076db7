using UnityEngine;

namespace Tether {
    /// <summary>
    /// Base video-ad control whose load, show, reward and release hooks are empty; AdModel drives
    /// them and sets their delegate.
    /// </summary>
    public class AdVideoControl {
        public IAdDisplayDelegate displayDelegate;

        // Virtuals
        public virtual void loadVideo() {}
        public virtual void showVideo() {}
        public virtual void loadReward() {}
        public virtual void showReward() {}
        public virtual void release() {}
    }
}
