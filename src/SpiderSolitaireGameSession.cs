/*
 * Keeps the scoring for a Spider Solitaire round on top of GameSession's score and round time. The
 * param methods choose the suit count and point values. Play calls then award flips, solved stacks
 * and completion, and scoreBonusTime adds a bonus weighted by how few face-down cards remain. Undo
 * works either per flip through undoScoreCardTableFlip or by restoring a saved score through
 * undoScore.
 */
using UnityEngine;

public class SpiderSolitaireGameSession : GameSession
{
    private float scorePtsSolvedStackDefault = 200f;
    private float scorePtsGameDoneDefault = 200f;
    private float scorePtsTableFlipDefault = 50f;
    private float scorePtsTimeRemainDefault = 4.0f;
    private float scorePtsUndoFlipCostDefault = 20f;

    public float scoreFromTime = 0;
    /// <summary>
    /// Incremented by scoreSolvedStack and zeroed by resetScore.
    /// </summary>
    public int solvedStacks = 0;

    private float scorePtsSolvedStack = 200f;
    private float scorePtsGameDone = 200f;
    private float scorePtsTableFlip = 50f;
    private float scorePtsTimeRemain = 4.0f;
    private float scorePtsUndoFlipCost = 20f;

    public int suits = 1;
    public int suitsDefault = 1;

    public SpiderSolitaireGameSession()
        : base()
    {

    }

    public new static SpiderSolitaireGameSession ActiveGame
    {
        get
        {
            GameSession session = GameSession.ActiveGame;
            if (session is SpiderSolitaireGameSession)
                return (SpiderSolitaireGameSession)session;
            return null;
        }
        set { GameSession.ActiveGame = value; }
    }

    /// <summary>
    /// Negative values pick the default. suits and roundTime also fall back at zero, while a 0
    /// point value switches that reward off.
    /// </summary>
    public void addSolitaireParams(int paramSuits,
                                   float paramRoundTime,

                                   float paramScorePtsSolvedStack,
                                   float paramScorePtsGameDone,
                                   float paramScorePtsTableFlip,
                                   float paramScorePtsTimeRemain,
                                   float paramScorePtsUndoFlipCost)
    {
        suits = paramSuits > 0 ? paramSuits : suitsDefault;
        roundTime = paramRoundTime > 0 ? paramRoundTime : roundTimeDefault;
        scorePtsSolvedStack = paramScorePtsSolvedStack >= 0 ? paramScorePtsSolvedStack : scorePtsSolvedStackDefault;
        scorePtsGameDone = paramScorePtsGameDone >= 0 ? paramScorePtsGameDone : scorePtsGameDoneDefault;
        scorePtsTableFlip = paramScorePtsTableFlip >= 0 ? paramScorePtsTableFlip : scorePtsTableFlipDefault;
        scorePtsTimeRemain = paramScorePtsTimeRemain >= 0 ? paramScorePtsTimeRemain : scorePtsTimeRemainDefault;
        scorePtsUndoFlipCost = paramScorePtsUndoFlipCost >= 0 ? paramScorePtsUndoFlipCost : scorePtsUndoFlipCostDefault;
    }

    /// <summary>
    /// roundTimeDefault is set to 600 only when AppModel.SkillzEnabled is false; otherwise the
    /// inherited default is used.
    /// </summary>
    public void setDefaultParams()
    {
        if (!AppModel.SkillzEnabled)
            roundTimeDefault = 600;

        suits = suitsDefault;
        roundTime = roundTimeDefault;

        scorePtsSolvedStack = scorePtsSolvedStackDefault;
        scorePtsGameDone = scorePtsGameDoneDefault;
        scorePtsTableFlip = scorePtsTableFlipDefault;
        scorePtsTimeRemain = scorePtsTimeRemainDefault;
        scorePtsUndoFlipCost = scorePtsUndoFlipCostDefault;
    }

    public float scoreCardTableFlip(Card card)
    {
        float delta_score = scorePtsTableFlip;
        score += delta_score;
        return delta_score;
    }

    public float undoScoreCardTableFlip(Card card)
    {
        float delta_score = scorePtsTableFlip;
        score -= delta_score;
        if (score < 0)
        {
            score = 0;
        }
        return delta_score;
    }

    /// <summary>
    /// Each call counts one more solved stack as well as adding its points.
    /// </summary>
    public float scoreSolvedStack()
    {
        float delta_score = scorePtsSolvedStack;
        solvedStacks++;
        score += delta_score;
        return delta_score;
    }

    public float scoreGameDone()
    {
        float delta_score = scorePtsGameDone;
        score += delta_score;
        return delta_score;
    }

    /// <summary>
    /// Progress is (30 − faceDownCards)/30, so the weight is 1 − (faceDownCards/30)^3. With 15
    /// face-down cards and 50 seconds left: 1 − 0.125 = 0.875, times 50 × 4 gives 175. No face-down
    /// cards give the full amount, and 30 give 0.
    /// </summary>
    public float computeTimeBonus(float timeRemain, float timeMax, int faceDownCards)
    {
        float percentToSolved = (30 - faceDownCards) / 30f;
        float percentToSolvedInv = 1 - percentToSolved;

        // weight the time bonus such that the faster
        // you solve cards, the higher the time scaler
        const int bonusScaleRate = 3;
        float timeScaleW = Mathf.Pow(percentToSolvedInv, bonusScaleRate);
        float timeScaleWInv = 1 - timeScaleW;

        float ptsTimeRemain = timeRemain * scorePtsTimeRemain;
        scoreFromTime = timeScaleWInv * ptsTimeRemain;
        return scoreFromTime;
    }

    public float scoreBonusTime(float timeRemain, float timeMax, int faceDownCards)
    {
        scoreFromTime = computeTimeBonus(timeRemain, timeMax, faceDownCards);
        score += scoreFromTime;
        return scoreFromTime;
    }

    /// <summary>
    /// Restores a score saved before the move, then charges scorePtsUndoFlipCost if that move had
    /// flipped a card: prevScore 10 with the default cost 20 ends at 0.
    /// </summary>
    public void undoScore(float prevScore, bool didFlip)
    {
        score = prevScore;
        if (didFlip)
        {
            score -= scorePtsUndoFlipCost;
            if (score < 0)
            {
                score = 0;
            }
        }
    }

    /// <summary>
    /// The base reset runs first, then the solved-stack count and time bonus are cleared; tuning
    /// values persist.
    /// </summary>
    public override void resetScore()
    {
        base.resetScore();

        solvedStacks = 0;
        scoreFromTime = 0;
    }
}
