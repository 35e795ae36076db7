/*
 * Keeps the score and stage progress for a poker-hand game session built on GameSession. Tunable
 * fields (round time, time-bonus rate, four stage multipliers, points per hand type and per
 * high-card rank) each have a matching Default field. addSolitaireParams sets some of them from
 * caller values with fallbacks, and setDefaultParams restores them all. During play,
 * scoreStackClear prices each cleared hand using the multiplier of the current stage and adds it
 * to the per-type tallies and the inherited score. scoreCardPlayed and nextStage track the eight
 * cards of each stage and the four stages. scoreBonusTime adds the end bonus from time left and
 * cards solved, and resetScore clears the running state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PokerGameSession : GameSession {
    /// <summary>
    /// Ordered weakest to strongest; each member's integer value (0 to 9) is also its slot in
    /// scoredHands and handScores, which hold exactly ten entries.
    /// </summary>
    public enum HandType {
        HighCard,
        OnePair,
        TwoPair,
        ThreeOfAKind,
        Straight,
        Flush,
        FullHouse,
        FourOfAKind,
        StraightFlush,
        RoyalFlush
    };

    // DEFAULTS
    float scoreMultiplierRound1Default = 1.0f;
    float scoreMultiplierRound2Default = 1.0f;
    float scoreMultiplierRound3Default = 1.25f;
    float scoreMultiplierRound4Default = 1.5f;

    /// <summary>
    /// A high-card clear scores 0 base points by default, so it earns only the rank bonus and any
    /// kicker.
    /// </summary>
    float scorePtsHandHighCardDefault = 0f;
    float scorePtsHandOnePairDefault = 75f;
    float scorePtsHandTwoPairDefault = 175f;
    float scorePtsHandThreeOfAKindDefault  = 300f;
    float scorePtsHandStraightDefault = 500f;
    float scorePtsHandFlushDefault = 700f;
    float scorePtsHandFullHouseDefault = 900f;
    float scorePtsHandFourOfAKindDefault = 2000f;
    float scorePtsHandStraightFlushDefault = 3000f;
    float scorePtsHandRoyalFlushDefault = 4000f;


    // PARAMS
    float scoreMultiplierRound1 = 1.0f;
    float scoreMultiplierRound2 = 1.0f;
    float scoreMultiplierRound3 = 1.25f;
    float scoreMultiplierRound4 = 1.5f;

    /// <summary>
    /// addSolitaireParams has no parameter for this field or for the rank bonuses below, so only
    /// setDefaultParams changes them.
    /// </summary>
    float scorePtsHandHighCard = 0f;
    float scorePtsHandOnePair = 75f;
    float scorePtsHandTwoPair = 175f;
    float scorePtsHandThreeOfAKind = 300f;
    float scorePtsHandStraight = 500f;
    float scorePtsHandFlush = 700f;
    float scorePtsHandFullHouse = 900f;
    float scorePtsHandFourOfAKind = 2000f;
    float scorePtsHandStraightFlush = 3000f;
    float scorePtsHandRoyalFlush = 4000f;

    // DEFAULTS
    float scorePtsHighTwoDefault = 15f;
    float scorePtsHighThreeDefault = 20f;
    float scorePtsHighFourDefault = 25f;
    float scorePtsHighFiveDefault = 30f;
    float scorePtsHighSixDefault = 35f;
    float scorePtsHighSevenDefault = 40f;
    float scorePtsHighEightDefault = 45f;
    float scorePtsHighNineDefault = 50f;
    float scorePtsHighTenDefault = 55f;
    float scorePtsHighJackDefault = 60f;
    float scorePtsHighQueenDefault = 65f;
    float scorePtsHighKingDefault = 70f;
    float scorePtsHighAceDefault = 75f;

    // PARAMS
    float scorePtsHighTwo = 15f;
    /// <summary>
    /// Rank bonus added on top of the hand's base points: 15 for a Two, rising by 5 per rank to 75
    /// for an Ace, which counts as the highest rank here.
    /// </summary>
    float scorePtsHighThree = 20f;
    float scorePtsHighFour = 25f;
    float scorePtsHighFive = 30f;
    float scorePtsHighSix = 35f;
    float scorePtsHighSeven = 40f;
    float scorePtsHighEight = 45f;
    float scorePtsHighNine = 50f;
    float scorePtsHighTen = 55f;
    float scorePtsHighJack = 60f;
    float scorePtsHighQueen = 65f;
    float scorePtsHighKing = 70f;
    float scorePtsHighAce = 75f;

    // DEFAULTS
    float scorePtsTimeRemainDefault = 4f;

    // PARAMS
    float scorePtsTimeRemain = 4f;

    /// <summary>
    /// Indexed by (int)HandType: scoredHands counts clears of each type, and handScores sums their
    /// points after the stage multiplier.
    /// </summary>
    public int[] scoredHands = new int[10];
    public float[] handScores = new float[10];
    /// <summary>
    /// Holds the most recent time bonus, which is also added to score.
    /// </summary>
    public float scoreFromTime = 0f;

    /// <summary>
    /// Set by scoreBonusTime and read as a share of 52 cards by computeSolvedCardScale.
    /// </summary>
    public int solvedCards = 0;

    /// <summary>
    /// Zero-based stage index that selects the multiplier in getBonusForStage; stageMax 4 matches
    /// the four round multipliers.
    /// </summary>
    public int stage = 0;
    public int stageMax = 4;
    /// <summary>
    /// scoreCardPlayed reports the stage as full once cardsThisStage reaches this count.
    /// </summary>
    public int cardsPerStage = 8; 
    public int cardsThisStage = 0;


    /* cards per stage is 8 */

    public static PokerGameSession ActiveGame {
        // Returns null when no session is active or when the active one is a different GameSession
        // subtype, because `is` is false for null.
        get {
            GameSession ss = GameSession.ActiveGame;
            if(ss is PokerGameSession) {
                return ss as PokerGameSession;
            } else {
                return null;
            }
        }
        // Stores into the base ActiveGame, so a poker session set here is visible through both
        // properties.
        set {
            GameSession.ActiveGame = value;
        }
    }

    /// <summary>
    /// A negative value means "use the default" for every parameter except round time, which also
    /// falls back at exactly 0. A value of 0 is therefore kept for points and multipliers: a round
    /// multiplier of 0 makes every hand in that stage score nothing. For example,
    /// paramScoreHandFlush = -1 gives 700.
    /// </summary>
    public void addSolitaireParams(
        float paramRoundTime, 
        float paramScorePtsTimeRemain,
        float paramScoreMultiplierRound1,
        float paramScoreMultiplierRound2,
        float paramScoreMultiplierRound3,
        float paramScoreMultiplierRound4,
        float paramScoreHandOnePair,
        float paramScoreHandTwoPair,
        float paramScoreHandThreeOfAKind,
        float paramScoreHandStraight,
        float paramScoreHandFlush,
        float paramScoreHandFullHouse,
        float paramScoreHandFourOfAKind,
        float paramScoreHandStraightFlush,
        float paramScoreHandRoyalFlush
    ) {

        // The inherited default is set first so that the fallback on the next line picks up 180.
        roundTimeDefault = 180f;

        roundTime = paramRoundTime > 0 ? paramRoundTime : roundTimeDefault;
        scorePtsTimeRemain = paramScorePtsTimeRemain >= 0 ? paramScorePtsTimeRemain : scorePtsTimeRemainDefault;
        scoreMultiplierRound1 = paramScoreMultiplierRound1 >= 0 ? paramScoreMultiplierRound1 : scoreMultiplierRound1Default;
        scoreMultiplierRound2 = paramScoreMultiplierRound2 >= 0 ? paramScoreMultiplierRound2 : scoreMultiplierRound2Default;
        scoreMultiplierRound3 = paramScoreMultiplierRound3 >= 0 ? paramScoreMultiplierRound3 : scoreMultiplierRound3Default;
        scoreMultiplierRound4 = paramScoreMultiplierRound4 >= 0 ? paramScoreMultiplierRound4 : scoreMultiplierRound4Default;
        scorePtsHandOnePair = paramScoreHandOnePair >= 0 ? paramScoreHandOnePair : scorePtsHandOnePairDefault;
        scorePtsHandTwoPair = paramScoreHandTwoPair >= 0 ? paramScoreHandTwoPair : scorePtsHandTwoPairDefault;
        scorePtsHandThreeOfAKind = paramScoreHandThreeOfAKind >= 0 ? paramScoreHandThreeOfAKind : scorePtsHandThreeOfAKindDefault;
        scorePtsHandStraight = paramScoreHandStraight >= 0 ? paramScoreHandStraight : scorePtsHandStraightDefault;
        scorePtsHandFlush = paramScoreHandFlush >= 0 ? paramScoreHandFlush : scorePtsHandFlushDefault;
        scorePtsHandFullHouse = paramScoreHandFullHouse >= 0 ? paramScoreHandFullHouse : scorePtsHandFullHouseDefault;
        scorePtsHandFourOfAKind = paramScoreHandFourOfAKind >= 0 ? paramScoreHandFourOfAKind : scorePtsHandFourOfAKindDefault;
        scorePtsHandStraightFlush = paramScoreHandStraightFlush >= 0 ? paramScoreHandStraightFlush : scorePtsHandStraightFlushDefault;
        scorePtsHandRoyalFlush = paramScoreHandRoyalFlush >= 0 ? paramScoreHandRoyalFlush : scorePtsHandRoyalFlushDefault;
    }

    /// <summary>
    /// Restores every tunable field, including the high-card hand and rank points that
    /// addSolitaireParams leaves alone.
    /// </summary>
    public void setDefaultParams() {
        roundTimeDefault = 180f;
        
        roundTime = roundTimeDefault;
        scorePtsTimeRemain = scorePtsTimeRemainDefault;
        scoreMultiplierRound1 = scoreMultiplierRound1Default;
        scoreMultiplierRound2 = scoreMultiplierRound2Default;
        scoreMultiplierRound3 = scoreMultiplierRound3Default;
        scoreMultiplierRound4 = scoreMultiplierRound4Default;
        scorePtsHandHighCard = scorePtsHandHighCardDefault;
        scorePtsHandOnePair = scorePtsHandOnePairDefault;
        scorePtsHandTwoPair = scorePtsHandTwoPairDefault;
        scorePtsHandThreeOfAKind = scorePtsHandThreeOfAKindDefault;
        scorePtsHandStraight = scorePtsHandStraightDefault;
        scorePtsHandFlush = scorePtsHandFlushDefault;
        scorePtsHandFullHouse = scorePtsHandFullHouseDefault;
        scorePtsHandFourOfAKind = scorePtsHandFourOfAKindDefault;
        scorePtsHandStraightFlush = scorePtsHandStraightFlushDefault;
        scorePtsHandRoyalFlush = scorePtsHandRoyalFlushDefault;
        scorePtsHighAce = scorePtsHighAceDefault;
        scorePtsHighTwo = scorePtsHighTwoDefault;
        scorePtsHighThree = scorePtsHighThreeDefault;
        scorePtsHighFour = scorePtsHighFourDefault;
        scorePtsHighFive = scorePtsHighFiveDefault;
        scorePtsHighSix = scorePtsHighSixDefault;
        scorePtsHighSeven = scorePtsHighSevenDefault;
        scorePtsHighEight = scorePtsHighEightDefault;
        scorePtsHighNine = scorePtsHighNineDefault;
        scorePtsHighTen = scorePtsHighTenDefault;
        scorePtsHighJack = scorePtsHighJackDefault;
        scorePtsHighQueen = scorePtsHighQueenDefault;
        scorePtsHighKing = scorePtsHighKingDefault;
    }

    /// <summary>
    /// Points = (hand base points + rank bonus + kicker if positive) × multiplier for the current
    /// stage, recorded under the hand type and added to score. Example: a Flush, King high, kicker
    /// 3 in stage 2 gives (700 + 70 + 3) × 1.25 = 966.25.
    /// </summary>
    public float scoreStackClear(HandType type, Card.Value highCard, int kickerValue) {

        float basePoints = 0f;

        switch(type) {
            case HandType.HighCard:
                basePoints = scorePtsHandHighCard;
                break;
            case HandType.OnePair:
                basePoints = scorePtsHandOnePair;
                break;
            case HandType.TwoPair:
                basePoints = scorePtsHandTwoPair;
                break;
            case HandType.ThreeOfAKind:
                basePoints = scorePtsHandThreeOfAKind;
                break;
            case HandType.Straight:
                basePoints = scorePtsHandStraight;
                break;
            case HandType.Flush:
                basePoints = scorePtsHandFlush;
                break;
            case HandType.FullHouse:
                basePoints = scorePtsHandFullHouse;
                break;
            case HandType.FourOfAKind:
                basePoints = scorePtsHandFourOfAKind;
                break;
            case HandType.StraightFlush:
                basePoints = scorePtsHandStraightFlush;
                break;
            case HandType.RoyalFlush:
                basePoints = scorePtsHandRoyalFlush;
                break;
            default:
                basePoints = 0f;
                break;
        }

        // A rank not listed below adds no bonus.
        switch(highCard) {
            case Card.Value.Ace:
                basePoints += scorePtsHighAce;
                break;
            case Card.Value.Two: 
                basePoints += scorePtsHighTwo;
                break;
            case Card.Value.Three:
                basePoints += scorePtsHighThree;
                break;
            case Card.Value.Four:
                basePoints += scorePtsHighFour;
                break;
            case Card.Value.Five:
                basePoints += scorePtsHighFive;
                break;
            case Card.Value.Six:
                basePoints += scorePtsHighSix;
                break;
            case Card.Value.Seven:
                basePoints += scorePtsHighSeven;
                break;
            case Card.Value.Eight:
                basePoints += scorePtsHighEight;
                break;
            case Card.Value.Nine:
                basePoints += scorePtsHighNine;
                break;
            case Card.Value.Ten:
                basePoints += scorePtsHighTen;
                break;
            case Card.Value.Jack:
                basePoints += scorePtsHighJack;
                break;
            case Card.Value.Queen:
                basePoints += scorePtsHighQueen;
                break;
            case Card.Value.King:
                basePoints += scorePtsHighKing;
                break;
            default:
                break;
        }

        // A kicker of zero or below adds nothing.
        if(kickerValue > 0) {
            basePoints += kickerValue;
        }

        // Uses stage as it stands when the hand is scored; a stage past 3 scores at 1.0.
        float scoreMul = getBonusForStage(stage);

        basePoints *= scoreMul;

        // The hand type must be 0 to 9 to fit the ten-slot arrays.
        scoredHands[(int)type] += 1;
        handScores[(int)type] += basePoints;
        // score is inherited from GameSession and also receives the time bonus.
        score += basePoints;

        return basePoints;
    }

    /// <summary>
    /// Stages 0 to 3 map to the round 1 to 4 multipliers; any other index, including negative ones,
    /// returns 1.0.
    /// </summary>
    public float getBonusForStage(int which) {
        switch(which) {
            case 0:
                return scoreMultiplierRound1;
            case 1:
                return scoreMultiplierRound2;
            case 2:
                return scoreMultiplierRound3;
            case 3:
                return scoreMultiplierRound4;
            default:
                return 1.0f;
        }
    }

    /// <summary>
    /// Example: 26 solved gives 0.5; 60 clamps to 1.0; a negative count clamps to 0.
    /// </summary>
    float computeSolvedCardScale() {
        float solvedCardsRatio = Mathf.Clamp01(solvedCards / 52f);
        return solvedCardsRatio;
    }

    /// <summary>
    /// Example: 26 cards solved, 40 seconds left, 4 points per second gives 0.5 × 40 × 4 = 80.
    /// </summary>
    public float computeTimeBonus(float timeRemain, float timeMax) {
        float solvedCardsRatio = computeSolvedCardScale();

        // The time bonus is scaled by the share of cards solved; once every card is cleared the ratio is 1.0
        scoreFromTime = (solvedCardsRatio * timeRemain) * scorePtsTimeRemain;

        return scoreFromTime;
    }

    /// <summary>
    /// solvedCards must be stored before computing, because computeTimeBonus reads it through
    /// computeSolvedCardScale. Each call adds the bonus to score again.
    /// </summary>
    public float scoreBonusTime(int cards, float timeRemain, float timeMax) {
        solvedCards = cards;
        scoreFromTime = computeTimeBonus(timeRemain, timeMax);
        score += scoreFromTime;

        return scoreFromTime;
    }

    /// <summary>
    /// Advances the stage and restarts the card count. Returns true once the stage reaches
    /// stageMax: starting from 0, the fourth call moves stage from 3 to 4 and returns true.
    /// </summary>
    public bool nextStage() {
        stage += 1;
        cardsThisStage = 0;

        return stage >= stageMax;
    }

    /// <summary>
    /// Returns true on the eighth card of a stage and on every call after that until nextStage
    /// resets the count.
    /// </summary>
    public bool scoreCardPlayed() {
        ++cardsThisStage;
        return cardsThisStage >= cardsPerStage;
    }

    /// <summary>
    /// Clears the running score state but leaves solvedCards and all tuned parameters as they are.
    /// </summary>
    public override void resetScore() {
        base.resetScore();

        scoreFromTime = 0f;
        stage = 0;
        cardsThisStage = 0;

        // The bound of 10 matches the length of both per-type arrays.
        for(int i = 0; i < 10; ++i) {
            scoredHands[i] = 0;
            handScores[i] = 0f;
        }
    }

    /// <summary>
    /// Display name for a hand type; a value outside the enum gives an empty string.
    /// </summary>
    public static String ToString(HandType hand) {
        switch(hand) {
            case HandType.HighCard:
                return "High Card";
            case HandType.OnePair:
                return "One Pair";
            case HandType.TwoPair:
                return "Two Pair";
            case HandType.ThreeOfAKind:
                return "Three of a Kind";
            case HandType.Straight:
                return "Straight";
            case HandType.Flush:
                return "Flush";
            case HandType.FullHouse:
                return "Full House";
            case HandType.FourOfAKind:
                return "Four of a Kind";
            case HandType.StraightFlush:
                return "Straight Flush";
            case HandType.RoyalFlush:
                return "Royal Flush";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Most cases name only the high rank. TwoPair reads cards[0] and cards[2], and FullHouse reads
    /// cards[0] and cards[3], so the list must be ordered with the larger group first: two pairs at
    /// indices 0-1 and 2-3, or trips at 0-2 then the pair. A shorter list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string HandString(HandType hand, Card.Value high, List<Card> cards) {
        switch(hand) {
            case HandType.HighCard:
                return Card.ToString(high) + " high";
            case HandType.OnePair:
                return "Pair of " + Card.ToString(high) + "s"; 
            case HandType.TwoPair:
                return "Two Pair, " + cards[0].ToString() + "s over " + cards[2].ToString() + "s";
            case HandType.ThreeOfAKind:
                return "Set of " + Card.ToString(high) + "s";
            case HandType.Straight:
                return "Straight to the " + Card.ToString(high);
            case HandType.Flush:
                return "Flush, " + Card.ToString(high) + " high";
            case HandType.FullHouse:
                return "Full House, " + cards[0].ToString() + "s over " + cards[3].ToString() + "s";
            case HandType.FourOfAKind:
                return "Quad " + Card.ToString(high) + "s";
            case HandType.StraightFlush:
                return "Straight Flush to the " + Card.ToString(high);
            case HandType.RoyalFlush:
                return "Royal Flush";
            default:
                return string.Empty;
        }
    }
}
