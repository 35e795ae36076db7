/*
 * Holds the per-round counters and tunable point values for a Blitz 21 session, and adds them to
 * the score and round time inherited from GameSession. Settings come from one of two places.
 * addSolitaireParams takes each value when it is non-negative and otherwise uses the matching
 * default, and setDefaultParams restores every default. During play, each score method adds a
 * configured amount to the inherited score and returns the amount added, while streak, strikes and
 * solvedCards track progress. resetScore clears the counters but keeps the configured point
 * values.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Blitz21GameSession : GameSession
{
    /// <summary>
    /// Last time bonus worked out by computeTimeBonus; scoreBonusTime also stores it here and
    /// resetScore sets it back to 0.
    /// </summary>
    public float scoreFromTime = 0;
    public int streak = 0;
    public int solvedCards = 0;
    public int solvedStacks = 0;
    public int streakMax = 0;
    public int discards = 0;
    public int bustedCards = 0;
    public int bustedStacks = 0;
    public int strikes = 0;
    public int remaining = 0;

    /// <summary>
    /// Active point values, overwritten by addSolitaireParams or setDefaultParams; the matching
    /// *Default fields below are the fallbacks.
    /// </summary>
    private float scorePtsTimeRemain = 10f;
    private float scorePtsStackExact = 400f;
    private float scorePtsStackWild = 200f;
    private float scorePtsStackFull = 600f;
    private float scorePts777 = 100f;
    private float scorePtsNoBust = 100f;
    private float scorePtsPerfect = 1000f;
    private float scorePtsStreakStep = 250f;

    /// <summary>
    /// scoreStrike only increments strikes and does not compare the count against this limit.
    /// </summary>
    public int strikeMax = 3;    
    
    private float scorePtsTimeRemainDefault = 10f;
    private float scorePtsStackExactDefault = 400f;
    private float scorePtsStackWildDefault = 200f;
    private float scorePtsStackFullDefault = 600f;
    private float scorePts777Default = 100f;
    private float scorePtsNoBustDefault = 100f;
    private float scorePtsPerfectDefault = 1000f;
    private float scorePtsStreakStepDefault = 250f;

    private int strikeMaxDefault = 3;

    private bool allowLucky7Default = false;
    /// <summary>
    /// Set true when addSolitaireParams receives 1, false for any other non-negative value, and
    /// allowLucky7Default when the value is negative.
    /// </summary>
    public bool allowLucky7;

    public enum StackClearType
    {
        ExactValue,
        Wild,
        FullCount,
        AllSevens
    }

    /// <summary>
    /// Hides the base ActiveGame with a typed view; because of the as cast, the getter yields null
    /// when the active session is not a Blitz21GameSession.
    /// </summary>
    public static new Blitz21GameSession ActiveGame
    {
        get { return GameSession.ActiveGame as Blitz21GameSession; }
        set { GameSession.ActiveGame = value; }
    }

    public void addSolitaireParams(float paramRoundTime, float paramScorePtsTimeRemain, float paramScoreSolveStackExact, 
        float paramScoreSolveStackWild, float paramScoreSolveStackFull, 
        float paramScorePerfect, float paramScore777, float paramScoreNoBust, float paramScoreStreakStep, int paramStrikeMax
        , int paramAllowLucky7)
    {
        // The default round time depends on the SkillzEnabled flag: 600 seconds when it is off,
        // 180 when it is on.
        if(!AppModel.SkillzEnabled)
        {
            roundTimeDefault = 600f;
        }
        else
        {
            roundTimeDefault = 180f;
        }

        // Round time falls back to the default when the parameter is zero or negative, unlike the
        // point values below, which accept zero.
        roundTime = paramRoundTime > 0f ? paramRoundTime : roundTimeDefault;

        scorePtsTimeRemain = paramScorePtsTimeRemain >= 0f ? paramScorePtsTimeRemain : scorePtsTimeRemainDefault;
        scorePtsStackExact = paramScoreSolveStackExact >= 0f ? paramScoreSolveStackExact : scorePtsStackExactDefault;
        scorePtsStackWild = paramScoreSolveStackWild >= 0f ? paramScoreSolveStackWild : scorePtsStackWildDefault;
        scorePtsStackFull = paramScoreSolveStackFull >= 0f ? paramScoreSolveStackFull : scorePtsStackFullDefault;
        scorePtsPerfect = paramScorePerfect >= 0f ? paramScorePerfect : scorePtsPerfectDefault;
        scorePts777 = paramScore777 >= 0f ? paramScore777 : scorePts777Default;
        scorePtsNoBust = paramScoreNoBust >= 0f ? paramScoreNoBust : scorePtsNoBustDefault;
        // A negative value means "use default". For example, -1 gives the default step of 250,
        // while 0 turns streak points off.
        scorePtsStreakStep = paramScoreStreakStep >= 0 ? paramScoreStreakStep : scorePtsStreakStepDefault;

        strikeMax = paramStrikeMax >= 0 ? paramStrikeMax : strikeMaxDefault;

        // Example: -1 gives the default (false), 1 gives true, and 0 or 2 give false.
        allowLucky7 = (paramAllowLucky7 >= 0) ? (paramAllowLucky7 == 1) : allowLucky7Default;
    }

    public void setDefaultParams()
    {
        if(!AppModel.SkillzEnabled)
        {
            roundTimeDefault = 600f;
        }
        else
        {
            roundTimeDefault = 180f;
        }

        roundTime = roundTimeDefault;
        scorePtsTimeRemain = scorePtsTimeRemainDefault;
        scorePtsStackExact = scorePtsStackExactDefault;
        scorePtsStackWild = scorePtsStackWildDefault;
        scorePtsStackFull = scorePtsStackFullDefault;
        scorePtsPerfect = scorePtsPerfectDefault;
        scorePts777 = scorePts777Default;
        scorePtsNoBust = scorePtsNoBustDefault;
        scorePtsStreakStep = scorePtsStreakStepDefault;

        strikeMax = strikeMaxDefault;

        allowLucky7 = allowLucky7Default;
    }

    public float scorePerfectGame()
    {
        float scoreDelta = scorePtsPerfect;
        score += scoreDelta;
        return scoreDelta;
    }

    public float scoreNoBustGame()
    {
        float scoreDelta = scorePtsNoBust;
        score += scoreDelta;
        return scoreDelta;
    }

    /// <summary>
    /// The initial assignment covers any enum value outside the four cases, which then scores as an
    /// exact clear. The default amounts are exact 400, wild 200, full 600 and all sevens 100.
    /// </summary>
    public float scoreStackClear(StackClearType clearType)
    {
        float scoreStack = scorePtsStackExact;
        switch(clearType)
        {
            case StackClearType.ExactValue: scoreStack = scorePtsStackExact; break;
            case StackClearType.Wild: scoreStack = scorePtsStackWild; break;
            case StackClearType.FullCount: scoreStack = scorePtsStackFull; break;
            case StackClearType.AllSevens: scoreStack = scorePts777; break;
        }

        score += scoreStack;
        return scoreStack;
    }

    /// <summary>
    /// Fraction of a 52-card deck solved, clamped to 0..1. For example, 26 cards gives 0.5, and 60
    /// still gives 1.
    /// </summary>
    float computeSolvedCardScale()
    {
        float scale = Mathf.Clamp01(solvedCards / 52f);
        return scale;
    }

    /// <summary>
    /// The bonus is scale × seconds remaining × points per second. For example, 26 solved cards, 60
    /// seconds left and the default 10 points give 0.5 × 60 × 10 = 300.
    /// </summary>
    public float computeTimeBonus(float timeRemain, float timeMax)
    {
        float scale = computeSolvedCardScale();
        scoreFromTime = scale * timeRemain * scorePtsTimeRemain;
        return scoreFromTime;
    }

    public float scoreBonusTime(int cards, float timeRemain, float timeMax)
    {
        // solvedCards must be set before the bonus is computed, since computeSolvedCardScale reads
        // it.
        solvedCards = cards;
        scoreFromTime = computeTimeBonus(timeRemain, timeMax);
        score += scoreFromTime;
        return scoreFromTime;
    }

    /// <summary>
    /// Increments the streak, raises streakMax if needed, and pays (streak − 1) × step. With the
    /// default step of 250, the first hit of a streak scores 0, the second 250 and the third 500;
    /// bonusLevel returns that multiplier.
    /// </summary>
    public void scoreStreak(out float scoreDelta, out int bonusLevel)
    {
        ++streak;
        streakMax = Mathf.Max(streakMax, streak);

        //Starting at 0 points for the first one
        bonusLevel = streak - 1;

        // This branch is reached only if streak was negative before the increment; in that case
        // nothing is added to score.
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

    public void scoreStrike()
    {
        ++strikes;
    }
    
    /// <summary>
    /// Runs the base reset first, then clears the per-round counters; point values, strikeMax and
    /// allowLucky7 keep their configured settings.
    /// </summary>
    public override void resetScore()
    {
        base.resetScore();
        scoreFromTime = 0;
        solvedStacks = 0;
        solvedCards = 0;
        streak = 0;
        streakMax = 0;
        discards = 0;
        bustedCards = 0;
        bustedStacks = 0;
        strikes = 0;
    }
};
