/*
 * Shows a running cribbage scoring tally for the hand or crib being counted, with one summary row
 * per score type. A caller first picks a mode (scoring or muggins, hand or crib), which switches
 * on the matching parent object and sets the color used in row markup. Each addScoreToSum call
 * then records a result and its points, updates the total label and rebuilds the rows from the
 * whole list. lastShownScore remembers one value per row, so a pooled spawn effect plays only on
 * rows whose value changed. reset clears the tally, and hide fades the view out and returns pooled
 * effects.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CribbageGameSession;

// holds the history of score changes
public class CribbageHandSummaryView : MonoBehaviour
{
    //###REFS_SCORING
    //--PUB_REFS
    public TMP_Text scoreLabel;
    public Transform formulaParent;
    /// <summary>
    /// buildScoreRows uses fixed slots 0 to 7: fifteens, pairs, three of a kind, four of a kind,
    /// runs, flush, nibs, nobs. The array needs eight entries for every type to be shown.
    /// </summary>
    public TMP_Text[] formulaRows;
    public TMP_Text instructionRow;
    //--PRIV_REFS
    public GameObject newRowPrefab;
    public GameObject mugginsRowPrefab;
    private PrefabPool prefabPool;
    //###TRACKERS
    private List<CribResult> shownResults = new List<CribResult>();
    private List<int> shownResultVals = new List<int>();

    private int runningScore = 0;
    //###MODES
    public GameObject parentMugginsHand;
    public GameObject parentMugginsCrib;
    public GameObject parentScoringCrib;
    public GameObject parentScoringHand;
    //###colors
    public Color activeColor = Colors.green(1);
    public Color mugginsColor = Colors.orangeLt(1);
    /// <summary>
    /// Only the four setMode methods assign this, so a mode should be chosen before scores are
    /// added, or rows get a color that no mode set.
    /// </summary>
    private Color currentColor;
    //###
    private int[] lastShownScore = new int[8];

    void Awake()
    {
        // One pooled instance of each effect prefab is warmed up in advance.
        prefabPool = new PrefabPool(transform);
        prefabPool.warmupPrefabPool(newRowPrefab, 1);
        prefabPool.warmupPrefabPool(mugginsRowPrefab, 1);
        foreach (var line in formulaRows)
        {
            line.gameObject.Deactivate();
        }
        instructionRow.gameObject.Deactivate();
        int len = lastShownScore.Length;
        for (int i = 0; i < len; i++)
        {
            lastShownScore[i] = 0;
        }
    }

    public int getScore()
    {
        return runningScore;
    }

    /// <summary>
    /// Counts every result added since reset, including repeats of the same type.
    /// </summary>
    public int getScoringCount()
    {
        return shownResults.Count;
    }

    /// <summary>
    /// Pooled effect instances are not returned here; hide does that.
    /// </summary>
    public void reset()
    {
        scoreLabel.text = string.Empty;
        shownResults.Clear();
        shownResultVals.Clear();
        runningScore = 0;
        parentMugginsHand.Deactivate();
        parentMugginsCrib.Deactivate();
        parentScoringCrib.Deactivate();
        parentScoringHand.Deactivate();
        int len = formulaRows.Length;
        for (int i = 0; i < len; i++)
        {
            formulaRows[i].gameObject.Deactivate();
        }
        len = lastShownScore.Length;
        for (int i = 0; i < len; i++)
        {
            lastShownScore[i] = 0;
        }
        instructionRow.gameObject.Deactivate();
    }


    public void hide()
    {
        // since there are modes that pull up the hand summary at the end of the hand, we need
        // a method to ensure these hidden
        StartCoroutine(Anims.fadeOut(gameObject, 0.3f, 0, Anims.Modes.EaseInOut, () =>
        {
            gameObject.Deactivate();
            // Alpha goes back to 1 after deactivation, so the view is not left faded the next time
            // it is activated.
            Tools.setAlpha(gameObject, 1.0f);
            prefabPool.deactivateAll(newRowPrefab);
            prefabPool.deactivateAll(mugginsRowPrefab);
        }));
    }

    /// <summary>
    /// Each mode method activates exactly one of the four parents. Scoring modes show the count
    /// prompt and use activeColor, while muggins modes hide the prompt and use mugginsColor. The
    /// prompt is also hidden by buildScoreRows once any result exists.
    /// </summary>
    public void setModeScoringHand()
    {
        parentMugginsHand.Deactivate();
        parentMugginsCrib.Deactivate();
        parentScoringCrib.Deactivate();
        parentScoringHand.Activate();
        instructionRow.gameObject.Activate();
        instructionRow.text = "<size=80%>Count your\n</size>HAND points";
        currentColor = activeColor;
        scoreLabel.color = currentColor;
    }

    public void setModeScoringCrib()
    {
        parentMugginsHand.Deactivate();
        parentMugginsCrib.Deactivate();
        parentScoringCrib.Activate();
        parentScoringHand.Deactivate();
        instructionRow.gameObject.Activate();
        instructionRow.text = "<size=80%>Count your\n</size>CRIB points";
        currentColor = activeColor;
        scoreLabel.color = currentColor;
    }

    public void setModeMugginsHand()
    {
        parentMugginsHand.Activate();
        parentMugginsCrib.Deactivate();
        parentScoringCrib.Deactivate();
        parentScoringHand.Deactivate();
        instructionRow.gameObject.Deactivate();
        currentColor = mugginsColor;
        scoreLabel.color = currentColor;
    }

    public void setModeMugginsCrib()
    {
        parentMugginsHand.Deactivate();
        parentMugginsCrib.Activate();
        parentScoringCrib.Deactivate();
        parentScoringHand.Deactivate();
        instructionRow.gameObject.Deactivate();
        currentColor = mugginsColor;
        scoreLabel.color = currentColor;
    }

    public void addScoreToSum(int delta, CribResult result, bool isMuggins = false)
    {
        // Example: with a running total of 4, a delta of 2 sets the label to "6". A negative delta
        // lowers the total.
        runningScore += delta;
        shownResults.Add(result);
        shownResultVals.Add(delta);
        scoreLabel.text = Formatter.commaSep(runningScore);
        buildScoreRows(isMuggins);
    }

    IEnumerator spawnEffectForRow(int rowIndex, bool isMuggins = false)
    {
        // Offsets the effect from the row's world position by half of sizeDelta.x. For a row at
        // x=100 with width 200, the effect lands at x=0, which is the left edge when the pivot is
        // centered and scale is one.
        yield return null;// needs to wait until the next frame for the rows to be calibrated on screen
        GameObject prefab = isMuggins ? mugginsRowPrefab : newRowPrefab;
        GameObject effect = prefabPool.getInstance(prefab);
        RectTransform rt = (RectTransform)formulaRows[rowIndex].transform;
        Vector3 pos = rt.position;
        pos.x -= rt.sizeDelta.x * 0.5f;
        effect.transform.position = pos;
    }

    /// <summary>
    /// Every row is recomputed from the full result list on each call. Rows are only activated
    /// here; they are deactivated only when the list is empty. Counted values wrap in a color tag
    /// built from currentColor.
    /// </summary>
    private void buildScoreRows(bool isMuggins)
    {
        int len = formulaRows.Length;
        int totalFoundSets = shownResults.Count;
        if (totalFoundSets <= 0)
        {
            for (int i = 0; i < len; i++)
            {
                formulaRows[i].gameObject.Deactivate();
            }
            return;
        }
        instructionRow.gameObject.Deactivate();
        string pre = "<color=#" + ColorUtility.ToHtmlStringRGB(currentColor) + ">";

        int found, score, count;

        if (countCribScores(CribScoreType.Crib15, out found, out score, out count))
        {
            var index = 0;
            var row = formulaRows[index];
            row.gameObject.Activate();

            // Fifteens compare found rather than score, so the effect fires when another fifteen
            // appears. Example: two fifteens worth 4 give "2 fifteens for 4", and a single one
            // gives "fifteen for 2".
            var needsUpdate = lastShownScore[index] != found;
            if (needsUpdate)
            {
                lastShownScore[index] = found;
                StartCoroutine(spawnEffectForRow(index, isMuggins));
            }

            if (found > 1)
            {
                row.text = pre + found + "</color> fifteens for " + pre + score;
            }
            else
            {
                row.text = "fifteen for " + pre + score;
            }
        }

        if (countCribScores(CribScoreType.CribPair, out found, out score, out count))
        {
            var row = formulaRows[1];
            row.gameObject.Activate();

            var index = 1;

            // Pairs also compare the found count.
            var needsUpdate = lastShownScore[index] != found;
            if (needsUpdate)
            {
                lastShownScore[index] = found;
                StartCoroutine(spawnEffectForRow(index, isMuggins));
            }

            if (found > 1)
            {
                row.text = pre + found + "</color> pairs for " + pre + score;
            }
            else
            {
                row.text = "pair for " + pre + score;
            }
        }

        if (countCribScores(CribScoreType.CribTrip, out found, out score, out count))
        {
            var index = 2;
            var row = formulaRows[index];
            row.gameObject.Activate();

            // Three of a kind, four of a kind, flush, nibs and nobs compare the summed score
            // instead of a count.
            var needsUpdate = lastShownScore[index] != score;
            if (needsUpdate)
            {
                lastShownScore[index] = score;
                StartCoroutine(spawnEffectForRow(index, isMuggins));
            }

            row.text = "3 of a kind for " + pre + score;
        }

        if (countCribScores(CribScoreType.CribQuad, out found, out score, out count))
        {
            var index = 3;
            var row = formulaRows[index];
            row.gameObject.Activate();

            var needsUpdate = lastShownScore[index] != score;
            if (needsUpdate)
            {
                lastShownScore[index] = score;
                StartCoroutine(spawnEffectForRow(index, isMuggins));
            }

            row.text = "4 of a kind for " + pre + score;
        }

        if (countCribScores(CribScoreType.CribRun, out found, out score, out count))
        {
            var index = 4;

            var row = formulaRows[index];
            row.gameObject.Activate();
            // Runs compare found. count is taken from the last matching run result, so two runs of
            // 3 for 6 read "2 runs of 3 for 6".
            var needsUpdate = lastShownScore[index] != found;
            if (needsUpdate)
            {
                lastShownScore[index] = found;
                StartCoroutine(spawnEffectForRow(index, isMuggins));
            }

            if (found > 1)
            {
                row.text = pre + found + "</color> runs of " + pre + count + "</color> for " + pre + score;
            }
            else
            {
                row.text = "run of " + pre + count + "</color> for " + pre + score;
            }
        }

        if (countCribScores(CribScoreType.CribFlush, out found, out score, out count))
        {
            var index = 5;
            var row = formulaRows[index];
            row.gameObject.Activate();

            var needsUpdate = lastShownScore[index] != score;
            if (needsUpdate)
            {
                lastShownScore[index] = score;
                StartCoroutine(spawnEffectForRow(index, isMuggins));
            }

            row.text = "flush for " + pre + score;
        }

        if (countCribScores(CribScoreType.CribNibs, out found, out score, out count))
        {
            var index = 6;
            var row = formulaRows[index];
            row.gameObject.Activate();

            var needsUpdate = lastShownScore[index] != score;
            if (needsUpdate)
            {
                lastShownScore[index] = score;
                StartCoroutine(spawnEffectForRow(index, isMuggins));
            }

            row.text = "nibs for " + pre + score;
        }

        if (countCribScores(CribScoreType.CribNobs, out found, out score, out count))
        {
            var index = 7;

            var row = formulaRows[index];
            row.gameObject.Activate();

            var needsUpdate = lastShownScore[index] != score;
            if (needsUpdate)
            {
                lastShownScore[index] = score;
                StartCoroutine(spawnEffectForRow(index, isMuggins));
            }

            row.text = "nobs for " + pre + score;
        }
    }

    /// <summary>
    /// Scans every shown result of the given type. found counts the matches, score sums their
    /// deltas, and count is overwritten by each match, so it keeps the last one's count. Example:
    /// [Crib15 +2, CribPair +2, Crib15 +2] with Crib15 gives found 2 and score 4. With no match it
    /// returns false and all outputs are 0.
    /// </summary>
    private bool countCribScores(CribScoreType type, out int found, out int score, out int count)
    {
        found = 0;
        score = 0;
        count = 0;
        for (int i = 0, len = shownResults.Count; i < len; i++)
        {
            if (shownResults[i].type == type)
            {
                found++;
                score += shownResultVals[i];
                count = shownResults[i].count;
            }
        }
        return found > 0;
    }

}
