/*
 * Tracks score and redraws for one Pyramid round, on top of the score and round time kept by
 * GameSession. Callers first fix the tuning with addSolitaireParams or setDefaultParams, which
 * copy either supplied values or the matching *Default fields into the live fields read by every
 * scoring method. During play, scorePair and scoreWasteToHand change score and return the delta,
 * and undoScorePair and undoRedraw reverse them. At the end, scoreGameDone, scoreCardRemain and
 * scoreBonusTime add bonuses, the last two scaled by solvedCards. resetScore clears the per-round
 * counters between rounds.
 */
using UnityEngine;

public class PyramidGameSession : GameSession
{
    private int freeRedrawsDefault = 0;

    /// <summary>
    /// Fallback values, copied into the live fields below when a parameter is negative or when
    /// setDefaultParams runs.
    /// </summary>
    private float scorePtsGameDoneDefault = 200f;
    private float scorePtsScoreWastePairDefault = 50f;
    private float scorePtsScoreMixedPairDefault = 100f;
    private float scorePtsScoreTablePairDefault = 150f;
    private float scorePtsTimeRemainDefault = 4f;
    private float scorePtsCardsRemainDefault = 50f;
    private float scorePtsWasteToHandDefault = 50f;

    /// <summary>
    /// Portions of score that came from scoreCardRemain and from the time bonus. scoreFromCards
    /// accumulates, while scoreFromTime is overwritten by each bonus computation.
    /// </summary>
    public float scoreFromCards = 0;
    public float scoreFromTime = 0;

    /// <summary>
    /// Live values read by the scoring methods. They equal the defaults until addSolitaireParams or
    /// setDefaultParams overwrites them.
    /// </summary>
    private float scorePtsGameDone = 200f;
    private float scorePtsScoreWastePair = 50f;
    private float scorePtsScoreMixedPair = 100f;
    private float scorePtsScoreTablePair = 150f;
    private float scorePtsTimeRemain = 4f;
    private float scorePtsCardsRemain = 50f;
    private float scorePtsWasteToHand = 50f;

    /// <summary>
    /// Number of redraws that cost nothing. With 0, the first redraw already deducts points.
    /// </summary>
    private int freeRedraws = 0;

    public int drawCards = 3;
    public int drawCardsDefault = 3;

    public int clearedStacks = 0;
    /// <summary>
    /// Set by callers and read by computeSolvedCardScale to scale both end-of-round bonuses.
    /// </summary>
    public int solvedCards = 0;

    /// <summary>
    /// Redraws made this round. scoreWasteToHand raises it and undoRedraw lowers it, and it is
    /// compared with freeRedraws to decide whether a redraw costs points.
    /// </summary>
    public int redraws = 0;

    public PyramidGameSession() : base()
    {

    }

    /// <summary>
    /// Typed view of the shared active session. The getter returns null when the active session is
    /// another GameSession subtype, and the setter stores into the base property.
    /// </summary>
    public static new PyramidGameSession ActiveGame
    {
        get
        {
            GameSession session = GameSession.ActiveGame;
            if (session is PyramidGameSession)
                return (PyramidGameSession)session;
            return null;
        }
        set { GameSession.ActiveGame = value; }
    }

