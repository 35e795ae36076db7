using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scores one cribbage hand of five cards (four in the stack plus the shared card) and also scores
/// each card as it is played. prepareHandCounting must run before checkSelectedSet or checkMissed,
/// because they read the index lists it builds.
/// </summary>
public class CribbageSolver
{
    /// <summary>
    /// This class handles the task of all the internals of computing a crib hand candidates
    /// </summary>

    // Private info on game, stacks, etc
    CribbageGameSession game;           // Game this solver is attached to

    // Info about current hand being counted (from prepareHandCounting call)
    PlayingCard sharedCard;             // Shared card to draw from
    /// <summary>
    /// Counts the shared card too, so it runs from 0 to 4. checkSelectedFlush and checkMissedFlush
    /// use it to leave the shared card out of a 4-flush.
    /// </summary>
    int sharedCardIndex;                // Index (0-4) in sorted hand that shared card is
    bool cribFlush4;                    // True if there's a flush of 4 (not including shared card)
    bool cribFlush5;                    // True if there's a flush of 5
    bool foundNibs;                     // True if the nibs have been found for this hand
    bool foundNobs;                     // True if the nobs have been found for this hand
    bool foundFlush4;                   // True if the 4-flush has been found
    bool foundFlush5;                   // True if the 5-flush has been found
    /// <summary>
    /// Each pair, trip, quad, 15, run, flush and nibs/nobs adds one here. It counts scoring sets,
    /// not points.
    /// </summary>
    int cribScores;                     // Number of scores in this hand (for checking)
    /// <summary>
    /// checkSelectedSet adds one for each result it reports. checkMissed compares this total with
    /// cribScores.
    /// </summary>
    int foundScores;                    // Number of scores found in this round (for checking)

    // Lists of results
    public List<CribbageGameSession.PlayResult> playResults = new List<CribbageGameSession.PlayResult>(); // Computed play results from playCard
    public List<CribbageGameSession.CribResult> cribResults = new List<CribbageGameSession.CribResult>(); // Computed crib results from checkMissed or checkSelectedSet

    // Working variables used by solver functions below
    List<Card> sortedCards = new List<Card>();                  // Models of cards used in countRun
    List<PlayingCard> cribCardsWithoutShared = new List<PlayingCard>(); // Similar to cribCards, but without the shared card (arranged for flush checking)
    /// <summary>
    /// Indices into this list (0-4) are the card identity used by every set list below and by
    /// selectedCards. Sets can only be compared because both sides use the same sorted order.
    /// </summary>
    List<PlayingCard> cribCards = new List<PlayingCard>();      // List of current crib selection, sorted by value (low to high)
    List<Vector2Int> cribPairs = new List<Vector2Int>();        // List of potential pair selections
    List<Vector3Int> cribTrips = new List<Vector3Int>();        // List of potential 3 of a kind selections
    List<Vector4Int> cribQuads = new List<Vector4Int>();        // List of potential 4 of a kind selections
    /// <summary>
    /// Each entry is sorted ascending, so it can be matched element by element against the sorted
    /// selectedCards.
    /// </summary>
    List<List<int>> crib15s = new List<List<int>>();            // List of potential 15 selections. Note: Contains variable number of entries per spot
    List<List<int>> cribRuns = new List<List<int>>();           // List of potential run selections. Note: Contains variable number of entries per spot
    int cribNobs = -1;                                          // Index of Jack of matching suite to shared card
    int cribNibs = -1;                                          // Index of shared card, if it's a Jack
    /// <summary>
    /// Each found list must stay the same length as its matching set list, because they are indexed
    /// together.
    /// </summary>
    List<bool> foundPairs = new List<bool>();                   // Mirror of cribPairs to track which ones were found/removed from consideration
    List<bool> foundTrips = new List<bool>();                   // Mirror of cribTrips to track which ones were found/removed from consideration
    List<bool> foundQuads = new List<bool>();                   // Mirror of cribQuads to track which ones were found/removed from consideration
    List<bool> found15s = new List<bool>();                     // Mirror of crib15s to track which ones were found/removed from consideration
    List<bool> foundRuns = new List<bool>();                    // Mirror of cribRuns to track which ones were found/removed from consideration
    /// <summary>
    /// Holds indices into cribCards, sorted ascending, so each check can compare them position by
    /// position.
    /// </summary>
    List<int> selectedCards = new List<int>(5);                 // Working list of currently selected cards

    public List<PlayingCard> getCribCards()
    {
        /// <summary> Returns the cribCards array (this is used to set up the cribSort in the Cribbage Level </summary>
        return cribCards;
    }

    public void setupStacks(CribbageGameSession newgame)
    {
        /// <summary> This takes the stacks that this game instance should evaluate for scoring </summary>

        // Set game we should check scores for
        game = newgame;
    }

