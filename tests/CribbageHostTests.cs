using System.Linq;
using UnityEngine;
using Xunit;

public class CribbageHostTests
{
	[Fact]
	public void ARoundDiscardsPegsToAGoCountsTheHandAndStrikesForMissedSets()
	{
		HostApp.Start(AppModel.GameConfig.Cribbage, false, null);
		string output = HostApp.Execute("press HomeScreenController.PlayCurrent");
		HostApp.Wait(8f);
		CribbageGameController game = CribbageGameController.instance;
		// a fixed deal: restart with a fresh deck shuffled from a known seed
		game.deck = new CardDeck();
		UnityEngine.Random.InitState(5);
		output += HostApp.Execute("press CribbageGameController.startNewGame");
		HostApp.Wait(8f);
		CribbageGameSession session = CribbageGameSession.ActiveGame;
		string cards(CardStack stack) => string.Join(" ", stack.cards.Select(c => HostApp.CardName(c.model)));
		Assert.Equal("5D 3D 2C 10S KC JS", cards(game.handStack));
		Assert.False(game.flopStack.cards[0].faceUp || game.cpuStack.cards.Any(c => c.faceUp));

		foreach (string step in new[] { "tap 3D", "tap 2C", "press CribbageGameController.requestNext", "tap 5D", "wait 2" })
			output += HostApp.Execute(step);
		Assert.Equal("8H AH 2C 3D", cards(game.cpuStack));
		// the tap right after Next is refused
		Assert.Equal("5D 10S KC JS", cards(game.handStack));
		Assert.True(game.flopStack.cards[0].faceUp);

		// 10S, 8H, KC, AH: 29; the hand cannot play, so the CPU's Go: 2C for 31; then 5D, 3D, JS and the last card
		foreach (string step in new[] { "tap 10S", "wait 2", "tap KC", "wait 5", "tap 5D", "wait 2", "tap JS", "wait 4" })
			output += HostApp.Execute(step);
		Assert.Contains(game.cribbageTimerView.fxParent.Cast<Transform>(), t => t.name == "goPrefab(Clone)");
		Assert.Equal(CribbageGameController.State.CountingHand, game.state);
		Assert.Equal(3f, session.score);

		output += HostApp.Execute("tap 5D") + HostApp.Execute("tap KC") + HostApp.Execute("wait 1");
		Assert.Equal(5f, session.score);
		output += HostApp.Execute("press CribbageGameController.requestNext") + HostApp.Execute("wait 8");
		Assert.Equal(1, session.strikes);
		Assert.Equal(8f, session.scoreMuggins);
		Assert.Equal(5f, session.score);
		Assert.Equal(CribbageGameController.State.CountingCrib, game.state);

		// a card selected when the game ends is not selected in the next deal
		foreach (string step in new[] { "tap 8H", "press CribbageGameController.requestEndGame", "press CribbageGameController.confirmEndGame 2", "press CribbageGameController.startNewGame", "wait 8" })
			output += HostApp.Execute(step);
		Assert.DoesNotContain(new[] { game.handStack, game.cpuStack, game.flopStack, game.drawStack, game.doneStack }.SelectMany(s => s.cards), c => c.selected);
		Assert.DoesNotContain("Exception", output);
	}
}
