/*
 * Checks Golf Solitaire rules without a running scene: card pairing on a bare controller, the
 * solver's out-of-moves and complete checks on hand-built stacks, and the session's streak,
 * column-clear, leftover and time scoring.
 */
using UnityEngine;
using Xunit;
using static Cards;

public class GolfRulesTests
{
	static GolfSolitaireGameSession session()
	{
		config();
		GolfSolitaireGameSession game = new GolfSolitaireGameSession();
		game.setDefaultParams();
		return game;
	}

	[Fact]
	public void CardsPairOneApartWithAceAndKingWrappingAndTheRoundIsOutOfMovesWhenNothingPairs()
	{
		EngineHost.Reset();
		GameObject go = new GameObject("golf");
		// The controller goes on an inactive object and is assigned to instance directly, and only
		// canPairCards is used.
		go.SetActive(false);
		GolfSolitaireGameController golf = GolfSolitaireGameController.instance = go.AddComponent<GolfSolitaireGameController>();
		// Ranks must differ by one. King and Ace wrap both ways, Queen and Ace don't, and equal
		// ranks never pair.
		Assert.True(golf.canPairCards(card("7H"), card("6H")));
		Assert.True(golf.canPairCards(card("7H"), card("8H")));
		Assert.True(golf.canPairCards(card("KH"), card("AH")));
		Assert.True(golf.canPairCards(card("AH"), card("KH")));
		Assert.False(golf.canPairCards(card("7H"), card("9H")));
		Assert.False(golf.canPairCards(card("QH"), card("AH")));
		Assert.False(golf.canPairCards(card("7H"), card("7H")));

		CardStack table = stack("5H KH"), empty = stack();
		CardStack draw = stack("2H"), waste = stack("AH 9H"), free = stack();
		GolfSolitaireSolitaireSolver solver = new GolfSolitaireSolitaireSolver();
		// The column's top is KH, the waste top is 9H with AH under it, and one column is empty.
		solver.setupStacks(new CardStack[] { empty, table }, draw, waste, free);
		Assert.False(solver.checkGameOutOfMoves());
		draw.cards.Clear();
		// the Ace under the waste top can still be reached by parking the Nine in the free cell
		Assert.False(solver.checkGameOutOfMoves());
		// With 4H taking the free cell, 9H can't be parked and nothing pairs with KH.
		free.cards.Add(card("4H"));
		Assert.True(solver.checkGameOutOfMoves());
		// A Queen in the free cell pairs with KH, so a move exists again.
		free.cards[0].model.val = Card.Value.Queen;
		Assert.False(solver.checkGameOutOfMoves());
		table.cards.Clear();
		// With every column empty, the round counts as complete.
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
		// Levels fall on streaks 3, 6 and 9, then 11, 13, 15, 17 and 19, then 20, and the bonuses
		// sum to 10 × (1 + … + 9) = 450.
		Assert.Equal(new int[] { 0, 0, 0, 1, 0, 0, 2, 0, 0, 3, 0, 4, 0, 5, 0, 6, 0, 7, 0, 8, 9 }, paid);
		Assert.Equal(20 * 50f + 450f, game.score);

		// Undo steps the streak back to 19, so the next card pays level 9 again; after resetStreak
		// the next card pays nothing.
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
		// Clears rise by 25 from 100, but the eighth pays 400 rather than the 275 the step would
		// give. Undoing it and clearing again pays 400 once more.
		Assert.Equal(new float[] { 100, 125, 150, 175, 200, 225, 250, 400 }, clears);
		game.undoStackClear();
		Assert.Equal(400f, game.scoreStackClear());

		game.resetScore();
		Assert.Equal(50f, game.scoreCardRemain());
		game.solvedCards = 20;
		// 20 solved cards give 60 over 30 s and 40 give 120, while computeTimeBonus leaves the
		// score at 50 + 60 = 110.
		Assert.Equal(60f, game.scoreBonusTime(30f, 600f));
		game.solvedCards = 40;
		Assert.Equal(120f, game.computeTimeBonus(30f, 600f));
		Assert.Equal(110f, game.score);
	}
}