    /// <summary>
    /// The running pile total may never pass 31. For example, a pile of 25 accepts a 6 but not a 7.
    /// </summary>
    public bool canPlay(PlayingCard card)
    {
        /// <summary> Returns true if the indicated card can be played according to cribbage rules </summary>

		return 31 >= (card.model.CribbageValue + game.playedCardValue);
    }
    public bool playCard(PlayingCard card)
    {
        /// <summary> Plays the indicated card and computes scores from the play, return true if there were scorable combinations </summary>

        // Clear list of play results
        playResults.Clear();

        // Check for scoring situations
        int cardValue = card.model.CribbageValue;               // Cribbage value of card being played
		// The old total is kept before the add, so the 15 and 31 checks see exactly the new total
		// of the pile.
		int oldCardValue = game.playedCardValue;	            // Cribbage value of the play pile before this card
		game.playedCardValue += cardValue;			            // Keep track of how many points in the pile now
        // The card must go into playedCards before countPairs and countRun run, because both
        // measure from the newly played last card.
        game.playedCards.Add(card);                             // Add card to list of played cards for tracking future pairs, runs
        int newCardValue = oldCardValue + cardValue;            // This is the new value of the play pile after the card was added

        // Check for 31/15. Only one can be true at a time (since cards all have values > 1)
        if (newCardValue == 31)
            playResults.Add(new CribbageGameSession.PlayResult(CribbageGameSession.PlayScoreType.Play31));
        else if (newCardValue == 15)
            playResults.Add(new CribbageGameSession.PlayResult(CribbageGameSession.PlayScoreType.Play15));

        // Evaluate pairs/trips/quads
        int comboCount = countPairs();
        // countPairs returns how many earlier cards match the new one, so adding 1 gives the size
        // of the set. For example, 2 means three of a kind.
        if (comboCount > 0)
            playResults.Add(new CribbageGameSession.PlayResult(CribbageGameSession.PlayScoreType.PlayPair, comboCount + 1));

        // Evaluate runs
        int runCount = countRun();
        // countRun returns the length of the longest run made by the trailing cards, or 0 if there
        // is none.
        if (runCount > 0)
            playResults.Add(new CribbageGameSession.PlayResult(CribbageGameSession.PlayScoreType.PlayRun, runCount));

        // Return true if got some results
        return playResults.Count > 0;
    }

    /// <summary>
    /// Walks back from the last card and stops at the first card that does not pair with it.
    /// Matches are only counted while they are next to each other at the end of the pile.
    /// </summary>
    int countPairs()
    {
        /// <summary> Counts up the number of matching trailing values in the cards </summary>

        int numCards = game.playedCards.Count;
        
        // No pairs if only a single card
        if (numCards <= 1)
            return 0;

        // Grab last card for reference and compare subsequent cards
        int ret = 0;
        // Every earlier card is compared with the last card only. Trailing cards of the same value
        // give 1, 2 or 3.
        Card lastCard = game.playedCards[numCards - 1].model;
        for (int i = numCards - 2; i >= 0; i--)
        {
            // Increment number found if pair found
            if (lastCard.PairsWith(game.playedCards[i].model))
                ++ret;
            else
                break;
        }

        // Return number of pairs found
        return ret;
    }

    /// <summary>
    /// Adds cards one at a time, from the newest back to older ones. It remembers the largest group
    /// that is fully consecutive.
    /// </summary>
    int countRun()
    {
        /// <summary> Count up the number of cards that currently form the end of a run </summary>
        int numCards = game.playedCards.Count;      // Number of cards currently played

        // Can't count anything if one or two cards in
        if (numCards <= 2)
            return 0;

        // Sort cards backwards (from end to start)
        sortedCards.Clear();
        // Stays 0 until a consecutive group of at least 3 is seen. A later, larger group
        // overwrites it.
        int result = 0;
        // A group only counts if it is a block of the most recent cards. Each step back extends
        // the group by one card.
        for (int i = numCards - 1; i >= 0; i--)
        {
            // Add card model to list
            Card addCard = game.playedCards[i].model;

            // Check other cards for matching value (exit without counting anything when found)
            int numVals = sortedCards.Count;
            for (int j = 0; j < numVals; j++)
            {
                // A repeated value means no longer group can be a run, so the search stops and
                // keeps the best group found so far.
                if (sortedCards[j].val == addCard.val)
                    return result;
            }

            // Add card and increment count
            sortedCards.Add(addCard);
            // Keeps numVals equal to sortedCards.Count after the add, which the checks below rely
            // on.
            ++numVals;

            // Check when we get at least 3 cards
            if (numVals < 3)
                continue;
            
            // Sort cards by their value
            sortedCards.Sort(Card.CompareValueStrict);

            // Check preceeding cards
            bool found = true;
            // The sorted values must go up by exactly 1 each step. For example, 4,5,6 passes;
            // 4,5,7 fails at the last step.
            for (int j = 0; j < numVals - 1; j++)
            {
                // Check value of j'th card
                int val1 = (int)sortedCards[j].val;
                int val2 = (int)sortedCards[j + 1].val;

                // Fail if we didn't go up 1 value
                if (val2 - val1 != 1)
                {
                    found = false;
                    break;
                }
            }
            
            // Record number of cards in result if a run was found
            if (found)
                result = numVals;
        }

        // Return result (number of cards found)
        return result;
    }

