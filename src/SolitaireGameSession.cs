/*
 * Holds the scoring rules and redraw counter for a classic Solitaire round, extending
 * GameSession's shared score and round time. addSolitaireParams or setDefaultParams must run first
 * to fill the live point values from supplied numbers or their *Default twins. Each card move has
 * a scoring method and a reverse method for undo; the reverse ones subtract the same amount and
 * floor score at zero. Redraws beyond the free count cost points. At the end, scoreBonusTime adds
 * a time bonus weighted by how many cards reached the foundations.
 */
using UnityEngine;

public class SolitaireGameSession : GameSession
{
    private int     freeRedrawsDefault = 3;
    
    private float   scorePtsFoundationPerValueDefault   = 10f;
    private float   scorePtsFoundationPerFaceDefault    = 10f;
    /// <summary>
    /// Has no initializer, so both this default and the live value below start at 0.
    /// Table-to-foundation moves then earn only the card-value part unless a parameter is supplied.
    /// </summary>
    private float   scorePtsTableToFoundationDefault;
    private float   scorePtsWasteToFoundationDefault    = 20f;
    private float   scorePtsWasteToTableDefault         = 20f;
    private float   scorePtsTableFlipDefault            = 20f;
    private float   scorePtsWasteToHandDefault          = 20f;
    private float   scorePtsTimeRemainDefault           = 4f;

    /// <summary>
    /// Last time bonus computed by computeTimeBonus; resetScore zeroes it.
    /// </summary>
    public float    scoreFromTime = 0;

    private float   scorePtsFoundationPerValue  = 10f;
    private float   scorePtsFoundationPerFace   = 10f;
    private float   scorePtsTableToFoundation;
    private float   scorePtsWasteToFoundation   = 20f;
    private float   scorePtsWasteToTable        = 20f;
    private float   scorePtsTableFlip           = 20f;
    private float   scorePtsWasteToHand         = 20f;
    private float   scorePtsTimeRemain          = 4f;

    /// <summary>
    /// Redraws allowed before scoreWasteToHand starts charging; compared against redraws.
    /// </summary>
    private int     freeRedraws = 3;

    public int      redraws = 0;

    public int drawCards = 3;
    public int drawCardsDefault = 3;

    /// <summary>
    /// Both defaults start at 0 and are copied into minCardsSolved and minDeckMoves by the param
    /// methods.
    /// </summary>
    public int minCardsSolvedDefault;
    public int minDeckMovesDefault;

    public int minCardsSolved;
    public int minDeckMoves;

    public SolitaireGameSession() : base()
    {

    }

    public static new SolitaireGameSession ActiveGame
    {
        get
        {
            GameSession session = GameSession.ActiveGame;
            if (session is SolitaireGameSession)
                return (SolitaireGameSession)session;
            return null;
        }
        set { GameSession.ActiveGame = value; }
    }

