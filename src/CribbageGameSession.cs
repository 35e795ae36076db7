/*
 * Keeps the score state for a cribbage-style session and turns scoring events into points. The
 * active point values are set by addParams or setDefaultParams, and each score method returns its
 * value and records it through trackScoreStats. That records into score and into breakdown fields,
 * and the pegging and hand part of score is capped at MaxPegScore. Time, perfect and no-bust
 * bonuses are added to score outside that cap, and multiplyBaseScore later rescales only the
 * capped base part. CribResult and PlayResult carry a scoring type, a count and, for cribs, up to
 * five card values.
 */
using UnityEngine;

public class CribbageGameSession : GameSession
{
#region Scoring Structs (bonus scoring info)

  //when scoring, base the scoring type off teh CribScoreType
  public struct CribResult
  {
    /// <summary>
    /// For runs and flushes, count is the length that scoreCribResult passes on as len, and
    /// numCards tells how many of the five slots in cards hold real values.
    /// </summary>
    public int count;
    public CribScoreType type;
    public int[] cards;
    public int numCards;
    /// <summary>
    /// Each constructor allocates a new five-slot array. A default(CribResult) has cards set to
    /// null, so setCards needs a constructed value. Copies of the struct share one array because
    /// arrays are references.
    /// </summary>
    public CribResult(CribScoreType newType)
    {
      type = newType;
      count = 0;
      numCards = 0;
      cards = new int[5];
      for(int i = 0; i < 5; i++)
        cards[i] = 0;
    }
    public CribResult(CribScoreType newType, int newCount)
    {
      type = newType;
      count = newCount;
      numCards = 0;
      cards = new int[5];
      for(int i = 0; i < 5; i++)
        cards[i] = 0;
    }
    /// <summary>
    /// Each overload sets numCards to the slots it fills, and slots beyond numCards keep whatever
    /// values they held before.
    /// </summary>
    public void setCards(int newCard)
    {
      numCards = 1;
      cards[0] = newCard;
    }
    public void setCards(int c1, int c2, int c3, int c4, int c5)
    {
      numCards = 5;
      cards[0] = c1;
      cards[1] = c2;
      cards[2] = c3;
      cards[3] = c4;
      cards[4] = c5;
    }
    public void setCards(Vector2Int newCards)
    {
      numCards = 2;
      cards[0] = newCards.x;
      cards[1] = newCards.y;
    }
    public void setCards(Vector3Int newCards)
    {
      numCards = 3;
      cards[0] = newCards.x;
      cards[1] = newCards.y;
      cards[2] = newCards.z;
    }
    public void setCards(Vector4Int newCards)
    {
      numCards = 4;
      cards[0] = newCards.a;
      cards[1] = newCards.b;
      cards[2] = newCards.c;
      cards[3] = newCards.d;
    }
    /// <summary>
    /// The list may hold at most five entries, since cards has five slots and a sixth index throws.
    /// </summary>
    public void setCards(System.Collections.Generic.List<int> newCards)
    {
      numCards = newCards.Count;
      for(int i = 0; i < numCards; i++)
        cards[i] = newCards[i];
    }
  }
  public struct PlayResult
  {
    public PlayScoreType type;
    public int count;
    public PlayResult(PlayScoreType newType)
    {
      type = newType;
      count = 0;
    }
    public PlayResult(PlayScoreType newType, int newCount)
    {
      type = newType;
      count = newCount;
    }
  }

#endregion

#region CribbageGameSession type accessor

  /// <summary>
  /// Hides the base property. The getter casts with as, so it yields null when the active session
  /// is some other GameSession type, and the setter stores into the base slot.
  /// </summary>
  public static new CribbageGameSession ActiveGame
  {
  get
  {
    GameSession input = GameSession.ActiveGame;
    CribbageGameSession game = input as CribbageGameSession;
    return game;
  }
  set 
  {
    GameSession.ActiveGame = value;
  }
  }
  
#endregion

#region Enum Definitions

  public enum CribScoreType
  {
    /// <summary>
    /// Starting at -1 makes Crib15 equal zero. scoreCribResult has no case for CribNoScore, so it
    /// returns 0 for it and tracks nothing.
    /// </summary>
    CribNoScore = -1,
    Crib15,
    CribPair,
    CribTrip,
    CribQuad,
    CribRun,
    CribFlush,
    CribNibs,
    CribNobs
  } //this enum defines all of the ways players can score with a set of 4 cards
  