    /// <summary>
    /// Throws away all results from the previous hand. The found flags are reset by each prepare
    /// method (15s, pairs and runs clear their lists, and flush and nobs clear their flags).
    /// </summary>
    public void prepareHandCounting(CardStack stack, PlayingCard newSharedCard, bool strictFlush)
    {
        /// <summary> Sets up internal state to check a crib hand, with the given shared card, for crib selections </summary>

        // Save off shared card
        sharedCard = newSharedCard;

        // Build sorted crib card list
        cribCardsWithoutShared.Clear();
        cribCards.Clear();
        // The shared card is sorted together with the hand, so its place among the indices depends
        // on its value.
        cribCards.Add(sharedCard);
        int numCardsInStack = stack.cards.Count;
        for (int i = 0; i < numCardsInStack; i++)
        {
            cribCardsWithoutShared.Add(stack.cards[i]);
            cribCards.Add(stack.cards[i]);
        }

        // Sort main list by values
        cribCardsWithoutShared.Sort(PlayingCard.CompareByValueStrict);
        // Index lookups by value elsewhere assume this sort. The same comparer keeps cards of
        // equal value in a stable order for every card hand.
        cribCards.Sort(PlayingCard.CompareByValueStrict);
        // The equality check is on model, so this finds where the shared card ended up after
        // sorting. The loop upper bound, numCardsInStack, is the last valid index of cribCards.
        for (int i = 0; i <= numCardsInStack; i++)
        {
            // Look for shared card to record index
            if (cribCards[i].model == sharedCard.model)
            {
                sharedCardIndex = i;
                break;
            }        
        }
        
        // Prepare to score the hand and set up lookup arrays
        cribScores = 0;
        foundScores = 0;
        prepare15s();
        preparePairs();
        prepareRuns();
        // With strictFlush, only a five-card flush counts and nibs are turned off. Without it, a
        // four-card flush counts and nibs are scored.
        prepareFlush(strictFlush);
        prepareNobs(!strictFlush);
    }

    void prepare15s()
    {
        /// <summary> Generates the list of indices that can form a valid 15 for the hand </summary>

        // Clear lists of possible 15s
        crib15s.Clear();
        found15s.Clear();

        // Build up a list of values for the cards
        Stack<int> activeStack = new Stack<int>(5);
        // Assumes exactly five cards, because the loop runs to a fixed 5.
        List<int> vals = new List<int>(5);
        for (int i = 0; i < 5; i++)
            vals.Add(cribCards[i].model.CribbageValue);

        // Add 15s
        add15Sums(vals, activeStack, 0, 0);

        // Record count of 15s in total scores available for this hand
        cribScores += crib15s.Count;
    }

    /// <summary>
    /// Includes or skips each index in turn to explore every subset. activeStack holds the indices
    /// chosen so far.
    /// </summary>
    void add15Sums(List<int> vals, Stack<int> activeStack, int atIndex, int sumSoFar)
    {
        /// <summary> Recursive function that adds all combinations of 15 to the crib 15 list </summary>

        // Compute current sum
        int currSum = sumSoFar + vals[atIndex];

        // Check if a 15 was found
        if (currSum == 15)
        {
            // Add indices in sorted order
            List<int> ret = new List<int>();
            // A Stack enumerates in reverse push order, so the sort below is needed to get
            // ascending indices.
            int count = activeStack.Count;
            foreach(int i in activeStack)
                ret.Add(i);
            ret.Add(atIndex);
            ret.Sort();         // Sort so it appears in same order as other searches for card hiliting
            crib15s.Add(ret);
            found15s.Add(false);    // Default to not having found this one
            
            // Keep going after this point looking for more combos
            if (atIndex < 4) 
                add15Sums(vals, activeStack, atIndex + 1, sumSoFar);
        }
        else if (atIndex < 4)
        {
            // Keep going after this point looking for combos
            add15Sums(vals, activeStack, atIndex + 1, sumSoFar);

            // Also keep going with this spot accumulated if not already over 15
            if (currSum < 15)
            {
                // Pushing and popping around the recursive call keeps activeStack correct for the
                // branch that skipped this card.
                activeStack.Push(atIndex);
                add15Sums(vals, activeStack, atIndex + 1, currSum);
                activeStack.Pop();
            }
        }
    }

