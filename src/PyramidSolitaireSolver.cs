/*
 * Judges a Pyramid round over the table stacks passed to setupStacks: the round counts as complete
 * once every one of them is empty. setupStacks must run before checkGameComplete, which walks
 * tableStacks.
 */
using UnityEngine;

public class PyramidSolitaireSolver
{
    private CardStack[] tableStacks;
    private CardStack[] foundationStacks;
    private CardStack drawStack;
    private CardStack wasteStack;

    public PyramidSolitaireSolver()
    {

    }

    public void setupStacks(CardStack[] tableStacks, CardStack[] foundationStacks, CardStack drawStack, CardStack wasteStack)
    {
        this.tableStacks = tableStacks;
    }

    public bool checkDeadDeck(int drawCardCount = 1)
    {
        return false;
    }

    public bool checkGameLocked()
    {
        return false;
    }

    /// <summary>
    /// An empty tableStacks array also yields true.
    /// </summary>
    public bool checkGameComplete()
    {
        foreach (CardStack stack in tableStacks)
        {
            int cardCount = stack.numCards();
            if (cardCount > 0)
                return false;
        }

        return true;
    }

    public bool checkGameCanAutoSolve()
    {
        return false;
    }

}
