using UnityEngine;

/// <summary>
/// Checks whether a klondike table has any moves left and whether it can be finished straight away.
/// </summary>
public class SolitaireSolver
{
    private CardStack[] tableStacks;
    private CardStack drawStack;
    private CardStack wasteStack;

    public SolitaireSolver()
    {

    }

    public void setupStacks(CardStack[] foundationStacks, CardStack[] tableStacks, CardStack drawStack, CardStack wasteStack)
    {
        this.tableStacks = tableStacks;
        this.drawStack = drawStack;
        this.wasteStack = wasteStack;
    }

    /// <summary>
    /// Returns true when a face-up top card is an ace or fits on some other table stack.
    /// </summary>
    bool canMoveTableCards()
    {
        for (int i = 0; i < tableStacks.Length; i++)
        {
            PlayingCard topCard = tableStacks[i].topCard();

            if (topCard == null)
            {
                Debug.Log("ERROR: Got null card checking dead decks");
                continue;
            }

            // can only pick up face up cards
            // no need to check face down cards, but this means unreachable
            // locked decks wont be found until a face up card can be stacked
            // on a face down card
            if (!topCard.faceUp)
                continue;

            // always able to pick up an ace so return the stack
            if (topCard.model.val == Card.Value.Ace)
                return true;

            // otherwise see if there is a stack that can accommodate
            for (int j = 0; j < tableStacks.Length; j++)
            {
                if (i == j)
                    continue;

                if (tableStacks[j].canAdd(topCard))
                    return true;
            }
        }

        return false;
    }

    bool canMoveDrawCards(int drawStep = 1)
    {
        int drawCardCount = drawStack.numCards();

        // check if there are cards to draw
        if (drawCardCount > 0)
        {
            // start at top
            int drawIdx = drawCardCount;
            // loop through cards in hand
            do
            {
                // step back at each loop
                // this all assumes cards will be drawn
                // from the end of the hand
                // note: need the max beacuse otherwise will never land exactly on zero
                drawIdx = Mathf.Max(0, drawIdx - drawStep);
                // The first step reads index drawCardCount - drawStep, which is only in range
                // while drawStep is at least 1.
                PlayingCard card = drawStack.cards[drawIdx];

                // always able to pick up an ace so return the stack
                if (card.model.val == Card.Value.Ace)
                    return true;

                // otherwise see if there is a stack that can accommodate
                for (int j = 0; j < tableStacks.Length; j++)
                {
                    if (tableStacks[j].canAdd(card))
                        return true;
                }
            } while (drawIdx > 0);
        }

        // no cards found, return false
        return false;
    }

    public bool checkDeadDeck(int drawStep = 1)
    {
        // check if there are any moves to be made
        if (canMoveTableCards())
            return false;

        // must check draw deck because unlike spider solitare,
        // hand cards can be stacked on table cards
        if (canMoveDrawCards(drawStep))
            return false;

        // no moves can be made on hand or table, game must be done
        // (NOTE: this is called after checking for win condition)
        return true;
    }

    public bool checkGameLocked()
    {
        return false;
    }

    public bool checkGameComplete()
    {
        // need to check the draw stack for cards that can be dumped out onto the table
        // was originally going to check the table stacks first and there is a spot available,
        // flush the drawhand to the table and complete the game, but this means that it is not
        // possible to change what cards are being drawn from the draw stack
        if (drawStack.numCards() > 0)
            return false;

        // make sure the waste stack is in ascending sorted order
        Card.Value lastVal = Card.Value.King;
        // Cards must not rise in value from bottom to top, with King as the highest.
        foreach (PlayingCard card in wasteStack.cards)
        {
            if (card.model.val > lastVal)
                return false;

            lastVal = card.model.val;
        }

        // make sure the table stacks are in ascending sorted order
        for (int i = 0; i < tableStacks.Length; ++i)
        {
            // make sure there are no remaining face down cards
            int faceDownCards = tableStacks[i].numCardsDown();
            // Any face-down card means the table cannot be finished on its own.
            if (faceDownCards > 0)
                return false;

            lastVal = Card.Value.King;
            foreach (PlayingCard card in tableStacks[i].cards)
            {
                if (card.model.val > lastVal)
                    return false;

                lastVal = card.model.val;
            }
        }

        return true;
    }
}