    /// <summary>
    /// Relies on cribCards being sorted, so equal values sit next to each other. Each set is stored
    /// as consecutive indices.
    /// </summary>
    void preparePairs()
    {
        /// <summary> Set up pair/trip/quad combinations </summary>

        // NOTE: This function allows for the situation where there are more than 4 cards with the same value (two pair, or two trip)

        // Clear lists of pairs
        cribPairs.Clear();
        cribTrips.Clear();
        cribQuads.Clear();
        foundPairs.Clear();
        foundTrips.Clear();
        foundQuads.Clear();

        // Number of cards to search
        int numCards = cribCards.Count;

        // Go through cards looking for matches
        int ignoreUntilIndex = 0;       // Index at which to restart searches, set to the end of a given pair/trip/quad
        // The loop stops one short of the end, because the last card has nothing after it to pair
        // with.
        for (int outer = 0; outer < numCards - 1; outer++)
        {
            // Check if we're below the "do not search" range and skip if we are
            if (outer < ignoreUntilIndex)
                continue;

            // Save off current value
            int count = 1;
            PlayingCard model1 = cribCards[outer];

            // Check subsequent cards for a match
            for (int inner = outer + 1; inner < numCards; inner++)
            {
                // Check if this card pairs with the current
                PlayingCard model2 = cribCards[inner];
                if (model1.model.PairsWith(model2.model))
                {
                    // Bump up count and keep going
                    count++;
                    continue;
                }

                // If cards don't match, handle combination if there were more than 1 and break
                if (count == 2)
                {
                    // A group that ends before the last card is closed here, and the next scan
                    // starts at the card that broke the group.
                    cribPairs.Add(new Vector2Int(outer, outer + 1));
                    foundPairs.Add(false);
                }
                else if (count == 3)
                {
                    cribTrips.Add(new Vector3Int(outer, outer + 1, outer + 2));
                    foundTrips.Add(false);
                }
                else if (count == 4)
                {
                    cribQuads.Add(new Vector4Int(outer, outer + 1, outer + 2, outer + 3));
                    foundQuads.Add(false);
                }
                
                // Reset count and set not to search until this one (lets us not bother checking subsequent cards against this one)
                count = 1;
                // Skips the cards already grouped. The outer loop continues from the first card
                // that did not match.
                ignoreUntilIndex = inner;
                break;
            }

            // If we got to end of loop with counts, add to arrays (this happens when the last two or three cards match)
            // Note: the break case jumps past this because count/ignoreUntilValue are reset already in that case
            if (count == 2)
            {
                // Handles a group that runs to the last card, where the inner loop ends without
                // hitting a break.
                cribPairs.Add(new Vector2Int(outer, outer + 1));
                foundPairs.Add(false);
                ignoreUntilIndex = outer + 2;
            }
            else if (count == 3)
            {
                cribTrips.Add(new Vector3Int(outer, outer + 1, outer + 2));
                foundTrips.Add(false);
                ignoreUntilIndex = outer + 3;
            }
            else if (count == 4)
            {
                cribQuads.Add(new Vector4Int(outer, outer + 1, outer + 2, outer + 3));
                foundQuads.Add(false);
                ignoreUntilIndex = outer + 4;
            }
        }

        // Record counts of pairings available
        cribScores += cribPairs.Count;
        cribScores += cribTrips.Count;
        cribScores += cribQuads.Count;
    }

