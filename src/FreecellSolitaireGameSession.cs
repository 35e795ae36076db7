using UnityEngine;

public class FreecellSolitaireGameSession : GameSession 
{
   /// <summary> Solitaire specific version of session </summary>

    // Allows access to active game without casting
    new public static FreecellSolitaireGameSession ActiveGame
    {
        // Returns null when the active session is some other game type, instead of failing the
        // cast.
        get { GameSession gen = GameSession.ActiveGame; return (gen is FreecellSolitaireGameSession ? (FreecellSolitaireGameSession)gen : null); }
        set { GameSession.ActiveGame = value; }
    }

    // Default values
    float scorePtsTableToFoundationDefault = 0;
    float scorePtsFreeToFoundationDefault = 0;
    float scorePtsFoundationPerValueDefault = 10;
    float scorePtsFoundationPerFaceDefault = 20;
    float scorePtsCardUnlockDefault = 20;
    float scorePtsTimeRemainDefault = 4;

    // Specialized scoring constants (update loads these from config)
    float scorePtsFoundationPerValue = 10;
    float scorePtsFoundationPerFace = 20;
    float scorePtsTableToFoundation = 0;
    float scorePtsFreeToFoundation = 0;
    float scorePtsCardUnlock = 20;
    float scorePtsTimeRemain = 4;

    // Talley of individual scores to make up total
    public float scoreFromTime = 0;

    public void addSolitaireParams(float paramRoundTime, float paramScorePtsFoundationPerValue, float paramScorePtsFoundationPerFace,
                               float paramScorePtsTableToFoundation, float paramScorePtsFreeToFoundation,
                               float paramScorePtsCardUnlock, float paramScorePtsTimeRemain)
    {
        /// <summary> Sets active parameters for card scoring </summary>

        // Accept round time parameter, and sub in scoring if negative
        roundTime = (paramRoundTime > 0 ? paramRoundTime : roundTimeDefault);
        scorePtsFoundationPerValue = paramScorePtsFoundationPerValue >= 0 ? paramScorePtsFoundationPerValue : scorePtsFoundationPerValueDefault;
        scorePtsFoundationPerFace = paramScorePtsFoundationPerFace >= 0 ? paramScorePtsFoundationPerFace : scorePtsFoundationPerFaceDefault;
        scorePtsTableToFoundation = paramScorePtsTableToFoundation >= 0 ? paramScorePtsTableToFoundation : scorePtsTableToFoundationDefault;
        scorePtsFreeToFoundation = paramScorePtsFreeToFoundation >= 0 ? paramScorePtsFreeToFoundation : scorePtsFreeToFoundationDefault;
        scorePtsCardUnlock = paramScorePtsCardUnlock >= 0 ? paramScorePtsCardUnlock : scorePtsCardUnlockDefault;
        scorePtsTimeRemain = paramScorePtsTimeRemain >= 0 ? paramScorePtsTimeRemain : scorePtsTimeRemainDefault;
    }

    public void setDefaultParams()
    {
        /// <summary> Sets default scoring parameters </summary>

        // Use default values for scores and time
        if (!AppModel.SkillzEnabled)
            roundTimeDefault = 600;     // Hard coded 10 minute time minimum
        roundTime = roundTimeDefault;
        scorePtsFoundationPerValue = scorePtsFoundationPerValueDefault;
        scorePtsFoundationPerFace = scorePtsFoundationPerFaceDefault;
        scorePtsTableToFoundation = scorePtsTableToFoundationDefault;
        scorePtsFreeToFoundation = scorePtsFreeToFoundationDefault;
        scorePtsCardUnlock = scorePtsCardUnlockDefault;
        scorePtsTimeRemain = scorePtsTimeRemainDefault;
    }

    float getFoundationScore(Card card)
    {
        /// <summary> Returns the score based on the face value of the card on the foundation </summary>

        switch (card.val)
        {
            case Card.Value.Ten:
            case Card.Value.Jack:
            case Card.Value.Queen:
            case Card.Value.King:
                return scorePtsFoundationPerFace;
            default:
                // Assumes Card.Value is numbered so that lower cards give a higher count. The
                // subtraction only holds under the numbering of that enum.
                float count = 11 - (int)card.val;
                return scorePtsFoundationPerValue * count;
        }
    }

    public float scoreCardFreeToFoundation(Card card)
    {
        /// <summary> Computes and records score for advancing a card to the foundation </summary>

        // Record score based on card value
        float ret = scorePtsFreeToFoundation + getFoundationScore(card);
        score += ret;
        return ret;
    }

    /// <summary>
    /// Takes off the same amount that scoreCardFreeToFoundation added for this card. The score
    /// never goes below zero, so an undo near zero loses the rest.
    /// </summary>
    public float scoreCardFoundationToFree(Card card)
    /// <summary> Computes and records score for regressing a card from the foundation </summary>
    {
        // Record score based on card value
        float ret = scorePtsFreeToFoundation + getFoundationScore(card);
        score -= ret;
        if (score < 0) score = 0;

        return ret;
    }

    public float scoreCardTableToFoundation(Card card)
    {
        /// <summary> Computes and records score for advancing a card to the foundation </summary>

        // Record score based on card value
        float ret = scorePtsTableToFoundation + getFoundationScore(card);
        score += ret;
        return ret;
    }
    /// <summary>
    /// Reverses scoreCardTableToFoundation and is clamped at zero the same way.
    /// </summary>
    public float scoreCardFoundationToTable(Card card)
    {
        /// <summary> Computes and records score for regressing a card from the foundation </summary>

        // Record score based on card value
        float ret = scorePtsTableToFoundation + getFoundationScore(card);
        score -= ret;
        if (score < 0) score = 0;
        return ret;
    }

    public float scoreCardUnlocked(int cards)
    {
        /// <summary> Scores how many cards were unlocked by moving a card stack to another pile </summary>
        float ret = scorePtsCardUnlock * cards;
        score += ret;
        return ret;
    }

    /// <summary>
    /// The weight is 1 - (1 - f)^2, where f = cards/52. For example, 26 cards gives 0.75, and 52
    /// cards gives 1. timeMax is not used.
    /// </summary>
    public float computeTimeBonus(float timeRemain, float timeMax, int cardsInFoundation)
    {
        /// <summary> Given a remaining time, returns the apprpriate score/time factor given the number of cards sorted </summary>

        // Scale total possible score by cards in foundation
        float percFoundation = cardsInFoundation / 52.0f;

        // Invert percentage
        float perc1 = 1 - percFoundation;

        // Square the score so it's not a linear payout
        float perc2 = perc1 * perc1;

        // Bring back to normal
        float perc3 = 1 - perc2;

        // Scale remaining time by points per second
        float ret = timeRemain * scorePtsTimeRemain;

        // Modify result so there's almost no score until most cards are almost sorted
        scoreFromTime = perc3 * ret;

        // Return result
        return scoreFromTime;
    }

    /// <summary>
    /// Adds to score every time it is called, so it should be called once per round.
    /// </summary>
    public float scoreBonusTime(float timeRemain, float timeMax, int cardsInFoundation)
    {
        /// <summary> Given a remaining time, computes and records score and returns score/time factor given a number of cards sorted </summary>

        // Get adjusted score value and record it in scores
        scoreFromTime = computeTimeBonus(timeRemain, timeMax, cardsInFoundation);
        score += scoreFromTime;
        return scoreFromTime;
    }

    public override void resetScore()
    {
        /// <summary> Resets all scores </summary>
        base.resetScore();
        scoreFromTime = 0;
    }
}