    /// <summary>
    /// Negative arguments select the matching default. drawCards and roundTime also fall back at
    /// zero, but point, redraw and minimum values keep a supplied 0. Unlike setDefaultParams, this
    /// leaves roundTimeDefault as it is.
    /// </summary>
    public void addSolitaireParams(int paramDrawCards,
                                   float paramRoundTime,
                                   float paramScorePtsFoundationPerValue,
                                   float paramScorePtsFoundationPerFace,
                                   float paramScorePtsTableToFoundation,
                                   float paramScorePtsWasteToFoundation,
                                   float paramScorePtsWasteToTable,
                                   float paramScorePtsTableFlip,
                                   float paramScorePtsWasteToHand,
                                   float paramScorePtsTimeRemain,
                                   int paramFreeRedraws,
                                   int paramMinCardsSolved,
                                   int paramMinDeckMoves)
    {
        drawCards = paramDrawCards > 0 ? paramDrawCards : drawCardsDefault;
        roundTime = paramRoundTime > 0 ? paramRoundTime : roundTimeDefault;
        scorePtsFoundationPerValue = paramScorePtsFoundationPerValue >= 0 ? paramScorePtsFoundationPerValue : scorePtsFoundationPerValueDefault;
        scorePtsFoundationPerFace = paramScorePtsFoundationPerFace >= 0 ? paramScorePtsFoundationPerFace : scorePtsFoundationPerFaceDefault;
        scorePtsTableToFoundation = paramScorePtsTableToFoundation >= 0 ? paramScorePtsTableToFoundation : scorePtsTableToFoundationDefault;
        scorePtsWasteToFoundation = paramScorePtsWasteToFoundation >= 0 ? paramScorePtsWasteToFoundation : scorePtsWasteToFoundationDefault;
        scorePtsWasteToTable = paramScorePtsWasteToTable >= 0 ? paramScorePtsWasteToTable : scorePtsWasteToTableDefault;
        scorePtsTableFlip = paramScorePtsTableFlip >= 0 ? paramScorePtsTableFlip : scorePtsTableFlipDefault;
        scorePtsWasteToHand = paramScorePtsWasteToHand >= 0 ? paramScorePtsWasteToHand : scorePtsWasteToHandDefault;
        scorePtsTimeRemain = paramScorePtsTimeRemain >= 0 ? paramScorePtsTimeRemain : scorePtsTimeRemainDefault;
        freeRedraws = paramFreeRedraws >= 0 ? paramFreeRedraws : freeRedrawsDefault;
        minCardsSolved = paramMinCardsSolved >= 0 ? paramMinCardsSolved : minCardsSolvedDefault;
        minDeckMoves = paramMinDeckMoves >= 0 ? paramMinDeckMoves : minDeckMovesDefault;
    }

    public void setDefaultParams()
    {
        // roundTimeDefault becomes 600 only when AppModel.SkillzEnabled is false; otherwise the
        // inherited value feeds roundTime.
        if (!AppModel.SkillzEnabled)
            roundTimeDefault = 600;

        drawCards = drawCardsDefault;
        roundTime = roundTimeDefault;
        scorePtsFoundationPerValue = scorePtsFoundationPerValueDefault;
        scorePtsFoundationPerFace = scorePtsFoundationPerFaceDefault;
        scorePtsTableToFoundation = scorePtsTableToFoundationDefault;
        scorePtsWasteToFoundation = scorePtsWasteToFoundationDefault;
        scorePtsWasteToTable = scorePtsWasteToTableDefault;
        scorePtsTableFlip = scorePtsTableFlipDefault;
        scorePtsWasteToHand = scorePtsWasteToHandDefault;
        scorePtsTimeRemain = scorePtsTimeRemainDefault;

        // NOTE: even if skillz is enabled, clients will have their own values
        // for this that we want to respect
        freeRedraws = freeRedrawsDefault;
        minCardsSolved = minCardsSolvedDefault;
        minDeckMoves = minDeckMovesDefault;
    }

    /// <summary>
    /// Ten through King earn the flat per-face amount. Any other card earns
    /// scorePtsFoundationPerValue times (11 minus its enum value), so lower enum values pay more: a
    /// value whose int is 3 gives 10 × 8 = 80 by default.
    /// </summary>
    private float getFoundationScore(Card card)
    {
        switch (card.val)
        {
            case Card.Value.Ten:
            case Card.Value.Jack:
            case Card.Value.Queen:
            case Card.Value.King:
                return scorePtsFoundationPerFace;
            default:
                float valueScale = 11f - (int)card.val;
                return scorePtsFoundationPerValue * valueScale;
        }
    }

    /// <summary>
    /// Move bonus plus card-value bonus; with the defaults, a Queen from the waste earns 20 + 10 =
    /// 30.
    /// </summary>
    public float scoreCardWasteToFoundation(Card card)
    {
        float delta_score = scorePtsWasteToFoundation + getFoundationScore(card);
        score += delta_score;
        return delta_score;
    }

    /// <summary>
    /// Undo of scoreCardWasteToFoundation: it takes off the same sum and floors score at 0, yet
    /// returns the full sum.
    /// </summary>
    public float scoreCardFoundationToWaste(Card card)
    {
        float delta_score = scorePtsWasteToFoundation + getFoundationScore(card);
        score -= delta_score;
        if (score < 0)
        {
            score = 0;
        }
        return delta_score;
    }

