using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpiderRulesTests
{
	static PlayingCard card(Card.Value val, bool faceUp = true, bool moveable = true)
	{
		GameObject go = new GameObject(val.ToString());
		go.SetActive(false);
		PlayingCard pc = go.AddComponent<PlayingCard>();
		pc.model = new Card { suit = Card.Suit.Spades, val = val };
		pc.faceUp = faceUp;
		pc.moveable = moveable;
		return pc;
	}

	static CardStack stack(params PlayingCard[] cards)
	{
		GameObject go = new GameObject("stack");
		go.SetActive(false);
		CardStack s = go.AddComponent<CardStack>();
		s.cards = new List<PlayingCard>(cards);
		return s;
	}

	// King at the bottom up to the Ace on top, as a finished run lies in a column
	static PlayingCard[] run(Card.Value top = Card.Value.Ace)
	{
		return Enumerable.Range((int)top, 14 - (int)top).Reverse().Select(v => card((Card.Value)v)).ToArray();
	}

	[Fact]
	public void SessionScoresFlipsRunsAndGameAndUndoRestoresLessTheFlipCost()
	{
		SpiderSolitaireGameSession s = new SpiderSolitaireGameSession();
		s.scoreCardTableFlip(null);
		s.scoreSolvedStack();
		s.scoreGameDone();
		Assert.Equal(450f, s.score);
		Assert.Equal(1, s.solvedStacks);
		s.undoScoreCardTableFlip(null);
		Assert.Equal(400f, s.score);

		s.undoScore(100f, false);
		Assert.Equal(100f, s.score);
		s.undoScore(100f, true);
		Assert.Equal(80f, s.score);
		s.undoScore(10f, true);
		Assert.Equal(0f, s.score);
		s.undoScoreCardTableFlip(null);
		Assert.Equal(0f, s.score);

		s.resetScore();
		Assert.Equal(0, s.solvedStacks);
	}

	[Fact]
	public void TimeBonusIsWeightedByTheFaceDownCardsRevealed()
	{
		SpiderSolitaireGameSession s = new SpiderSolitaireGameSession();
		Assert.Equal(0f, s.computeTimeBonus(100f, 600f, 30));
		Assert.Equal(350f, s.computeTimeBonus(100f, 600f, 15));
		s.score = 10f;
		Assert.Equal(400f, s.scoreBonusTime(100f, 600f, 0));
		Assert.Equal(410f, s.score);
	}

	[Fact]
	public void MatchRulesSetTheRoundTimeAndScoresAndMissingRulesFallBackToDefaults()
	{
		SpiderSolitaireGameSession s = new SpiderSolitaireGameSession();
		s.addSolitaireParams(1, 120f, -1f, -1f, 10f, -1f, -1f);
		Assert.Equal(120f, s.roundTime);
		s.scoreCardTableFlip(null);
		Assert.Equal(10f, s.score);

		s.addSolitaireParams(-1, -1f, -1f, -1f, -1f, -1f, -1f);
		Assert.Equal(s.roundTimeDefault, s.roundTime);
		s.scoreCardTableFlip(null);
		Assert.Equal(60f, s.score);
	}

	[Fact]
	public void SolverFindsOnlyFaceUpKingToAceRunsOnTop()
	{
		PlayingCard[] hidden = run();
		hidden[0].faceUp = false;
		CardStack[] table = {
			stack(run(Card.Value.Two)),
			stack(hidden),
			stack(run().Append(card(Card.Value.Five)).ToArray()),
			stack(new[] { card(Card.Value.Nine, false) }.Concat(run()).ToArray()),
		};
		SpiderSolitaireSolver solver = new SpiderSolitaireSolver();
		solver.setupStacks(table, new[] { stack() });

		Assert.False(solver.isStackComplete(table[0]));
		Assert.False(solver.isStackComplete(table[1]));
		Assert.False(solver.isStackComplete(table[2]));
		Assert.Equal(3, solver.checkStackComplete());
		table[3].cards.Clear();
		Assert.Equal(-1, solver.checkStackComplete());
	}

	[Fact]
	public void AutoSolveNeedsAnEmptyDrawPileAndEveryTableCardFaceUpAndMoveable()
	{
		CardStack draw = stack(card(Card.Value.Two, false));
		CardStack[] table = { stack(card(Card.Value.Four), card(Card.Value.Three)), stack() };
		SpiderSolitaireSolver solver = new SpiderSolitaireSolver();
		solver.setupStacks(table, new[] { draw });

		Assert.False(solver.checkGameCanAutoSolve());
		draw.cards.Clear();
		Assert.True(solver.checkGameCanAutoSolve());
		table[0].cards[0].moveable = false;
		Assert.False(solver.checkGameCanAutoSolve());
		table[0].cards[0].moveable = true;
		table[0].cards[0].faceUp = false;
		Assert.False(solver.checkGameCanAutoSolve());

		Assert.False(solver.checkGameComplete());
		table[0].cards.Clear();
		Assert.True(solver.checkGameComplete());
	}

	[Fact]
	public void ControllerDeckIsSixSpadeSuits()
	{
		EngineHost.Reset();
		EngineHost.RegisterAsset(ScriptableObject.CreateInstance<TetherBuildConfig>(), "config");
		GameObject go = new GameObject("spider");
		go.SetActive(false);
		SpiderSolitaireGameController controller = go.AddComponent<SpiderSolitaireGameController>();
		controller.prepareDeck();

		List<Card> cards = new List<Card>();
		for (Card c; (c = controller.deck.deal()) != null; ) cards.Add(c);
		Assert.Equal(78, cards.Count);
		Assert.All(cards, c => Assert.Equal(Card.Suit.Spades, c.suit));
		Assert.All(cards.GroupBy(c => c.val), g => Assert.Equal(6, g.Count()));
	}
}
