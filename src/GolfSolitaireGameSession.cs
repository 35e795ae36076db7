/*
 * Extends GameSession with golf solitaire scoring: points for each card played to the waste, for
 * cleared stacks, for cards left and for finishing, plus a time bonus and a streak bonus.
 * addSolitaireParams or setDefaultParams set the point values and round time, and
 * AppModel.SkillzEnabled picks the default round time. The scoring methods add to score and return
 * the points added, while the undo methods roll back only counters, so score itself must be
 * restored with undoScore.
 */
using System;

[Serializable]
public class GolfSolitaireGameSession : GameSession
{
	public enum PairType
	{
		Waste,
		Mixed,
		Table
	}

	/// <summary>
	/// Has no initializer, so the game-done default is 0.
	/// </summary>
	private float scorePtsGameDoneDefault;

	private float scorePtsGameDone;

	public float scoreFromCards;

	public float scoreFromTime;

	public int streak;

	public int solvedCards;

	public int solvedStacks;

	private float scorePtsScoreWasteDefault = 50f;

	private float scorePtsTimeRemainDefault = 4f;

	private float scorePtsCardsRemainDefault = 50f;

	private float scorePtsStackBaseDefault = 100f;

	private float scorePtsStackEachDefault = 25f;

	private float scorePtsStackFinalDefault = 125f;

	private float scorePtsStreakStepDefault = 10f;

	private float scorePtsScoreWaste = 50f;

	private float scorePtsTimeRemain = 4f;

	private float scorePtsCardsRemain = 50f;

	private float scorePtsStackBase = 100f;

	private float scorePtsStackEach = 25f;

	private float scorePtsStackFinal = 25f;

	private float scorePtsStreakStep = 10f;

	public int drawCards = 1;

	public int drawCardsDefault = 1;

	/// <summary>
	/// Hides the base accessor; it returns null when the active session is not a golf session, and
	/// the setter stores into the shared base slot.
	/// </summary>
	public static new GolfSolitaireGameSession ActiveGame
	{
		get
		{
			GameSession gameSession = GameSession.ActiveGame;
			if (gameSession is GolfSolitaireGameSession)
			{
				return (GolfSolitaireGameSession)gameSession;
			}
			return null;
		}
		set
		{
			GameSession.ActiveGame = value;
		}
	}

	/// <summary>
	/// drawCards and roundTime fall back to defaults when zero or negative, while point values
	/// accept 0 and fall back only when negative, e.g. paramScorePtsGameDone -1 gives the default
	/// and 0 gives 0.
	/// </summary>
	public void addSolitaireParams(int paramDrawCards, float paramRoundTime, float paramScorePtsGameDone, float paramScorePtsScoreWaste, float paramScorePtsTimeRemain, float paramScorePtsCardsRemain, float paramScoreSolveStackBase, float paramScoreSolveStackEach, float paramScoreSolveStackFinal, float paramScoreStreakStep)
	{
		if (!AppModel.SkillzEnabled)
		{
			roundTimeDefault = 600f;
		}
		else
		{
			roundTimeDefault = 180f;
		}
		drawCards = ((paramDrawCards <= 0) ? drawCardsDefault : paramDrawCards);
		roundTime = ((paramRoundTime <= 0f) ? roundTimeDefault : paramRoundTime);
		scorePtsGameDone = ((paramScorePtsGameDone >= 0f) ? paramScorePtsGameDone : scorePtsGameDoneDefault);
		scorePtsScoreWaste = ((paramScorePtsScoreWaste >= 0f) ? paramScorePtsScoreWaste : scorePtsScoreWasteDefault);
		scorePtsTimeRemain = ((paramScorePtsTimeRemain >= 0f) ? paramScorePtsTimeRemain : scorePtsTimeRemainDefault);
		scorePtsCardsRemain = ((paramScorePtsCardsRemain >= 0f) ? paramScorePtsCardsRemain : scorePtsCardsRemainDefault);
		scorePtsStackBase = ((paramScoreSolveStackBase >= 0f) ? paramScoreSolveStackBase : scorePtsStackBaseDefault);
		scorePtsStackEach = ((paramScoreSolveStackEach >= 0f) ? paramScoreSolveStackEach : scorePtsStackEachDefault);
		scorePtsStackFinal = ((paramScoreSolveStackFinal >= 0f) ? paramScoreSolveStackFinal : scorePtsStackFinalDefault);
		scorePtsStreakStep = ((paramScoreStreakStep >= 0f) ? paramScoreStreakStep : scorePtsStreakStepDefault);
	}

