using UnityEngine;
using Xunit;

public class GolfRulesTests
{
	static PlayingCard card(Card.Value v)
	{
		GameObject go = new GameObject("card");
		go.SetActive(false);
		PlayingCard pc = go.AddComponent<PlayingCard>();
		pc.model = new Card(v, Card.Suit.Hearts);
		return pc;
	}

	static CardStack stack(params Card.Value[] vals)
	{
		GameObject go = new GameObject("stack");
		go.SetActive(false);
		CardStack cs = go.AddComponent<CardStack>();
		cs.cards = new System.Collections.Generic.List<PlayingCard>();
		foreach (Card.Value v in vals)
		{
			cs.cards.Add(card(v));
		}
		return cs;
	}

	static GolfSolitaireGameSession session()
	{
		EngineHost.Reset();
		EngineHost.RegisterAsset(ScriptableObject.CreateInstance<TetherBuildConfig>(), "TetherBuildConfig");
		GolfSolitaireGameSession game = new GolfSolitaireGameSession();
		game.setDefaultParams();
		return game;
	}

	[Fact]
	public void CardsPairOneApartWithAceAndKingWrappingAndTheRoundIsOutOfMovesWhenNothingPairs()
	{
		EngineHost.Reset();
		GameObject go = new GameObject("golf");
		go.SetActive(false);
		GolfSolitaireGameController golf = GolfSolitaireGameController.instance = go.AddComponent<GolfSolitaireGameController>();
		Assert.True(golf.canPairCards(card(Card.Value.Seven), card(Card.Value.Six)));
		Assert.True(golf.canPairCards(card(Card.Value.Seven), card(Card.Value.Eight)));
		Assert.True(golf.canPairCards(card(Card.Value.King), card(Card.Value.Ace)));
		Assert.True(golf.canPairCards(card(Card.Value.Ace), card(Card.Value.King)));
		Assert.False(golf.canPairCards(card(Card.Value.Seven), card(Card.Value.Nine)));
		Assert.False(golf.canPairCards(card(Card.Value.Queen), card(Card.Value.Ace)));
		Assert.False(golf.canPairCards(card(Card.Value.Seven), card(Card.Value.Seven)));

		CardStack table = stack(Card.Value.Five, Card.Value.King), empty = stack();
		CardStack draw = stack(Card.Value.Two), waste = stack(Card.Value.Ace, Card.Value.Nine), free = stack();
		GolfSolitaireSolitaireSolver solver = new GolfSolitaireSolitaireSolver();
		solver.setupStacks(new CardStack[] { empty, table }, draw, waste, free);
		Assert.False(solver.checkGameOutOfMoves());
		draw.cards.Clear();
		// the Ace under the waste top can still be reached by parking the Nine in the free cell
		Assert.False(solver.checkGameOutOfMoves());
		free.cards.Add(card(Card.Value.Four));
		Assert.True(solver.checkGameOutOfMoves());
		free.cards[0].model.val = Card.Value.Queen;
		Assert.False(solver.checkGameOutOfMoves());
		table.cards.Clear();
		Assert.True(solver.checkGameComplete());
	}

	[Fact]
	public void StreaksPayAtThreeSixNineThenOddStepsThenEveryCardAndUndoStepsTheStreakBack()
	{
		GolfSolitaireGameSession game = session();
		float bonus;
		int level;
		int[] paid = new int[21];
		for (int i = 1; i <= 20; i++)
		{
			Assert.Equal(50f, game.scoreCard());
			game.scoreStreak(out bonus, out level);
			Assert.Equal(level * 10f, bonus);
			paid[i] = level;
		}
		Assert.Equal(new int[] { 0, 0, 0, 1, 0, 0, 2, 0, 0, 3, 0, 4, 0, 5, 0, 6, 0, 7, 0, 8, 9 }, paid);
		Assert.Equal(20 * 50f + 450f, game.score);

		game.undoScoreCard();
		Assert.Equal(19, game.solvedCards);
		game.scoreCard();
		game.scoreStreak(out bonus, out level);
		Assert.Equal(9, level);
		game.resetStreak();
		game.scoreCard();
		game.scoreStreak(out bonus, out level);
		Assert.Equal(0, level);
	}

	[Fact]
	public void ColumnClearsGrowByEachAndTheEighthAddsTheFinalBonusThenLeftoversAndTimeAreAdded()
	{
		GolfSolitaireGameSession game = session();
		float[] clears = new float[8];
		for (int i = 0; i < 8; i++)
		{
			clears[i] = game.scoreStackClear();
		}
		Assert.Equal(new float[] { 100, 125, 150, 175, 200, 225, 250, 400 }, clears);
		game.undoStackClear();
		Assert.Equal(400f, game.scoreStackClear());

		game.resetScore();
		Assert.Equal(50f, game.scoreCardRemain());
		game.solvedCards = 20;
		Assert.Equal(60f, game.scoreBonusTime(30f, 600f));
		game.solvedCards = 40;
		Assert.Equal(120f, game.computeTimeBonus(30f, 600f));
		Assert.Equal(110f, game.score);
	}
}
