using System.Linq;
using UnityEngine;
using Xunit;

public class HostTests
{
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void HomeScreenShowsThePanelsOfTheConfigAndTracksTheView(bool skillz)
	{
		PlayerPrefs.FilePath = null;
		string output = HostApp.Start(AppModel.GameConfig.Klondike, skillz);
		HomeScreenController home = Object.FindObjectOfType<HomeScreenController>();
		Assert.Equal("homeScene", EngineHost.ActiveSceneName);
		Assert.Contains("Amplitude: view Home", output);
		Assert.Equal(skillz, home.multiplayerPanel.activeSelf);
		Assert.Equal(!skillz, home.soloPanel.activeSelf);
		Assert.True(home.klondikePanels[0].activeSelf);
		Assert.False(home.spiderPanels[0].activeSelf);
	}

	[Theory]
	[InlineData(AppModel.GameConfig.Blitz21, "homeSceneBlitz")]
	[InlineData(AppModel.GameConfig.Cribbage, "homeSceneCribbage")]
	[InlineData(AppModel.GameConfig.TriPeaks, "homeScene-landscape")]
	public void HomeScenesRunTheirTitleAnimations(AppModel.GameConfig config, string scene)
	{
		PlayerPrefs.FilePath = null;
		string output = HostApp.Start(config, false) + HostApp.Execute("wait 8");
		Assert.Equal(scene, EngineHost.ActiveSceneName);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void FirstPokerLaunchSkipsTheHomeScreen()
	{
		PlayerPrefs.FilePath = null;
		string output = HostApp.Start(AppModel.GameConfig.Poker, false) + HostApp.Execute("wait 3");
		Assert.Contains("Amplitude: home Poker", output);
		Assert.Equal("pokerGameScene", EngineHost.ActiveSceneName);
		Assert.Equal(1, PlayerPrefs.GetInt("isReturningPlayer_Poker"));
	}

	[Fact]
	public void PlayCurrentDealsKlondike()
	{
		PlayerPrefs.FilePath = null;
		HostApp.Start(AppModel.GameConfig.Klondike, false);
		HostApp.Execute("press HomeScreenController.PlayCurrent");
		HostApp.Wait(1f);
		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(3f);
		SolitaireGameController game = SolitaireGameController.instance;
		Assert.Equal("solitaireScene", EngineHost.ActiveSceneName);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, game.tableStacks.Select(s => s.numCards()));
		Assert.All(game.tableStacks, s => Assert.True(s.cards.Last().faceUp));
		Assert.Equal(24, game.drawStack.numCards());
	}
}
