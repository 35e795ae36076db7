/*
 * Starts the host app on home screens and checks which scene loads and which panels show.
 */
using UnityEngine;
using Xunit;

public class HostTests
{
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void HomeScreenShowsThePanelsOfTheConfigAndTracksTheView(bool skillz)
	{
		// The flag picks the multiplayer panel over the solo one, and the Klondike config shows
		// its own panels while hiding Spider's.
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
	public void HomeScenesRunTheirTitleAnimations(AppModel.GameConfig config, string scene)
	{
		// The 8 s wait lets the title animation run through, and any exception it throws would
		// show in the output.
		string output = HostApp.Start(config, false) + HostApp.Execute("wait 8");
		Assert.Equal(scene, EngineHost.ActiveSceneName);
		Assert.DoesNotContain("Exception", output);
	}
}
