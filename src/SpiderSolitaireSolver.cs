using UnityEngine;

/// <summary>
/// Checks spider win, completed runs and whether the game can finish on its own.
/// </summary>
public class SpiderSolitaireSolver
{
    private CardStack[] tableStacks;
    private CardStack[] drawStacks;

    public SpiderSolitaireSolver()
    {

    }

    public void setupStacks(CardStack[] tableStacks, CardStack[] drawStacks)
    {
        this.tableStacks = tableStacks;
        this.drawStacks = drawStacks;
    }

    public bool checkDeadDeck(int drawCardCount = 1)
    {
        return false;
    }

    public bool checkGameLocked()
    {
        return false;
    }

    public bool checkGameComplete()
    {
        // check for cards in the draw stack
        foreach (CardStack stack in drawStacks)
        {
            int cardCount = stack.numCards();
            if (cardCount > 0)
                return false;
        }

        // check for cards on the table stacks
        foreach (CardStack stack in tableStacks)
        {
            int cardCount = stack.numCards();
            if (cardCount > 0)
                return false;
        }

        return true;
    }

    /// <summary>
    /// A stack is complete when its top 13 cards are face up, all one suit, and run Ace at the top
    /// through King below.
    /// </summary>
    public bool isStackComplete(CardStack stack)
    {
        bool complete = true;

        int cardCount = stack.numCards();
        // stack is incomplete if there aren't enough cards for a type
        if (cardCount >= 13)
        {
            // stacks enforced so that the card type remains for
            // an entire stack (only check top card because of this)
            Card.Suit prevSuit = stack.cards[cardCount - 1].model.suit;
            Card.Value prevVal = Card.Value.Ace;

            // check if king is reached in a stack of all the same type
            for (int i = 1; i <= 13; ++i)
            {
                // Walks down from the top card, and the count check above keeps the index at zero
                // or more.
                int cardIdx = cardCount - i;
                PlayingCard card = stack.cards[cardIdx];
                if (card.faceUp && card.model.suit == prevSuit && card.model.val == prevVal)
                {
                    prevVal++;
                }
                else
                {
                    complete = false;
                    break;
                }
            }
        }
        else
        {
            complete = false;
        }

        return complete;
    }

    /// <summary>
    /// Returns the index of the first complete stack, or -1 when there is none.
    /// </summary>
    public int checkStackComplete()
    {
        for (int i = 0; i < tableStacks.Length; ++i)
        {
            if (isStackComplete(tableStacks[i]))
                return i;
        }

        return -1;
    }

    public bool checkGameCanAutoSolve()
    {
        // need to have the draw stack empty
        foreach (CardStack stack in drawStacks)
        {
            int cardCount = stack.numCards();
            if (cardCount > 0)
                return false;
        }

        // need to make sure all the cards are face up
        foreach (CardStack stack in tableStacks)
        {
            foreach (PlayingCard card in stack.cards)
            {
                // Every table card has to be both face up and moveable.
                if (!card.faceUp || !card.moveable)
                    return false;
            }
        }

        return true;
    }

}
