/*
 * Host tests for Spider that play a whole round through HostApp commands. One test deals with a
 * fixed seed, plays two moves that each turn over a hidden card, takes one back and ends through
 * the summary. The other builds a board that is one move from done and checks the Game Complete
 * summary and its score. revealingRun finds the moves by reading the columns, so the test does not
 * depend on where the cards fell.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpiderHostTests
{
	// the base of a face-up run that, moved onto another column's top, turns a face-down card over
	static PlayingCard revealingRun(SpiderSolitaireGameController game, out CardStack target)
	{
		target = null;
		foreach (CardStack stack in game.tableStacks)
		{
			int i = stack.numCards() - 1;
			while (i > 0 && stack.cards[i - 1].faceUp && stack.cards[i - 1].model.val == stack.cards[i].model.val + 1) i--;
			// A run that fills the whole column, or that has another face-up card under it, would
			// turn nothing over, so it is skipped.
			if (i == 0 || stack.cards[i - 1].faceUp) continue;
			PlayingCard card = stack.cards[i];
			// The target only needs a top card one rank higher, because suits are not checked
			// here.
			target = game.tableStacks.FirstOrDefault(s => s.numCards() > 0 && s.topCard().model.val == card.model.val + 1);
			if (target != null) return card;
		}
		return null;
	}

	[Fact]
	public void ARoundDealsSpadesDrawsMovesRunsUndoesWithTheFlipCostAndEndsInTheSummary()
	{
		HostApp.Start(AppModel.GameConfig.Spider, false, null);
		// The fixed seed makes the deal, and so the two revealing moves, the same on every run.
		UnityEngine.Random.InitState(25);
		string output = HostApp.Execute("press HomeScreenController.PlayCurrent");
		output += HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(5f);
		SpiderSolitaireGameController game = SpiderSolitaireGameController.instance;
		Assert.Equal(new[] { 5, 5, 5, 5, 5, 5, 4, 4 }, game.tableStacks.Select(s => s.numCards()));
		Assert.All(game.tableStacks, s => Assert.Equal(s.numCards() - 1, s.numCardsDown()));
		Assert.Equal(40, game.drawStacks[0].numCards());
		// six suits of spades
		Assert.All(game.tableStacks.Concat(game.drawStacks).SelectMany(s => s.cards), c => Assert.Equal(Card.Suit.Spades, c.model.suit));
		Assert.All(game.tableStacks.Concat(game.drawStacks).SelectMany(s => s.cards).GroupBy(c => c.model.val), g => Assert.Equal(6, g.Count()));

		// One tap deals a card onto each of the eight columns, so 40 becomes 32.
		output += HostApp.Execute("tap drawStacks[0]");
		Assert.Equal(32, game.drawStacks[0].numCards());
		Assert.All(game.tableStacks, s => Assert.True(s.topCard().faceUp && s.numCardsUp() >= 2));

		CardStack target, from = null;
		PlayingCard card = null;
		for (int moves = 0; moves < 2; moves++)
		{
			card = revealingRun(game, out target);
			from = card.parentStack;
			int run = from.numCards() - from.getIndex(card);
			output += HostApp.Execute("drag " + HostApp.CardName(card.model) + " " + target.name);
			// The whole run lands in order, with its base card sitting run places below the new
			// top.
			Assert.Same(card, target.cards[target.numCards() - run]);
			Assert.True(from.topCard().faceUp);
		}
		Assert.Equal(100f, game.solGame.score);
		output += HostApp.Execute("press SpiderSolitaireGameController.undoLastAction");
		Assert.Same(from, card.parentStack);
		Assert.False(from.cards[from.getIndex(card) - 1].faceUp);
		// The undo returns the last run and turns its card face down again, and it takes 70 off
		// the score, from 100 down to 30.
		Assert.Equal(30f, game.solGame.score);

		output += HostApp.Execute("press SpiderSolitaireGameController.requestEndGame");
		output += HostApp.Execute("press SpiderSolitaireGameController.confirmEndGame 2");
		Assert.Equal("Game Over", game.scoreSummaryView.windowTitle.text);
		Assert.DoesNotContain("Exception", output);
	}

	// the Ace played onto the run clears it; moved to an empty column it leaves single runs the auto-solve finishes
	[Theory]
	[InlineData("tableStacks[0]")]
	[InlineData("tableStacks[2]")]
	public void ClearingTheLastRunEndsTheRoundAsCompleteWithTheGameDoneBonus(string aceTo)
	{
		HostApp.Start(AppModel.GameConfig.Spider, false, null);
		HostApp.Execute("press HomeScreenController.PlayCurrent");
		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(5f);
		SpiderSolitaireGameController game = SpiderSolitaireGameController.instance;
		// the board before the last move: King to Two in one column, the Ace in the next, the rest cleared
		CardStack[] stacks = game.tableStacks.Concat(game.drawStacks).ToArray();
		List<PlayingCard> cards = stacks.SelectMany(s => s.cards).ToList();
		foreach (CardStack s in stacks) s.cards.Clear();
		// Counting down from the King puts the King at the bottom of column 0 and the Two on top.
		// The Ace goes alone into column 1, and the cards left over go to the done stack.
		for (Card.Value v = Card.Value.King; v >= Card.Value.Ace; v--)
		{
			PlayingCard card = cards.First(c => c.model.val == v);
			cards.Remove(card);
			card.showFace(false);
			card.drop(game.tableStacks[v == Card.Value.Ace ? 1 : 0], false);
			card.parentStack.addCard(card, true);
		}
		cards.ForEach(c => c.drop(game.doneStack, false));

		// Column 0 puts the Ace on the Two and clears the run. Column 2 is empty, so the board is
		// left as single runs for the auto-solve to finish.
		string output = HostApp.Execute("drag AS " + aceTo);
		output += HostApp.Execute("wait 3");
		Assert.Equal("Game Complete", game.scoreSummaryView.windowTitle.text);
		// The round's score is the game-done 400 plus the time bonus, with nothing else left over.
		Assert.Equal(400f + game.solGame.scoreFromTime, game.solGame.score);
		Assert.DoesNotContain("Exception", output);
	}
}