    /// <summary>
    /// drawCards and roundTime need a value above zero, while point and redraw values also accept
    /// zero. So -1 falls back to the default but 0 switches that score off: paramScorePtsGameDone =
    /// -1 gives 200, and 0 gives 0.
    /// </summary>
    public void addSolitaireParams(int paramDrawCards,
                                   float paramRoundTime,
                                   float paramScorePtsGameDone,
                                   float paramScorePtsScoreWastePair,
                                   float paramScorePtsScoreMixedPair,
                                   float paramScorePtsScoreTablePair,
                                   float paramScorePtsTimeRemain,
                                   float paramScorePtsCardsRemain,
                                   float paramScorePtsWasteToHand,
                                   int paramFreeRedraws
    )
    {
        // roundTimeDefault is set before roundTime so that a non-positive paramRoundTime falls
        // back to 600, or to 240 when AppModel.SkillzEnabled is true.
        if (!AppModel.SkillzEnabled)
            roundTimeDefault = 600;
        else
            roundTimeDefault = 240;

        drawCards = paramDrawCards > 0 ? paramDrawCards : drawCardsDefault;
        roundTime = paramRoundTime > 0 ? paramRoundTime : roundTimeDefault;

        scorePtsGameDone = paramScorePtsGameDone >= 0 ? paramScorePtsGameDone : scorePtsGameDoneDefault;
        scorePtsScoreWastePair = paramScorePtsScoreWastePair >= 0 ? paramScorePtsScoreWastePair : scorePtsScoreWastePairDefault;
        scorePtsScoreMixedPair = paramScorePtsScoreMixedPair >= 0 ? paramScorePtsScoreMixedPair : scorePtsScoreMixedPairDefault;
        scorePtsScoreTablePair = paramScorePtsScoreTablePair >= 0 ? paramScorePtsScoreTablePair : scorePtsScoreTablePairDefault;
        scorePtsTimeRemain = paramScorePtsTimeRemain >= 0 ? paramScorePtsTimeRemain : scorePtsTimeRemainDefault;
        scorePtsCardsRemain = paramScorePtsCardsRemain >= 0 ? paramScorePtsCardsRemain : scorePtsCardsRemainDefault;
        scorePtsWasteToHand = paramScorePtsWasteToHand >= 0 ? paramScorePtsWasteToHand : scorePtsWasteToHandDefault;

        freeRedraws = paramFreeRedraws >= 0 ? paramFreeRedraws : freeRedrawsDefault;
    }

    /// <summary>
    /// Returns every tuning value to its default, using the same round-time choice as
    /// addSolitaireParams.
    /// </summary>
    public void setDefaultParams()
    {
        if (!AppModel.SkillzEnabled)
            roundTimeDefault = 600;
        else
            roundTimeDefault = 240;

        drawCards = drawCardsDefault;
        roundTime = roundTimeDefault;

        scorePtsGameDone = scorePtsGameDoneDefault;
        scorePtsScoreWastePair = scorePtsScoreWastePairDefault;
        scorePtsScoreMixedPair = scorePtsScoreMixedPairDefault;
        scorePtsScoreTablePair = scorePtsScoreTablePairDefault;
        scorePtsTimeRemain = scorePtsTimeRemainDefault;
        scorePtsCardsRemain = scorePtsCardsRemainDefault;
        scorePtsWasteToHand = scorePtsWasteToHandDefault;

        // NOTE: even if skillz is enabled, clients will have their own values
        // for this that we want to respect
        freeRedraws = freeRedrawsDefault;
    }

    public enum PairType { Waste, Mixed, Table }

    /// <summary>
    /// Single-card case: the result is Table or Waste depending on the card's origin stack, never
    /// Mixed.
    /// </summary>
    public PyramidGameSession.PairType getPairType(PlayingCard c1)
    {
        if (c1.originStack.type == CardStack.StackType.Table)
            return PyramidGameSession.PairType.Table;
        return PyramidGameSession.PairType.Waste;
    }

    /// <summary>
    /// Two Table origins give Table, exactly one gives Mixed, and none gives Waste.
    /// </summary>
    public PyramidGameSession.PairType getPairType(PlayingCard c1, PlayingCard c2)
    {
        if (c1.originStack.type == CardStack.StackType.Table && c2.originStack.type == CardStack.StackType.Table)
            return PyramidGameSession.PairType.Table;
        if (c1.originStack.type == CardStack.StackType.Table || c2.originStack.type == CardStack.StackType.Table)
            return PyramidGameSession.PairType.Mixed;
        return PyramidGameSession.PairType.Waste;
    }

    /// <summary>
    /// Adds the points for the pair kind and returns them. With c2 omitted it scores a single card
    /// through the one-argument getPairType, so a lone table card earns the Table rate (150 by
    /// default).
    /// </summary>
    public float scorePair(PlayingCard c1, PlayingCard c2 = null)
    {
        float delta_pts = 0;
        PairType pairType;
        if (c2 == null)
        {
            pairType = getPairType(c1);
        }
        else
        {
            pairType = getPairType(c1, c2);
        }

        // do scoring
        switch (pairType)
        {
            case PairType.Table:
                delta_pts = scorePtsScoreTablePair;
                break;
            case PairType.Mixed:
                delta_pts = scorePtsScoreMixedPair;
                break;
            default:
            case PairType.Waste:
                delta_pts = scorePtsScoreWastePair;
                break;
        }
        score += delta_pts;

        return delta_pts;
    }

