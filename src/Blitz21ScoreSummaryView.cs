/*
 * Runs the end-of-game summary popup for this mode. showAnimated fills every label through
 * setLabels and hides every row through hideRows. It then starts showSequence, which runs the
 * window, stats, score and button coroutines one after another, each finishing before the next
 * begins. setLabels stores stacksHit and picks the two active colors that showStats later uses to
 * tint the stack icons, so it must run before that sequence starts. hide turns off the
 * perfect-stacks decoration before handing off to the base view.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class Blitz21ScoreSummaryView : ScoreSummaryView {

    public GameObject statsWindow;
    public GameObject scoreWindow;
    public GameObject clearRow;
    public GameObject discardRow;
    public GameObject streakRow;
    public GameObject stacksRow;

    public Text clearLabel;
    public Text discardLabel;
    public Text streakLabel;
    public Text stackLabel;
    public Text stackTitle;
    public Image[] stackIcons;

    public Color stackColorHit2 = Colors.green();
    public Color stackColorHit1 = Colors.green();
    public Color stackColorPerfect2 = Colors.green();
    public Color stackColorPerfect1 = Colors.green();
    public Color stackColorMiss = Colors.gray();
    public Color stackPerfect = Colors.yellowLt();

    /// <summary>
    /// Endpoints of the stack icon color blend, picked in setLabels from either the hit pair or the
    /// perfect pair.
    /// </summary>
    Color activeColor1;
	Color activeColor2;

    public GameObject stackPerfectParent;

    /// <summary>
    /// Stack count copied from setLabels and read by showStats to decide how many icons light up.
    /// </summary>
    int stacksHit = 0;
    /// <summary>
    /// At this count or more the stack row switches to the perfect colors, and showStats shows
    /// stackPerfectParent.
    /// </summary>
    int stacksForFire = 18;
	/// <summary>
	/// Divisor handed to Anims.getPct when showStats picks each lit icon's color.
	/// </summary>
	int stacksMax = 19;
	/// <summary>
	/// Assigned to animSpeed in showAnimated, so every timing in the sequence scales with it.
	/// </summary>
	float customAnimSpeed = 0.25f;
	public float cardScaleTime = 1f;
	public Anims.Modes cardScaleMode = Anims.Modes.SpringLoose;
	public float cardScaleTimeFast = 0.7f;
	public Anims.Modes cardScaleModeFast = Anims.Modes.Spring;
	public Vector2 cardScaleStart = new Vector2(1f, 0.3f);
	public Vector2 cardScaleEnd = Vector2.one;
	public Vector2 cardScaleEndFast = Vector2.one;

    /// <summary>
    /// Puts the popup back to unit scale and hides every row, so that each later fade starts from
    /// hidden. showAnimated calls this after setLabels.
    /// </summary>
    protected override void hideRows()
    {
        base.hideRows();
        popupWindow.transform.localScale = Vector3.one;

        Tools.Hide(windowTitle);
        Tools.Hide(scoreWindow);
        Tools.Hide(statsWindow);
        Tools.Hide(clearRow);
        Tools.Hide(discardRow);
        Tools.Hide(streakRow);
        Tools.Hide(stacksRow);
        Tools.Hide(stackLabel);
        stackPerfectParent.Deactivate();
    }

    void setLabels(int finalScore, int scoreFromTime, int highScore, int topScoreToday,
    	             int stacks, int clears, int discards, int streak) {

        // Cards score is whatever the time bonus does not cover: a final score of 5,000 with 1,200
        // from time shows 3,800.
        int scoreFromCards = finalScore - scoreFromTime;
        finalValue.text = Formatter.commaSep(finalScore);
        timeValue.text = Formatter.commaSep(scoreFromTime);
        scoreValue.text = Formatter.commaSep(scoreFromCards);
        dayScoreValue.text = Formatter.commaSep(topScoreToday);
        highScoreValue.text = Formatter.commaSep(highScore);
        clearLabel.text = Formatter.commaSep(clears);
        discardLabel.text = Formatter.commaSep(discards);
        streakLabel.text = Formatter.commaSep(streak);
        stackLabel.text = Formatter.commaSep(stacks);

        stacksHit = stacks;

        // With the threshold of 18, a run of 18 stacks takes the perfect colors and a run of 17
        // takes the hit colors. In the hit case the title and label reuse stackColorHit2, the end
        // color of the icon blend.
        if (stacksHit >= stacksForFire) {
        	stackTitle.color = stackPerfect;
        	stackLabel.color = stackPerfect;
        	activeColor1 = stackColorPerfect1;
        	activeColor2 = stackColorPerfect2;
        } else {
        	stackTitle.color = stackColorHit2;
        	stackLabel.color = stackColorHit2;
        	activeColor1 = stackColorHit1;
        	activeColor2 = stackColorHit2;
        }

        // Every icon starts in the miss color at cardScaleStart (full width, 0.3 height by
        // default), so showStats can grow each one into place.
        for (int i = 0; i < stackIcons.Length; i++) {
        	stackIcons[i].color = stackColorMiss;
        	stackIcons[i].transform.localScale = cardScaleStart;
        }
    }

    /// <summary>
    /// Fades the background first and then the title, waiting for each fade to finish.
    /// </summary>
    public IEnumerator showWindow() {
		yield return Anims.fadeIn(background, animSpeed, 0f, Anims.Modes.EaseInOut);
		yield return Anims.fadeIn(windowTitle, animSpeed, 0f, Anims.Modes.EaseInOut);
    }

    /// <summary>
    /// Each row starts its label fade and then its value fade a third of animSpeed later, and waits
    /// 1.5 × animSpeed before the next row starts. The cards row and the day-score row are skipped
    /// when their fields are null.
    /// </summary>
    public IEnumerator showScores(bool newToday, bool newHigh)
    {
		yield return Anims.fadeIn(scoreWindow, animSpeed, 0f, Anims.Modes.EaseInOut);

		audioModel.Play(audioModel.scoreRow, 0f);

		StartCoroutine(Anims.fadeIn(scoreLabel, animSpeed, 0f, Anims.Modes.EaseInOut));
		StartCoroutine(Anims.fadeIn(scoreValue, animSpeed, animSpeed * 0.333f, Anims.Modes.EaseInOut));

		yield return new WaitForSeconds(animSpeed * 1.5f);

		if (cardsValue != null) {
			audioModel.Play(audioModel.bonusRow, 0f);

			StartCoroutine(Anims.fadeIn(cardsLabel, animSpeed, 0f, Anims.Modes.EaseInOut));
			StartCoroutine(Anims.fadeIn(cardsValue, animSpeed, animSpeed * 0.333f, 
				Anims.Modes.EaseInOut));

			yield return new WaitForSeconds(animSpeed * 1.5f);
		}

		audioModel.Play(audioModel.bonusRow, 0f);

		StartCoroutine(Anims.fadeIn(timeLabel, animSpeed, 0f, Anims.Modes.EaseInOut));
		// The separator sound and slide are in the time value fade's completion callback, so the
		// separator enters only after that value has faded in.
		StartCoroutine(Anims.fadeIn(timeValue, animSpeed, animSpeed * 0.333f, 
			Anims.Modes.EaseInOut, () => {
				audioModel.Play(audioModel.separatorRow, 0f);

				StartCoroutine(Anims.slideIn(finalSeparator, Anims.SlideDir.Left, 
					animSpeed, 0f, Anims.Modes.EaseOut));
			}));

		yield return new WaitForSeconds(animSpeed * 1.5f);
		finalSeparator.color = Colors.alpha(finalSeparator.color, 0f);
		yield return new WaitForSeconds(animSpeed);

		audioModel.Play(audioModel.finalScoreRow, 0f);

		StartCoroutine(Anims.fadeIn(finalLabel, animSpeed, 0f, Anims.Modes.EaseInOut));
		StartCoroutine(Anims.fadeIn(finalValue, animSpeed, animSpeed * 0.333f, Anims.Modes.EaseInOut));

		yield return new WaitForSeconds(animSpeed * 1.5f);

		if (dayScoreLabel != null) {

			// The label, value and badge start at alpha 0 in the chosen color. In the gray case
			// the badge is never faded in, so it stays invisible.
			if (newToday) {
				dayScoreLabel.color = Colors.yellowLt(0f);
				dayScoreValue.color = Colors.yellowLt(0f);
				dayScoreNew.color = Colors.yellowLt(0f);

				StartCoroutine(Anims.fadeIn(dayScoreNew, animSpeed, animSpeed * 0.666f, Anims.Modes.EaseInOut));

				audioModel.Play(audioModel.highScoreRowNewHigh, 0f);
			} else {
				dayScoreLabel.color = Colors.grayVeryLight(0f);
				dayScoreValue.color = Colors.grayVeryLight(0f);
				dayScoreNew.color = Colors.grayVeryLight(0f);

				audioModel.Play(audioModel.highScoreRow, 0f);                
			}

			StartCoroutine(Anims.fadeIn(dayScoreLabel, animSpeed, 0f, Anims.Modes.EaseInOut));
			StartCoroutine(Anims.fadeIn(dayScoreValue, animSpeed, animSpeed * 0.333f, 
				Anims.Modes.EaseInOut));

			yield return new WaitForSeconds(animSpeed * 1.5f);
		}

		// The high-score row has no null check, unlike the day-score row, so its fields must be
		// assigned.
		if (newHigh) {
			highScoreLabel.color = Colors.yellowLt(0f);
			highScoreValue.color = Colors.yellowLt(0f);
			highScoreNew.color = Colors.yellowLt(0f);

			StartCoroutine(Anims.fadeIn(highScoreNew, animSpeed, animSpeed * 0.666f, Anims.Modes.EaseInOut));

			audioModel.Play(audioModel.highScoreRowNewHigh, 0f);
		} else {
			highScoreLabel.color = Colors.grayVeryLight(0f);
			highScoreValue.color = Colors.grayVeryLight(0f);
			highScoreNew.color = Colors.grayVeryLight(0f);

			audioModel.Play(audioModel.highScoreRow, 0f);            
		}

		StartCoroutine(Anims.fadeIn(highScoreLabel, animSpeed, 0f, Anims.Modes.EaseInOut));
		StartCoroutine(Anims.fadeIn(highScoreValue, animSpeed, animSpeed * 0.333f, 
			Anims.Modes.EaseInOut));

		yield return new WaitForSeconds(animSpeed * 1.5f);
    }

    /// <summary>
    /// Fades in only the buttons that exist and are active in the hierarchy, all at the same time.
    /// It then calls the base view's startFuses and waits one animSpeed.
    /// </summary>
    public IEnumerator showButtons()
    {

    	if (submitBtn != null && submitBtn.gameObject.activeInHierarchy) {
			StartCoroutine(Anims.fadeIn(submitBtn.gameObject, animSpeed, 0f, Anims.Modes.EaseInOut));
    	}
    	if (restartBtn != null && restartBtn.gameObject.activeInHierarchy) {
			StartCoroutine(Anims.fadeIn(restartBtn.gameObject, animSpeed, 0f, Anims.Modes.EaseInOut));
    	}
    	if (quitBtn != null && quitBtn.gameObject.activeInHierarchy) {
			StartCoroutine(Anims.fadeIn(quitBtn.gameObject, animSpeed, 0f, Anims.Modes.EaseInOut));
    	}

        startFuses();

		yield return new WaitForSeconds(animSpeed);
    }    

    /// <summary>
    /// The clear, discard and streak rows fade one after another with a sound each. The stacks row
    /// fade starts without a wait, so the icon loop runs while it fades.
    /// </summary>
    public IEnumerator showStats() {
		yield return Anims.fadeIn(statsWindow, animSpeed, 0f, Anims.Modes.EaseInOut);

		audioModel.Play(audioModel.scoreRow, 0f);
		yield return Anims.fadeIn(clearRow, animSpeed * 0.666f, 0f, Anims.Modes.EaseInOut);

		audioModel.Play(audioModel.scoreRow, 0f);
		yield return Anims.fadeIn(discardRow, animSpeed * 0.666f, 0f, Anims.Modes.EaseInOut);

		audioModel.Play(audioModel.scoreRow, 0f);
		yield return Anims.fadeIn(streakRow, animSpeed * 0.666f, 0f, Anims.Modes.EaseInOut);
		StartCoroutine(Anims.fadeIn(stacksRow, animSpeed * 0.666f, 0f, Anims.Modes.EaseInOut));

		var stacKWait = new WaitForSeconds(0.05f);

		// Caps the lit icons at the array length, so a stack count larger than the icon count
		// cannot index past the end.
		int maxIndex = Mathf.Min(stacksHit, stackIcons.Length);
        for (int i = 0; i < maxIndex; i++) {
            yield return stacKWait;

            // The icon's index, eased against stacksMax and then eased again, sets how far its
            // color sits between activeColor1 and activeColor2.
            float pct = Anims.getPct(i, stacksMax, Anims.Modes.EaseOut);
            float colorPct = Anims.getPct(pct, 1f, Anims.Modes.EaseIn);

            stackIcons[i].color = Color.Lerp(activeColor1, activeColor2, colorPct);

            audioModel.Play(audioModel.scoreTick, 0f);
            StartCoroutine(Anims.scale2(stackIcons[i].transform, cardScaleStart, cardScaleEnd, 
            	cardScaleTime, 0f, cardScaleMode));
        }

        // Icons past the stack count keep the miss color and grow one per frame with the faster
        // scale settings.
        for (int i = maxIndex; i < stackIcons.Length; i++) {
        	yield return null;

            StartCoroutine(Anims.scale2(stackIcons[i].transform, cardScaleStart, cardScaleEndFast, 
            	cardScaleTimeFast, 0f, cardScaleModeFast));        	
        }

        // Uses the same threshold test as setLabels, so the perfect decoration appears exactly
        // when the perfect colors were chosen.
        if (stacksHit >= stacksForFire) {
        	stackPerfectParent.Activate();
        	audioModel.Play(audioModel.highScoreRowNewHigh, 0f);
        } else {
        	audioModel.Play(audioModel.scoreRow, 0f);
        }

        // The count label pops up from zero scale while it fades in, and the coroutine ends when
        // the fade completes.
        StartCoroutine(Anims.scale(stackLabel.transform, 0f, 1f, 0.7f, 0f, Anims.Modes.Spring));
        yield return Anims.fadeIn(stackLabel, animSpeed, 0f, Anims.Modes.EaseInOut);
    }    

    /// <summary>
    /// Sets up the view, sets every label, hides every row, then starts the animated sequence.
    /// </summary>
    public void showAnimated(IGameControllerDelegate del, EndGameReason reason,
                             int finalScore, int scoreFromTime, int highScore, int topScoreToday,
                             int stacks, int clears, int discards, int streak) {

        isVisible = true;
        gameDelegate = del;
        
        setupButton();
        setTitle(reason);
        setLabels(finalScore, scoreFromTime, highScore, topScoreToday, 
            stacks, clears, discards, streak);
        hideRows();

        // Set after hideRows and before the sequence starts, so every fade in the sequence uses
        // this speed.
        animSpeed = customAnimSpeed;

        // Both comparisons use >=, so tying a record counts as new: a final score of 4,000 against
        // a top of 4,000 today marks the day row as new.
        StartCoroutine(showSequence(
            (finalScore >= topScoreToday), (finalScore >= highScore)));

    }

    /// <summary>
    /// The stats section plays before the score rows, and the buttons come last.
    /// </summary>
    IEnumerator showSequence(bool newToday, bool newHigh)
    {
        yield return showWindow();
        yield return showStats();
        yield return showScores(newToday, newHigh);
        yield return showButtons();
    }

    public override void hide(bool animated) {
        if (stackPerfectParent != null) {
            stackPerfectParent.Deactivate();
        }
        base.hide(animated);
    }
}
