/*
 * Plays full Freecell rounds through HostApp the way a player would, with press, drag, tap and
 * wait commands, then reads the controller's stacks and score. play starts a match with optional
 * rules and hides the instructions. clearBoard and put let a test sweep the board into the done
 * stack and lay out its own position before acting on it.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class FreecellHostTests
{
	static FreecellSolitaireGameController play(Hashtable rules)
	{
		// The hashtable carries match rules such as RoundTime; the second test passes none.
		HostApp.Start(AppModel.GameConfig.Freecell, true, rules);
		HostApp.Execute("press HomeScreenController.PlayMultiplayer");
		HostApp.Execute("press InstructionsView.hideInstructions");
		// Four seconds let the deal finish before the stacks are read.
		HostApp.Wait(4f);
		return FreecellSolitaireGameController.instance;
	}

	// lays the named cards on the stack, as a scene arranged by hand
	static void put(CardStack to, params string[] cards)
	{
		foreach (string name in cards)
		{
			PlayingCard pc = HostApp.Find(name).GetComponent<PlayingCard>();
			to.addCard(pc, true, true);
			pc.drop(to, false);
		}
	}

	static void clearBoard(FreecellSolitaireGameController game)
	{
		foreach (CardStack s in game.tableStacks.Concat(game.freeStacks).Concat(game.foundationStacks))
		{
			// ToArray captures the names before put moves the cards out of s, so the list isn't
			// changed while it is being read.
			put(game.doneStack, s.cards.Select(c => HostApp.CardName(c.model)).ToArray());
		}
	}

	[Fact]
	public void ARoundDealsMovesUndoesAndFinishesItself()
	{
		FreecellSolitaireGameController game = play(new Hashtable { { "RoundTime", "120" } });
		// Eight columns of 7, 7, 7, 7, 6, 6, 6, 6 hold all 52 cards, which leaves the deal stack
		// empty.
		Assert.Equal(new[] { 7, 7, 7, 7, 6, 6, 6, 6 }, game.tableStacks.Select(s => s.numCards()));
		Assert.All(game.tableStacks, s => Assert.All(s.cards, c => Assert.True(c.faceUp)));
		Assert.Equal(0, game.dealStack.numCards());

		PlayingCard top = game.tableStacks[0].topCard();
		float score = game.solGame.score;
		HostApp.Execute("drag tableStacks[0] freeStacks[0]");
		Assert.Same(top, game.freeStacks[0].topCard());
		HostApp.Execute("press FreecellSolitaireGameController.undoLastAction");
		Assert.Same(top, game.tableStacks[0].topCard());
		// Undo restores both the card and the score to where they were before the move.
		Assert.Equal(score, game.solGame.score);

		// every column runs down from its king; the aces wait in the last four columns
		clearBoard(game);
		string[] suits = { "C", "D", "H", "S" };
		string[] ranks = { "K", "Q", "J", "10", "9", "8", "7", "6", "5", "4", "3", "2" };
		for (int i = 0; i < 4; i++)
		{
			put(game.tableStacks[i], ranks.Select(r => r + suits[i]).ToArray());
			put(game.tableStacks[4 + i], "A" + suits[i]);
		}
		// Tapping AS starts play, and the 8 s wait gives the automatic finish time to carry every
		// card home.
		string output = HostApp.Execute("tap AS") + HostApp.Execute("wait 8");
		Assert.Equal(52, game.foundationStacks.Sum(s => s.numCards()) + game.doneStack.numCards());
		Assert.Equal("Game Complete", game.scoreSummaryView.windowTitle.text);
		// the time bonus is 4 a second left of the match's 120 s round
		Assert.InRange(game.solGame.scoreFromTime, 400f, 480f);
		output += HostApp.Execute("press ScoreSummaryView.saveGame");
		Assert.Contains("Skillz: final score " + Mathf.RoundToInt(game.solGame.score), output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ARunMovesOnlyAsFarAsTheFreeCellsAndColumnsAllow()
	{
		FreecellSolitaireGameController game = play(null);
		clearBoard(game);
		// Column 0 ends in the run 10H 9S 8H, which fits on JS; each other column gets one low
		// card, with 4C laid on 2S, so no column is empty.
		put(game.tableStacks[0], "5D", "KD", "10H", "9S", "8H");
		put(game.tableStacks[1], "JS");
		string[] others = { "3C", "3D", "3H", "3S", "2S", "AS" };
		for (int i = 0; i < others.Length; i++)
		{
			put(game.tableStacks[2 + i], others[i]);
		}
		put(game.tableStacks[6], "4C");
		// Three free cells are filled, which leaves one open.
		put(game.freeStacks[0], "2C");
		put(game.freeStacks[1], "2D");
		put(game.freeStacks[2], "2H");

		// one free cell and no empty column: two cards of the three
		HostApp.Execute("drag 10H tableStacks[1]");
		Assert.Contains("Can only move 2 of 3 cards", HostApp.Show());
		Assert.Equal(5, game.tableStacks[0].numCards());

		// an empty column doubles it
		HostApp.Execute("tap AS");
		string output = HostApp.Execute("drag 10H tableStacks[1]") + HostApp.Execute("wait 3");
		Assert.Equal(new[] { "JS", "10H", "9S", "8H" }, game.tableStacks[1].cards.Select(c => HostApp.CardName(c.model)));
		Assert.Equal(2, game.tableStacks[0].numCards());
		// The move only borrowed the free cell, which is empty again afterwards.
		Assert.Equal(1, game.freeStacks.Count(s => s.numCards() == 0));
		Assert.DoesNotContain("Exception", output);
	}
}
