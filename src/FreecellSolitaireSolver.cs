using UnityEngine;
using System.Collections.Generic;

public class FreecellSolitaireSolver  
{
    /// <summary> Solution detection </summary>

    // Specialized stack set for solitaire and what to move
    CardStack[] foundationStacks;
    CardStack[] tableStacks;
    CardStack[] freeStacks;

    public void setupStacks(CardStack[] foundationStacks, CardStack[] tableStacks, CardStack[] freeStacks)
    {
        /// <summary> This takes the stacks that solitaire should evaluate for solutions </summary>
        this.foundationStacks = foundationStacks;
        this.tableStacks = tableStacks;
        this.freeStacks = freeStacks;
    }

    /// <summary>
    /// Looks only at the top card of each table stack. An Ace, or any card another table stack
    /// accepts, counts as a possible move. drawCardCount is not used.
    /// </summary>
    public bool checkDeadDeck(int drawCardCount = 1)
    {
        /// <summary> This checks the deck state to see if it's possible to make any more moves </summary>

        // Go through table and look for any cards that can advance to the foundation (that's an immediate win)
        int numStacks = tableStacks.Length;
        for (int i = 0; i < numStacks; i++)
        {
            // Get this one and skip if it's not faceup
            PlayingCard myCard = tableStacks[i].topCard(false, false);
            if (!myCard.faceUp)
                continue;

            // Check for aces (those can always advance), or see if it can advance to another stack
            if (myCard.model.val == Card.Value.Ace)
                return false;

            // Check if card could move to another spot
            for (int j = 0; j < numStacks; j++)
            {
                // Skip this stack
                if (j == i)
                    continue;

                // Check if it could advance
                if (tableStacks[j].canAdd(myCard))
                    return false;
            }
        }

        // Could not progress still, so this is a dead deck
        return true;
    }

    /// <summary>
    /// Returns false as soon as any single move looks possible. Free cells are checked first, then
    /// the table.
    /// </summary>
    public bool checkGameLocked()
    {
        /// <summary> Checks if the game was hopelessly locked </summary>

        // Go through free stacks and see if any can go somewhere else
        int numFoundations = foundationStacks.Length;
        int numStacks = freeStacks.Length;
        for (int i = 0; i < numStacks; i++)
        {
            // If a free cell is open, game can always continue
            if (freeStacks[i].numCards() <= 0)
                return false;

            // Check if card can advance to foundation
            PlayingCard card = freeStacks[i].topCard(false, false);
            for (int j = 0; j < numFoundations; j++)
            {
                if (foundationStacks[j].canAdd(card))
                    return false;
            }

            // Check if card could move to the table
            for (int j = 0; j < tableStacks.Length; j++)
            {
                if (tableStacks[j].canAdd(card))
                    return false;
            }
        }

        // Go through table, checking for card progression in this case
        numStacks = tableStacks.Length;
        for (int i = 0; i < numStacks; i++)
        {
            // Nothing to do in an empty table
            int numCards = tableStacks[i].numCards();
            // An empty table column can take a card, so the game is not locked.
            if (numCards <= 0)
                return false;

            // Check if this card can move to foundation
            PlayingCard card = tableStacks[i].topCard(false, false);
            for (int j = 0; j < numFoundations; j++)
            {
                if (foundationStacks[j].canAdd(card))
                    return false;
            }

            // Check if card can progress by moving an extra card (need one other than it to progress, or an empty spot)
            for (int j = 0; j < numStacks; j++)
            {
                // Skip same spot
                if (tableStacks[j] == tableStacks[i])
                    continue;

                // Check if there's a spot for this card
                if (tableStacks[j].canAdd(card))
                {
                    // If there's nowhere to send the second card, this stack is locked
                    if (numCards == 1)
                        return false;

                    // Check if second card can move to a free cell to allow regression, and we're done
                    if (!tableStacks[i].cards[numCards - 2].moveable)
                        return false;
                }
            }
        }

        // If we didn't open anything up and there wasn't anything to finish the game, we're dead locked
        return true;
    }

    /// <summary>
    /// Solved means every table column goes down, or stays level, from the bottom up. Foundations
    /// are not checked.
    /// </summary>
    public bool checkGameComplete()
    {
        /// <summary> This checks the deck state to see if the game was solved </summary>

        // Check table card values to make sure every one is worth less than one before it in the stack
        int numStacks = tableStacks.Length;
        Card.Value high = Card.Value.King;
        for (int i = 0; i < numStacks; i++)
        {
            // high resets to King for each column, so columns are checked independently.
            high = Card.Value.King;
            List<PlayingCard> cards = tableStacks[i].cards;
            foreach (PlayingCard stackCard in cards)
            {
                if (stackCard.model.val > high)
                    return false;
                high = stackCard.model.val;
            }
        }
        return true;
    }
}