  public enum PlayScoreType
  {
    /// <summary>
    /// Setting PlayInvalid to zero makes it the value of an uninitialised PlayScoreType.
    /// </summary>
    PlayInvalid = 0,
    PlayNoScore,
    Play15,
    Play31,
    PlayPair,
    PlayRun,
    PlayLastCard
  } //this enum defines all of the ways players can score during a "counting" stage of play. 
#endregion
  

#region Default Scoring Parameters
  /// <summary>
  /// Fallback values: addParams uses one whenever its matching parameter is negative, and
  /// setDefaultParams copies every one of them.
  /// </summary>
  private float scorePts15Default = 2.0f; //this is the score multiplier for creating 15 by combining card values (pegging and scoring)
  private float scorePts31Default = 2.0f; //score for creating 31 during pegging
  private float scorePtsLastCardDefault = 1.0f;
  private float scorePtsRunDefault = 1.0f;
  private float scorePtsPairDefault = 2.0f; //score for a pair of cards
  private float scorePtsTripleDefault = 6.0f;
  private float scorePtsQuadDefault = 12.0f;
  private float scorePtsFlushDefault = 1.0f;
  private float scorePtsNibsDefault = 2.0f;
  private float scorePtsNobsDefault = 1.0f;

  private float scorePtsTimeRemainDefault = 5.0f; //points per second remaining
#endregion

#region Scoring Parameters
  /// <summary>
  /// These are the values the score methods read. They start equal to the defaults, so scoring
  /// works even before either configuration method runs.
  /// </summary>
  private float scorePts15 = 2.0f; //this is the score multiplier for creating 15 by combining card values (pegging and scoring)
  private float scorePts31 = 2.0f; //score for creating 31 during pegging
  private float scorePtsLastCard = 1.0f;
  private float scorePtsRun = 1.0f;
  private float scorePtsPair = 2.0f; //score for a pair of cards
  private float scorePtsTriple = 6.0f;
  private float scorePtsQuad = 12.0f;
  private float scorePtsFlush = 1.0f;
  private float scorePtsNibs = 2.0f;
  private float scorePtsNobs = 1.0f;

  private float scorePtsTimeRemain = 5.0f; //points per second remaining
  
  /// <summary>
  /// Neither addParams nor setDefaultParams changes these three values.
  /// </summary>
  private float scorePtsNoBust = 100f; //this is the bonus awarded if you never go bust
  private float scorePtsPerfect = 1000f; //this is the bonus awarded for a perfect game
  
  private float basePointMultiplier = 100.0f;
  #endregion

#region Score Parameters
  /// <summary>
  /// Used as the cap both in trackScoreStats and in clampScoreToMaxPeg.
  /// </summary>
  public const int MaxPegScore = 71;

  /// <summary>
  /// Gets only the part of each delta that fit under the cap, which is the part multiplyBaseScore
  /// rescales.
  /// </summary>
  public float scoreBase = 0.0f; //score from playing cards (pegging) and hands (non-crib cards)
  public float scoreBonus = 0.0f; //score bonus from finishing cribbage, getting no-bust bonus, etc
  public float scoreMuggins = 0.0f; //score from automatically calculating point shortfalls
  public float scorePegging = 0.0f; //score accrued JUST from pegging
  public float scoreHands = 0.0f; //score accrued JUST from hands/crib. Does not include muggins
  public float scoreFromTime = 0.0f; //tells how many points you got from your time remaining

  /// <summary>
  /// Divided by 52 to scale the time bonus, and set by scoreBonusTime.
  /// </summary>
  public int solvedCards = 0; //amount of cards solved inside round
  public int strikes = 0;
  public int stage = 0;
  public int stageMax = 4;

  public bool useLegacyTimeBonus = false;
  public bool useLegacyTimeBonusDefault = false;

  public System.Collections.Generic.List<PlayingCard> playedCards = new System.Collections.Generic.List<PlayingCard>();

  public int playedCardValue = 0;
#endregion
  
  public CribbageGameSession () : base ()
  {
  }
  
