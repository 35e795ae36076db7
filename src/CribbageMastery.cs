/*
 * Two Unity views for a cribbage game. The first fills an end-of-game summary from a
 * CribbageGameSession and then reveals it in a timed coroutine chain with sounds: showAnimated
 * sets the title and labels, hides the rows, and runs showSequence, which goes window, then
 * optional stats with a filling progress bar, then score rows, then buttons. The second shows an
 * animated hint the first time each game stage is entered, after a delay. Its showState and hide
 * share the activeState and showCanCancel fields to decide whether a pending hint is cancelled
 * outright or a visible one is faded out.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// Extends the shared summary view with cribbage rows: a bonus row, a stats window with pegging,
/// crib and muggins totals, and a progress bar whose highlight effect depends on the base score.
/// </summary>
public class CribbageScoreSummaryView : ScoreSummaryView
{
    [Sirenix.OdinInspector.FoldoutGroup("Refs")]
    public GameObject scoreWindow;
    [Sirenix.OdinInspector.TitleAttribute("End Game Bonuses")]
    [Sirenix.OdinInspector.FoldoutGroup("Refs")]
    public TMPro.TMP_Text bonusValue;
    [Sirenix.OdinInspector.FoldoutGroup("Refs")]
    public TMPro.TMP_Text bonusLabel;
    [Sirenix.OdinInspector.FoldoutGroup("Refs")]
    public GameObject bonusRow;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public GameObject statsWindow;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public GameObject statParentPeg;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public GameObject statParentCrib;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public GameObject statParentMugs;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public GameObject statParentProgress;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public TMPro.TMP_Text labelPegScore;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public TMPro.TMP_Text labelCribScore;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public TMPro.TMP_Text labelMugginsScore;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public TMPro.TMP_Text labelProgress;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public TMPro.TMP_Text labelProgressTitle;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public UnityEngine.UI.Image imageProgress;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public GameObject progressFx;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public int progressFxThreshold = 65;
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public Color colorNormal = Colors.white();
    [Sirenix.OdinInspector.FoldoutGroup("Stats Window")]
    public Color colorFire = Colors.orangeLt();
    /// <summary>
    /// Set by setLabels when the base score reaches progressFxThreshold. showStats reads it to turn
    /// on progressFx once the bar has filled.
    /// </summary>
    bool activeFire;
    /// <summary>
    /// Copied into the inherited animSpeed by showAnimated, so every fade and wait in this view
    /// scales from it.
    /// </summary>
    float customAnimSpeed = 0.25f;
    /// <summary>
    /// The fill the progress bar ends at, between 0 and 1, computed in setLabels and used by
    /// showStats.
    /// </summary>
    float progressMax = 1f;
    /// <summary>
    /// Resets the popup scale and hides every element that the show coroutines later fade in, so
    /// each fade starts from hidden. showAnimated calls it after setLabels, so the text is already
    /// set.
    /// </summary>
    protected override void hideRows()
    {
        base.hideRows();
        popupWindow.transform.localScale = Vector3.one;
        Tools.Hide(windowTitle);
        Tools.Hide(scoreWindow);
        Tools.Hide(statsWindow);
        Tools.Hide(statParentPeg);
        Tools.Hide(statParentCrib);
        Tools.Hide(statParentMugs);
        Tools.Hide(statParentProgress);
        Tools.Hide(bonusLabel);
        Tools.Hide(bonusValue);
    }
    /// <summary>
    /// Writes every summary label from the session and the passed scores, and prepares the progress
    /// state. Float session scores are rounded to whole numbers for display.
    /// </summary>
    void setLabels(CribbageGameSession game, int finalScore, int scoreFromTime, int highScore, int topScoreToday)
    {
        finalValue.text = Formatter.commaSep(finalScore);
        timeValue.text = Formatter.commaSep(scoreFromTime);
        bonusValue.text = Formatter.commaSep(Mathf.RoundToInt(game.scoreBonus));
        int baseScore = Mathf.RoundToInt(game.scoreBase);
        // Any muggins score hides the bonus row. Otherwise the label reads "Perfect game" when the
        // base score has reached MaxPegScore and "Strike bonus" below it.
        if (game.scoreMuggins > 0f)
        {
            bonusRow.Deactivate();
        }
        else
        {
            bonusRow.Activate();
            if (baseScore < CribbageGameSession.MaxPegScore)
            {
                bonusLabel.text = "Strike bonus";
            }
            else
            {
                bonusLabel.text = "Perfect game";
            }
        }
        // The displayed score is the base times the session multiplier, rounded. For example, base
        // 40.4 with multiplier 1.5 gives 60.6, shown as 61.
        scoreValue.text = Formatter.commaSep(Mathf.RoundToInt(game.scoreBase * game.getScoreMultiplier()));
        dayScoreValue.text = Formatter.commaSep(topScoreToday);
        highScoreValue.text = Formatter.commaSep(highScore);
        labelPegScore.text = Formatter.commaSep(Mathf.RoundToInt(game.scorePegging));
        labelCribScore.text = Formatter.commaSep(Mathf.RoundToInt(game.scoreHands));
        labelMugginsScore.text = Formatter.commaSep(Mathf.RoundToInt(game.scoreMuggins));
        labelProgress.text = Formatter.commaSep(baseScore);
        // The bar starts empty. showStats fills it toward progressMax.
        imageProgress.fillAmount = 0f;
        // Below zero gives 0 and above MaxPegScore gives 1. A base score of half MaxPegScore
        // leaves the bar half full.
        progressMax = Mathf.Clamp01((float)baseScore / CribbageGameSession.MaxPegScore);
        progressFx.Deactivate();
        // With the default threshold of 65, a base score of 64 keeps colorNormal and 65 switches
        // both progress labels to colorFire.
        activeFire = baseScore >= progressFxThreshold;
        Color newColor = activeFire ? colorFire : colorNormal;
        labelProgress.color = newColor;
        labelProgressTitle.color = newColor;
    }
    /// <summary>
    /// Fades the background in, then the title. Each yield waits for its fade to finish.
    /// </summary>
    public IEnumerator showWindow()
    {
        yield return Anims.fadeIn(background, animSpeed);
        yield return Anims.fadeIn(windowTitle, animSpeed);
    }
    /// <summary>
    /// Reveals the score rows one after another. For each row it plays a sound, fades the label and
    /// starts the value a third of animSpeed later, then waits 1.5 × animSpeed before the next row.
    /// </summary>
    public IEnumerator showScores(bool newToday, bool newHigh)
    {
        yield return Anims.fadeIn(scoreWindow, animSpeed);
        audioModel.Play(audioModel.scoreRow);
        StartCoroutine(Anims.fadeIn(scoreLabel, animSpeed));
        StartCoroutine(Anims.fadeIn(scoreValue, animSpeed, animSpeed * 0.333f));
        yield return new WaitForSeconds(animSpeed * 1.5f);
        // activeSelf reflects the choice made in setLabels, so the bonus step and its wait are
        // skipped when muggins hid the row.
        if (bonusRow.activeSelf)
        {
            audioModel.Play(audioModel.bonusRow);
            StartCoroutine(Anims.fadeIn(bonusLabel, animSpeed));
            StartCoroutine(Anims.fadeIn(bonusValue, animSpeed, animSpeed * 0.333f));
            yield return new WaitForSeconds(animSpeed * 1.5f);
        }
        audioModel.Play(audioModel.bonusRow);
        StartCoroutine(Anims.fadeIn(timeLabel, animSpeed));
        // The lambda passed to this fadeIn plays the separator sound and slides the final
        // separator in from the left.
        StartCoroutine(Anims.fadeIn(timeValue, animSpeed, animSpeed * 0.333f, Anims.Modes.EaseInOut, ()=>{
            audioModel.Play(audioModel.separatorRow);
            StartCoroutine(Anims.slideIn(finalSeparator, Anims.SlideDir.Left, animSpeed));
        }));
        yield return new WaitForSeconds(animSpeed * 1.5f);
        finalSeparator.color = Colors.alpha(finalSeparator.color, 0f);
        yield return new WaitForSeconds(animSpeed);
        audioModel.Play(audioModel.finalScoreRow);
        StartCoroutine(Anims.fadeIn(finalLabel, animSpeed));
        StartCoroutine(Anims.fadeIn(finalValue, animSpeed, animSpeed * 0.333f));
        yield return new WaitForSeconds(animSpeed * 1.5f);
        // The daily row is optional in the layout. With no label assigned, the whole step and its
        // wait are skipped.
        if (dayScoreLabel != null)
        {
            if (newToday)
            {
                // Colours are set with alpha 0 so the fades reveal them in yellow. The "new" badge
                // is faded in only in this branch and stays transparent otherwise.
                dayScoreLabel.color = Colors.yellowLt(0f);
                dayScoreValue.color = Colors.yellowLt(0f);
                dayScoreNew.color = Colors.yellowLt(0f);
                StartCoroutine(Anims.fadeIn(dayScoreNew, animSpeed, animSpeed * 0.666f));
                audioModel.Play(audioModel.highScoreRowNewHigh);
            }
            else
            {
                dayScoreLabel.color = Colors.grayVeryLight(0f);
                dayScoreValue.color = Colors.grayVeryLight(0f);
                dayScoreNew.color = Colors.grayVeryLight(0f);
                audioModel.Play(audioModel.highScoreRow);
            }
            StartCoroutine(Anims.fadeIn(dayScoreLabel, animSpeed));
            StartCoroutine(Anims.fadeIn(dayScoreValue, animSpeed, animSpeed * 0.333f));
            yield return new WaitForSeconds(animSpeed * 1.5f);
        }
        // A score equal to the old high score also counts as new, because showAnimated compares
        // with >=.
        if (newHigh)
        {
            highScoreLabel.color = Colors.yellowLt(0f);
            highScoreValue.color = Colors.yellowLt(0f);
            highScoreNew.color = Colors.yellowLt(0f);
            StartCoroutine(Anims.fadeIn(highScoreNew, animSpeed, animSpeed * 0.666f));
            audioModel.Play(audioModel.highScoreRowNewHigh);
        }
        else
        {
            highScoreLabel.color = Colors.grayVeryLight(0f);
            highScoreValue.color = Colors.grayVeryLight(0f);
            highScoreNew.color = Colors.grayVeryLight(0f);
            audioModel.Play(audioModel.highScoreRow);
        }
        StartCoroutine(Anims.fadeIn(highScoreLabel, animSpeed));
        StartCoroutine(Anims.fadeIn(highScoreValue, animSpeed, animSpeed * 0.333f));
        yield return new WaitForSeconds(animSpeed * 1.5f);
    }
    /// <summary>
    /// Fades in only the buttons that exist and are active in the hierarchy. The fades are started
    /// without waiting, and a single animSpeed wait covers them all.
    /// </summary>
    public IEnumerator showButtons()
    {
        if (submitBtn != null && submitBtn.gameObject.activeInHierarchy)
        {
            StartCoroutine(Anims.fadeIn(submitBtn.gameObject, animSpeed));
        }
        if (restartBtn != null && restartBtn.gameObject.activeInHierarchy)
        {
            StartCoroutine(Anims.fadeIn(restartBtn.gameObject, animSpeed));
        }
        if (quitBtn != null && quitBtn.gameObject.activeInHierarchy)
        {
            StartCoroutine(Anims.fadeIn(quitBtn.gameObject, animSpeed));
        }
        startFuses(0f);
        yield return new WaitForSeconds(animSpeed);
    }
    /// <summary>
    /// Fades the stats window and then the peg, crib and muggins rows in order at two thirds of
    /// animSpeed each. It then starts the progress row fade without waiting and fills the bar while
    /// that fade runs.
    /// </summary>
    public IEnumerator showStats()
    {
        yield return Anims.fadeIn(statsWindow, animSpeed);
        audioModel.Play(audioModel.scoreRow);
        yield return Anims.fadeIn(statParentPeg, animSpeed * 0.666f);
        audioModel.Play(audioModel.scoreRow);
        yield return Anims.fadeIn(statParentCrib, animSpeed * 0.666f);
        audioModel.Play(audioModel.scoreRow);
        yield return Anims.fadeIn(statParentMugs, animSpeed * 0.666f);
        StartCoroutine(Anims.fadeIn(statParentProgress, animSpeed * 0.666f));
        float fillTime = 1f;
        float remain = fillTime;
        // Over one second remain runs from 1 to 0 and 1 - pct from 0 to 1, which is eased by
        // getPct and scaled by progressMax. With progressMax 0.5, the last frame passes 1 to
        // getPct, and the bar settles at getPct's result times 0.5.
        while (remain > 0f)
        {
            yield return null;
            remain -= Time.deltaTime;
            float pct = Mathf.Clamp01(remain / fillTime);
            float fillpct = Anims.getPct(1f - pct, 1f);
            imageProgress.fillAmount = fillpct * progressMax;
        }
        // The effect appears only after the fill loop ends, so it never shows on a partly filled
        // bar.
        if (activeFire)
        {
            progressFx.Activate();
        }
        else
        {
            progressFx.Deactivate();
        }
    }
    /// <summary>
    /// Picks the title text from the end reason. For NoMoves, 3 or more strikes reads "Out of
    /// Moves" and fewer reads "Out of Cards". Any reason not listed gets "Game Over".
    /// </summary>
    void setTitle(EndGameReason reason, int strikes)
    {
        switch (reason)
        {
            case EndGameReason.Timeout:
                windowTitle.text = "Time's Up";
                break;
            case EndGameReason.NoMoves:
                if (strikes >= 3)
                {
                    windowTitle.text = "Out of Moves";
                }
                else
                {
                    windowTitle.text = "Out of Cards";
                }
                break;
            case EndGameReason.Complete:
                windowTitle.text = "Game Complete";
                break;
            default:
                windowTitle.text = "Game Over";
                break;
        }
    }
    /// <summary>
    /// Entry point for the summary. Labels must be set before hideRows, and animSpeed must be set
    /// before the sequence starts, because every step reads it.
    /// </summary>
    public void showAnimated(IGameControllerDelegate del, EndGameReason reason, CribbageGameSession game, int finalScore, int scoreFromTime, int highScore, int topScoreToday)
    {
        this.isVisible = true;
        gameDelegate = del;
        setupButton();
        setTitle(reason, game.strikes);
        setLabels(game, finalScore, scoreFromTime, highScore, topScoreToday);
        hideRows();
        animSpeed = customAnimSpeed;
        // Ties count as new records. For example, a final score of 500 against a daily top of 500
        // marks the day row as new.
        bool newToday = finalScore >= topScoreToday;
        bool newHigh = finalScore >= highScore;
        // A final score of 0 or less skips the stats window entirely.
        StartCoroutine(showSequence(finalScore > 0, newToday, newHigh));
    }
    /// <summary>
    /// Activates or deactivates the stats window before anything is shown, then runs the steps
    /// strictly in order by yielding on each coroutine.
    /// </summary>
    IEnumerator showSequence(bool shouldShowStats, bool newToday, bool newHigh)
    {
        if (shouldShowStats)
        {
            statsWindow.Activate();
        }
        else
        {
            statsWindow.Deactivate();
        }
        yield return showWindow();
        if (shouldShowStats)
        {
            yield return showStats();
        }
        yield return showScores(newToday, newHigh);
        yield return showButtons();
    }
}
/// <summary>
/// Shows a delayed tutorial overlay for the discard, play and counting stages. It animates a
/// pointer hand and alternating text, and each stage is shown at most once per instance.
/// </summary>
public class CribbageStageTipView : MonoBehaviour
{
    /// <summary>
    /// Seconds to wait before a hint appears. Awake chooses it from showDelayFirst or
    /// showDelayLater.
    /// </summary>
    float showDelay = 5f;
    /// <summary>
    /// -1 means no hint. 1 is discard, 2 is play and 3 is count, matching the switch in hide.
    /// </summary>
    int activeState = -1;
    bool showCanceled;
    /// <summary>
    /// True from showState until the show coroutine's delay ends. While it is true, hide cancels
    /// silently instead of fading.
    /// </summary>
    bool showCanCancel;
    /// <summary>
    /// Set at the start of each show coroutine, not when the hint appears. A stage left during its
    /// delay therefore never gets its hint.
    /// </summary>
    bool stateSeenDiscard, stateSeenPlay, stateSeenCount;
    public static CribbageStageTipView instance;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public GameObject parentDiscard;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public GameObject discardTextParent;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public GameObject discardHandParent;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public Transform pointerMover;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public Transform pointerSpinner;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public Transform[] pointerPositions;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public UnityEngine.UI.Image pointerPressed;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public UnityEngine.UI.Image pointer;
    [Sirenix.OdinInspector.FoldoutGroup("Play")]
    public GameObject parentPlay;
    [Sirenix.OdinInspector.FoldoutGroup("Play")]
    public GameObject playTextParent1;
    [Sirenix.OdinInspector.FoldoutGroup("Play")]
    public GameObject playTextParent2;
    [Sirenix.OdinInspector.FoldoutGroup("Play")]
    public Transform playPointerSpinner;
    [Sirenix.OdinInspector.FoldoutGroup("Play")]
    public UnityEngine.UI.Image playPointerPressed;
    [Sirenix.OdinInspector.FoldoutGroup("Play")]
    public UnityEngine.UI.Image playPointer;
    [Sirenix.OdinInspector.FoldoutGroup("Count")]
    public GameObject parentCount;
    [Sirenix.OdinInspector.FoldoutGroup("Count")]
    public GameObject countTextParent1;
    [Sirenix.OdinInspector.FoldoutGroup("Count")]
    public GameObject countTextParent2;
    [Sirenix.OdinInspector.FoldoutGroup("Discard")]
    public float discardShowTime = 2f;
    [Sirenix.OdinInspector.TitleAttribute("Play & Count")]
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float textFadeInTime = 0.4f;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float textFadeOutTime = 0.2f;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float textShowTime = 1f;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float textLoopTime = 1f;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public int textLoops = 5;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float showDelayLater = 5f;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float showDelayFirst = 3f;
    [Sirenix.OdinInspector.TitleAttribute("Hand Movement")]
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float handTapTime = 0.4f;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public Vector3 handRotateStart = new Vector3(0f, 0f, 20f);
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public Anims.Modes handRotateMode = Anims.Modes.EaseOut;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float tapHoldDelay = 0.5f;
    [Sirenix.OdinInspector.FoldoutGroup("Anims")]
    public float handMoveTime = 0.5f;
    /// <summary>
    /// Starts with every hint hidden. On the first run recorded in PlayerPrefs it stores the flag
    /// and uses the shorter first delay (3 s by default instead of 5 s).
    /// </summary>
    void Awake()
    {
        parentDiscard.Deactivate();
        parentPlay.Deactivate();
        parentCount.Deactivate();
        int seen = PlayerPrefs.GetInt("CRIBBAGE_TipsSeen", 0);
        if (seen <= 0)
        {
            PlayerPrefs.SetInt("CRIBBAGE_TipsSeen", 1);
            showDelay = showDelayFirst;
        }
        else
        {
            showDelay = showDelayLater;
        }
    }
    /// <summary>
    /// While a hint is still waiting, this clears the state and stops its coroutine. Once a hint is
    /// visible, it fades out the parent matching activeState. With no active hint, it does nothing.
    /// </summary>
    public void hide()
    {
        if (showCanCancel)
        {
            activeState = -1;
            StopAllCoroutines();
            return;
        }
        GameObject parent = null;
        switch (activeState)
        {
            case 1:
                parent = parentDiscard;
                break;
            case 2:
                parent = parentPlay;
                break;
            case 3:
                parent = parentCount;
                break;
            default:
                return;
        }
        // After the fade, all three parents are deactivated and StopAllCoroutines halts the
        // running hint loop. activeState is not reset on this path.
        StartCoroutine(Anims.fadeOut(parent, 0.3f, 0f, Anims.Modes.EaseInOut, ()=>{
            parentDiscard.Deactivate();
            parentPlay.Deactivate();
            parentCount.Deactivate();
            StopAllCoroutines();
        }));
    }
    /// <summary>
    /// Called on every stage change. It cancels any pending or running hint, hides all parents and
    /// re-arms cancellation, then starts the hint for the new stage unless that stage has been
    /// seen. Both counting states share one hint, as do both playing states.
    /// </summary>
    public void showState(CribbageGameController.State newState)
    {
        StopAllCoroutines();
        activeState = -1;
        parentDiscard.Deactivate();
        parentPlay.Deactivate();
        parentCount.Deactivate();
        showCanceled = false;
        showCanCancel = true;
        switch (newState)
        {
            case CribbageGameController.State.CountingHand:
            case CribbageGameController.State.CountingCrib:
                if (stateSeenCount)
                {
                    return;
                }
                StartCoroutine(showCount());
                break;
            case CribbageGameController.State.DiscardingCrib:
                if (stateSeenDiscard)
                {
                    return;
                }
                StartCoroutine(showDiscard());
                break;
            case CribbageGameController.State.PlayingCardsPlayer:
            case CribbageGameController.State.PlayingCardsCPU:
                if (stateSeenPlay)
                {
                    return;
                }
                StartCoroutine(showPlay());
                break;
            default:
                return;
        }
    }
    /// <summary>
    /// Waits showDelay, then shows the discard overlay, plays the hand animation five times with a
    /// one-second pause after each, and fades out.
    /// </summary>
    IEnumerator showDiscard()
    {
        stateSeenDiscard = true;
        activeState = 1;
        yield return new WaitForSeconds(showDelay);
        if (showCanceled)
        {
            yield break;
        }
        // From here on hide fades the overlay instead of cancelling silently.
        showCanCancel = false;
        parentDiscard.Activate();
        Tools.Hide(pointer);
        Tools.Hide(pointerPressed);
        yield return Anims.fadeIn(parentDiscard, 0.3f);
        for (int i = 0; i < 5; i++)
        {
            yield return animateHand();
            yield return new WaitForSeconds(1f);
        }
        yield return Anims.fadeOut(parentDiscard, 0.3f);
        parentDiscard.Deactivate();
        activeState = -1;
    }
    /// <summary>
    /// Moves the pointer through every entry in pointerPositions, tapping down and up at each. The
    /// pointer starts at entry 0, so the first move has zero length and the first tap happens in
    /// place.
    /// </summary>
    IEnumerator animateHand()
    {
        pointerMover.position = pointerPositions[0].position;
        pointerSpinner.eulerAngles = handRotateStart;
        StartCoroutine(Anims.fadeIn(pointer, 0.3f));
        Vector3 pos = pointerMover.position;
        for (int i = 0; i < pointerPositions.Length; i++)
        {
            yield return Anims.move(pointerMover, pos, pointerPositions[i].position, handMoveTime);
            pos = pointerPositions[i].position;
            yield return animateTap(true);
            yield return animateTap(false);
        }
        yield return Anims.fadeOut(pointer, 0.3f);
    }
    /// <summary>
    /// A tap down rotates the hand from handRotateStart to zero and fades in the pressed image
    /// after three quarters of handTapTime, then holds for tapHoldDelay. A tap up reverses the
    /// rotation and fades the pressed image out, waiting only half of handTapTime, so the rotation
    /// finishes in the background.
    /// </summary>
    IEnumerator animateTap(bool tapDown)
    {
        if (tapDown)
        {
            StartCoroutine(Anims.rotate(pointerSpinner, handRotateStart, Vector3.zero, handTapTime, 0f, handRotateMode));
            StartCoroutine(Anims.fadeIn(pointerPressed, 0.2f, handTapTime * 0.75f));
            yield return new WaitForSeconds(tapHoldDelay);
        }
        else
        {
            StartCoroutine(Anims.rotate(pointerSpinner, Vector3.zero, handRotateStart, handTapTime, 0f, handRotateMode));
            StartCoroutine(Anims.fadeOut(pointerPressed, 0.2f));
            yield return new WaitForSeconds(handTapTime * 0.5f);
        }
    }
    /// <summary>
    /// Like showDiscard, but after the delay it hides the play pointer images and runs the shared
    /// two-text loop on the play parent.
    /// </summary>
    IEnumerator showPlay()
    {
        stateSeenPlay = true;
        activeState = 2;
        yield return new WaitForSeconds(showDelay);
        if (showCanceled)
        {
            yield break;
        }
        showCanCancel = false;
        Tools.Hide(playPointer);
        Tools.Hide(playPointerPressed);
        yield return showText(parentPlay, playTextParent1, playTextParent2);
    }
    /// <summary>
    /// Counting hint. It has no pointer, only the two alternating texts.
    /// </summary>
    IEnumerator showCount()
    {
        stateSeenCount = true;
        activeState = 3;
        yield return new WaitForSeconds(showDelay);
        if (showCanceled)
        {
            yield break;
        }
        showCanCancel = false;
        yield return showText(parentCount, countTextParent1, countTextParent2);
    }
    /// <summary>
    /// Fades in the parent, then alternates the two texts textLoops times. With the default values
    /// each loop takes 0.4 + 1 + 0.4 + 1 + 1 = 3.8 s, assuming each awaited fade lasts its given
    /// time. At the end it fades out, deactivates everything and clears activeState.
    /// </summary>
    IEnumerator showText(GameObject parent, GameObject tp1, GameObject tp2)
    {
        parent.Activate();
        tp1.Activate();
        tp2.Activate();
        // The texts are active but transparent, so the first fadeIn starts from invisible.
        Tools.setAlpha(tp1, 0f);
        Tools.setAlpha(tp2, 0f);
        WaitForSeconds showWait = new WaitForSeconds(textShowTime);
        WaitForSeconds loopWait = new WaitForSeconds(textLoopTime);
        yield return Anims.fadeIn(parent, 0.3f);
        for (int i = 0; i < textLoops; i++)
        {
            yield return Anims.fadeIn(tp1, textFadeInTime);
            // Started without waiting. With the default timings one run of five taps lasts about
            // (0.5 + 0.2 + 0.5) × 5 = 6 s.
            StartCoroutine(animatePlayTaps());
            yield return showWait;
            StartCoroutine(Anims.fadeOut(tp1, textFadeOutTime));
            yield return Anims.fadeIn(tp2, textFadeInTime);
            yield return showWait;
            StartCoroutine(Anims.fadeOut(tp2, textFadeOutTime));
            yield return loopWait;
        }
        yield return Anims.fadeOut(parent, 0.3f);
        parent.Deactivate();
        tp1.Deactivate();
        tp2.Deactivate();
        activeState = -1;
    }
    /// <summary>
    /// Fades the play pointer in, taps five times with handMoveTime between taps, then fades it
    /// out. The pointer does not move between taps.
    /// </summary>
    IEnumerator animatePlayTaps()
    {
        Tools.Hide(playPointerPressed);
        StartCoroutine(Anims.fadeIn(playPointer, 0.3f));
        for (int i = 0; i < 5; i++)
        {
            yield return animatePlayTap(true);
            yield return animatePlayTap(false);
            yield return new WaitForSeconds(handMoveTime);
        }
        StartCoroutine(Anims.fadeOut(playPointer, 0.3f));
    }
    /// <summary>
    /// Same timing as animateTap, applied to the play pointer images.
    /// </summary>
    IEnumerator animatePlayTap(bool tapDown)
    {
        if (tapDown)
        {
            StartCoroutine(Anims.rotate(playPointerSpinner, handRotateStart, Vector3.zero, handTapTime, 0f, handRotateMode));
            StartCoroutine(Anims.fadeIn(playPointerPressed, 0.2f, handTapTime * 0.75f));
            yield return new WaitForSeconds(tapHoldDelay);
        }
        else
        {
            StartCoroutine(Anims.rotate(playPointerSpinner, Vector3.zero, handRotateStart, handTapTime, 0f, handRotateMode));
            StartCoroutine(Anims.fadeOut(playPointerPressed, 0.2f));
            yield return new WaitForSeconds(handTapTime * 0.5f);
        }
    }
}
