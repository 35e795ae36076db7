/*
 * Host tests for TriPeaks, driven by HostApp commands. pairing finds a column whose movable top
 * card pairs with a given card, according to the controller's canPairCards. One test checks the
 * deal, that a new game reshuffles, that covered cards ignore taps, draw and undo, and then plays
 * on to the summary. The other uses a match rule of two cards per draw and checks that undo takes
 * back only the one card a short last draw gave.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class TriPeaksHostTests
{
	static CardStack pairing(TriPeaksSolitaireGameController game, PlayingCard card)
	{
		return game.tableStacks.FirstOrDefault(s => s.numCards() > 0 && s.topCard().moveable && game.canPairCards(s.topCard(), card));
	}

	[Fact]
	public void ARoundDealsKeepsCoveredCardsTurnsUncoveredOnesDrawsUndoesAndEndsInTheSummary()
	{
		HostApp.Start(AppModel.GameConfig.TriPeaks, false);
		UnityEngine.Random.InitState(3);
		HostApp.Execute("press HomeScreenController.PlayCurrent");
		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(4f);
		TriPeaksSolitaireGameController game = TriPeaksSolitaireGameController.instance;
		// All 28 columns hold one card each: the first 18 are face down and the last 10 face up.
		Assert.Equal(Enumerable.Range(0, 28).Select(i => i >= 18), game.tableStacks.Select(s => s.cards.Single().faceUp));
		// 28 on the table + 23 in the stock + 1 on the waste = 52.
		Assert.Equal(23, game.drawStack.numCards());
		Assert.True(game.wasteStack.cards.Single().faceUp);

		// a new game from the summary deals the whole deck again, the stock included
		string[] stock = game.drawStack.cards.Select(c => c.name).ToArray();
		HostApp.Execute("press TriPeaksSolitaireGameController.requestEndGame");
		HostApp.Execute("press TriPeaksSolitaireGameController.confirmEndGame 2");
		HostApp.Execute("wait 3");
		HostApp.Execute("press ScoreSummaryView.newGame");
		HostApp.Wait(4f);
		Assert.Equal(23, game.drawStack.numCards());
		Assert.NotEqual(stock, game.drawStack.cards.Select(c => c.name));

		for (int i = 0; i < 18; i++)
		{
			HostApp.Execute("tap tableStacks[" + i + "]");
		}
		// The first 18 cards are covered, so tapping them moves nothing.
		Assert.All(game.tableStacks, s => Assert.Equal(1, s.numCards()));
		HostApp.Execute("tap drawStack");
		Assert.Equal(22, game.drawStack.numCards());
		HostApp.Execute("press TriPeaksSolitaireGameController.undoLastAction");
		Assert.Equal(23, game.drawStack.numCards());

		string output = "";
		// A greedy play of at most 100 taps. It plays a column onto the waste if one pairs, else
		// plays from the free stack, else draws, and with the stock empty it taps the waste.
		for (int i = 0; i < 100 && !game.gameDone; i++)
		{
			CardStack open = pairing(game, game.wasteStack.topCard());
			string target = open != null ? open.name : pairing(game, game.freeStack.topCard()) != null ? "freeStack"
				: game.drawStack.numCards() > 0 ? "drawStack" : "wasteStack";
			output += HostApp.Execute("tap " + target);
		}
		output += HostApp.Execute("wait 5");
		Assert.True(game.game.solvedCards > 10);
		// 28 cleared cards means the table is empty; anything less ends when no moves are left.
		Assert.Equal(game.game.solvedCards == 28 ? "Game Complete" : "Out of Moves", game.scoreSummaryView.windowTitle.text);
		Assert.Contains("score=" + Mathf.RoundToInt(game.game.score) + ", cards=" + game.game.solvedCards, output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void AMatchDrawingTwoUndoesAShortDrawOfOneCard()
	{
		// The match rules ask for two cards per draw.
		HostApp.Start(AppModel.GameConfig.TriPeaks, true, new Hashtable { { "DrawCards", "2" } });
		// the match deal's seed: with one stock card left, a table card pairs the waste
		SkillzCrossPlatform.HostRandomSeed = 5;
		HostApp.Execute("press HomeScreenController.PlayMultiplayer");
		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(4f);
		TriPeaksSolitaireGameController game = TriPeaksSolitaireGameController.instance;
		// Eleven draws of two take 22 of the 23 stock cards, leaving 1.
		for (int i = 0; i < 11; i++)
		{
			HostApp.Execute("tap drawStack");
		}
		Assert.Equal(1, game.drawStack.numCards());

		// a card played to the waste, then the last card drawn: undo takes back that one only
		CardStack open = pairing(game, game.wasteStack.topCard());
		PlayingCard played = open.topCard();
		HostApp.Execute("tap " + open.name);
		Assert.Same(played, game.wasteStack.topCard());
		// With only one card left, this draw gives one card instead of two.
		HostApp.Execute("tap drawStack");
		Assert.Equal(0, game.drawStack.numCards());
		HostApp.Execute("press TriPeaksSolitaireGameController.undoLastAction");
		Assert.Equal(1, game.drawStack.numCards());
		// The undo returns that single card and leaves the card played before it on the waste.
		Assert.Same(played, game.wasteStack.topCard());
	}
}
