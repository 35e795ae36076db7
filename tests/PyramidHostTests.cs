using System.Linq;
using UnityEngine;
using Xunit;

public class PyramidHostTests
{
	[Fact]
	public void ARoundDealsParksClearsAKingAndPairsUndoesAndEndsInTheSummary()
	{
		HostApp.Start(AppModel.GameConfig.Pyramid, false, null);
		PlayerPrefs.SetInt("FTUE_seen_pyramid", 1);
		UnityEngine.Random.InitState(57);
		string output = HostApp.Execute("press HomeScreenController.PlayCurrent");
		HostApp.Wait(4f);
		PyramidGameController game = PyramidGameController.instance;
		Assert.All(game.tableStacks, s => Assert.True(s.numCards() == 1 && s.topCard().faceUp));
		Assert.Equal(24, game.drawStack.numCards());
		Assert.Equal(Enumerable.Range(0, 28).Select(i => i >= 21), game.tableStacks.Select(s => s.topCard().moveable));

		// a card parked on the free place and taken back, then a King cleared alone
		output += HostApp.Execute("drag 8D foundationStacks[0]");
		Assert.Equal("8D", HostApp.CardName(game.foundationStacks[0].topCard().model));
		output += HostApp.Execute("press PyramidGameController.undoLastAction");
		Assert.Equal(1, game.tableStacks[27].numCards());
		output += HostApp.Execute("tap KS");
		Assert.Equal(0, game.tableStacks[22].numCards());
		Assert.Equal(150f, game.solGame.score);

		// 2H + JD uncovers 7D, not 5S (still under 9H); undo covers it again
		output += HostApp.Execute("tap 2H") + HostApp.Execute("tap JD");
		Assert.Equal(300f, game.solGame.score);
		Assert.True(game.tableStacks[18].topCard().moveable);
		Assert.False(game.tableStacks[17].topCard().moveable);
		output += HostApp.Execute("press PyramidGameController.undoLastAction");
		Assert.Equal(150f, game.solGame.score);
		Assert.False(game.tableStacks[18].topCard().moveable);

		// drawn 8S with 5H from the table: a mixed pair
		output += HostApp.Execute("tap drawStack") + HostApp.Execute("drag 8S 5H");
		Assert.Equal(250f, game.solGame.score);

		// the rest of the stock drawn and recycled (50 off)
		for (int i = 0; i < 7; i++)
		{
			output += HostApp.Execute("tap drawStack");
		}
		output += HostApp.Execute("press PyramidGameController.requestDrawCards 0");
		Assert.Equal(23, game.drawStack.numCards());
		Assert.Equal(200f, game.solGame.score);

		output += HostApp.Execute("press PyramidGameController.requestEndGame") + HostApp.Execute("press PyramidGameController.confirmEndGame 2");
		HostApp.Wait(2f);
		Assert.Equal("Game Over", game.scoreSummaryView.windowTitle.text);
		Assert.True(game.solGame.scoreFromTime > 0);
		Assert.Equal(Mathf.RoundToInt(game.solGame.score), Mathf.RoundToInt(200f + game.solGame.scoreFromTime));

		// a new game deals the recycled cards too, none left with raycasts off
		output += HostApp.Execute("press ScoreSummaryView.newGame");
		HostApp.Wait(4f);
		Assert.All(game.tableStacks, s => Assert.False(s.topCard().raycastDisabled));
		Assert.DoesNotContain("Exception", output);
	}
}
