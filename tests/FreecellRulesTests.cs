using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FreecellRulesTests
{
	static CardStack stack(CardStack.Rule rule, bool anyRoot, params Card[] cards)
	{
		GameObject go = new GameObject("stack");
		go.SetActive(false);
		CardStack cs = go.AddComponent<CardStack>();
		cs.rule = rule;
		cs.allowAnyRoot = anyRoot;
		cs.cards = new List<PlayingCard>();
		foreach (Card c in cards)
		{
			GameObject cgo = new GameObject("card");
			cgo.SetActive(false);
			PlayingCard pc = cgo.AddComponent<PlayingCard>();
			pc.model = c;
			cs.cards.Add(pc);
		}
		return cs;
	}

	static Card c(Card.Value v, Card.Suit s) { return new Card(v, s); }

	[Fact]
	public void FoundationMovesScoreByRankAndTheirReversalsTakeItBack()
	{
		FreecellSolitaireGameSession s = new FreecellSolitaireGameSession();
		Assert.Equal(100f, s.scoreCardTableToFoundation(c(Card.Value.Ace, Card.Suit.Clubs)));
		Assert.Equal(20f, s.scoreCardFreeToFoundation(c(Card.Value.Nine, Card.Suit.Clubs)));
		Assert.Equal(20f, s.scoreCardTableToFoundation(c(Card.Value.King, Card.Suit.Clubs)));
		Assert.Equal(60f, s.scoreCardUnlocked(3));
		Assert.Equal(200f, s.score);

		s.scoreCardFoundationToFree(c(Card.Value.Nine, Card.Suit.Clubs));
		s.scoreCardFoundationToTable(c(Card.Value.King, Card.Suit.Clubs));
		Assert.Equal(160f, s.score);
		// a reversal never takes the score below zero
		s.scoreCardFoundationToTable(c(Card.Value.Ace, Card.Suit.Clubs));
		s.scoreCardFoundationToTable(c(Card.Value.Ace, Card.Suit.Clubs));
		Assert.Equal(0f, s.score);
	}

	[Fact]
	public void TimeBonusGrowsWithTheCardsHome()
	{
		FreecellSolitaireGameSession s = new FreecellSolitaireGameSession();
		Assert.Equal(0f, s.computeTimeBonus(100f, 600f, 0));
		Assert.Equal(300f, s.computeTimeBonus(100f, 600f, 26));
		Assert.Equal(400f, s.scoreBonusTime(100f, 600f, 52));
		Assert.Equal(400f, s.score);
	}

	[Fact]
	public void MatchRulesSetTheRoundTimeAndScores()
	{
		FreecellSolitaireGameSession s = new FreecellSolitaireGameSession();
		s.addSolitaireParams(120f, 1f, 2f, 5f, -1f, -1f, -1f);
		Assert.Equal(120f, s.roundTime);
		Assert.Equal(15f, s.scoreCardTableToFoundation(c(Card.Value.Ace, Card.Suit.Clubs)));
		Assert.Equal(7f, s.scoreCardTableToFoundation(c(Card.Value.Queen, Card.Suit.Clubs)));
		Assert.Equal(20f, s.scoreCardUnlocked(1));

		// a match without a RoundTime rule keeps the default
		s.addSolitaireParams(-1f, -1f, -1f, -1f, -1f, -1f, -1f);
		Assert.Equal(s.roundTimeDefault, s.roundTime);
	}

	[Fact]
	public void SolverFindsTheBoardCompleteOrLocked()
	{
		CardStack[] found = { stack(CardStack.Rule.SuitInOrderAK, false) };
		CardStack[] free = { stack(CardStack.Rule.OnlyOne, false, c(Card.Value.Two, Card.Suit.Hearts)) };
		CardStack[] table = {
			stack(CardStack.Rule.AlternatingColors, true, c(Card.Value.King, Card.Suit.Clubs), c(Card.Value.Five, Card.Suit.Spades)),
			stack(CardStack.Rule.AlternatingColors, true, c(Card.Value.Nine, Card.Suit.Diamonds), c(Card.Value.Four, Card.Suit.Clubs)),
		};
		FreecellSolitaireSolver solver = new FreecellSolitaireSolver();
		solver.setupStacks(found, table, free);
		PlayingCard top = table[1].cards[1];

		// every column runs down from its base: complete
		Assert.True(solver.checkGameComplete());
		// the free cell is full and no card fits anywhere: locked
		Assert.True(solver.checkGameLocked());

		// a column that goes up again is not complete
		table[1].cards.Reverse();
		Assert.False(solver.checkGameComplete());
		table[1].cards.Reverse();

		// a 3 of clubs on top takes the 2 of hearts from the free cell
		top.model = c(Card.Value.Three, Card.Suit.Clubs);
		Assert.False(solver.checkGameLocked());
		// an ace on top can go home
		top.model = c(Card.Value.Ace, Card.Suit.Clubs);
		Assert.False(solver.checkGameLocked());
		top.model = c(Card.Value.Four, Card.Suit.Clubs);

		// an empty free cell is always a move
		free[0].cards.Clear();
		Assert.False(solver.checkGameLocked());
	}
}