    /// <summary>
    /// Scans the sorted cards for runs of consecutive values. A value that repeats inside a run is
    /// recorded as a pivot instead of ending the run.
    /// </summary>
    void prepareRuns()
    {
        /// <summary> Sets up arrays of indices for runs </summary>

        // NOTE: This function allows for the situation where there are more than four cards that can form different sets of groups

        // Clear arrays
        cribRuns.Clear();
        foundRuns.Clear();

        // Count cards to search
        int numCards = cribCards.Count;      // Number of cards to search (including first card of possible run)

        // Keep track of pivot points, while counting up run size (pivot means a pair was found for something in the run)
        int pivot1 = -1;        // First pivot point (-1 means none)
        int pivot2 = -1;        // Second pivot point (-1 means none)
        // Counts distinct values in the run. Duplicate cards do not add to it.
        int runLen = 1;         // Size of consecutive run
        int runStart = 0;       // Index of card where run starts
        for (int i = 0; i < numCards - 1; i++)
        {
            // Check this card and the next for similar values
            PlayingCard curr = cribCards[i];
            PlayingCard next = cribCards[i + 1];
            int currVal = (int)curr.model.val;
            int nextVal = (int)next.model.val;
            // A pair does not add to the run length, so 4,4,5,6 gives a length of 3 with one
            // pivot.
            if (curr.model.PairsWith(next.model))
            {
                // Handle case where there's a pair in the run
                if (pivot1 < 0)
                    pivot1 = i;
                else
                    pivot2 = i;
            }
            else if (currVal == nextVal - 1)
            {
                // Added to run if next value is next in series
                ++runLen;
            }
            else
            {
                // Check if end of run was reached and record
                if (runLen >= 3)
                    buildRunsFromIndices(runStart, runLen, pivot1, pivot2);
        
                // Reset state and start over
                runLen = 1;
                // The new run starts at the card that broke the sequence.
                runStart = i + 1;
                pivot1 = -1;
                pivot2 = -1;
            }
        }

        // Check when run ended in a row
        if (runLen >= 3)
            buildRunsFromIndices(runStart, runLen, pivot1, pivot2);

        // Record counts of pairings available
        cribScores += cribRuns.Count;
    }

    /// <summary>
    /// Turns one run with duplicates into its separate index lists. For example, with indices 0-3
    /// holding 4,4,5,6 and pivot1=0, ret1 = 0,2,3 and ret2 = 1,2,3.
    /// </summary>
    void buildRunsFromIndices(int runStart, int runLen, int pivot1, int pivot2)
    {
        /// <summary> Builds up track array of indices that form runs </summary>

        // Build up series of runs with variablility in first and last positions
        List<int> ret1 = new List<int>();
        List<int> ret2 = new List<int>();
        List<int> ret3 = new List<int>();
        List<int> ret4 = new List<int>();
        bool forkedRun = false;
        // Each pivot adds one extra card to the span beyond runLen.
        int endIndex = runStart + runLen;
        if (pivot1 >= 0)
            endIndex += 1;
        if (pivot2 >= 0)
            endIndex += 1;

        // Loop through current run looking for matches
        int currVal = runStart;
        while (currVal < endIndex)
        {
            // Add pivot point
            if (pivot1 == currVal)
            {
                // Skip pivot value, and next value too if it's pivot2
                ret1.Add(currVal);
                ret2.Add(currVal + 1);
                if (currVal + 1 == pivot2)
                {
                    // Check if pivot cards have the same value, if so arrange in certain way
                    forkedRun = cribCards[pivot1].model.val != cribCards[pivot2].model.val;
                    if (forkedRun)
                    {
                        ret3.Add(currVal);
                        ret4.Add(currVal + 1);
                        currVal += 2;
                    }
                    else
                    {
                        // For a trip, ret1, ret2 and ret3 each take a different copy of the card,
                        // and the loop skips all three.
                        ret3.Add(currVal + 2);
                        currVal += 3;
                    }
                }
                else
                {
                    // Set flag to indicate that in the case of index duplication, place them in the ret4 array
                    forkedRun = true;

                    ret3.Add(currVal);
                    ret4.Add(currVal + 1);
                    currVal += 2;
                }
            }
            else if (pivot2 == currVal)
            {
                // Add duplicated entries since we don't know which will match in selection
                if (forkedRun)
                {
                    ret1.Add(currVal);
                    ret2.Add(currVal);
                    ret3.Add(currVal + 1);
                    ret4.Add(currVal + 1);
                    currVal += 2;
                }
                else
                {
                    ret2.Add(currVal);
                    ret3.Add(currVal + 1);
                    currVal += 2;
                }
            }
            else
            {
                // Add to all lists and go to next value
                ret1.Add(currVal);
                ret2.Add(currVal);
                ret3.Add(currVal);
                ret4.Add(currVal);
                ++currVal;
            }
        }

        // Set this up as a potential crib run selection
        cribRuns.Add(ret1);
        foundRuns.Add(false);

        // If we have a pivot, set up additional runs as well
        if (pivot1 >= 0)
        {
            cribRuns.Add(ret2);
            foundRuns.Add(false);
        }
        if (pivot2 >= 0)
        {
            cribRuns.Add(ret3);
            foundRuns.Add(false);

            // Check if two of the same card were drawn (means there are two forks)
            if (forkedRun)
            {
                cribRuns.Add(ret4);
                foundRuns.Add(false);
            }
        }
    }

