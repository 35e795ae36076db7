using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Cards;

public class PokerRulesTests
{
	static string values(List<Card> cards)
	{
		return string.Join(" ", cards.Select(c => c.ToString()));
	}

	// the best hand of a stack's two cards with the five shared cards: "Type high" and its cards
	static string best(string hand, string shared, List<Card> models)
	{
		PokerSolitaireSolver solver = new PokerSolitaireSolver();
		solver.setupStacks(new[] { stack(shared) });
		PokerGameSession.HandType type = PokerGameSession.HandType.HighCard;
		Card.Value high = Card.Value.Two;
		solver.getBestHand(stack(hand), ref type, ref high, models);
		return type + " " + Card.ToString(high);
	}

	[Theory]
	[InlineData("2H 7D", "9C JS 4H KD 3C", "HighCard K", "K")]
	[InlineData("KH 7D", "KC JS 4H 9D 3C", "OnePair K", "K K")]
	[InlineData("KH 7D", "KC 7S 4H 9D 3C", "TwoPair K", "K K 7 7")]
	[InlineData("7H 7D", "7C JS 4H 9D 3C", "ThreeOfAKind 7", "7 7 7")]
	[InlineData("5H 6D", "7C 8S 9H KD 2C", "Straight 9", "9 8 7 6 5")]
	[InlineData("AH 2D", "3C 4S 5H KD QC", "Straight 5", "5 4 3 2 A")]
	[InlineData("2H 9H", "JH 4H KH 8D 8C", "Flush K", "K J 9 4 2")]
	[InlineData("8H 8D", "8C KS KH 2D 3C", "FullHouse 8", "K K 8 8 8")]
	[InlineData("8H 8D", "8C 8S KH 2D 3C", "FourOfAKind 8", "8 8 8 8")]
	[InlineData("5H 6H", "7H 8H 9H TH 2C", "StraightFlush 10", "10 9 8 7 6")]
	[InlineData("AH KH", "QH JH TH 9H 2C", "RoyalFlush A", "A K Q J 10")]
	// the best five of seven: a pair inside a straight, six in a row, a flush over a straight
	[InlineData("5H 5D", "6C 7S 8D 9H KS", "Straight 9", "9 8 7 6 5")]
	[InlineData("4H 5D", "6C 7S 8D 9H 2S", "Straight 9", "9 8 7 6 5")]
	[InlineData("5H 6H", "7H 8D 9C 2H KH", "Flush K", "K 7 6 5 2")]
	public void EachHandTypeIsTheBestFiveOfTheSevenCards(string hand, string shared, string expected, string cards)
	{
		List<Card> models = new List<Card>();
		Assert.Equal(expected, best(hand, shared, models));
		Assert.Equal(cards, values(models));
	}

	[Fact]
	public void TiedGroupsKeepTheHigherAndTheKickerSplitsEqualHands()
	{
		// three pairs: the two highest make the hand, the third is left for the kicker
		List<Card> models = new List<Card>();
		Assert.Equal("TwoPair K", best("KH 5D", "KC QS QH 5C 2D", models));
		Assert.Equal("K K Q Q", values(models));
		// two sets: the higher three over a pair of the lower
		models.Clear();
		Assert.Equal("FullHouse 7", best("7H 3D", "7C 7S 3H 3C AD", models));
		Assert.Equal("7 7 7 3 3", values(models));

		PokerGameSession game = new PokerGameSession();
		game.setDefaultParams();
		Assert.Equal(163f, game.scoreStackClear(PokerGameSession.HandType.OnePair, Card.Value.Ace, 13));
		Assert.Equal(162f, game.scoreStackClear(PokerGameSession.HandType.OnePair, Card.Value.Ace, 12));
		Assert.Equal(150f, game.scoreStackClear(PokerGameSession.HandType.OnePair, Card.Value.Ace, 0));
	}

	[Fact]
	public void TheOptimalHandTakesAtMostTwoOfThePlayedCards()
	{
		PokerSolitaireSolver solver = new PokerSolitaireSolver();
		solver.setupStacks(new[] { stack("8H TC TS QD 7D") });
		List<Card> played = stack("KD 8C 3H JS 5C TH 2H KH").cards.Select(c => c.model).ToList();
		PokerGameSession.HandType type = PokerGameSession.HandType.HighCard;
		Card.Value high = Card.Value.Two;
		List<Card> models = new List<Card>();
		solver.getOptimalHand(played, ref type, ref high, models);
		Assert.Equal("Full House, 10s over 8s", PokerGameSession.HandString(type, high, models));

		// every played value but the 9 is on the table: the straight needs that one card alone
		solver.setupStacks(new[] { stack("5C 6D 7H 8S KD") });
		played = stack("9H 5H 6C 7D 8C KH 5S 6S").cards.Select(c => c.model).ToList();
		models.Clear();
		solver.getOptimalHand(played, ref type, ref high, models);
		Assert.Equal("Straight to the 9", PokerGameSession.HandString(type, high, models));
	}

	[Fact]
	public void AStageScoresHandHighCardAndKickerTimesItsMultiplierAndEndsAfterEightCards()
	{
		PokerGameSession game = new PokerGameSession();
		game.setDefaultParams();
		game.resetScore();
		Assert.Equal(262f, game.scoreStackClear(PokerGameSession.HandType.TwoPair, Card.Value.Ace, 12));
		Assert.Equal(75f, game.scoreStackClear(PokerGameSession.HandType.HighCard, Card.Value.Ace, 0));
		for (int i = 1; i < 8; i++)
		{
			Assert.False(game.scoreCardPlayed());
		}
		Assert.True(game.scoreCardPlayed());

		game.nextStage();
		game.nextStage();
		Assert.Equal(0, game.cardsThisStage);
		Assert.Equal(962.5f, game.scoreStackClear(PokerGameSession.HandType.Flush, Card.Value.King, 0));
		Assert.False(game.nextStage());
		Assert.Equal(231f, game.scoreStackClear(PokerGameSession.HandType.OnePair, Card.Value.Queen, 14));
		Assert.True(game.nextStage());
		Assert.Equal(1530.5f, game.score);
		Assert.Equal(962.5f, game.handScores[(int)PokerGameSession.HandType.Flush]);
		Assert.Equal(1, game.scoredHands[(int)PokerGameSession.HandType.OnePair]);

		// the time bonus: the share of the 52 cards done times the seconds left times 4
		Assert.Equal(60f, game.scoreBonusTime(26, 30f, 180f));
		Assert.Equal(1590.5f, game.score);
	}
}
