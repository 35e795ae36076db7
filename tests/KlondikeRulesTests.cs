/*
 * Unit tests for the Klondike rules: SolitaireGameSession's per-move scores and their reversals,
 * the redraw cost, the time bonus and the match parameters, then Tools.getFloat under a foreign
 * culture, then SolitaireSolver's end-of-round checks. Cards come from the static Cards helpers:
 * model builds one card, stack builds a stack from text with a rule. Each test makes its own
 * session or solver, so no score or stack carries from one test to the next. The solver tests call
 * EngineHost.Reset first, and the match-rules test calls config first.
 */
using UnityEngine;
using Xunit;
using static Cards;

public class KlondikeRulesTests
{
	[Fact]
	public void MovesScoreByRankAndTheirReversalsTakeTheSameBackDownToZero()
	{
		// Each scoring call returns the points it adds and also adds them to score. The five
		// checked moves give 120 + 80 + 30 + 90 + 10 = 330, so the waste-to-table move and the
		// flip together add the other 40 of the 370.
		SolitaireGameSession game = new SolitaireGameSession();
		Assert.Equal(120f, game.scoreCardWasteToFoundation(model("AS")));	// 20 + 10 x (11 - 1)
		Assert.Equal(80f, game.scoreCardWasteToFoundation(model("5H")));	// 20 + 10 x 6
		Assert.Equal(30f, game.scoreCardWasteToFoundation(model("TD")));	// 20 + flat 10 from Ten up
		Assert.Equal(90f, game.scoreCardTableToFoundation(model("2C")));	// no base from the table
		Assert.Equal(10f, game.scoreCardTableToFoundation(model("KC")));
		game.scoreCardWasteToTable(model("9H"));
		game.scoreCardTableFlip(model("3S"));
		Assert.Equal(370f, game.score);

		// Each reversal takes back what its move gave: 370 - 120 - 90 - 40 = 120, which is what
		// the Five, the Ten and the King still hold.
		game.scoreCardFoundationToWaste(model("AS"));
		game.scoreCardFoundationToTable(model("2C"));
		game.scoreCardTableToWaste(model("9H"));
		game.undoScoreCardTableFlip(model("3S"));
		Assert.Equal(120f, game.score);
		// Taking back the Ace a second time leaves 0, so taking back the King's 10 would reach
		// -10; the score stops at zero instead.
		game.scoreCardFoundationToWaste(model("AS"));
		game.scoreCardFoundationToTable(model("KC"));
		Assert.Equal(0f, game.score);

		// the controller's undo puts back the score saved before the move
		game.undoScore(370f);
		// undoScore sets the score outright to the value passed, here from zero back up to 370,
		// without adding to it.
		Assert.Equal(370f, game.score);
	}

	[Fact]
	public void ThreeRedrawsAreFreeThenEachCostsTwentyAndANewRoundFreesThemAgain()
	{
		SolitaireGameSession game = new SolitaireGameSession();
		// Starting at 30 shows the cost being taken and then floored: 30 - 20 = 10, and the next
		// paid redraw takes 10 - 20 to 0, not -10.
		game.score = 30f;
		for (int i = 0; i < 3; i++)
		{
			// A free redraw returns a cost of zero and leaves the score alone.
			Assert.Equal(0f, game.scoreWasteToHand());
		}
		Assert.Equal(0, game.freeDrawsLeft());
		Assert.Equal(20f, game.scoreWasteToHand());
		Assert.Equal(10f, game.score);
		game.scoreWasteToHand();
		Assert.Equal(0f, game.score);
		// The count goes on below zero: three free redraws leave 0, and the two paid ones leave
		// -2.
		Assert.Equal(-2, game.freeDrawsLeft());

		game.resetScore();
		// resetScore starts a new round, so the three free redraws come back.
		Assert.Equal(3, game.freeDrawsLeft());
	}

	[Fact]
	public void TimeBonusIsFourPointsASecondWeightedByTheCardsOnTheFoundations()
	{
		SolitaireGameSession game = new SolitaireGameSession();
		// With no cards on the foundations the bonus is zero, whatever the two times are.
		Assert.Equal(0f, game.computeTimeBonus(100f, 600f, 0));
		Assert.Equal(350f, game.computeTimeBonus(100f, 600f, 26), 3);	// 400 x (1 - 0.5^3)
		game.score = 500f;
		// With all 52 cards up the weight is full, so the whole 4 x 100 = 400 is returned, added
		// to the 500 already scored and kept apart in scoreFromTime.
		Assert.Equal(400f, game.scoreBonusTime(100f, 600f, 52), 3);
		Assert.Equal(900f, game.score, 3);
		Assert.Equal(400f, game.scoreFromTime, 3);
	}