  /// <summary>
  /// A negative point parameter selects its default, while zero is accepted and makes that event
  /// worth nothing. Round time needs to be above zero: with paramPts15 = -1 fifteens score 2, with
  /// 0 they score 0, and a paramRoundTime of 0 gives 300.
  /// </summary>
  public void addParams(
    float paramRoundTime,
    float paramPts15,
    float paramPts31,
    float paramPtsLastCard,
    float paramPtsRun,
    float paramPtsPair,
    float paramPtsTriple,
    float paramPtsQuad,
    float paramPtsFlush,
    float paramPtsNibs,
    float paramPtsNobs,
    float paramPtsTimeRemain,
    int paramUseLegacyTimeBonus
    )
  {
    roundTimeDefault = 300f;
    roundTime = paramRoundTime > 0f ? paramRoundTime : roundTimeDefault;
    scorePts15 = paramPts15 >= 0 ? paramPts15 : scorePts15Default;
    scorePts31 = paramPts31 >= 0 ? paramPts31 : scorePts31Default;
    scorePtsLastCard = paramPtsLastCard >= 0 ? paramPtsLastCard : scorePtsLastCardDefault;
    scorePtsRun = paramPtsRun >= 0 ? paramPtsRun : scorePtsRunDefault;
    scorePtsPair = paramPtsPair >= 0 ? paramPtsPair : scorePtsPairDefault;
    scorePtsTriple = paramPtsTriple >= 0 ? paramPtsTriple : scorePtsTripleDefault;
    scorePtsQuad = paramPtsQuad >= 0 ? paramPtsQuad : scorePtsQuadDefault;
    scorePtsFlush = paramPtsFlush >= 0 ? paramPtsFlush : scorePtsFlushDefault;
    scorePtsNibs = paramPtsNibs >= 0 ? paramPtsNibs : scorePtsNibsDefault;
    scorePtsNobs = paramPtsNobs >= 0 ? paramPtsNobs : scorePtsNobsDefault;
    scorePtsTimeRemain = paramPtsTimeRemain >= 0 ? paramPtsTimeRemain : scorePtsTimeRemainDefault;
    // The int acts as three states: negative uses the default, 0 gives false and any positive
    // value gives true.
    useLegacyTimeBonus = paramUseLegacyTimeBonus >= 0 ? paramUseLegacyTimeBonus > 0 : useLegacyTimeBonusDefault;
  }
  
  public void setDefaultParams()
  {
    roundTimeDefault = 300f;
    roundTime = roundTimeDefault;
    scorePtsTimeRemain = scorePtsTimeRemainDefault;
    scorePts15 = scorePts15Default;
    scorePts31 = scorePts31Default;
    scorePtsLastCard = scorePtsLastCardDefault;
    scorePtsRun = scorePtsRunDefault;
    scorePtsPair = scorePtsPairDefault;
    scorePtsTriple = scorePtsTripleDefault;
    scorePtsQuad = scorePtsQuadDefault;
    scorePtsFlush = scorePtsFlushDefault;
    scorePtsNibs = scorePtsNibsDefault;
    scorePtsNobs = scorePtsNobsDefault;
    useLegacyTimeBonus = useLegacyTimeBonusDefault;
  }
  
  /// <summary>
  /// Scores a hand or crib result with whilePegging false, so points go to scoreHands. For example,
  /// CribRun with count 4 and scorePtsRun 1 yields 4.
  /// </summary>
  public float scoreCribResult(CribResult res, bool muggins)
  {
    float pointsScored = 0.0f;
    switch(res.type)
    {
    case CribScoreType.Crib15:
      pointsScored = score15(false, muggins);
      break;
    case CribScoreType.CribPair:
      pointsScored = scorePair(false, muggins);
      break;
    case CribScoreType.CribTrip:
      pointsScored = scoreTriple(false, muggins);
      break;
    case CribScoreType.CribQuad:
      pointsScored = scoreQuad(false, muggins);
      break;
    case CribScoreType.CribRun:
      pointsScored = scoreRun(false, muggins, res.count);
      break;
    case CribScoreType.CribFlush:
      pointsScored = scoreFlush(false, muggins, res.count);
      break;
    case CribScoreType.CribNibs:
      pointsScored = scoreNibs(false, muggins);
      break;
    case CribScoreType.CribNobs:
      pointsScored = scoreNobs(false, muggins);
      break;
    }
    return pointsScored;
  }
  
