/*
 * Base banner-ad control whose load and release hooks do nothing here; AdModel assigns its
 * delegate and calls them.
 */
using UnityEngine;

namespace Tether {
    public class AdBannerControl {
        public enum Position {
            Default, Bottom, Top
        }
        public IAdDisplayDelegate displayDelegate;
        public Position defaultPosition = Position.Bottom;

        // Virtuals
        public virtual void loadBanner(Position pos = AdBannerControl.Position.Default) {}
        public virtual void release() {}
    }
}
