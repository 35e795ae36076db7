/*
 * Tests SpiderSolitaireGameSession scoring, undo and match rules, and the SpiderSolitaireSolver
 * checks for complete runs, auto-solve and a finished game, on stacks built from card names.
 */
using System.Linq;
using Xunit;
using static Cards;

public class SpiderRulesTests
{
	// King at the bottom up to the Ace on top, as a finished run lies in a column, or its first cards
	static PlayingCard[] run(int count = 13)
	{
		return "KS QS JS TS 9S 8S 7S 6S 5S 4S 3S 2S AS".Split(' ').Take(count).Select(card).ToArray();
	}

	[Fact]
	public void SessionScoresFlipsRunsAndGameAndUndoRestoresLessTheFlipCost()
	{
		SpiderSolitaireGameSession s = new SpiderSolitaireGameSession();
		s.scoreCardTableFlip(null);
		s.scoreSolvedStack();
		s.scoreGameDone();
		// A flip pays 50, so the solved run and the finished game together give the other 400.
		Assert.Equal(450f, s.score);
		Assert.Equal(1, s.solvedStacks);
		s.undoScoreCardTableFlip(null);
		Assert.Equal(400f, s.score);

		// undoScore sets the score to the value given, 20 less when its flag is true and floored
		// at 0, which gives 100, then 80, then 0.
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
		// The bonus is 0 with the third argument at 30, 350 at 15, and 400 at 0.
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
		// Arguments of -1 select defaults: round time 120 and a flip score of 10 are set here, and
		// the all -1 call brings back the default round time and a flip worth 50.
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
		// Of four columns (a 12-card run, a run with its King face down, a run covered by 5S, and
		// a full run over a face-down 9S), only the last is complete, so its index 3 is returned.
		PlayingCard[] hidden = run();
		hidden[0].faceUp = false;
		CardStack[] table = {
			stack(run(12)),
			stack(hidden),
			stack(run().Append(card("5S")).ToArray()),
			stack(new[] { card("-9S") }.Concat(run()).ToArray()),
		};
		SpiderSolitaireSolver solver = new SpiderSolitaireSolver();
		solver.setupStacks(table, new[] { stack() });

		Assert.False(solver.isStackComplete(table[0]));
		Assert.False(solver.isStackComplete(table[1]));
		Assert.False(solver.isStackComplete(table[2]));
		Assert.Equal(3, solver.checkStackComplete());
		// Once that column is emptied no run is complete, reported as -1.
		table[3].cards.Clear();
		Assert.Equal(-1, solver.checkStackComplete());
	}

	[Fact]
	public void AutoSolveNeedsAnEmptyDrawPileAndEveryTableCardFaceUpAndMoveable()
	{
		// Auto-solve is refused while the draw pile holds a card, or if any table card is
		// unmoveable or face down; an empty column does not block it.
		CardStack draw = stack("-2S");
		CardStack[] table = { stack("4S 3S"), stack() };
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
}