	[Fact]
	public void MatchRulesSetThisRoundsTimeAndMissingRulesKeepTheDefaults()
	{
		config();
		SolitaireGameSession game = new SolitaireGameSession();
		game.setDefaultParams();
		// Only the 120 round time and the 50 redraw cost are set here. The asserts below show that
		// the rules passed as -1 keep their defaults, so three cards are still drawn and an Ace
		// from the waste still scores 120, while the first redraw already costs 50.
		game.addSolitaireParams(-1, 120f, -1f, -1f, -1f, -1f, -1f, -1f, 50f, -1f, 0, -1, -1);
		Assert.Equal(120f, game.roundTime);
		Assert.Equal(3, game.drawCards);
		Assert.Equal(50f, game.scoreWasteToHand());
		Assert.Equal(120f, game.scoreCardWasteToFoundation(model("AS")));

		// the next round starts from the defaults again
		game.setDefaultParams();
		// setDefaultParams undoes the match rules, so the round time is back to the 300 default.
		Assert.Equal(300f, game.roundTime);
	}

	[Fact]
	public void MatchRulesAreReadAsInvariantTextWhateverTheDeviceLocale()
	{
		// The current culture is saved so that the finally block can put it back.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// German culture writes a comma as the decimal separator, so "120.5" read with this
		// culture would not give 120.5.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			// A Dictionary and a Hashtable both give the same result, so getFloat reads either
			// kind of map as invariant text.
			Assert.Equal(120.5f, Tools.getFloat("RoundTime", new System.Collections.Generic.Dictionary<string, string> { { "RoundTime", "120.5" } }, -1f));
			Assert.Equal(2.5f, Tools.getFloat("ScoreGameDone", new System.Collections.Hashtable { { "ScoreGameDone", "2.5" } }, -1f));
		}
		finally
		{
			// Without this step the tests that run after this one would run under German culture.
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// Builds a solver from the given draw pile, waste and columns, with an empty array passed as
	/// its first set of stacks.
	/// </summary>
	static SolitaireSolver solver(CardStack draw, CardStack waste, params CardStack[] table)
	{
		SolitaireSolver s = new SolitaireSolver();
		s.setupStacks(new CardStack[0], table, draw, waste);
		return s;
	}

	[Fact]
	public void BoardIsCompleteOnlyWithTheDrawPileEmptyAndEverythingFaceUpAndDescending()
	{
		EngineHost.Reset();
		// t is the rule for table columns and r the rule for the draw pile and the waste. In these
		// texts a leading minus marks a card the checks count as not face up.
		CardStack.Rule t = CardStack.Rule.AlternatingColors, r = CardStack.Rule.Random;
		// Complete: the draw pile is empty, the waste reads high to low with gaps, and every
		// column descends, the empty column included.
		Assert.True(solver(stack("", r), stack("KH 9C 2D", r), stack("KS QH JC", t), stack("", t)).checkGameComplete());
		// Not complete, because a card is left in the draw pile.
		Assert.False(solver(stack("-2D", r), stack("", r), stack("KS QH", t)).checkGameComplete());
		// Not complete, because the waste reads low to high.
		Assert.False(solver(stack("", r), stack("2D 9C", r), stack("KS", t)).checkGameComplete());
		// Not complete, because the column has a card that is not face up.
		Assert.False(solver(stack("", r), stack("", r), stack("-3S KS QH", t)).checkGameComplete());
		// Not complete, because the Queen lies under the King.
		Assert.False(solver(stack("", r), stack("", r), stack("QH KS", t)).checkGameComplete());
	}

	[Fact]
	public void DeckIsDeadWhenNoTableTopAndNoCardADrawStepReachesCanMove()
	{
		EngineHost.Reset();
		CardStack.Rule t = CardStack.Rule.AlternatingColors, r = CardStack.Rule.Random;
		// The face-up tops are 9H, 7H and 2S, and none of them fits on another.
		CardStack[] table = { stack("-4C 9H", t), stack("-5D 7H", t), stack("2S", t) };
		// draw 3 from four cards reaches indexes 1 and 0 only: the 8C on top is never turned up
		Assert.True(solver(stack("QD JD 4H 8C", r), stack("", r), table).checkDeadDeck(3));
		// Drawing one card at a time reaches every card, the 8C included, and the 8C goes on the
		// 9H.
		Assert.False(solver(stack("QD JD 4H 8C", r), stack("", r), table).checkDeadDeck(1));
		// The AD lies at index 1, which a draw of three does reach, and an Ace can always move.
		Assert.False(solver(stack("QD AD 4H 8C", r), stack("", r), table).checkDeadDeck(3));
		// a table top that fits another column, or an Ace on top, is a move
		Assert.False(solver(stack("", r), stack("", r), stack("9H", t), stack("8S", t)).checkDeadDeck(3));
		// A face-up Ace on top of a column counts as a move even with an empty stock.
		Assert.False(solver(stack("", r), stack("", r), stack("-9H AS", t)).checkDeadDeck(3));
	}
}