    /// <summary>
    /// Undo counterpart of scorePair: it removes the same amount and floors score at zero, but
    /// still returns the full amount. With score 30 and a 50-point waste pair, score becomes 0 and
    /// 50 is returned.
    /// </summary>
    public float undoScorePair(PlayingCard c1, PlayingCard c2)
    {
        float delta_pts = 0;
        PairType pairType;
        if (c2 == null)
        {
            pairType = getPairType(c1);
        }
        else
        {
            pairType = getPairType(c1, c2);
        }

        // do scoring
        switch (pairType)
        {
            case PairType.Table:
                delta_pts = scorePtsScoreTablePair;
                break;
            case PairType.Mixed:
                delta_pts = scorePtsScoreMixedPair;
                break;
            default:
            case PairType.Waste:
                delta_pts = scorePtsScoreWastePair;
                break;
        }
        score -= delta_pts;
        if (score < 0)
            score = 0;

        return delta_pts;
    }

    /// <summary>
    /// Adds scorePtsGameDone (200 by default) to score and returns it.
    /// </summary>
    public float scoreGameDone()
    {
        float delta_pts = scorePtsGameDone;
        score += delta_pts;
        return delta_pts;
    }

    /// <summary>
    /// Goes negative once redraws exceed freeRedraws: 2 free and 3 made gives -1.
    /// </summary>
    public int freeDrawsLeft()
    {
        return freeRedraws - redraws;
    }

    /// <summary>
    /// Points a paid redraw deducts; it does not check whether the next redraw would still be free.
    /// </summary>
    public float redrawCost()
    {
        return scorePtsWasteToHand;
    }

    /// <summary>
    /// Counts the redraw first, then charges only if the new count passes freeRedraws. With 2 free,
    /// the first two calls return 0 and the third deducts 50 by default. Score is floored at 0
    /// while the full charge is still returned.
    /// </summary>
    public float scoreWasteToHand()
    {
        float delta_pts = 0;

        // compute cost
        redraws++;
        if (redraws > freeRedraws)
        {
            // deduct points as usual
            delta_pts = scorePtsWasteToHand;
            score -= delta_pts;
            if (score < 0)
            {
                score = 0;
            }
        }

        return delta_pts;
    }

    /// <summary>
    /// Only the counter changes, and it is floored at 0.
    /// </summary>
    public void undoRedraw()
    {
        // don't need to deduct since this will be recomputed
        redraws--;
        if (redraws < 0)
            redraws = 0;
    }

    /// <summary>
    /// solvedCards divided by 28, clamped to 0..1: 14 solved gives 0.5, and 28 or more gives 1.
    /// </summary>
    private float computeSolvedCardScale()
    {
        float scale = Mathf.Clamp01((float)solvedCards / 28f);
        return scale;
    }

    /// <summary>
    /// With 14 solved cards and the default 50 points this adds 25 to both score and
    /// scoreFromCards.
    /// </summary>
    public float scoreCardRemain()
    {
        float scale = computeSolvedCardScale();

        float delta_pts = scale * scorePtsCardsRemain;
        score += delta_pts;
        scoreFromCards += delta_pts;
        return delta_pts;
    }

    /// <summary>
    /// Leaves score unchanged but overwrites scoreFromTime with scale × seconds left ×
    /// scorePtsTimeRemain, e.g. 0.5 × 60 × 4 = 120.
    /// </summary>
    public float computeTimeBonus(float timeRemain, float timeMax)
    {
        float scale = computeSolvedCardScale();

        scoreFromTime = scale * timeRemain * scorePtsTimeRemain;
        return scoreFromTime;
    }

    /// <summary>
    /// Same value as computeTimeBonus, but also added to score.
    /// </summary>
    public float scoreBonusTime(float timeRemain, float timeMax)
    {
        scoreFromTime = computeTimeBonus(timeRemain, timeMax);
        score += scoreFromTime;
        return scoreFromTime;
    }

    /// <summary>
    /// The base reset runs first, then the per-round counters here return to zero; tuning values
    /// and freeRedraws stay as set.
    /// </summary>
    public override void resetScore()
    {
        base.resetScore();

        scoreFromCards = 0;
        scoreFromTime = 0;
        redraws = 0;
        clearedStacks = 0;
    }

}
