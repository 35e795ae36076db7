/*
 * Tracks scoring for one tri-peaks round on top of GameSession, using point values that each have
 * a default copy plus counters for the streak, solved cards and cleared stacks. Before play,
 * either addSolitaireParams or setDefaultParams fills the live values. The game then calls the
 * score methods, each of which adds its amount to the inherited score and returns it for display.
 */
using UnityEngine;

public class TriPeaksSolitaireGameSession : GameSession {
    public int drawCards = 1;
    public int drawCardsDefault = 1;

    // points awarded for action X
    private float scorePtsScoreWasteDefault = 50;   // when card is drawn from table
    private float scorePtsGameDoneDefault = 0;      // when table is solved (clear cards)
    float scorePtsTimeRemainDefault = 4;      // times remaining seconds
    float scorePtsCardsRemainDefault = 50;     // when ALL draw/waste cards cleared
    float scorePtsStackBaseDefault = 250;      // base points for table clear
    float scorePtsStackEachDefault = 250;      // (x 0,1,2)
    float scorePtsStackFinalDefault = 250;     // extra if bottom row cleared (+# collected * scorePtsStackEach)
    float scorePtsStreakStepDefault = 10;      // incremental bonus (+# x scorePtsStreakStep)

    private float scorePtsScoreWaste = 50;   // when card is drawn from table
    private float scorePtsGameDone = 0;      // when table is solved (clear cards)
    float scorePtsTimeRemain = 4;      // times remaining seconds
    float scorePtsCardsRemain = 50;     // when ALL draw/waste cards cleared
    float scorePtsStackBase = 250;      // base points for table clear
    float scorePtsStackEach = 250;      // (x 0,1,2)
    float scorePtsStackFinal = 250;     // extra if bottom row cleared (+# collected * scorePtsStackEach)
    float scorePtsStreakStep = 10;      // incremental bonus (+# x scorePtsStreakStep)

    public float scoreFromCards;
    public float scoreFromTime;

    /// <summary>
    /// Round counters: scoreCard and scoreStackClear raise them, the undo methods lower them and
    /// resetScore zeroes them.
    /// </summary>
    public int streak;
    public int solvedCards;
    public int solvedStacks;

    public enum PairType {
        Waste,
        Mixed,
        Table
    }

    /// <summary>
    /// Typed view of the shared GameSession.ActiveGame; the getter yields null when the active
    /// session is another game type.
    /// </summary>
    public static TriPeaksSolitaireGameSession ActiveGame { 
		set { 
			GameSession.ActiveGame = value; 
		}
		get { GameSession s = GameSession.ActiveGame;
		return (s is TriPeaksSolitaireGameSession) ? (TriPeaksSolitaireGameSession)s : null;
		}
	}

	public void addSolitaireParams(int paramDrawCards, float paramRoundTime, float paramScorePtsGameDone, 
		float paramScorePtsScoreWaste, float paramScorePtsTimeRemain, float paramScorePtsCardsRemain,
		float paramScoreSolveStackBase, float paramScoreSolveStackEach, float paramScoreSolveStackFinal,
		 float paramScoreStreakStep) {

        // Round length fallback is 600 seconds without Skillz and 180 with it; for example, Skillz
        // on and paramRoundTime 0 gives a 180-second round.
        if (!AppModel.SkillzEnabled)
        {
            roundTimeDefault = 10 * 60;
        }
        else
        {
            roundTimeDefault = 180;
        }
        
        // Draw count and round time fall back on zero or below, but point values fall back only on
        // negatives, so passing 0 turns that award off.
        drawCards = paramDrawCards > 0 ? paramDrawCards : drawCardsDefault;
		roundTime = paramRoundTime > 0 ? paramRoundTime : roundTimeDefault;
		scorePtsGameDone = (paramScorePtsGameDone >= 0) ? paramScorePtsGameDone : scorePtsGameDoneDefault;
		scorePtsScoreWaste = (paramScorePtsScoreWaste >= 0) ? paramScorePtsScoreWaste : scorePtsScoreWasteDefault;
		scorePtsTimeRemain = (paramScorePtsTimeRemain >= 0) ? paramScorePtsTimeRemain : scorePtsTimeRemainDefault;
		scorePtsCardsRemain = (paramScorePtsCardsRemain >= 0) ? paramScorePtsCardsRemain : scorePtsCardsRemainDefault;
		scorePtsStackBase = (paramScoreSolveStackBase >= 0) ? paramScoreSolveStackBase : scorePtsStackBaseDefault;
		scorePtsStackEach = (paramScoreSolveStackEach >= 0) ? paramScoreSolveStackEach : scorePtsStackEachDefault;
		scorePtsStackFinal = (paramScoreSolveStackFinal >= 0) ? paramScoreSolveStackFinal : scorePtsStackFinalDefault;
		scorePtsStreakStep = (paramScoreStreakStep >= 0) ? paramScoreStreakStep : scorePtsStreakStepDefault;
	}

