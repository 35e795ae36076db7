/*
 * Builds and animates the poker end-of-game score summary on top of the shared ScoreSummaryView.
 * showAnimated fills the labels, hides every row, switches to a faster animation speed and starts
 * showSequence. That sequence chains the window, the optional hand statistics, the best-hand
 * panel, the score rows and the buttons, and each step waits for the previous one. Within a step,
 * most rows start their label and value fades as separate coroutines and the sequence waits a
 * fixed time, so fades overlap from row to row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PokerScoreSummaryView : ScoreSummaryView {

    //  ================================
    //  EDITOR

    public GameObject statsWindow;
    public GameObject scoreWindow;
    public Transform scoreParent;
    public GameObject[] handViewRows;
    public PokerSummaryHandView[] handViews;
    public PokerSummaryBestHandView bestHandView;

    //  ================================
    //  INIT

    float customAnimSpeed = 0.25f;
    /// <summary>
    /// Resets the popup scale and hides the title, both windows, the best-hand panel and each
    /// statistics row, so the sequence can reveal them from nothing.
    /// </summary>
    protected override void hideRows() {
        base.hideRows();
        this.popupWindow.transform.localScale = Vector3.one;
        Tools.Hide(this.windowTitle);
        Tools.Hide(this.scoreWindow);
        Tools.Hide(this.statsWindow);
        Tools.Hide(this.bestHandView.gameObject);
        for (int a=0; a<this.handViewRows.Length; a++) {
            Tools.Hide(this.handViewRows[a]);
        }
    }
    void setLabels(int finalScore, int scoreFromTime, int highScore, int topScoreToday, float[] handScores, int[] handCounts) {

        //  extract
        int scoreFromCards = finalScore - scoreFromTime;

        //  time
        this.finalValue.text = Formatter.commaSep(finalScore);
        this.timeValue.text = Formatter.commaSep(scoreFromTime);
        this.scoreValue.text = Formatter.commaSep(scoreFromCards);
        this.dayScoreValue.text = Formatter.commaSep(topScoreToday);
        this.highScoreValue.text = Formatter.commaSep(highScore);

        //  hand scores
        for (int a=0; a<handCounts.Length; a++) {
            // Both arrays are read back to front: with three counts, handViews[0] gets the last
            // score and count and handViews[2] gets the first.
            this.handViews[a].setLabels(handScores[handScores.Length - (a+1)], handCounts[handCounts.Length - (a+1)]);
        }
    }

    //  ================================
    //  FANCY ANIMATION

    public IEnumerator showWindow() {
        yield return Anims.fadeIn(this.background, this.animSpeed);
        yield return Anims.fadeIn(this.windowTitle, this.animSpeed);
    }
    public IEnumerator showScores(bool newToday, bool newHigh) {

        yield return Anims.fadeIn(this.scoreWindow, this.animSpeed);

        this.audioModel.Play(this.audioModel.scoreRow);
        this.StartCoroutine(Anims.fadeIn(this.scoreLabel, this.animSpeed));
        // Each value starts a third of animSpeed after its label, and each row waits 1.5 times
        // animSpeed. At the summary's 0.25 speed that is about 0.083 seconds and 0.375 seconds.
        this.StartCoroutine(Anims.fadeIn(this.scoreValue, this.animSpeed, this.animSpeed * 0.333f));
        yield return new WaitForSeconds(this.animSpeed * 1.5f);

        // The cards row is optional: when the view has no cards value, the row and its sound are
        // skipped.
        if (this.cardsValue != null) {
            this.audioModel.Play(this.audioModel.bonusRow);
            this.StartCoroutine(Anims.fadeIn(this.cardsLabel, this.animSpeed));
            this.StartCoroutine(Anims.fadeIn(this.cardsValue, this.animSpeed, this.animSpeed * 0.333f));
            yield return new WaitForSeconds(this.animSpeed * 1.5f);
        }

        this.audioModel.Play(this.audioModel.bonusRow);
        this.StartCoroutine(Anims.fadeIn(this.timeLabel, this.animSpeed));
        // The completion callback plays the separator sound and slides the separator in once the
        // time value has finished fading in.
        this.StartCoroutine(Anims.fadeIn(this.timeValue, this.animSpeed, this.animSpeed * 0.333f, delegate{
            this.audioModel.Play(this.audioModel.separatorRow);
            this.StartCoroutine(Anims.slideIn(this.finalSeparator, Anims.SlideDir.Left, this.animSpeed));
        }));
        yield return new WaitForSeconds(this.animSpeed * 1.5f);

        this.finalSeparator.color = Colors.alpha(this.finalSeparator.color, 0);
        yield return new WaitForSeconds(this.animSpeed);

        this.audioModel.Play(this.audioModel.finalScoreRow);
        this.StartCoroutine(Anims.fadeIn(this.finalLabel, this.animSpeed));
        this.StartCoroutine(Anims.fadeIn(this.finalValue, this.animSpeed, this.animSpeed * 0.333f));
        yield return new WaitForSeconds(this.animSpeed * 1.5f);

        // The day-best row is optional. When present, it is tinted yellow and its new marker fades
        // in when newToday is set; otherwise it is tinted gray. Its label and value then fade in.
        if (this.dayScoreLabel != null) {
            if (newToday) {
                this.dayScoreLabel.color = Colors.yellowLt(0);
                this.dayScoreValue.color = Colors.yellowLt(0);
                this.dayScoreNew.color = Colors.yellowLt(0);
                this.StartCoroutine(Anims.fadeIn(this.dayScoreNew, this.animSpeed, this.animSpeed * 0.666f));
                this.audioModel.Play(this.audioModel.highScoreRowNewHigh);
            } else {
                this.dayScoreLabel.color = Colors.grayVeryLight(0);
                this.dayScoreValue.color = Colors.grayVeryLight(0);
                this.dayScoreNew.color = Colors.grayVeryLight(0);
                this.audioModel.Play(this.audioModel.highScoreRow);
            }
            this.StartCoroutine(Anims.fadeIn(this.dayScoreLabel, this.animSpeed));
            this.StartCoroutine(Anims.fadeIn(this.dayScoreValue, this.animSpeed, this.animSpeed * 0.333f));
            yield return new WaitForSeconds(this.animSpeed * 1.5f);
        }

        if (newHigh) {
            this.highScoreLabel.color = Colors.yellowLt(0);
            this.highScoreValue.color = Colors.yellowLt(0);
            this.highScoreNew.color = Colors.yellowLt(0);
            this.StartCoroutine(Anims.fadeIn(this.highScoreNew, this.animSpeed, this.animSpeed * 0.666f));
            this.audioModel.Play(this.audioModel.highScoreRowNewHigh);
        } else {
            this.highScoreLabel.color = Colors.grayVeryLight(0);
            this.highScoreValue.color = Colors.grayVeryLight(0);
            this.highScoreNew.color = Colors.grayVeryLight(0);
            this.audioModel.Play(this.audioModel.highScoreRow);
        }
        this.StartCoroutine(Anims.fadeIn(this.highScoreLabel, this.animSpeed));
        this.StartCoroutine(Anims.fadeIn(this.highScoreValue, this.animSpeed, this.animSpeed * 0.333f));
        yield return new WaitForSeconds(this.animSpeed * 1.5f);
    }
    public IEnumerator showButtons() {
        // Only buttons that are active in the hierarchy are faded in, so inactive buttons stay
        // hidden.
        if (this.submitBtn != null && this.submitBtn.gameObject.activeInHierarchy) {
            this.StartCoroutine(Anims.fadeIn(this.submitBtn.gameObject, this.animSpeed));
        }
        if (this.restartBtn != null && this.restartBtn.gameObject.activeInHierarchy) {
            this.StartCoroutine(Anims.fadeIn(this.restartBtn.gameObject, this.animSpeed));
        }
        if (this.quitBtn != null && this.quitBtn.gameObject.activeInHierarchy) {
            this.StartCoroutine(Anims.fadeIn(this.quitBtn.gameObject, this.animSpeed));
        }
        this.startFuses();
        yield return new WaitForSeconds(this.animSpeed);
    }
    public IEnumerator showStats() {

        yield return Anims.fadeIn(this.statsWindow, this.animSpeed);
        // A single wait object is reused for the 0.1 second pause after each row that is shown.
        WaitForSeconds stackWait = new WaitForSeconds(0.1f);

        // Rows are revealed from the last index to the first, skipping any whose hand view
        // declines to show. The chip sound is given that view's chip count.
        for (int a=this.handViewRows.Length - 1; a>=0; a--) {
            if (this.handViews[a].shouldShow()) {
                this.audioModel.Play(this.audioModel.chipStacks, this.handViews[a].numChips());
                this.StartCoroutine(Anims.fadeIn(this.handViewRows[a], 0.1f));
                yield return this.handViews[a].show();
                yield return stackWait;
            }
        }
    }

    //  ================================
    //  FANCY SHOWING + ANIMATION

    public void setBestHand(List<Card> handGame	, List<Card> handToday, List<Card> handAlltime, 
                            int scoreGame, int scoreToday, int scoreAlltime,
                            PokerGameSession.HandType handTypeGame, PokerGameSession.HandType handTypeToday, PokerGameSession.HandType handTypeAlltime) {
        // Passes the game, today and all-time best hands, with their scores and hand types,
        // straight to the best-hand panel.
        this.bestHandView.setBestHand(handGame, handToday, handAlltime, scoreGame, scoreToday, scoreAlltime, handTypeGame, handTypeToday, handTypeAlltime);
    }
    public void showAnimated(	IGameControllerDelegate del, 
								ScoreSummaryView.EndGameReason reason, 
								int finalScore, int scoreFromTime, int highScore, int topScoreToday, 
								float[] handScores, int[] handCounts) {
		this.isVisible = true;
		this.gameDelegate = del;
		this.setupButton();
        this.setTitle(reason);
        this.setLabels(finalScore, scoreFromTime, highScore, topScoreToday, handScores, handCounts);
        this.hideRows();
        // The custom speed replaces the base animSpeed before the sequence starts, so every
        // animSpeed-based fade in the summary uses 0.25 seconds.
        this.animSpeed = customAnimSpeed;
        // Statistics appear only for a positive final score. A tie counts as new: a score of 500
        // against a day best of 500 gives newToday true.
        this.StartCoroutine(this.showSequence(finalScore > 0, finalScore >= topScoreToday, finalScore >= highScore));
    }
    IEnumerator showSequence(bool shouldShowStats, bool newToday, bool newHigh) {
        if (shouldShowStats) {
            this.statsWindow.Activate();
        } else {
            this.statsWindow.Deactivate();
        }
        yield return this.showWindow();
        if (shouldShowStats) {
            yield return this.showStats();
        }
        // The best-hand panel is given the shared audio model before its show coroutine is
        // awaited.
        this.bestHandView.setAudioModel(this.audioModel);
        yield return this.bestHandView.show();
        yield return this.showScores(newToday, newHigh);
		yield return this.showButtons();
    }
}
