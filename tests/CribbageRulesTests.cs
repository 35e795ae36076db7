/*
 * Exercises cribbage counting and pegging through CribbageSolver and CribbageGameSession. The hand
 * tests first prime the solver with prepareHandCounting. They then flag cards as selected and read
 * cribResults, which after each check holds only what that check found. Scoring those results into
 * the session moves its totals. Pegging plays one card at a time through playCard and reads
 * playResults, and the last test calls the session's scoring methods directly to check the
 * 71-point cap and the final multiplier.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Cards;
using static CribbageGameSession;

public class CribbageRulesTests
{
	// Selects exactly the given cards (hand and flop) and returns what the selection scored.
	static List<CribScoreType> select(CribbageSolver solver, CardStack stack, PlayingCard flop, params PlayingCard[] picks)
	{
		// Every card's flag is rewritten, so each call is an exact selection with nothing carried
		// over from the call before, and the order of the picks doesn't matter.
		flop.selected = picks.Contains(flop);
		foreach (PlayingCard pc in stack.cards) pc.selected = picks.Contains(pc);
		solver.checkSelectedSet(stack);
		return solver.cribResults.Select(r => r.type).ToList();
	}

	static List<CribScoreType> missed(CribbageSolver solver)
	{
		// After checkMissed, cribResults holds the sets still unclaimed; the first test books them
		// as muggins.
		solver.checkMissed();
		return solver.cribResults.Select(r => r.type).ToList();
	}

	static CribbageSolver solverFor(CribbageGameSession game)
	{
		CribbageSolver solver = new CribbageSolver();
		solver.setupStacks(game);
		return solver;
	}

	[Fact]
	public void SelectedSetsScoreOnceAndMissedSetsGoToMuggins()
	{
		EngineHost.Reset();
		CribbageGameSession game = new CribbageGameSession();
		CribbageSolver solver = solverFor(game);
		PlayingCard h5 = card("5H"), c5 = card("5C");
		PlayingCard d4 = card("4D"), s6 = card("6S");
		PlayingCard flop = card("KS");
		CardStack stack = Cards.stack(h5, d4, s6, c5);
		// The hand 5H 4D 6S 5C with the KS flop holds 16 points: four fifteens (8), the pair of
		// fives (2) and two runs of 4-5-6 (6).
		solver.prepareHandCounting(stack, flop, false);

		Assert.Equal(new[] { CribScoreType.Crib15 }, select(solver, stack, flop, h5, flop));
		foreach (CribResult res in solver.cribResults) game.scoreCribResult(res, false);
		// A fifteen already scored yields nothing again, whatever the pick order.
		Assert.Empty(select(solver, stack, flop, flop, h5));
		Assert.Empty(select(solver, stack, flop, h5, s6));
		Assert.Equal(new[] { CribScoreType.CribPair }, select(solver, stack, flop, c5, h5));
		foreach (CribResult res in solver.cribResults) game.scoreCribResult(res, false);
		Assert.Equal(new[] { CribScoreType.Crib15, CribScoreType.CribRun }, select(solver, stack, flop, d4, h5, s6));
		foreach (CribResult res in solver.cribResults) game.scoreCribResult(res, false);
		// 2 + 2 + 2 + 3 from the three scored selections.
		Assert.Equal(9f, game.score);

		// Still unclaimed are 5C with KS, 4D 5C 6S as a fifteen, and 4D 5C 6S as a run.
		Assert.Equal(new[] { CribScoreType.Crib15, CribScoreType.Crib15, CribScoreType.CribRun }, missed(solver));
		foreach (CribResult res in solver.cribResults) game.scoreCribResult(res, true);
		Assert.Equal(9f, game.score);
		// The 2 + 2 + 3 missed points go to muggins, while the player's score and hand total stay
		// at 9.
		Assert.Equal(7f, game.scoreMuggins);
		Assert.Equal(9f, game.scoreHands);

		// Claiming the missed sets now leaves checkMissed with nothing to report.
		select(solver, stack, flop, c5, flop);
		select(solver, stack, flop, s6, d4, c5);
		Assert.False(solver.checkMissed());
	}

	[Fact]
	public void HandFlushNeedsFourHandCardsAndTheStrictCribFlushNeedsAllFive()
	{
		EngineHost.Reset();
		CribbageSolver solver = solverFor(new CribbageGameSession());
		PlayingCard h2 = card("2H"), h4 = card("4H");
		PlayingCard h8 = card("8H"), hQ = card("QH");
		PlayingCard sK = card("KS"), hK = card("KH");
		CardStack stack = Cards.stack(h2, h4, h8, hQ);

		// With false, four suited hand cards make a flush without the flop.
		solver.prepareHandCounting(stack, sK, false);
		Assert.Empty(select(solver, stack, sK, h2, h4, h8, sK));
		Assert.Equal(new[] { CribScoreType.CribFlush }, select(solver, stack, sK, h2, h4, h8, hQ));
		Assert.Equal(4, solver.cribResults[0].count);
		// With true, four hearts and an off-suit flop make no flush, so nothing is missed.
		solver.prepareHandCounting(stack, sK, true);
		Assert.Empty(missed(solver));

		// With a heart flop and true, the flush needs all five cards selected; with false, missed
		// reports it at a count of 5 as well.
		solver.prepareHandCounting(stack, hK, true);
		Assert.Empty(select(solver, stack, hK, h2, h4, h8, hQ));
		Assert.Equal(new[] { CribScoreType.CribFlush }, select(solver, stack, hK, h2, h4, h8, hQ, hK));
		Assert.Equal(5, solver.cribResults[0].count);
		solver.prepareHandCounting(stack, hK, false);
		Assert.Equal(new[] { CribScoreType.CribFlush }, missed(solver));
		Assert.Equal(5, solver.cribResults[0].count);
	}

	[Fact]
	public void NobsCountInHandAndCribButNibsOnlyInTheHand()
	{
		EngineHost.Reset();
		CribbageSolver solver = solverFor(new CribbageGameSession());
		PlayingCard sJ = card("JS"), hA = card("AH");
		PlayingCard d2 = card("2D"), c9 = card("9C");
		PlayingCard s8 = card("8S"), dJ = card("JD");
		CardStack stack = Cards.stack(sJ, hA, d2, c9);

		// JS in the hand matches the suit of the 8S flop, so it is nobs, reported as missed until
		// sJ is selected on its own.
		solver.prepareHandCounting(stack, s8, true);
		Assert.Contains(CribScoreType.CribNobs, missed(solver));
		Assert.Equal(new[] { CribScoreType.CribNobs }, select(solver, stack, s8, sJ));
		Assert.DoesNotContain(CribScoreType.CribNobs, missed(solver));

		// A jack flop scores nibs when picked with false; with true, neither nibs nor nobs is
		// missed, since JS doesn't match diamonds.
		solver.prepareHandCounting(stack, dJ, false);
		Assert.Equal(new[] { CribScoreType.CribNibs }, select(solver, stack, dJ, dJ));
		solver.prepareHandCounting(stack, dJ, true);
		Assert.DoesNotContain(CribScoreType.CribNibs, missed(solver));
		Assert.DoesNotContain(CribScoreType.CribNobs, missed(solver));
	}

	[Fact]
	public void PeggingCountsFifteenThirtyOnePairsAndRunsToThirtyOne()
	{
		EngineHost.Reset();
		CribbageGameSession game = new CribbageGameSession();
		CribbageSolver solver = solverFor(game);
		List<PlayResult> play(string val)
		{
			solver.playCard(card(val));
			return solver.playResults.ToList();
		}

		// Running count: 4, 10, 15 (fifteen plus the run 4-6-5), 18 (a run of four with the 3),
		// then 21 and 24 for the pair and the triple of threes.
		Assert.Empty(play("4C"));
		Assert.Empty(play("6C"));
		Assert.Equal(new[] { new PlayResult(PlayScoreType.Play15), new PlayResult(PlayScoreType.PlayRun, 3) }, play("5C"));
		Assert.Equal(new[] { new PlayResult(PlayScoreType.PlayRun, 4) }, play("3C"));
		Assert.Equal(new[] { new PlayResult(PlayScoreType.PlayPair, 2) }, play("3C"));
		Assert.Equal(new[] { new PlayResult(PlayScoreType.PlayPair, 3) }, play("3C"));
		Assert.Equal(24, game.playedCardValue);
		// 24 + 7 reaches 31 exactly, while an 8 would overshoot.
		Assert.True(solver.canPlay(card("7H")));
		Assert.False(solver.canPlay(card("8H")));
		Assert.Equal(new[] { new PlayResult(PlayScoreType.Play31) }, play("7C"));
		// At 31 not even an ace fits.
		Assert.False(solver.canPlay(card("AH")));
	}

	[Fact]
	public void PegScoreStopsAt71ThenBaseIsMultipliedAndBonusesAdded()
	{
		CribbageGameSession game = new CribbageGameSession();
		game.setDefaultParams();
		// 35 pegging fifteens at 2 points each bring the score to 70.
		for (int i = 0; i < 35; i++) game.score15(true, false);
		// scoreTriple returns its full 6, yet only 1 point fits under the 71 cap, and that point
		// lands in the hand total.
		Assert.Equal(6f, game.scoreTriple(false, false));
		Assert.Equal(71f, game.score);
		Assert.Equal(70f, game.scorePegging);
		Assert.Equal(1f, game.scoreHands);
		// Muggins points are still recorded at the cap, while the score stays at 71.
		game.scoreRun(false, true, 3);
		Assert.Equal(71f, game.score);
		Assert.Equal(3f, game.scoreMuggins);

		game.scorePerfectGame();
		game.multiplyBaseScore();
		Assert.Equal(8100f, game.score);
		// The time bonus is added after multiplying, so 8100 becomes 8200 and the 100 is not
		// multiplied.
		Assert.Equal(100f, game.scoreBonusTime(26, 40f, 300f));
		Assert.Equal(8200f, game.score);

		game.resetScore();
		game.score15(true, false);
		game.scoreNoBustGame();
		game.multiplyBaseScore();
		Assert.Equal(300f, game.score);
	}
}
