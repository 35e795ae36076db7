using UnityEngine;
using Xunit;

public class PokerHostTests
{
	[Fact]
	public void AMissedDropGoesBackUndoTakesAPlacementBackAndAStagePlacedByTapsIsScored()
	{
		HostApp.Start(AppModel.GameConfig.Poker, false);
		UnityEngine.Random.InitState(11);
		HostApp.Wait(2f);
		string output = HostApp.Execute("press InstructionsView.hideInstructions");
		// the deal shows no stage 0 banner, only stage 1's once the hands are dealt
		PokerGameController game = PokerGameController.instance;
		Transform stagePanel = game.pokerTimerView.stagePanel;
		for (int i = 0; i < 50; i++)
		{
			Assert.DoesNotContain(stagePanel.GetComponentsInChildren<PokerStageView>(), s => s.stageText.text == "STAGE 0 of 4");
			HostApp.Wait(0.1f);
		}
		Assert.Equal("STAGE 1 of 4", stagePanel.GetComponentInChildren<PokerStageView>(true).stageText.text);
		// the first launch goes straight into a game, and only the first
		Assert.Equal(1, PlayerPrefs.GetInt("isReturningPlayer_Poker"));
		PlayingCard ace = game.playStacks[0].cards[0];
		Assert.Equal("AD", HostApp.CardName(ace.model));

		output += HostApp.Execute("drag playStacks[0] drawStack");
		Assert.Same(game.playStacks[0], ace.parentStack);
		Assert.Empty(game.dragStack.cards);
		output += HostApp.Execute("drag playStacks[0] tableStacks[1]");
		Assert.Same(ace, game.tableStacks[1].topCard());
		output += HostApp.Execute("press PokerGameController.undoLastAction");
		Assert.Empty(game.tableStacks[1].cards);
		Assert.Same(ace, game.playStacks[0].topCard());

		// shared QD 4C AC 9S KC; the first card of a hand by its button, the second by a tap on
		// the hand's card: AD 6S, QS 10D, AH JD, 7D 6C
		for (int h = 0; h < 4; h++)
		{
			output += HostApp.Execute("press PokerGameController.tapStack " + h);
			output += HostApp.Execute("tap tableStacks[" + h + "]");
			HostApp.Wait(2f);
		}
		HostApp.Wait(12f);
		// aces with a king kicker 163, queens with an ace kicker 154, aces with a king 163, ace high 75
		Assert.Equal(555f, game.game.score);
		Assert.Equal("Straight to the A", game.optimalHandText.text);
		Assert.Equal(1, game.game.stage);
		Assert.Equal(13, game.doneStack.numCards());
		Assert.All(game.sharedStacks, s => Assert.False(s.topCard().faceUp));
		Assert.Equal(2, game.playStacks[0].numCards() + game.playStacks[1].numCards());
		Assert.DoesNotContain("Exception", output);
	}
}
