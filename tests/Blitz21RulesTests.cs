/*
 * Checks the Blitz 21 rules without a running scene: blackjack sums and what a stack will accept,
 * which cards are wild, scoring for clears, streaks and bonuses, match overrides, and when the
 * solver ends a round. Stacks and the controller sit on inactive objects built by the Cards
 * helpers. Each session test first calls session(), which resets the engine and registers the
 * build config before setDefaultParams, so no state carries over from an earlier test.
 */
using UnityEngine;
using Xunit;
using static Cards;

public class Blitz21RulesTests
{
	static CardStack hand(string cards)
	{
		return stack(cards, CardStack.Rule.Blackjack);
	}

	static Blitz21GameSession session()
	{
		config();
		Blitz21GameSession game = new Blitz21GameSession();
		// The defaults set here are what the override test expects to come back, such as strikeMax
		// 3 and roundTimeDefault.
		game.setDefaultParams();
		return game;
	}

	[Fact]
	public void OneAceCountsElevenWhileItFitsAndAddsGoByTheLowestSum()
	{
		bool promoted;
		// The first ace counts 11 and the second counts 1, so the sum is 11+1 = 12, and promoted
		// reports that an ace was raised.
		Assert.Equal(12, hand("AH AH").blackjackSum(out promoted));
		Assert.True(promoted);
		Assert.Equal(21, hand("AH KH").blackjackSum());
		// Counting the ace as 11 would give 11+9+5 = 25, so the ace stays at 1: the sum is 15 and
		// promoted is false.
		Assert.Equal(15, hand("AH 9H 5H").blackjackSum(out promoted));
		Assert.False(promoted);

		CardStack fifteen = hand("QH 5H");
		// 15+6 is exactly 21, so the 6 is accepted, while 15+7 = 22 is refused.
		Assert.True(fifteen.canAdd(card("6H")));
		Assert.False(fifteen.canAdd(card("7H")));
		// A + K shows 21, but its lowest sum 11 still takes a ten
		Assert.True(hand("AH KH").canAdd(card("TH")));
	}

	[Fact]
	public void OnlyBlackJacksAreWild()
	{
		GameObject go = new GameObject("controller");
		// The object is made inactive before AddComponent so that no messages run on the
		// controller; isWild is called on it directly.
		go.SetActive(false);
		Blitz21GameController controller = go.AddComponent<Blitz21GameController>();
		Assert.True(controller.isWild(model("JS")));
		Assert.True(controller.isWild(model("JC")));
		Assert.False(controller.isWild(model("JH")));
		Assert.False(controller.isWild(model("QS")));
	}

	[Fact]
	public void ClearsScoreByTypeAndStreaksAddAStepPerClearAfterTheFirst()
	{
		Blitz21GameSession game = session();
		// Each clear returns its own points and adds them to the score: 400+200+600+100 = 1300.
		Assert.Equal(400f, game.scoreStackClear(Blitz21GameSession.StackClearType.ExactValue));
		Assert.Equal(200f, game.scoreStackClear(Blitz21GameSession.StackClearType.Wild));
		Assert.Equal(600f, game.scoreStackClear(Blitz21GameSession.StackClearType.FullCount));
		Assert.Equal(100f, game.scoreStackClear(Blitz21GameSession.StackClearType.AllSevens));
		Assert.Equal(1300f, game.score);

		float delta;
		int level;
		// The first clear of a streak adds nothing. The score then goes from 1300 to 2050 over the
		// next two calls, and the third call adds 500 at level 2, so the second call added 250.
		game.scoreStreak(out delta, out level);
		Assert.Equal(0f, delta);
		game.scoreStreak(out delta, out level);
		game.scoreStreak(out delta, out level);
		Assert.Equal(500f, delta);
		Assert.Equal(2, level);
		Assert.Equal(2050f, game.score);
		// After the reset the next clear starts again at 0, but streakMax keeps the 3 reached
		// before.
		game.resetStreak();
		game.scoreStreak(out delta, out level);
		Assert.Equal(0f, delta);
		Assert.Equal(3, game.streakMax);

		Assert.Equal(1000f, game.scorePerfectGame());
		Assert.Equal(100f, game.scoreNoBustGame());
	}

	[Fact]
	public void MatchRulesOverrideOnlyWhatTheyGiveAndZeroTurnsABonusOff()
	{
		Blitz21GameSession game = session();
		// The first argument sets roundTime, the single 0 turns the exact-value bonus off, each -1
		// keeps the default (wild stays 200), and the two ints set strikeMax to 1 and turn Lucky 7
		// on.
		game.addSolitaireParams(90f, -1f, 0f, -1f, -1f, -1f, -1f, -1f, -1f, 1, 1);
		Assert.Equal(90f, game.roundTime);
		Assert.Equal(0f, game.scoreStackClear(Blitz21GameSession.StackClearType.ExactValue));
		Assert.Equal(200f, game.scoreStackClear(Blitz21GameSession.StackClearType.Wild));
		Assert.Equal(1, game.strikeMax);
		Assert.True(game.allowLucky7);

		// A -1 restores the default and does not keep the earlier override: roundTime goes back
		// from 90 to roundTimeDefault and strikeMax from 1 to 3, while the final 0 turns Lucky 7
		// off.
		game.addSolitaireParams(-1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1, 0);
		Assert.Equal(game.roundTimeDefault, game.roundTime);
		Assert.Equal(3, game.strikeMax);
		Assert.False(game.allowLucky7);
	}

	[Fact]
	public void TimeBonusScalesWithTheCardsPlayedAndResetClearsTheRound()
	{
		Blitz21GameSession game = session();
		// Each call adds its bonus to the running score, so 150 + 300 = 450, as the next assert
		// shows.
		Assert.Equal(150f, game.scoreBonusTime(26, 30f, 600f));
		Assert.Equal(300f, game.scoreBonusTime(60, 30f, 600f));
		Assert.Equal(450f, game.score);

		game.scoreStrike();
		game.discards = 2;
		// resetScore clears the strike added by scoreStrike and the discards set just before,
		// along with the score.
		game.resetScore();
		Assert.Equal(0f, game.score);
		Assert.Equal(0, game.strikes);
		Assert.Equal(0, game.discards);
	}

	[Fact]
	public void RoundEndsWhenDrawAndWasteAreEmptyOrOnlyADiscardIsLeft()
	{
		EngineHost.Reset();
		CardStack draw = hand("2H"), waste = stack();
		Blitz21SolitaireSolver solver = new Blitz21SolitaireSolver();
		// There are no table stacks, so only draw and waste decide. With 2H still to draw, the
		// round is neither complete nor out of moves.
		solver.setupStacks(new CardStack[0], draw, waste);
		Assert.False(solver.checkGameComplete());
		Assert.False(solver.checkGameOutOfMoves());

		// An empty draw together with an empty waste completes the round.
		draw.cards.Clear();
		Assert.True(solver.checkGameComplete());
		waste.cards.Add(card("9H"));
		Assert.False(solver.checkGameComplete());
		Assert.False(solver.checkGameOutOfMoves());
		// Once 9H cannot be moved, the only card left has no play, so the solver reports the round
		// out of moves.
		waste.cards[0].moveable = false;
		Assert.True(solver.checkGameOutOfMoves());
	}
}
