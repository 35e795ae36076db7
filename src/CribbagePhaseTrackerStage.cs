/*
 * Shows one stage marker of the phase tracker and switches it between a default and a selected
 * look. Awake applies the default color and scale. setSelected recolors the label and the optional
 * image at once, then animates the scale. getPosition caches the transform lazily, so it also
 * works before Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class CribbagePhaseTrackerStage : MonoBehaviour
{
    //--PUB_REFS
    public TMP_Text label;
    public Image image;  // optional, for situations with image and text
    private Transform mTransform;

    private bool selected;

    //--STATIC_SETTINGS

    public float animTime = 0.2f;
    public Anims.Modes animMode = Anims.Modes.EaseInOut;

    public Color colorDefault = Colors.white(0.5f);
    public float scaleDefault = 0.8f;
    public Color colorSelected = Colors.white(1);
    public float scaleSelected = 1f;


    void Awake()
    {
        mTransform = transform;
        selected = false;

        if (label != null)
        {
            label.color = colorDefault;
        }

        if (image != null)
        {
            image.color = colorDefault;
        }

        mTransform.localScale = Vector3.one * scaleDefault;
    }

    public Vector3 getPosition()
    {
        if (mTransform == null)
        {
            mTransform = transform;
        }

        return mTransform.position;
    }

    /// <summary>
    /// Repeat calls with the same state do nothing unless forced is true, which reapplies it. The
    /// scale animation starts from localScale.x, so a call made mid-animation continues from the
    /// current size, and scale is treated as uniform.
    /// </summary>
    public void setSelected(bool newSel, bool forced = false)
    {
        if (!forced && selected == newSel) return;

        selected = newSel;

        Color color;
        float scale;

        if (selected)
        {
            color = colorSelected;
            scale = scaleSelected;
        }
        else
        {
            color = colorDefault;
            scale = scaleDefault;
        }

        if (label != null)
        {
            label.color = color;
        }

        if (image != null)
        {
            image.color = color;
        }

        StartCoroutine(Anims.scale(mTransform, mTransform.localScale.x, scale, animTime, 0, animMode));
    }
}