    /// <summary>
    /// The non-strict rule checks the four hand cards first. The shared card only upgrades a
    /// 4-flush to a 5-flush.
    /// </summary>
    void prepareFlush(bool strictFlush)
    {
        /// <summary> Sets up flush state if the regular cards all fell into the same suite (four possible special situation too if shared card matches) </summary>

        // Clear found flags
        foundFlush4 = false;
        foundFlush5 = false;
        cribFlush4 = false;
        cribFlush5 = false;

        // Early out if strict rules and no flush of 5
        if (strictFlush)
        {
            // Under strict rules, a flush needs all five cards, including the shared card, to
            // share one suit.
            int numCribCards = cribCards.Count;
            PlayingCard firstCard = cribCards[0];
            for (int i = 1; i < numCribCards; i++)
            {
                PlayingCard checkCard = cribCards[i];
                if (firstCard.model.suit != checkCard.model.suit)
                    return;
            }
            
            // Found a hand 5 flush
            cribFlush5 = true;
        }
        else
        {
            // Early out if the regular crib cards don't all have the same suits
            int numCribCards = cribCardsWithoutShared.Count;
            // Assumes the stack is not empty. Index 0 is read without a check.
            PlayingCard firstCard = cribCardsWithoutShared[0];
            for (int i = 1; i < numCribCards; i++)
            {
                PlayingCard checkCard = cribCardsWithoutShared[i];
                if (firstCard.model.suit != checkCard.model.suit)
                    return;
            }
            
            // Found 4 flush, now check for 5 flush too
            if (firstCard.model.suit == sharedCard.model.suit)
                cribFlush5 = true;
            else
                cribFlush4 = true;
        }

        // Up values if set
        if (cribFlush4)
            cribScores++;
        if (cribFlush5)
            cribScores++;
    }

    /// <summary>
    /// Nibs means the shared card is a Jack. Nobs means a Jack in the hand has the shared card's
    /// suit. The two cannot both apply in one call.
    /// </summary>
    void prepareNobs(bool allowNibs)
    {
        /// <summary> Sets up cribNobs/Nibs after everything else is set up </summary>

        // Clear indices
        cribNibs = -1;
        cribNobs = -1;
        foundNobs = false;
        foundNibs = false;

        // Check for nibs when jack matches shared card
        if (sharedCard.model.val == Card.Value.Jack)
        {
            if (allowNibs)
                cribNibs = sharedCardIndex;
        }
        else
        {
            // Check for nobs
            int maxNumCards = cribCards.Count;
            // This scan never matches the shared card itself, because the branch above has already
            // handled a shared Jack.
            for (int i = 0; i < maxNumCards; i++)
            {
                // Found the nobs if we have a jack with the right suit
                PlayingCard card = cribCards[i];
                if (card.model.val == Card.Value.Jack && card.model.suit == sharedCard.model.suit)
                {
                    // Record nobs and break
                    cribNobs = i;
                    break;
                }
            }
        }

        // Up values if set
        if (cribNibs >= 0)
            cribScores++;
        if (cribNobs >= 0)
            cribScores++;
    }

    /// <summary>
    /// Matches by model identity. Any selected card must be one of the five prepared cards,
    /// otherwise the result is -1.
    /// </summary>
    int getOriginalIndex(Card model)
    {
        /// <summary> Returns the index (0-4) of the card, from the starting cards that was dealt </summary>
        int numCribCards = cribCards.Count;
        for (int i = 0; i < numCribCards; i++)
        {
            // Check if model matches current index and return it
            if (model == cribCards[i].model)
                return i;
        }

        // We got here somehow, this is an error
        Debug.LogFormat("ERROR: Failed to find card {0} in crib cards {1}", model, cribCards);
        return -1;
    }

    /// <summary>
    /// Checks only one selection each call. The check functions return on their first match, so a
    /// selection is credited with at most one set per category.
    /// </summary>
    public void checkSelectedSet(CardStack stack)
    {
        /// <summary> Checks matching cards against stack </summary>

        // Clear results
        cribResults.Clear();

        // Build up list of indices to check
        selectedCards.Clear();
        // The shared card is held outside the stack, so its selection is checked on its own.
        if (sharedCard.selected)
            selectedCards.Add(getOriginalIndex(sharedCard.model));
        int count = stack.numCards();
        for (int i = 0; i < count; i++)
        {
            PlayingCard card = stack.cards[i];
            if (card.selected)
                selectedCards.Add(getOriginalIndex(card.model));
        }
        // Sorting is required, because the set lists store ascending indices and are compared
        // position by position.
        selectedCards.Sort();

        // Check for matches
        checkSelectedNobs();
        checkSelected15s();
        checkSelectedPairs();
        checkSelectedRuns();
        checkSelectedFlush();
        // Several categories can match the same selection. For example, selecting all five cards
        // can score both a 15 and a flush.
        foundScores += cribResults.Count;
    }

