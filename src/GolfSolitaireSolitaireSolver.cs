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
		CardStack[] array = tableStacks;
		foreach (CardStack cardStack in array)
		{
			if (cardStack.numCards() > 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Out of moves only once the draw pile is empty and neither playable card pairs with any
	/// column top.
	/// </summary>
	public bool checkGameOutOfMoves()
	{
		if (drawStack.numCards() > 0)
		{
			return false;
		}
		PlayingCard playingCard = wasteStack.topCard(false, false);
		PlayingCard playingCard2 = freeStack.topCard(false, false);
		if (playingCard == null && playingCard2 == null)
		{
			return true;
		}
		// With no free card, the second waste card is paired as well.
		if (playingCard2 == null)
		{
			playingCard2 = wasteStack.peekCard(1);
		}
		CardStack[] array = tableStacks;
		foreach (CardStack cardStack in array)
		{
			if (cardStack.numCards() > 0)
			{
				PlayingCard card = cardStack.topCard(false, false);
				if (GolfSolitaireGameController.instance.canPairCards(playingCard, card) || GolfSolitaireGameController.instance.canPairCards(playingCard2, card))
				{
					return false;
				}
				continue;
			}
		}
		return true;
	}
}