	public void setDefaultParams()
	{
		if (!AppModel.SkillzEnabled)
		{
			roundTimeDefault = 600f;
		}
		else
		{
			roundTimeDefault = 180f;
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
	/// Raises the streak that scoreStreak reads and the solved count that the time bonus reads.
	/// </summary>
	public float scoreCard()
	{
		streak++;
		solvedCards++;
		float pointsScored = scorePtsScoreWaste;
		score += pointsScored;
		return pointsScored;
	}

	public void undoScoreCard()
	{
		solvedCards--;
		streak--;
	}

	public float scoreCardRemain()
	{
		float pointsScored = scorePtsCardsRemain;
		score += pointsScored;
		return pointsScored;
	}

	/// <summary>
	/// Uses the count before this clear: with base 100 and 25 each, the third clear earns 100 + 2 ×
	/// 25 = 150; from the eighth clear on, scorePtsStackFinal is added as well.
	/// </summary>
	public float scoreStackClear()
	{
		float pointsScored = scorePtsStackBase + solvedStacks * scorePtsStackEach;
		solvedStacks++;
		if (solvedStacks >= 8)
		{
			pointsScored += scorePtsStackFinal;
		}
		score += pointsScored;
		return pointsScored;
	}

	public void undoStackClear()
	{
		solvedStacks--;
	}

	public float scoreGameDone()
	{
		float pointsScored = scorePtsGameDone;
		score += pointsScored;
		return pointsScored;
	}

	/// <summary>
	/// Scales with the solved count and reaches 1 at 40 cards, e.g. 20 cards give 0.5.
	/// </summary>
	private float computeSolvedCardScale()
	{
		return UnityEngine.Mathf.Clamp01(solvedCards / 40f);
	}

	/// <summary>
	/// Also stores the bonus in scoreFromTime, e.g. scale 0.5, 60 seconds left and 4 points per
	/// second give 120.
	/// </summary>
	public float computeTimeBonus(float timeRemain, float timeMax)
	{
		float solvedCardScale = computeSolvedCardScale();
		scoreFromTime = solvedCardScale * timeRemain * scorePtsTimeRemain;
		return scoreFromTime;
	}

	public float scoreBonusTime(float timeRemain, float timeMax)
	{
		scoreFromTime = computeTimeBonus(timeRemain, timeMax);
		score += scoreFromTime;
		return scoreFromTime;
	}

	/// <summary>
	/// Below 10, every third streak earns level streak / 3 (3→1, 9→3); from 10 to 19, odd streaks
	/// earn 3 + (streak - 9) / 2 (11→4, 19→8); from 20 on, every card earns streak - 11 (20→9).
	/// Other streaks get level 0 and add nothing, and scoreDelta is the level times
	/// scorePtsStreakStep.
	/// </summary>
	public void scoreStreak(out float scoreDelta, out int bonusLevel)
	{
		bonusLevel = 0;
		if (streak < 10)
		{
			if (streak % 3 == 0)
			{
				bonusLevel = UnityEngine.Mathf.FloorToInt(streak / 3f);
			}
		}
		else if (streak < 20)
		{
			if ((streak & 1) == 1)
			{
				bonusLevel = 3 + (streak - 9) / 2;
			}
		}
		else
		{
			bonusLevel = streak - 11;
		}
		if (bonusLevel < 0)
		{
			scoreDelta = 0f;
			return;
		}
		scoreDelta = bonusLevel * scorePtsStreakStep;
		score += scoreDelta;
	}

	public void resetStreak()
	{
		streak = 0;
	}

	public override void resetScore()
	{
		base.resetScore();
		scoreFromCards = 0f;
		scoreFromTime = 0f;
		solvedCards = 0;
		solvedStacks = 0;
		streak = 0;
	}
}