    void checkSelectedNobs()
    {
        /// <summary> Checks given card set against nibs/nobs combos </summary>

        // Nibs/nobs are only found with a single selected card
        if (selectedCards.Count != 1)
            return;

        // Check if matching indices were found
        if (cribNibs >= 0 && !foundNibs && sharedCard.selected)
        {
            foundNibs = true;
            cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribNibs));
        }
        // Only a single selected card equal to the Jack's sorted index scores nobs.
        if (cribNobs >= 0 && !foundNobs && cribNobs == selectedCards[0])
        {
            foundNobs = true;
            cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribNobs));
        }
    }

    void checkSelected15s()
    {
        /// <summary> Checks given card set against 15s combos </summary>

        // Check each special case
        int numSelected = selectedCards.Count;
        int maxCheckings = crib15s.Count;
        for (int i = 0; i < maxCheckings; i++)
        {
            // Early continue if already matched
            if (found15s[i])
                continue;
            int numMatching = crib15s[i].Count;
            // Only sets of the same size as the selection are compared, since the lists are
            // compared index by index.
            if (numMatching == numSelected)
            {
                // Check for match
                bool found = true;
                for (int j = 0; j < numMatching; j++)
                {
                    if (crib15s[i][j] != selectedCards[j])
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    found15s[i] = true;
                    cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.Crib15));
                    return;     // Early out if found (can't find two with same selection)
                }
            }
        }
    }

    void checkSelectedPairs()
    {
        /// <summary> Checks given card set against pairs combos </summary>

        // Early out if there aren't the right number of cards
        int numSelected = selectedCards.Count;
        int maxCheckings = cribPairs.Count;

        // Check pair count first
        if (maxCheckings > 0 && numSelected == 2)
        {
            // See if any of the remaining cards got checked
            Vector2Int check = new Vector2Int(selectedCards[0], selectedCards[1]);
            for (int i = 0; i < maxCheckings; i++)
            {
                // See if any of the remaining cards got checked
                if (check == cribPairs[i])
                {
                    // Mark as found if not already
                    if (!foundPairs[i])
                    {
                        foundPairs[i] = true;
                        cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribPair));
                    }
                    // A matching selection that was already credited still stops the search, so it
                    // cannot score twice.
                    return;     // Early out if found (can't find two with same selection)
                }
            }
        }

        // Check trip count
        maxCheckings = cribTrips.Count;
        if (maxCheckings > 0 && numSelected == 3)
        {
            // See if any of the remaining cards got checked
            Vector3Int check = new Vector3Int(selectedCards[0], selectedCards[1], selectedCards[2]);
            for (int i = 0; i < maxCheckings; i++)
            {
                // See if any of the remaining cards got checked
                if (check == cribTrips[i])
                {   
                    // Mark as found if not already
                    if (!foundTrips[i])
                    {
                        foundTrips[i] = true;
                        cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribTrip));
                    }
                    return;     // Early out if found (can't find two with same selection)
                }
            }
        }
        
        // Check quad count
        maxCheckings = cribQuads.Count;
        if (maxCheckings > 0 && numSelected == 4)
        {
            // See if any of the remaining cards got checked
            Vector4Int check = new Vector4Int(selectedCards[0], selectedCards[1], selectedCards[2], selectedCards[3]);
            for (int i = 0; i < maxCheckings; i++)
            {
                // See if any of the remaining cards got checked
                if (check == cribQuads[i])
                {
                    // Mark as found if not already
                    if (!foundQuads[i])
                    {
                        foundQuads[i] = true;
                        cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribQuad));
                    }
                    return;     // Early out if found (can't find two with same selection)
                }
            }
        }
    }

    void checkSelectedRuns()
    {
        /// <summary> Checks given card set against runs combos </summary>

        // Check each special case
        int numSelected = selectedCards.Count;
        int maxCheckings = cribRuns.Count;
        for (int i = 0; i < maxCheckings; i++)
        {
            // Early continue if already matched
            if (foundRuns[i])
                continue;
            int numMatching = cribRuns[i].Count;
            if (numMatching == numSelected)
            {
                // Check for match
                bool found = true;
                for (int j = 0; j < numMatching; j++)
                {
                    if (cribRuns[i][j] != selectedCards[j])
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    foundRuns[i] = true;
                    cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribRun, numMatching));
                    return;     // Early out if found (can't find two with same selection)
                }
            }
        }
    }

    void checkSelectedFlush()
    {
        /// <summary> Checks for flush in hand </summary>

        // Check flushes
        int numSelected = selectedCards.Count;
        // A 4-flush needs exactly the four hand cards. Any selection that includes the shared
        // card's index is rejected.
        if (cribFlush4 && !foundFlush4 && numSelected == 4)
        {
            // Validate shared card is not selected
            for (int i = 0; i < numSelected; i++)
            {
                // Punt if shared card is among selected cards
                if (sharedCardIndex == selectedCards[i])
                    return;
            }
            
            // Found a flush of 4
            foundFlush4 = true;
            cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribFlush, 4));
        }

        // Check 5 flush second (only if 4 flush wasn't priortized above)
        else if (cribFlush5 && !foundFlush5 && numSelected == 5)
        {
            // Found a flush of 5 (shared card was validated before 5 was set)
            foundFlush5 = true;
            cribResults.Add(new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribFlush, 5));
        }
    }

    /// <summary>
    /// Call only after prepareHandCounting. Every set not yet credited is listed in cribResults so
    /// it can be shown.
    /// </summary>
    public bool checkMissed()
    {
        /// <summary> Checks all scores and returns true if some found were missed </summary>

        // Clear results
        cribResults.Clear();
        
        // Quick check to see if there's something remaining
        if (foundScores == cribScores)
            return false;

        // Check scores that can be remaining
        checkMissedNobs();
        checkMissed15s();
        checkMissedPairs();
        checkMissedRuns();
        checkMissedFlush();

        // Return true if some scores were not found
        return foundScores < cribScores;
    }
    
    void checkMissedNobs()
    {
        /// <summary> Checks for missing nibs/nobs </summary>

        // Check for nibs/nobs if they hadn't been found
        if (cribNibs >= 0 && !foundNibs)
        {
            CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribNibs);
            tmp.setCards(cribNibs);
            cribResults.Add(tmp);
        }
        if (cribNobs >= 0 && !foundNobs)
        {
            CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribNobs);
            tmp.setCards(cribNobs);
            cribResults.Add(tmp);
        }
    }
    
    void checkMissed15s()
    {
        /// <summary> Checks for unfound 15s </summary>

        // Go through all 15s
        int numMatching = crib15s.Count;
        for (int i = 0; i < numMatching; i++)
        {
            // Check if this one was not found
            if (!found15s[i])
            {
                CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.Crib15);
                tmp.setCards(crib15s[i]);
                cribResults.Add(tmp);
            }
        }
    }

    void checkMissedPairs()
    {
        /// <summary> Checks for unfound pair/triple/quad </summary>

        // Check pairs
        int numMatching = cribPairs.Count;
        for (int i = 0; i < numMatching; i++)
        {
            // Check if this one was not found
            if (!foundPairs[i])
            {
                CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribPair);
                tmp.setCards(cribPairs[i]);
                cribResults.Add(tmp);
            }
        }

        // Check trips
        numMatching = cribTrips.Count;
        for (int i = 0; i < numMatching; i++)
        {
            // Check if this one was not found
            if (!foundTrips[i])
            {
                CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribTrip);
                tmp.setCards(cribTrips[i]);
                cribResults.Add(tmp);
            }
        }

        // Check quads
        numMatching = cribQuads.Count;
        for (int i = 0; i < numMatching; i++)
        {
            // Check if this one was not found
            if (!foundQuads[i])
            {
                CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribQuad);
                tmp.setCards(cribQuads[i]);
                cribResults.Add(tmp);
            }
        }
    }

    void checkMissedRuns()
    {
        /// <summary> Checks for unfound runs </summary>

        // Go through all runs
        int numMatching = cribRuns.Count;
        for (int i = 0; i < numMatching; i++)
        {
            if (!foundRuns[i])
            {
                int numSelected = cribRuns[i].Count;
                CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribRun, numSelected);
                tmp.setCards(cribRuns[i]);
                cribResults.Add(tmp);
            }
        }
    }

    void checkMissedFlush()
    {
        /// <summary> Checks for unfound flushes </summary>

        // Check for flushes
        if (cribFlush4 && !foundFlush4)
        {
            // Create results of 4 flush (exclude shared index)
            CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribFlush, 4);
            Vector4Int flush = Vector4Int.zero;
            int curr = 0;
            // Loops over the five sorted indices and leaves out the shared card's index, so four
            // indices fill the vector.
            for (int i = 0; i < 5; i++)
            {
                // Skip shared index
                if (i == sharedCardIndex)
                    continue;
                
                // Set index
                flush[curr++] = i;
            }
            tmp.setCards(flush);
            cribResults.Add(tmp);
        }
        if (cribFlush5 && !foundFlush5)
        {
            CribbageGameSession.CribResult tmp = new CribbageGameSession.CribResult(CribbageGameSession.CribScoreType.CribFlush, 5);
            // A 5-flush always covers every card, so all indices 0-4 are used.
            tmp.setCards(0, 1, 2, 3, 4);
            cribResults.Add(tmp);
        }
    }
}
