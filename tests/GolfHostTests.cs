/*
 * Plays a Golf Solitaire match end to end through HostApp, with a fixed random seed and a draw of
 * two cards. It checks the deal, a reshuffled new game, a draw with undo, parking in the free
 * cell, and an automatic playout to the summary. pairing picks the first column whose top card
 * pairs with a given card, and the playout loop uses it to choose each tap.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class GolfHostTests
{
	static CardStack pairing(GolfSolitaireGameController game, PlayingCard card)
	{
		// Returns null when no column pairs, which sends the loop on to the free cell, the stock
		// or the waste in turn.
		return game.tableStacks.FirstOrDefault(s => game.canPairCards(s.topCard(), card));
	}

	[Fact]
	public void ARoundDealsDrawsParksUndoesPlaysAndEndsInTheSummary()
	{
		HostApp.Start(AppModel.GameConfig.GolfSolitaire, true, new Hashtable { { "DrawCards", "2" } });
		UnityEngine.Random.InitState(7);
		HostApp.Execute("press HomeScreenController.PlayMultiplayer");
		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(4f);
		GolfSolitaireGameController game = GolfSolitaireGameController.instance;
		Assert.All(game.tableStacks, s => Assert.True(s.numCards() == 5 && s.cards.All(c => c.faceUp)));
		Assert.Equal(11, game.drawStack.numCards());
		Assert.True(game.wasteStack.topCard().faceUp && !game.drawStack.topCard().faceUp);

		// a new game from the summary deals the whole deck again, the stock included
		string[] stock = game.drawStack.cards.Select(c => c.name).ToArray();
		HostApp.Execute("press GolfSolitaireGameController.requestEndGame");
		HostApp.Execute("press GolfSolitaireGameController.confirmEndGame 2");
		HostApp.Execute("wait 3");
		HostApp.Execute("press ScoreSummaryView.newGame");
		HostApp.Wait(4f);
		Assert.Equal(11, game.drawStack.numCards());
		// Different first ten stock names show that the whole deck, old stock included, was
		// shuffled again.
		Assert.NotEqual(stock.Take(10), game.drawStack.cards.Take(10).Select(c => c.name));

		PlayingCard opened = game.wasteStack.topCard();
		// With DrawCards 2 the tap moves two cards, taking the stock from 11 to 9 and the waste
		// from 1 to 3.
		HostApp.Execute("tap drawStack");
		Assert.Equal(9, game.drawStack.numCards());
		Assert.Equal(3, game.wasteStack.numCards());
		HostApp.Execute("press GolfSolitaireGameController.undoLastAction");
		Assert.Equal(11, game.drawStack.numCards());
		Assert.Same(opened, game.wasteStack.topCard());
		HostApp.Execute("tap wasteStack");
		Assert.Same(opened, game.freeStack.topCard());
		HostApp.Execute("tap freeStack");
		Assert.Same(opened, game.wasteStack.topCard());

		string output = "";
		// The cap of 100 taps bounds the loop if the round never ends; with the stock empty,
		// tapping the waste parks its top card in the free cell.
		for (int i = 0; i < 100 && !game.gameDone; i++)
		{
			CardStack column = pairing(game, game.wasteStack.topCard());
			string target = column != null ? column.name : pairing(game, game.freeStack.topCard()) != null ? "freeStack"
				: game.drawStack.numCards() > 0 ? "drawStack" : "wasteStack";
			output += HostApp.Execute("tap " + target);
		}
		output += HostApp.Execute("wait 3");
		Assert.Equal("Out of Moves", game.scoreSummaryView.windowTitle.text);
		output += HostApp.Execute("press ScoreSummaryView.saveGame");
		Assert.DoesNotContain("Exception", output);
		Assert.True(game.game.solvedCards > 0 && game.game.scoreFromTime > 0);
		Assert.Contains("Skillz: final score " + Mathf.RoundToInt(game.game.score), output);
	}
}
