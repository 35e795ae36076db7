/*
 * Plays Klondike and Poker through the host app with and without Skillz, to check that a match
 * takes its round time from the rules, reports the final score only in a match, and returns to the
 * home scene.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class SkillzTests
{
	// Home → Play (a match with the round-time rule, or solo) → help → deal (the deck shuffled with
	// seed 5: AC on the table) → AC to a foundation → end → the summary's submit → home; only the
	// match reports the score.
	[Theory]
	[InlineData(true, "2:00")]
	[InlineData(false, "10:00")]
	public void MatchTakesItsRoundTimeAndReportsTheScoreBeforeGoingHome(bool skillz, string clock)
	{
		HostApp.Start(AppModel.GameConfig.Klondike, skillz, new Hashtable { { "RoundTime", "120" } });
		string output = HostApp.Execute(skillz ? "press HomeScreenController.PlayMultiplayer" : "press HomeScreenController.PlayCurrent");
		HostApp.Wait(1f);
		SolitaireGameController game = SolitaireGameController.instance;
		// The seeded deck is set before the instructions are hidden, ahead of the deal, so the
		// dealt layout is the same each run.
		game.deck = new CardDeck();
		game.deck.shuffle(1, 5);
		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(3f);
		Assert.Equal(skillz, output.Contains("Skillz: match begins"));
		// The solo game shows its own 10:00, while the match shows the 120-second rule as 2:00.
		Assert.Equal(clock, game.timerView.tm_timer.text);

		HostApp.Execute("tap AC");
		HostApp.Execute("press SolitaireGameController.requestEndGame");
		HostApp.Execute("press SolitaireGameController.confirmEndGame 2");
		HostApp.Wait(2f);
		int score = (int)Mathf.Round(game.game.score);
		Assert.True(score > 0);
		// Without Skillz no Skillz-prefixed line may appear at all; with it, the rounded score
		// must be followed by a newline, so a longer number cannot match.
		output = HostApp.Execute("press ScoreSummaryView.saveGame") + HostApp.Execute("wait 2");
		Assert.Equal(skillz, output.Contains("Skillz: final score " + score + "\n"));
		Assert.Equal(skillz, output.Contains("Skillz:"));
		Assert.Equal("homeScene", EngineHost.ActiveSceneName);
		Assert.False(MultiplayerModel.IsMatchInProgress());
	}

	[Fact]
	public void FirstPokerLaunchWithSkillzStartsAMatch()
	{
		string output = HostApp.Start(AppModel.GameConfig.Poker, true) + HostApp.Execute("wait 3");
		Assert.Contains("Skillz: match begins", output);
		Assert.Equal("pokerGameScene", EngineHost.ActiveSceneName);
		Assert.True(MultiplayerModel.IsMatchInProgress());
		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Execute("press PokerGameController.requestEndGame");
		// Ending this first Poker match logs a game-done event marked as multiplayer.
		Assert.Contains("game Done Poker {multiplayer=1,", HostApp.Execute("press PokerGameController.confirmEndGame 2"));
	}
}