  /// <summary>
  /// The returned value is always the full configured amount, even when trackScoreStats trims what
  /// reaches score because of the cap.
  /// </summary>
  public float score15(bool whilePegging, bool muggins)
  {
    float pointsScored = scorePts15;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  public float score31(bool whilePegging, bool muggins)
  {
    float pointsScored = scorePts31;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  public float scoreLastCard(bool whilePegging, bool muggins)
  {
    float pointsScored = scorePtsLastCard;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  public float scorePair(bool whilePegging, bool muggins)
  {
    float pointsScored = scorePtsPair;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  public float scoreTriple(bool whilePegging, bool muggins)
  {
    float pointsScored = scorePtsTriple;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  public float scoreQuad(bool whilePegging, bool muggins)
  {
    float pointsScored = scorePtsQuad;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  /// <summary>
  /// Pays per card in the run, so a run of 3 at 1.0 per card returns 3.
  /// </summary>
  public float scoreRun(bool whilePegging, bool muggins, int len)
  {
    float pointsScored = scorePtsRun * len;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  /// <summary>
  /// Pays per card, so a flush of 4 at 1.0 per card returns 4.
  /// </summary>
  public float scoreFlush(bool whilePegging, bool muggins, int len)
  {
    float pointsScored = scorePtsFlush * len;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  public float scoreNibs(bool whilePegging, bool muggins)
  {
    float pointsScored = scorePtsNibs;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }
  
  public float scoreNobs(bool whilePegging, bool muggins)
  {
    float pointsScored = scorePtsNobs;
    trackScoreStats(whilePegging, muggins, pointsScored);
    return pointsScored;
  }

  /// <summary>
  /// Muggins points go only to scoreMuggins and never reach score. Other points are added to score,
  /// trimmed to the cap, and then the remaining delta goes to scoreBase and to either scorePegging
  /// or scoreHands.
  /// </summary>
  private void trackScoreStats(bool whilePegging, bool muggins, float delta){
    if(muggins){
      scoreMuggins += delta;
    }else{
      score += delta;
      // Example with the cap at 71: score 68 plus a delta of 6 gives 74, so delta becomes 6 - 3 =
      // 3 and score is set to 71. If score was already above 71 from bonuses, the trim is limited
      // to delta, so delta becomes 0 and score keeps its earlier value.
      if(score >= MaxPegScore){
        float trim = Mathf.Min(score - MaxPegScore, delta);
        delta -= trim;
        score -= trim;
      }
      scoreBase += delta;
      if(whilePegging){
        scorePegging += delta;
      }else{
        scoreHands += delta;
      }
    }
  }
    
  private float computeSolvedCardScale()
  {
    // The 52f forces float division. For example 26 cards give 0.5, more than 52 give 1, and
    // negative counts give 0.
    float solvedCardScale = Mathf.Clamp01(solvedCards / 52f);
    return solvedCardScale;
  }
    
  /// <summary>
  /// Stores the result in scoreFromTime but does not add it to score. For example 26 solved cards,
  /// 60 seconds left and 5 points per second give 0.5 * 60 * 5 = 150.
  /// </summary>
  public float computeTimeBonus(float timeRemain, float timeMax)
  {
    float solvedCardScale = computeSolvedCardScale();
    scoreFromTime = solvedCardScale * timeRemain * scorePtsTimeRemain;
    return scoreFromTime;
  }
  
  public float scoreBonusTime(int cards, float timeRemain, float timeMax)
  {
    // This must come first because computeTimeBonus reads solvedCards. The bonus is added to score
    // past the cap and not to scoreBase, so multiplyBaseScore does not scale it.
    solvedCards = cards;
    scoreFromTime = computeTimeBonus(timeRemain, timeMax);
    score += scoreFromTime;
    return scoreFromTime;
  }
  
  /// <summary>
  /// scoreBonus is overwritten, not added to. If both this and scoreNoBustGame run, score gets both
  /// bonuses but scoreBonus keeps only the later one.
  /// </summary>
  public float scorePerfectGame()
  {
    float pointsScored = scorePtsPerfect;
    scoreBonus = pointsScored;
    score += pointsScored;
    return pointsScored;
  }
    
  public float scoreNoBustGame()
  {
    float pointsScored = scorePtsNoBust;
    scoreBonus = pointsScored;
    score += pointsScored;
    return pointsScored;
  }

  public float getScoreMultiplier()
  {
    return basePointMultiplier;
  }

  /// <summary>
  /// Swaps the scoreBase part of score for scoreBase times the multiplier and returns the increase.
  /// For example, score 80 with scoreBase 71 becomes 80 - 71 + 7100 = 7109, returning 7029.
  /// scoreBase is left unchanged, so a second call adds another 7029.
  /// </summary>
  public float multiplyBaseScore(){
    float start = score;
    score -= scoreBase;
    score += scoreBase * basePointMultiplier;
    return score - start;
  }

  /// <summary>
  /// Only counts strikes; nothing in this class limits or acts on the total.
  /// </summary>
  public void scoreStrike()
  {
    ++strikes;
  }
  
 
  public void nextStage()
  {
    // Nothing here compares stage against stageMax.
    ++stage;
  }

  /// <summary>
  /// Can only lower score, and it also cuts bonuses and scaled base points down to 71.
  /// </summary>
  public void clampScoreToMaxPeg(){
    if(score > MaxPegScore)
      score = MaxPegScore;
  }
  
  /// <summary>
  /// Clears the session totals and counters, while point parameters, playedCards and
  /// playedCardValue keep their values.
  /// </summary>
  public override void resetScore()
  {
    base.resetScore();
    scoreFromTime = 0f;
    solvedCards = 0;
    scoreMuggins = 0.0f;
    scorePegging = 0.0f;
    scoreHands = 0.0f;
    scoreBonus = 0.0f;
    scoreBase = 0f;
    strikes = 0;
    stage = 0;
  }
}
