/*
 * Answers end-of-game questions for golf solitaire over stacks handed in by setupStacks, which
 * must run before any check. The game is complete when every table stack is empty, and
 * checkDeadDeck and checkGameLocked always report false.
 */
using UnityEngine;

public class GolfSolitaireSolitaireSolver
{
	private CardStack[] tableStacks;

	private CardStack drawStack;

	private CardStack wasteStack;

	private CardStack freeStack;

	public void setupStacks(CardStack[] tableStacks, CardStack drawStack, CardStack wasteStack, CardStack freeStack)
	{
		this.tableStacks = tableStacks;
		this.drawStack = drawStack;
		this.wasteStack = wasteStack;
		this.freeStack = freeStack;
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
		foreach (CardStack stack in tableStacks)
		{
			if (stack.numCards() > 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Out of moves when the draw pile is empty and no table top pairs, by the controller's
	/// canPairCards, with the waste top or the free card; with no free card, the waste card at peek
	/// index 1 is tried instead.
	/// </summary>
	public bool checkGameOutOfMoves()
	{
		if (drawStack.numCards() > 0)
		{
			return false;
		}
		PlayingCard wasteCard = wasteStack.topCard(false, false);
		PlayingCard freeCard = freeStack.topCard(false, false);
		if (wasteCard == null && freeCard == null)
		{
			return true;
		}
		if (freeCard == null)
		{
			freeCard = wasteStack.peekCard(1);
		}
		foreach (CardStack stack in tableStacks)
		{
			if (stack.numCards() > 0)
			{
				PlayingCard card = stack.topCard(false, false);
				if (GolfSolitaireGameController.instance.canPairCards(wasteCard, card) || GolfSolitaireGameController.instance.canPairCards(freeCard, card))
				{
					return false;
				}
				continue;
			}
		}
		return true;
	}
}
