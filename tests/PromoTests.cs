/*
 * Loads the Poker home scene repeatedly as a returning player until the promo selector appears,
 * then checks its three units and what opening an app unit logs.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

public class PromoTests
{
	[Fact]
	public void PromoPanelShowsAfterThreeLaunchesAndAUnitOpensItsAppLink()
	{
		HostApp.Start(AppModel.GameConfig.Poker, false);
		PlayerPrefs.SetInt("isReturningPlayer_Poker", 1);
		// The selector must be absent before each of the three home-scene loads.
		for (int launch = 2; launch <= 4; launch++) {
			Assert.Null(Object.FindObjectOfType<PromoSelector>());
			SceneManager.LoadScene("homeScenePoker");
			HostApp.Wait(1f);
		}

		PromoUnit[] shown = Object.FindObjectOfType<PromoSelector>().GetComponentsInChildren<PromoUnit>();
		Assert.Equal(3, shown.Length);
		Assert.Equal("Having fun?", shown[0].title.text);
		PromoUnit app = shown[1];
		TextWriter console = Console.Out;
		var output = new StringWriter();
		// Console output is redirected only around loadApp, to capture the lines it logs.
		Console.SetOut(output);
		app.loadApp();
		Console.SetOut(console);
		Assert.Contains("view App {App=" + AppModel.AppTitle(app.gameID) + ", slot=", output.ToString());
		Assert.Contains("OpenURL " + AppModel.AppTrackingLink(app.gameID, false), output.ToString());
	}
}
