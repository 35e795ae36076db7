/*
 * Answers end-of-game questions for tri-peaks from the table, draw, waste and free stacks that
 * setupStacks stores, so setupStacks must run before any check. The game is complete once every
 * table stack is empty. It is out of moves when the draw stack is empty and no face-up table top
 * pairs, through the controller's canPairCards, with the waste top or the free top. checkDeadDeck
 * and checkGameLocked return false.
 */
using UnityEngine;

public class TriPeaksSolitaireSolitaireSolver {
	private CardStack[] tableStacks;
	private CardStack drawStack;
	private CardStack wasteStack;
    private CardStack freeStack;

    public TriPeaksSolitaireSolitaireSolver () {}

	public void setupStacks( CardStack[] tableStacks, CardStack drawStack, CardStack wasteStack, CardStack freeStack) {
		this.tableStacks = tableStacks;
		this.drawStack = drawStack;
		this.wasteStack = wasteStack;
        this.freeStack = freeStack;
    }

    public bool checkDeadDeck (int drawCardCount = 1) {
        return false;
    }

    public bool checkGameLocked () {
        return false;
    }

    public bool checkGameComplete () {
        foreach (CardStack cs in tableStacks) {
            if (cs.numCards () > 0) {
                return false;
            }
		}
        return true;
    }

    public bool checkGameOutOfMoves () {
        if (drawStack.numCards() > 0 ) {
            return false;
        }

        PlayingCard wasteTop = wasteStack.topCard();
        PlayingCard freeTop = freeStack.topCard();
        if (wasteTop == null && freeTop == null) {
            return true;
        } else if (freeTop == null) {
            // With the free stack empty, the card beneath the waste top is tried in its place.
            freeTop = wasteStack.peekCard(1);
        }

		foreach ( CardStack table in tableStacks) {
            if (table.numCards() > 0) {

                PlayingCard tableTop = table.topCard();

                if (tableTop.faceUp) {
                    if (TriPeaksSolitaireGameController.instance.canPairCards(wasteTop, tableTop) ||
                        TriPeaksSolitaireGameController.instance.canPairCards(freeTop, tableTop)
                        ) {
                        return false;
                    }
                }
            }
        }
        return true;
    }
}
