/*
 * Marks one node of a streak track with a label, a tick and a bonus image, and shows or hides the
 * bonus image with an optional scale animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class PokerStreakNode : MonoBehaviour {

    //	============================================================
    //	EDITOR PROPS

    public Text label;
    public Image tickImg;
    public Image bonusImg;
    public float scaleTime = 1;
    public Anims.Modes scaleMode = Anims.Modes.Spring;
    public float scaleOutTime = 0.5f;
    public Anims.Modes scaleOutMode = Anims.Modes.EaseIn;

    //	============================================================
    //	FUNCTIONS

    public void showBonus(bool animated) {
        // Does nothing if no bonus image is assigned. Unanimated, the image is activated and
        // its scale is reset to full size.
        if (this.bonusImg == null) return;
        this.bonusImg.gameObject.Activate();
        if (animated) {
            this.bonusImg.gameObject.Activate();
            // The animated path grows the image from zero to full size over scaleTime, using the
            // spring mode by default.
            StartCoroutine(Anims.scale(this.bonusImg.transform, 0, 1, this.scaleTime, 0, this.scaleMode));
        } else {
            this.bonusImg.transform.localScale = Vector3.one;
        }
    }

    public void hideBonus(bool animated) {
        if (this.bonusImg == null) return;
        if (animated) {
            // The object is activated first so the shrink is visible, and it is deactivated in the
            // completion callback once the scale reaches zero.
            this.bonusImg.gameObject.Activate();
            StartCoroutine(Anims.scale(this.bonusImg.transform, 1, 0, this.scaleOutTime, 0, this.scaleOutMode, delegate{
                this.bonusImg.gameObject.Deactivate();
            }));
        } else {
            this.bonusImg.gameObject.Deactivate();
        }
    }
}
