using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CribbagePhaseTracker : MonoBehaviour
{
    //--PUB_REFS
    public CribbagePhaseTrackerStage[] stages;
    public GameObject helpParent;
    public GameObject[] stageHelp;
    public GameObject highlight;
    private Transform highlightTransform;
    private bool helpActive;
    private int helpIndex;
    //--STATE
    private Phase phase;
    //--STATE-MISC
    private bool isVisible;

    //--STATIC_SETTINGS
    public float moveTime = 0.3f;
    public float moveDelay = 0.2f;
    public Anims.Modes moveMode = Anims.Modes.EaseInOut;

    public enum Phase
    {
        Drawing = 0,
        Discard = 1,
        Playing = 2,
        CountHand = 3,
        CountCrib = 4
    }

    private bool firstPhase = true;

    void Awake()
    {
        highlightTransform = highlight.transform;
        Tools.setAlpha(highlight, 0);
        highlightTransform.position = stages[0].getPosition();
        helpParent.Deactivate();
    }

    public void hide(bool animated)
    {
        isVisible = false;
        if (animated)
        {
            StartCoroutine(Anims.fadeOut(highlight, 0.3f, 0, Anims.Modes.EaseInOut, null));
        }
        else
        {
            Tools.setAlpha(highlight, 0);
        }

    }

    public void show()
    {
        isVisible = true;
        StartCoroutine(Anims.fadeIn(highlight, 0.3f, 0, Anims.Modes.EaseInOut, null));
    }

    /// <summary>
    /// The first call always animates, even when the new phase equals the default phase (Drawing),
    /// so the first stage gets selected.
    /// </summary>
    public void setPhase(Phase newPhase)
    {
        // not visible, display the tracker (for first game of session)
        if (!isVisible)
        {
            show();
        }

        // if same as current and not the first phase, ignore
        if (!firstPhase && phase == newPhase) return;

        firstPhase = false;

        // The enum values double as indexes into stages and stageHelp, so both arrays need an
        // entry for each of the five phases.
        int lastIndex = (int)phase;
        int nextIndex = (int)newPhase;

        phase = newPhase;

        StartCoroutine(animatePhase(lastIndex, nextIndex));
    }

    /// <summary>
    /// The highlight slide and the deselect start at once; the new stage is selected only after
    /// moveDelay, so it lights up as the highlight nears it.
    /// </summary>
    IEnumerator animatePhase(int oldIndex, int newIndex)
    {
        // special deselect for start of first in session
        if (oldIndex >= 0)
        {
            stages[oldIndex].setSelected(false, false);
        }


        Vector3 pos1 = stages[oldIndex].getPosition();
        Vector3 pos2 = stages[newIndex].getPosition();
        StartCoroutine(Anims.move(highlightTransform, pos1, pos2, moveTime, 0, moveMode));

        yield return new WaitForSeconds(moveDelay);

        stages[newIndex].setSelected(true, false);
    }

    /// <summary>
    /// Calling again while open does nothing for the same phase; for another phase the old help
    /// fades out first and the new help is shown straight away.
    /// </summary>
    public void showHelp()
    {
        if (helpActive)
        {
            if (helpIndex == (int)phase) return;
            hideHelp();
        }
        helpActive = true;
        helpParent.Activate();
        int index = (int)phase;
        helpIndex = index;
        if (stageHelp[index] != null)
        {
            stageHelp[index].Activate();
            StartCoroutine(Anims.fadeIn(stageHelp[index], 0.3f, 0f, Anims.Modes.EaseInOut));
        }
    }

    /// <summary>
    /// When the shown phase has no help object, helpParent is left active.
    /// </summary>
    public void hideHelp()
    {
        helpActive = false;
        int index = helpIndex;
        if (stageHelp[index] != null)
        {
            StartCoroutine(Anims.fadeOut(stageHelp[index], 0.3f, 0, Anims.Modes.EaseInOut, () =>
            {
                if (helpActive && index == helpIndex) return;
                stageHelp[index].Deactivate();
                if (!helpActive) helpParent.Deactivate();
            }));
        }
    }
}
