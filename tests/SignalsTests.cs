/*
 * Runs Freecell scenes through the host app to check two views: the pause dialog shown and hidden
 * by its buttons, and the countdown label during a multiplayer round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SignalsTests
{
	[Fact]
	public void PauseSignalButtonInTheFreecellSceneShowsThePauseDialogAndResumeHidesIt()
	{
		HostApp.Start(AppModel.GameConfig.Freecell, false);
		HostApp.Execute("press HomeScreenController.PlayCurrent");
		CommonPauseGameDialog dialog = Object.FindObjectOfType<CommonPauseGameDialog>();

		HostApp.Execute("tap pauseButton");
		Assert.True(dialog.IsVisible);
		Assert.Equal(1f, dialog.CanvasGroup.alpha);
		HostApp.Execute("tap pauseResumeButton");
		Assert.False(dialog.IsVisible);
		Assert.Equal(0f, dialog.CanvasGroup.alpha);
	}

	[Fact]
	public void CountdownShowsTheLastFiveSecondsOfTheMatchClock()
	{
		HostApp.Start(AppModel.GameConfig.Freecell, true, new Hashtable { { "RoundTime", "8" } });
		HostApp.Execute("press HomeScreenController.PlayMultiplayer");
		HostApp.Execute("press InstructionsView.hideInstructions");
		CountDownView countDown = Object.FindObjectOfType<CountDownView>();
		var shown = new List<string>();
		for (int i = 0; i < 400; i++) {
			HostApp.Wait(HostApp.FrameTime);
			// Records each distinct non-empty label text in order of first appearance, so the list
			// shows which numbers the countdown displayed, not how long each stayed up.
			if (countDown.Label.text != "" && !shown.Contains(countDown.Label.text)) {
				shown.Add(countDown.Label.text);
			}
		}
		Assert.Equal(new[] { "5", "4", "3", "2", "1" }, shown);
	}
}