    /// <summary>
    /// Same card-value bonus, but the move part is scorePtsTableToFoundation, which is 0 unless
    /// addSolitaireParams supplied a value.
    /// </summary>
    public float scoreCardTableToFoundation(Card card)
    {
        float delta_score = scorePtsTableToFoundation + getFoundationScore(card);
        score += delta_score;
        return delta_score;
    }

    /// <summary>
    /// Undo of scoreCardTableToFoundation, floored at 0.
    /// </summary>
    public float scoreCardFoundationToTable(Card card)
    {
        float delta_score = scorePtsTableToFoundation + getFoundationScore(card);
        score -= delta_score;
        if (score < 0)
        {
            score = 0;
        }
        return delta_score;
    }

    /// <summary>
    /// Flat amount, whatever the card.
    /// </summary>
    public float scoreCardWasteToTable(Card card)
    {
        float delta_score = scorePtsWasteToTable;
        score += delta_score;
        return delta_score;
    }

    public float scoreCardTableToWaste(Card card)
    {
        float delta_score = scorePtsWasteToTable;
        score -= delta_score;
        if (score < 0)
        {
            score = 0;
        }
        return delta_score;
    }

    /// <summary>
    /// Flat reward for turning a table card face up; undoScoreCardTableFlip takes it back with a
    /// floor of 0.
    /// </summary>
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
    /// Negative once paid redraws have started: 3 free and 5 made gives -2.
    /// </summary>
    public int freeDrawsLeft()
    {
        return freeRedraws - redraws;
    }

    public int getRedraws()
    {
        return redraws;
    }

    /// <summary>
    /// Stores the count unchecked; freeDrawsLeft and scoreWasteToHand work from whatever value is
    /// set here.
    /// </summary>
    public void setRedraws(int newVal)
    {
        redraws = newVal;
    }

    public float redrawCost()
    {
        return scorePtsWasteToHand;
    }

    /// <summary>
    /// Increments redraws before comparing, so with the default 3 free redraws the fourth call is
    /// the first to deduct 20. It returns 0 for a free redraw and the full cost otherwise, even
    /// when the floor at 0 absorbed part of it.
    /// </summary>
    public float scoreWasteToHand()
    {
        float delta_score = 0;

        // compute cost
        redraws++;
        if (redraws > freeRedraws)
        {
            // deduct points as usual
            delta_score = scorePtsWasteToHand;
            score -= delta_score;
            if (score < 0)
            {
                score = 0;
            }
        }

        return delta_score;
    }

    public void undoRedraw()
    {
        // don't need to deduct since this will be recomputed
        redraws--;
        if (redraws < 0)
            redraws = 0;
    }

    /// <summary>
    /// Bonus = (1 − (1 − cards/52)^3) × timeRemain × scorePtsTimeRemain. With 26 cards and 100
    /// seconds: 0.5 cubed is 0.125, so the bonus is 0.875 × 400 = 350. All 52 cards give the full
    /// 400, and 0 cards give 0. This overwrites scoreFromTime without touching score.
    /// </summary>
    public float computeTimeBonus(float timeRemain, float timeMax, int cardsInFoundation)
    {
        float percentToSolved = (float)cardsInFoundation / 52f;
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

    /// <summary>
    /// Adds the value from computeTimeBonus to score and returns it.
    /// </summary>
    public float scoreBonusTime(float timeRemain, float timeMax, int cardsInFoundation)
    {
        scoreFromTime = computeTimeBonus(timeRemain, timeMax, cardsInFoundation);
        score += scoreFromTime;
        return scoreFromTime;
    }

    /// <summary>
    /// The base reset runs first, then the time bonus and redraw count; tuning and minimum values
    /// persist.
    /// </summary>
    public override void resetScore()
    {
        base.resetScore();

        scoreFromTime = 0;
        redraws = 0;
    }

}
