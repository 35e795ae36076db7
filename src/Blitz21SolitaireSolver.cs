/*
 * Decides end-of-game conditions for Blitz 21 from the draw and waste stacks. setupStacks must
 * supply these stacks before checkGameComplete or checkGameOutOfMoves runs, since both dereference
 * them. The game counts as complete once both stacks are empty. It counts as out of moves when the
 * draw stack is empty and the waste top card is missing or not moveable.
 */
using UnityEngine;

public class Blitz21SolitaireSolver
{
    CardStack[] tableStacks;
    CardStack drawStack;
    CardStack wasteStack;

    public Blitz21SolitaireSolver()
    {
    }

    public void setupStacks(CardStack[] tableStacks, CardStack drawStack, CardStack wasteStack)
    {
        this.drawStack = drawStack;
        this.wasteStack = wasteStack;
    }

    public bool checkDeadDeck(int drawCardCount = 1)
    {
        bool isDeadDeck = false;
        return isDeadDeck;
    }

    public bool checkGameLocked()
    {
        bool gameLocked = false;
        return gameLocked;
    }

    public bool checkGameComplete()
    {
        if(drawStack.numCards() > 0)
        {
            return false;
        }

        if(wasteStack.numCards() > 0)
        {
            return false;
        }

        return true;
    }

    public bool checkGameOutOfMoves()
    {
        if(drawStack.numCards() > 0)
        {
            return false;
        }

        //Only waste card counts are playable
        PlayingCard topCard = wasteStack.topCard(false, false);
        if(topCard != null && topCard.moveable)
        {
            return false;
        }

        return true;
    }
};
