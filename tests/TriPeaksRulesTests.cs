/*
 * Tests TriPeaks session scoring with default parameters, covering card, streak and peak-clear
 * payouts and the time bonus, and checks that the solver ignores face-down cards when looking for
 * moves.
 */
using UnityEngine;
using Xunit;
using static Cards;

public class TriPeaksRulesTests
{
	static TriPeaksSolitaireGameSession session()
	{
		config();
		TriPeaksSolitaireGameSession game = new TriPeaksSolitaireGameSession();
		game.setDefaultParams();
		return game;
	}

	[Fact]
	public void StreaksPayHalfOnEvenRunsBelowTenThenTheStreakLessFive()
	{
		TriPeaksSolitaireGameSession game = session();
		float bonus;
		int level;
		int[] paid = new int[13];
		for (int i = 1; i <= 12; i++)
		{
			game.scoreCard();
			// Even streaks below ten pay half the streak in levels (2 gives 1, up to 10 giving 5),
			// odd ones there pay nothing, then 11 gives 6 and 12 gives 7; these 28 levels at 10
			// points make the 280.
			game.scoreStreak(out bonus, out level);
			Assert.Equal(level * 10f, bonus);
			paid[i] = level;
		}
		Assert.Equal(new int[] { 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 6, 7 }, paid);
		Assert.Equal(12 * 50f + 280f, game.score);
	}

	[Fact]
	public void PeakClearsGrowAndTheThirdAddsTheFinalBonusAndAClearedTableEarnsTheWholeTimeBonus()
	{
		TriPeaksSolitaireGameSession game = session();
		Assert.Equal(250f, game.scoreStackClear());
		Assert.Equal(500f, game.scoreStackClear());
		// Undoing a clear steps back the count, so the second clear pays 500 again before the
		// third pays 1000.
		game.undoStackClear();
		Assert.Equal(500f, game.scoreStackClear());
		Assert.Equal(1000f, game.scoreStackClear());

		game.solvedCards = 14;
		// Doubling the solved cards from 14 to 28 doubles the time bonus from 120 to 240.
		Assert.Equal(120f, game.computeTimeBonus(60f, 600f));
		game.solvedCards = 28;
		Assert.Equal(240f, game.computeTimeBonus(60f, 600f));
	}

	[Fact]
	public void FaceDownTopsCannotBePairedWhenCheckingForMoves()
	{
		EngineHost.Reset();
		GameObject go = new GameObject("tripeaks");
		go.SetActive(false);
		TriPeaksSolitaireGameController.instance = go.AddComponent<TriPeaksSolitaireGameController>();
		CardStack peak = stack("-AC"), row = stack("5C"), waste = stack("KC"), free = stack(), draw = stack();
		TriPeaksSolitaireSolitaireSolver solver = new TriPeaksSolitaireSolitaireSolver();
		solver.setupStacks(new CardStack[] { peak, row }, draw, waste, free);
		// With AC face down the solver finds no move; turning it up gives one.
		Assert.True(solver.checkGameOutOfMoves());
		peak.cards[0].faceUp = true;
		Assert.False(solver.checkGameOutOfMoves());
	}
}