    public void setDefaultParams()
    {
        if (!AppModel.SkillzEnabled)
        {
            roundTimeDefault = 10 * 60;
        }
        else
        {
            roundTimeDefault = 180;
        }
        
        drawCards = drawCardsDefault;
        roundTime = roundTimeDefault;
        scorePtsGameDone = scorePtsGameDoneDefault;
        scorePtsScoreWaste = scorePtsScoreWasteDefault;
        scorePtsTimeRemain = scorePtsTimeRemainDefault;
        scorePtsCardsRemain = scorePtsCardsRemainDefault;
        scorePtsStackBase = scorePtsStackBaseDefault;
        scorePtsStackEach = scorePtsStackEachDefault;
        scorePtsStackFinal = scorePtsStackFinalDefault;
        scorePtsStreakStep = scorePtsStreakStepDefault;
    }

    /// <summary>
    /// Every card taken from the table adds the same flat amount (50 by default) and extends the
    /// streak; the streak bonus itself is paid by scoreStreak.
    /// </summary>
    public float scoreCard() {
        streak++;
        solvedCards++;
        float calcPts = scorePtsScoreWaste;
		score += calcPts;
		return calcPts;
	}

	/// <summary>
	/// Steps back only the two counters raised by scoreCard; score is not changed here.
	/// </summary>
	public void undoScoreCard() {
		solvedCards--;
        streak--;
	}

	public float scoreCardRemain() {
		float calcPts = scorePtsCardsRemain;
		score += calcPts;
		return calcPts;
	}

	// award points for # stacks cleared
    public float scoreStackClear()
    {
        // Uses the count before this clear: with defaults the first clear gives 250, the second
        // 250 + 250 = 500, and the third 250 + 2 * 250 = 750 plus the 250 final bonus = 1000.
        float calcPts = scorePtsStackBase + solvedStacks * scorePtsStackEach;
        solvedStacks++;
        if (solvedStacks >= 3)
        {
            calcPts += scorePtsStackFinal;
        }
        score += calcPts;
        return calcPts;
    }

	public void undoStackClear() {
        solvedStacks--;
    }

	public float scoreGameDone() {
		float calcPts = scorePtsGameDone;
		score += calcPts;
		return calcPts;
	}

    private float computeSolvedCardScale()
    {
        // 28 solved cards (the whole table) gives the full time bonus; fewer scale it down, e.g. 14
        // cards gives 0.5.
        float calcMaxCards = 28;
        // Clamp01 caps the scale at 1, so more than 28 solved cards earns nothing extra.
        float solvedScale = Mathf.Clamp01(solvedCards / calcMaxCards);

        return solvedScale;
    }

    public float computeTimeBonus(float timeRemain, float timeMax)
    {
        float solvedScale = computeSolvedCardScale();
        // With defaults, 14 cards and 60 seconds left gives 0.5 * 60 * 4 = 120. timeMax is not
        // used.
        scoreFromTime = solvedScale * timeRemain * scorePtsTimeRemain;
        return scoreFromTime;
    }


    /// <summary>
    /// Unlike computeTimeBonus, this also adds the bonus to score, so calling it twice adds the
    /// bonus twice.
    /// </summary>
    public float scoreBonusTime(float timeRemain, float timeMax) {
        scoreFromTime = computeTimeBonus(timeRemain, timeMax);
        score += scoreFromTime;
		return scoreFromTime;
	}

    /// <summary>
    /// Pays out on even streaks below 10 and on every streak from 10 on: with defaults, streak 4
    /// gives level 2 and 20 points, streak 5 gives 0, and streak 11 gives level 6 and 60.
    /// </summary>
    public void scoreStreak(out float scoreDelta, out int bonusLevel)
    {
        bonusLevel = 0;
        if (streak < 10)
        {
            if ((streak & 1) == 0)
            {
                bonusLevel = streak / 2;
            }
        }
        else
        {
            bonusLevel = streak - 5;
        }

        // Only a negative streak, reachable through undoScoreCard, makes the level negative (for
        // example, -2 gives -1); in that case nothing is added.
        if (bonusLevel < 0)
        {
            scoreDelta = 0;
        }
        else
        {
            scoreDelta = bonusLevel * scorePtsStreakStep;
            score += scoreDelta;
        }
    }

    public void resetStreak()
    {
        streak = 0;
    }

    /// <summary>
    /// Clears the base score and every counter this class keeps, but leaves the point values and
    /// round time as they were set.
    /// </summary>
    public override void resetScore() {
        base.resetScore();
        scoreFromCards = 0;
        scoreFromTime = 0;
        solvedCards = 0;
        solvedStacks = 0;
        streak = 0;
    }
}
