/*
 * Adds inspector offsets to this RectTransform's edges once in Awake, using the IPhoneX pair when
 * SmartCanvas.useSafeArea returns true and the Android pair otherwise. The offsets add to the
 * existing ones, so calling adjustSizes again would apply them twice.
 */
using UnityEngine;

public class SmartResizer : MonoBehaviour {
    public Vector2 offsetMinIPhoneX = new Vector2(0, 0);
    public Vector2 offsetMaxIPhoneX = new Vector2(0, 0);
    public Vector2 offsetMinAndroid = new Vector2(0, 0);
    public Vector2 offsetMaxAndroid = new Vector2(0, 0);

    RectTransform mTransform;
    void Awake () {
        mTransform = (RectTransform)transform;
        adjustSizes();
    }

    void adjustSizes() {
        if (SmartCanvas.useSafeArea()) {
            mTransform.offsetMin = mTransform.offsetMin + offsetMinIPhoneX;
            mTransform.offsetMax = mTransform.offsetMax + offsetMaxIPhoneX;
        } else {
            mTransform.offsetMin = mTransform.offsetMin + offsetMinAndroid;
            mTransform.offsetMax = mTransform.offsetMax + offsetMaxAndroid;
        }
    }
}
