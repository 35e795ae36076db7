/*
 * Starts the host app in Freecell, presses play on the home screen, and checks the printed output
 * for the start event sent to both analytics services.
 */
using UnityEngine;
using Xunit;

public class AnalyticsTests
{
	[Fact]
	public void GameStartIsTrackedWithItsModeToAmplitudeAndUnityAnalytics()
	{
		HostApp.Start(AppModel.GameConfig.Freecell, false);
		string output = HostApp.Execute("press HomeScreenController.PlayCurrent");
		Assert.Contains("Amplitude: game Start {mode=freecell}", output);
		Assert.Contains("Analytics.CustomEvent game Start {mode=freecell}", output);
	}
}
