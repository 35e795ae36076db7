/*
 * Cycles a five-card hand display forever: after startDelay the cards appear, and each round puts
 * them face down at the start point, loads a randomly chosen hand's faces, deals them one by one
 * to their up positions, flips them up, holds, flips them back and sends them to the end point.
 * Hands come from the serialized hands array, which loadHands builds in the editor from
 * handStrings; Start never parses the strings itself. swapHands maps each card's value and suit
 * indices to a sprite from the four suit arrays. Cards 0 to 4 are indexed directly, so cards,
 * referencePosUp and every hand need at least five entries.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections;

public class CribbageHomeCardAnimator : MonoBehaviour
{
    #region Refs
    [FoldoutGroup("Refs")]
    [TitleAttribute("Cards")]
    public HomeCard[] cards;
    
    
    [TitleAttribute("Card Faces")]
    [FoldoutGroup("Refs")]
    public Sprite[] spriteC;
    [FoldoutGroup("Refs")]
    public Sprite[] spriteD;
    [FoldoutGroup("Refs")]
    public Sprite[] spriteH;
    [FoldoutGroup("Refs")]
    public Sprite[] spriteS;
    
    [TitleAttribute("Reference Positions")]
    [FoldoutGroup("Refs")]
    public Transform referencePosStart;
    [FoldoutGroup("Refs")]
    public Transform referencePosEnd;
    [FoldoutGroup("Refs")]
    public Transform[] referencePosUp;
    #endregion
    
    #region Settings
    [FoldoutGroup("Settings")]
    public string[] handStrings;
    /// <summary>
    /// Serialized result of loadHands; runtime code reads only this, so edits to handStrings take
    /// effect only after loadHands runs again.
    /// </summary>
    [FoldoutGroup("Settings")]
    public Hand[] hands;
    #endregion
    
    #region Animation
    [FoldoutGroup("Animation")]
    public float startDelay = 2f;
    [TitleAttribute("Drawing")]
    [FoldoutGroup("Animation")]
    public float drawDelayTime = 0.05f;
    [TitleAttribute("Flipping")]
    [FoldoutGroup("Animation")]
    public float flipDelayTime = 0.05f;
    [FoldoutGroup("Animation")]
    public float flipStartDelay = 0.5f;
    [TitleAttribute("Showing")]
    [FoldoutGroup("Animation")]
    public float showDelayTime = 3f;
    [TitleAttribute("Hiding")]
    [FoldoutGroup("Animation")]
    public float flipHideDelay = 0.2f;
    [FoldoutGroup("Animation")]
    public float hideDelayTime = 0.1f;
    [FoldoutGroup("Animation")]
    public float loopDelayTime = 2f;
    #endregion
    
    
    //===========================================================
    #region Hands
    [System.Serializable]
    public class Hand {
        public string str;
        
        public int[] cardSuits;
        public int[] cardVals;
    }
    
    /// <summary>
    /// Index of the hand currently shown; it starts at -1, so the swapHands(0) call in Start always
    /// assigns sprites.
    /// </summary>
    private int whichHand = -1;
    
    /// <summary>
    /// Odin draws this as an inspector button; it replaces the whole hands array with one parsed
    /// Hand per string, in the same order.
    /// </summary>
    [ButtonAttribute]
    public void loadHands ()
    {
        int len = handStrings.Length;
        hands = new Hand[len];
        for (int iH = 0; iH < len; iH++) {
            hands[iH] = parseHand(handStrings[iH]);
        }
        
        Debug.LogFormat("Found hands {0}", hands);
    }
    private Hand parseHand (string handName)
    {
        char[] splitChar = {','};
        // Each comma-separated entry is one card, read as a value character followed by a suit
        // character; any further characters in an entry are ignored.
        var cardPairs = handName.Split(splitChar);
        
        int numCards = cardPairs.Length;
        Hand newHand = new Hand();
        newHand.str = handName;
        newHand.cardSuits = new int[numCards];
        newHand.cardVals = new int[numCards];
        // The value is shifted down by one so it can index the suit sprite arrays directly.
        for (int iC = 0; iC < numCards; iC++) {
            // get split card strings
            string str = cardPairs[iC];
            
            // val
            newHand.cardVals[iC] = (int)Card.StringToVal(str[0]) - 1;
            // suit
            newHand.cardSuits[iC] = (int)Card.StringToSuit(str[1]);
        }
        return newHand;
    }
    #endregion
    
    
    //=====================================================================
    #region Start
    // Start is called before the first frame update
    void Start()
    {
        // set first hand
        swapHands(0);
        
        // hide all cards
        int count = cards.Length;
        // Cards stay hidden until animateLoop finishes its startDelay wait.
        for (int i = 0; i < count; i++) {
            cards[i].gameObject.Deactivate();
        }
        
        StartCoroutine(animateLoop());
    }
    
    IEnumerator animateLoop ()
    {
        yield return new WaitForSeconds(startDelay);
        
        int len = cards.Length;
        for (int i = 0; i < len; i++) {
            cards[i].gameObject.Activate();
        }
        
        WaitForSeconds loopDelay = new WaitForSeconds(loopDelayTime);
        
        int loops = 0;
        // Runs for the object's lifetime; each pass awaits the show and hide coroutines in turn,
        // so one round ends before the next reset.
        while (true) {
            // reset cards back to start
            resetCards();
            // swap to next hand
            swapHands(Random.Range(0, hands.Length));
            
            // draw cards
            yield return animateShow();
            
            // flip remaining cards
            yield return animateHide();
            
            yield return loopDelay;
            loops++;
        }
    }
    
    IEnumerator animateShow ()
    {
        WaitForSeconds drawDelay = new WaitForSeconds(drawDelayTime);
        WaitForSeconds showDelay = new WaitForSeconds(showDelayTime);
        
        WaitForSeconds flipDelay = new WaitForSeconds(flipDelayTime);
    
        // draw cards to up position
        for (int i = 4; i >= 0; i--) {
            // Deals from card 4 down to card 0, each to its own up slot, pausing drawDelayTime
            // between cards.
            cards[i].setTargetAngle(referencePosUp[i].eulerAngles.z, true);
            cards[i].setTargetPos(referencePosUp[i].position, true);
            
            yield return drawDelay;
        }
        
        yield return new WaitForSeconds(flipStartDelay);
        
        for (int i = 4; i >= 0; i--) {
            // flip cards over
            cards[i].flipFace(true, true);
            yield return flipDelay;
        }
        
        // wait for cards to all show
        yield return showDelay;
    }
    IEnumerator animateHide ()
    {
        WaitForSeconds flipDelay = new WaitForSeconds(flipDelayTime);

        // Unlike the show, the delay comes before each flip, and cards turn face down from 0 up to
        // 4.
        for (int i = 0; i < 5; i++) {
            // flip cards over
            yield return flipDelay;
            
            cards[i].flipFace(false, true);
        }
        yield return new WaitForSeconds(flipHideDelay);
        
    
        WaitForSeconds drawDelay = new WaitForSeconds(hideDelayTime);
        
        // draw cards back
        for (int i = 4; i >= 0; i--) {
            // All five cards go to the same end point and angle, last card first.
            cards[i].setTargetAngle(referencePosEnd.eulerAngles.z, true);
            cards[i].setTargetPos(referencePosEnd.position, true);
            
            yield return drawDelay;
        }
    }
    
    void resetCards ()
    {
        // set all cards to the start position, face down
        int count = cards.Length;
        for (int i = 0; i < count; i++) {
            // Runs at the top of every round, after the previous round left the cards at the end
            // point.
            cards[i].flipFace(false, false);
            
            cards[i].setTargetAngle(referencePosStart.eulerAngles.z, false);
            cards[i].setTargetPos(referencePosStart.position, false);
        }
    }
    
    void swapHands (int newHand)
    {
        // A random pick equal to the current hand leaves the sprites as they are.
        if (whichHand == newHand) {
            // already current hand
            return;
        }
    
        int len = hands.Length;
        // The modulo folds an out-of-range index back into hands; e.g. with 4 hands, 6 maps to
        // hand 2.
        whichHand = newHand % len;
        Hand h = hands[whichHand];
        for (int i = 0; i < 5; i++) {
            cards[i].setSprite(getSpriteForCard(h.cardVals[i], h.cardSuits[i]));
        }
    }
    Sprite getSpriteForCard (int valIndex, int suitIndex)
    {
        // Suit indices 0 to 3 select spriteC, spriteD, spriteH and spriteS; any other suit yields
        // null.
        switch (suitIndex) {
            case 0: return spriteC[valIndex];
            case 1: return spriteD[valIndex];
            case 2: return spriteH[valIndex];
            case 3: return spriteS[valIndex];
        }
        return null;
    }
    #endregion
}
