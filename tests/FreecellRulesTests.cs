using Xunit;
using static Cards;

public class FreecellRulesTests
{
	[Fact]
	public void FoundationMovesScoreByRankAndTheirReversalsTakeItBack()
	{
		FreecellSolitaireGameSession s = new FreecellSolitaireGameSession();
		Assert.Equal(100f, s.scoreCardTableToFoundation(model("AC")));
		Assert.Equal(20f, s.scoreCardFreeToFoundation(model("9C")));
		Assert.Equal(20f, s.scoreCardTableToFoundation(model("KC")));
		Assert.Equal(60f, s.scoreCardUnlocked(3));
		Assert.Equal(200f, s.score);

		s.scoreCardFoundationToFree(model("9C"));
		s.scoreCardFoundationToTable(model("KC"));
		Assert.Equal(160f, s.score);
		// a reversal never takes the score below zero
		s.scoreCardFoundationToTable(model("AC"));
		s.scoreCardFoundationToTable(model("AC"));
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
		Assert.Equal(15f, s.scoreCardTableToFoundation(model("AC")));
		Assert.Equal(7f, s.scoreCardTableToFoundation(model("QC")));
		Assert.Equal(20f, s.scoreCardUnlocked(1));

		// a match without a RoundTime rule keeps the default
		s.addSolitaireParams(-1f, -1f, -1f, -1f, -1f, -1f, -1f);
		Assert.Equal(s.roundTimeDefault, s.roundTime);
	}

	[Fact]
	public void SolverFindsTheBoardCompleteOrLocked()
	{
		CardStack[] found = { stack() };
		CardStack[] free = { stack("2H", CardStack.Rule.OnlyOne) };
		CardStack[] table = { stack("KC 5S", CardStack.Rule.AlternatingColors), stack("9D 4C", CardStack.Rule.AlternatingColors) };
		foreach (CardStack t in table) t.allowAnyRoot = true;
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
		top.model = model("3C");
		Assert.False(solver.checkGameLocked());
		// an ace on top can go home
		top.model = model("AC");
		Assert.False(solver.checkGameLocked());
		top.model = model("4C");

		// an empty free cell is always a move
		free[0].cards.Clear();
		Assert.False(solver.checkGameLocked());
	}
}
