/*
 * Reveals one summary chip: show(true) activates it, fades it in, and spins and slides it from
 * moveStart to moveEnd together over moveTime. show(false) just makes it fully opaque, and hide
 * deactivates it.
 */
using UnityEngine;

public class PokerSummaryChipView : MonoBehaviour
{
    public GameObject chipParent; // chip enters from there
    public Vector3 moveStart = new Vector3(-100,0,0);
    public Vector3 moveEnd = new Vector3(0, 0, 0);
    public float moveTime = 1f;
    public Anims.Modes moveMode = Anims.Modes.EaseIn;

    /// <summary>
    /// The default start is three full turns (1080 degrees) about x, unwound to zero.
    /// </summary>
    public Vector3 rotStart = new Vector3(360*3, 0, 0);
    public Vector3 rotEnd = new Vector3(0, 0, 0);
    public Anims.Modes rotMode = Anims.Modes.Linear;

    public void show(bool animated)
    {
        chipParent.Activate();
        if (animated)
        {
            StartCoroutine(Anims.fadeIn(chipParent, 0.3f, 0f, Anims.Modes.EaseInOut, () =>
            {
                // A light impact fires once the fade-in completes.
                AudioModel.TriggerImpact(AudioModel.Impact.Light, 0f);
			}));
            StartCoroutine(Anims.rotate(chipParent.gameObject.transform, rotStart, rotEnd, moveTime, 0f, rotMode));
            StartCoroutine(Anims.localMove(chipParent.gameObject.transform, moveStart, moveEnd, moveTime, 0f, moveMode));
        }
        else
		{
			Tools.setAlpha(chipParent, 1.0f);
		}
    }

    public void hide()
    {
        chipParent.Deactivate();
    }
}
