using System.Linq;
using UnityEngine;
using Xunit;

public class Blitz21HostTests
{
	[Fact]
	public void ARoundDealsPlacesDiscardsClearsUndoesAndStrikesOut()
	{
		HostApp.Start(AppModel.GameConfig.Blitz21, false, null);
		UnityEngine.Random.InitState(1);
		string output = HostApp.Execute("press HomeScreenController.PlayCurrent");
		// first run: the help opens before the deal, and closing it deals
		Assert.NotNull(HostApp.Find("helpView"));
		output += HostApp.Execute("press InstructionsView.hideInstructions") + HostApp.Execute("wait 4");
		Blitz21GameController game = Blitz21GameController.instance;
		Blitz21GameSession session = Blitz21GameSession.ActiveGame;
		string cards(CardStack stack) => string.Join(" ", stack.cards.Select(c => HostApp.CardName(c.model)));
		string place(params int[] stacks) => string.Concat(stacks.Select(s => HostApp.Execute("press Blitz21GameController.tapStack " + s) + HostApp.Execute("wait 1")));
		Assert.Equal(51, game.drawStack.numCards());
		Assert.Equal("KC", cards(game.wasteStack));
		// on 1080x1920 the height limits a card: about 131x182, not 205x285
		Vector2 size = game.wasteStack.topCard().mTransform.worldRect().size;
		Assert.Equal(131.4f, size.x, 1f);
		Assert.Equal(182.4f, size.y, 1f);

		// KC placed, 7C discarded (counted once, though it stays under the next cards), KD placed
		output += place(0) + HostApp.Execute("tap drawStack") + place(1);
		Assert.Equal("KC", cards(game.tableStacks[0]));
		Assert.Equal("7C 2S", cards(game.wasteStack));
		Assert.Equal(1, session.discards);

		// 2S 10H 3C 10D, then JS (wild) clears 3C 10D, AC on KC makes 21
		output += place(1, 2, 3, 3, 3, 0) + HostApp.Execute("wait 3");
		Assert.Equal(0, game.tableStacks[0].numCards() + game.tableStacks[3].numCards());
		Assert.Equal(200f + 400f + 250f, session.score);
		output += HostApp.Execute("press Blitz21GameController.undoLastAction");
		Assert.Equal(200f, session.score);
		Assert.Equal("KC", cards(game.tableStacks[0]));
		Assert.Equal("7C AC", cards(game.wasteStack));
		output += place(0) + HostApp.Execute("wait 3");
		Assert.Equal(850f, session.score);

		// with busts allowed: JH on 12, 9D on QC 10H, 2D on QD KS: three strikes end the round
		game.allowBusts = true;
		output += place(1, 2, 2, 0, 0, 3, 0) + HostApp.Execute("wait 3");
		Assert.Equal(3, session.strikes);
		Assert.True(game.scoreSummaryView.gameObject.activeSelf);
		Assert.Contains("game Done Blitz21 {multiplayer=0, score=", output);
		Assert.Contains("busts=3, streakmax=2, solved=2, unused=47, reason=NoMoves", output);
		Assert.DoesNotContain("Exception", output);
	}
}
