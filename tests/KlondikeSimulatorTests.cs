using System;
using System.Threading.Tasks;
using Xunit;

public class KlondikeSimulatorTests
{
	// Cards in deal order: the deal takes the deck's last card first. Round r gives column r its
	// face-up card and each column to its right a face-down one; the last 24 are the draw pile.
	const string Winnable = "7D 7H 7S 4S 5H 6D 7C  6H 6S 3S 4H 5D 6C  5S 2S 3H 4D 5C  AS 2H 3D 4C  AH 2D 3C  AD 2C  AC "
		+ "8C 8D 8H 8S 9C 9D 9H 9S 10C 10D 10H 10S JC JD JH JS QC QD QH QS KC KD KH KS";
	// Clubs 2-8 face up, no Ace reachable, and no draw card fits anywhere: no move at all.
	const string Dead = "2C AC 9C 10C JC QC KC  3C AS AD 2D 3D 4D  4C 5D 6D 7D AH  5C 2H 3H 4H  6C 5H 6H  7C 7H  8C "
		+ "8D 9D 10D JD QD KD 8H 9H 10H JH QH KH 2S 3S 4S 5S 6S 7S 8S 9S 10S JS QS KS";

	static CardDeck deckOf(string dealOrder)
	{
		CardDeck deck = new CardDeck();
		foreach (Card.Suit suit in Enum.GetValues(typeof(Card.Suit)))
		{
			deck.addSuit(suit);
		}
		string[] names = dealOrder.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < names.Length; i++)
		{
			for (int j = 0; j <= 51 - i; j++)
			{
				Card card = deck.cardAt(j);
				if (Card.ToString(card.val) + card.suit.ToString()[0] == names[i])
				{
					deck.swapCards(j, 51 - i);
					break;
				}
			}
		}
		return deck;
	}

	// As SolitaireGameController.predealAndReshuffleOnDead calls it, with the default draw of 3.
	static bool checkDeckSolvable(string dealOrder, out int moves, out int solved)
	{
		int m = 0, s = 0;
		CardDeck deck = deckOf(dealOrder);
		Task<bool> check = Task.Run(() => new GameSimModelKlondike().checkDeckSolvable(3, deck, ref m, ref s));
		Assert.True(check.Wait(TimeSpan.FromSeconds(10)), "checkDeckSolvable did not end");
		moves = m;
		solved = s;
		return check.Result;
	}

	[Fact]
	public void WinnableDealIsSolved()
	{
		Assert.True(checkDeckSolvable(Winnable, out int moves, out int solved));
		Assert.Equal(52, solved);
	}

	[Fact]
	public void DealWithoutAnyMoveIsNotSolved()
	{
		Assert.False(checkDeckSolvable(Dead, out int moves, out int solved));
		Assert.Equal(1, moves);
		Assert.Equal(0, solved);
	}
}
