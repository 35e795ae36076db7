/*
 * Video control subclass that overrides nothing, so its calls do nothing.
 */
using UnityEngine;

namespace Tether {
    public class AdVideoControlAdMob : AdVideoControl {

    }
}
