/*
 * Shows the end-of-game score popup and then hands the player's choice back to the game. A caller
 * invokes show, which records the delegate, picks the buttons for multiplayer or solo play, sets
 * the title and starts the showFull coroutine. That coroutine fills in every number first, then
 * reveals the rows one after another with sounds, highlights new day or all-time highs, fades in
 * the buttons and arms the button fuses. Each button action clears isVisible, stops the running
 * sequence and hides the view before notifying the delegate or loading the home scene.
 */
using System.Collections;

using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreSummaryView : MonoBehaviour
{
    /// <summary>
    /// Manual and Unknown have no title of their own; setTitle gives them the default "Game Over".
    /// </summary>
    public enum EndGameReason
    {
        Unknown, Timeout, NoMoves, Manual, Complete
    };

    // must refer to an agnostic game controller delegate
    public IGameControllerDelegate gameDelegate;

    // model
    [FoldoutGroup("Refs")]
    public SummaryAudioModel audioModel;

    // popup windows
    [Title("Windows")]
    [FoldoutGroup("Refs")]
    public GameObject background;
    [FoldoutGroup("Refs")]
    public GameObject popupWindow;
    [FoldoutGroup("Refs")]
    public TMP_Text windowTitle;

    // score
    [Title("Base Score")]
    [FoldoutGroup("Refs")]
    public TMP_Text scoreValue;
    [FoldoutGroup("Refs")]
    public TMP_Text scoreLabel;

    // time
    [Title("Time Bonus")]
    [FoldoutGroup("Refs")]
    public TMP_Text timeValue;
    [FoldoutGroup("Refs")]
    public TMP_Text timeLabel;
    [FoldoutGroup("Refs")]
    public TMP_Text timeSubtext;

    // bonus
    [Title("Card Score")]
    [FoldoutGroup("Refs")]
    public TMP_Text cardsValue;
    [FoldoutGroup("Refs")]
    public TMP_Text cardsLabel;

    // final values
    [Title("Final Score")]
    [FoldoutGroup("Refs")]
    public Image finalSeparator;
    [FoldoutGroup("Refs")]
    public TMP_Text finalValue;
    [FoldoutGroup("Refs")]
    public TMP_Text finalLabel;
    [FoldoutGroup("Refs")]
    public TMP_Text finalSubtext;

    //--------------------------------------------
    // day high score
    [Title("High Today")]
    [FoldoutGroup("Refs")]
    public TMP_Text dayScoreValue;
    [FoldoutGroup("Refs")]
    public TMP_Text dayScoreLabel;
    [FoldoutGroup("Refs")]
    public TMP_Text dayScoreNew;

    // high score
    [Title("High Score")]
    [FoldoutGroup("Refs")]
    public TMP_Text highScoreValue;
    [FoldoutGroup("Refs")]
    public TMP_Text highScoreLabel;
    [FoldoutGroup("Refs")]
    public TMP_Text highScoreNew;

    // buttons
    [Title("Buttons")]
    [FoldoutGroup("Refs")]
    public Button submitBtn;
    [FoldoutGroup("Refs")]
    public Button quitBtn;
    [FoldoutGroup("Refs")]
    public Button restartBtn;

    // status
    [FoldoutGroup("Settings")]
    public bool showStages = true;
    [FoldoutGroup("Settings")]
    public bool showFinalSubtext = false;

    // internals
    protected bool isVisible = false;
    /// <summary>
    /// Both values are durations in seconds: springSpeed is the popup's spring scale-in, and
    /// animSpeed is each fade and sets the pacing between rows.
    /// </summary>
    protected float springSpeed = 0.8f;
    protected float animSpeed = 0.3f;

    //----------------------------------------------------
    #region Init
    protected void setupButton()
    {
        if (MultiplayerModel.IsMatchInProgress())
        {
            // During a multiplayer match only the submit button is offered; otherwise restart and
            // quit are offered. Each null check lets a layout leave out any of the buttons.
            if (submitBtn != null) submitBtn.gameObject.SetActive(true);
            if (restartBtn != null) restartBtn.gameObject.SetActive(false);
            if (quitBtn != null) quitBtn.gameObject.SetActive(false);
        }
        else
        {
            if (submitBtn != null) submitBtn.gameObject.SetActive(false);
            if (restartBtn != null) restartBtn.gameObject.SetActive(true);
            if (quitBtn != null) quitBtn.gameObject.SetActive(true);
        }
    }
    #endregion

    //----------------------------------------------------
    #region Buttons
    protected void startFuses(float delay = 0.0f)
    {
        // Only fuses whose GameObject also holds a Button are armed, and when a fuse fires it
        // invokes that button's onClick, so a fused action runs exactly like a tap.
        var fuses = gameObject.GetComponentsInChildren<ButtonFuse>();
        if (fuses.Length <= 0) return;

        foreach (var fuse in fuses)
        {
            var btn = fuse.gameObject.GetComponent<Button>();
            if (btn == null) continue;

            fuse.startFuse(delay, delegate { btn.onClick.Invoke(); });
        }
    }

    protected void stopFuses()
    {
        // Called at the start of hide so that no pending fuse can trigger a button while the popup
        // is closing.
        var fuses = gameObject.GetComponentsInChildren<ButtonFuse>();
        if (fuses.Length <= 0) return;

        foreach (var fuse in fuses)
        {
            fuse.stopFuse();
        }
    }
    #endregion

    //----------------------------------------------------
    // reset game components
    protected void setTitle(EndGameReason reason)
    {
        switch (reason)
        {
            case EndGameReason.Timeout: windowTitle.text = "Time's Up"; break;
            case EndGameReason.NoMoves: windowTitle.text = "Out of Moves"; break;
            case EndGameReason.Complete: windowTitle.text = "Game Complete"; break;
            default: windowTitle.text = "Game Over"; break;
        }
    }

    /// <summary>
    /// Virtual so subclasses with extra rows can hide them too; showFull calls this first so every
    /// row starts hidden before the staged reveal.
    /// </summary>
    protected virtual void hideRows()
    {
        // score
        scoreLabel.Hide(); scoreValue.Hide();

        // bonus
        cardsLabel.Hide(); cardsValue.Hide();

        // time
        timeLabel.Hide(); timeValue.Hide(); timeSubtext.Hide();

        // final
        finalSeparator.Hide();
        finalLabel.Hide(); finalValue.Hide(); finalSubtext.Hide();
        dayScoreNew.Hide(); dayScoreLabel.Hide(); dayScoreValue.Hide();
        highScoreLabel.Hide(); highScoreValue.Hide(); highScoreNew.Hide();

        // buttons
        if (submitBtn != null) submitBtn.gameObject.Hide();
        if (restartBtn != null) restartBtn.gameObject.Hide();
        if (quitBtn != null) quitBtn.gameObject.Hide();
    }

    public IEnumerator showFull(int finalScore, int scoreFromTime, int bonusCardScore = 0, int highScore = 0, int topScoreToday = 0)
    {
        hideRows();

        // convert score values
        var score = finalScore - scoreFromTime;
        // The cards row is optional. Without it the card bonus stays inside the base score:
        // finalScore 1500, scoreFromTime 300 and bonusCardScore 200 give a base of 1000 with the
        // row, and 1200 without it.
        if (cardsValue != null)
        {
            score -= bonusCardScore;
            cardsValue.text = Formatter.commaSep(bonusCardScore);
        }

        // All texts are set before any animation starts, so each row already holds its final value
        // when it fades in.
        finalValue.text = Formatter.commaSep(finalScore);
        timeValue.text = Formatter.commaSep(scoreFromTime);
        scoreValue.text = Formatter.commaSep(score);
        dayScoreValue.text = Formatter.commaSep(topScoreToday);
        highScoreValue.text = Formatter.commaSep(highScore);

        // animate elements
        var delay = 0.0f;

        // background and main panel
        StartCoroutine(Anims.fadeIn(background, animSpeed));
        StartCoroutine(Anims.fadeIn(popupWindow, animSpeed));
        StartCoroutine(Anims.scale(
            popupWindow.transform, 0.3f,
            1.0f, springSpeed, 0.0f, Anims.Modes.SpringTight));
        // The sequence waits for the window to settle first: 0.3 * 0.5 + 0.8 = 0.95 seconds with
        // the default speeds.
        yield return new WaitForSeconds(animSpeed * 0.5f + springSpeed);

        // score
        audioModel.Play(audioModel.scoreRow);
        StartCoroutine(Anims.fadeIn(scoreLabel, animSpeed));
        // The value fades in about 0.1 seconds after its label, and each row then waits 0.45
        // seconds before the next one starts.
        StartCoroutine(Anims.fadeIn(scoreValue, animSpeed, animSpeed * 0.333f));
        yield return new WaitForSeconds(animSpeed * 1.5f);

        // cards
        if (cardsValue != null)
        {
            audioModel.Play(audioModel.bonusRow);
            StartCoroutine(Anims.fadeIn(cardsLabel, animSpeed));
            StartCoroutine(Anims.fadeIn(cardsValue, animSpeed, animSpeed * 0.333f));
            yield return new WaitForSeconds(animSpeed * 1.5f);
        }

        // time bonus
        audioModel.Play(audioModel.bonusRow);
        StartCoroutine(Anims.fadeIn(timeLabel, animSpeed));
        // The separator slide-in is started from the time value's completion callback, so it
        // follows that fade rather than a fixed wait.
        StartCoroutine(Anims.fadeIn(timeValue, animSpeed, animSpeed * 0.333f,
            Anims.Modes.EaseInOut, delegate
            {
                // final score row
                audioModel.Play(audioModel.separatorRow);
                StartCoroutine(Anims.slideIn(finalSeparator, Anims.SlideDir.Left, animSpeed));
            }
        ));
        yield return new WaitForSeconds(animSpeed * 1.5f);

        // final score
        finalSeparator.color = Colors.alpha(finalSeparator.color, 0.0f);
        yield return new WaitForSeconds(animSpeed);
        audioModel.Play(audioModel.finalScoreRow);
        StartCoroutine(Anims.fadeIn(finalLabel, animSpeed));
        StartCoroutine(Anims.fadeIn(finalValue, animSpeed, animSpeed * 0.333f));
        yield return new WaitForSeconds(animSpeed * 1.5f);

        // this game's high score indicator
        if (dayScoreLabel != null)
        {
            // score
            if (finalScore >= topScoreToday)
            {
                // The comparison uses >=, so a tie counts as a new high and gets the yellow tint,
                // the "new" marker and the new-high sound. With the default topScoreToday of 0,
                // any non-negative score qualifies. The colors start at zero alpha so the fade-ins
                // that follow can reveal them.
                dayScoreLabel.color = Colors.yellowLt(0.0f);
                dayScoreValue.color = Colors.yellowLt(0.0f);
                dayScoreNew.color = Colors.yellowLt(0.0f);
                StartCoroutine(Anims.fadeIn(dayScoreNew, animSpeed, animSpeed * 0.666f));
                audioModel.Play(audioModel.highScoreRowNewHigh);
            }
            else
            {
                dayScoreLabel.color = Colors.grayVeryLight(0.0f);
                dayScoreValue.color = Colors.grayVeryLight(0.0f);
                dayScoreNew.color = Colors.grayVeryLight(0.0f);
                audioModel.Play(audioModel.highScoreRow);
            }

            // This whole row is skipped when dayScoreLabel is null, but the all-time high row
            // below has no such check and always runs.
            StartCoroutine(Anims.fadeIn(dayScoreLabel, animSpeed));
            StartCoroutine(Anims.fadeIn(dayScoreValue, animSpeed, animSpeed * 0.333f));
            yield return new WaitForSeconds(animSpeed * 1.5f);
        }

        // high score indicator
        {
            // score
            if (finalScore >= highScore)
            {
                // The all-time row follows the same rule: reaching or tying highScore marks it as
                // new.
                highScoreLabel.color = Colors.yellowLt(0.0f);
                highScoreValue.color = Colors.yellowLt(0.0f);
                highScoreNew.color = Colors.yellowLt(0.0f);
                StartCoroutine(Anims.fadeIn(highScoreNew, animSpeed, animSpeed * 0.666f));
                audioModel.Play(audioModel.highScoreRowNewHigh);
            }
            else
            {
                highScoreLabel.color = Colors.grayVeryLight(0.0f);
                highScoreValue.color = Colors.grayVeryLight(0.0f);
                highScoreNew.color = Colors.grayVeryLight(0.0f);
                audioModel.Play(audioModel.highScoreRow);
            }

            StartCoroutine(Anims.fadeIn(highScoreLabel, animSpeed));
            StartCoroutine(Anims.fadeIn(highScoreValue, animSpeed, animSpeed * 0.333f));
            yield return new WaitForSeconds(animSpeed * 1.5f);
        }

        // submit score button
        if (submitBtn != null && submitBtn.gameObject.activeInHierarchy)
        {
            // A button is faded in only if its GameObject is active in the hierarchy at this
            // point, so the choice made in setupButton decides which buttons appear.
            StartCoroutine(Anims.fadeIn(submitBtn.gameObject, animSpeed, delay));
        }

        // restart button
        if (restartBtn != null && restartBtn.gameObject.activeInHierarchy)
        {
            StartCoroutine(Anims.fadeIn(restartBtn.gameObject, animSpeed, delay));
        }

        // quit button
        if (quitBtn != null && quitBtn.gameObject.activeInHierarchy)
        {
            StartCoroutine(Anims.fadeIn(quitBtn.gameObject, animSpeed, delay));
        }

        // start fuse-based actions
        startFuses(delay);
    }

    //--------------------------------------------
    #region State
    public virtual void show(IGameControllerDelegate del, EndGameReason reason,
        int finalScore, int scoreFromTime,
        int bonusCardScore = 0, int highScore = 0, int topScoreToday = 0)
    {
        // This flag opens the button actions. The first action clears it, so further taps are
        // ignored until show is called again.
        isVisible = true;

        gameDelegate = del;
        setupButton();

        setTitle(reason);
        // show returns at once; the reveal runs as a coroutine on this MonoBehaviour and stops if
        // the GameObject is deactivated.
        StartCoroutine(showFull(finalScore, scoreFromTime, bonusCardScore, highScore, topScoreToday));
    }

    public virtual void hide(bool animated)
    {
        stopFuses();

        if (animated)
        {
            StartCoroutine(Anims.fadeOut(background, animSpeed));
            // The window shrinks from full size to 0.3 over 0.33 seconds, then its callback
            // deactivates the whole view.
            StartCoroutine(Anims.scale(popupWindow.transform, 1.0f, 0.3f, animSpeed * 1.1f, 0.0f,
                Anims.Modes.EaseIn, delegate { gameObject.SetActive(false); }));
        }
        else
        {
            // Without animation, every running reveal and animation coroutine is stopped before
            // the view is deactivated, so none of them can resume later.
            StopAllCoroutines();
            gameObject.SetActive(false);
        }
    }
    #endregion

    //--------------------------------------------
    #region Buttons
    public void saveGame()
    {
        // transition for tap-stacking
        if (!isVisible) return;
        // The flag is cleared before anything else, so a second tap in the same frame returns
        // early.
        isVisible = false;

        // Stopping the reveal before hide(true) prevents a half-finished showFull from fading rows
        // or arming fuses during the close animation.
        StopAllCoroutines();
        hide(true);

        // With no delegate set, the action only closes the popup.
        if (gameDelegate != null) gameDelegate.saveGame();
    }

    // takes new game button action
    public void newGame()
    {
        // transition for tap-stacking
        if (!isVisible) return;
        isVisible = false;

        StopAllCoroutines();
        hide(true);

        // The new-game request goes to the delegate only after the close animation has been
        // started.
        if (gameDelegate != null) gameDelegate.startNewGame();
    }

    public void exitGame()
    {
        // transition for tap-stacking
        if (!isVisible) return;
        isVisible = false;

        StopAllCoroutines();
        hide(true);

        // Unlike the other actions, exit does not use the delegate; it loads the home scene
        // through TransitionView with a black transition.
        TransitionView.LoadScene(true, AppModel.HomeScene, Colors.black());
    }
    #endregion
}
