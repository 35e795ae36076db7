/*
 * End-to-end tests that drive the whole app through HostApp. Each test starts the app with a game
 * config and a match flag, sends text commands ("press", "tap", "wait", "pause", "resume") and
 * reads the live controllers' views. The play helper opens a round and waits through the deal. The
 * settings test points PlayerPrefs at a fresh temp file so that its saved values can be read back
 * after a restart.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShellTests
{
	/// <summary>
	/// Presses the match or solo entry on the home screen and closes the help if it is expected to
	/// show. It then waits three seconds so that the deal is on the table before the controller is
	/// returned; pass help false when the help has already been seen.
	/// </summary>
	static SolitaireGameController play(bool skillz, bool help = true)
	{
		HostApp.Execute(skillz ? "press HomeScreenController.PlayMultiplayer" : "press HomeScreenController.PlayCurrent");
		HostApp.Wait(1f);
		if (help) {
			HostApp.Execute("press InstructionsView.hideInstructions");
		}
		HostApp.Wait(3f);
		return SolitaireGameController.instance;
	}

	[Fact]
	public void SoundMusicAndHapticSettingsPersistAcrossARestart()
	{
		// A unique file keeps this run's settings apart from every other run. The finally block
		// deletes it and clears the path again.
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "shell-prefs-" + Guid.NewGuid() + ".json");
		try {
			HostApp.Start(AppModel.GameConfig.Klondike, false);
			SolitaireGameController game = play(false);
			Assert.True(game.audioModel.music.isPlaying);
			HostApp.Execute("press AudioPanel.show");
			HostApp.Execute("press AudioPanel.toggleMusic");
			Assert.False(game.audioModel.music.isPlaying);
			HostApp.Execute("press AudioPanel.setVolumeAudio 0.3");
			// Turning haptics off prints no haptic message; turning them back on after the restart
			// reports the light impact.
			Assert.DoesNotContain("Haptic", HostApp.Execute("press AudioPanel.toggleHaptic"));

			// Starting again in the same process reloads the volume, music and haptic flags from
			// the prefs file.
			HostApp.Start(AppModel.GameConfig.Klondike, false);
			Assert.Equal(0.3f, UnityEngine.Object.FindObjectOfType<HomeScreenController>().audioPanel.audioSlider.value);
			Assert.False(AudioModel.musicEnabled || AudioModel.hapticEnabled);
			Assert.Contains("Haptic impact: Light", HostApp.Execute("press AudioPanel.toggleHaptic"));
			// The help was seen before the restart, so play must not try to close it.
			game = play(false, false);
			Assert.False(game.audioModel.music.isPlaying);
		} finally {
			File.Delete(PlayerPrefs.FilePath);
			PlayerPrefs.FilePath = null;
		}
	}

	[Fact]
	public void HelpPagesToDoneThenTheDealFollowsAndHelpOpensOnlyOnce()
	{
		HostApp.Start(AppModel.GameConfig.Klondike, false);
		HostApp.Execute("press HomeScreenController.PlayCurrent");
		HostApp.Wait(1f);
		SolitaireGameController game = SolitaireGameController.instance;
		// The page indicator holds one child per help page, five in all.
		PageControl dots = game.helpView.scrollView.pageControl;
		Assert.True(game.helpView.gameObject.activeInHierarchy);
		Assert.Equal(5, dots.transform.childCount);
		HostApp.Execute("press PagedScrollView.nextPage");
		HostApp.Execute("press PagedScrollView.nextPage");
		Assert.Equal(2, dots.page);
		// While the help is open no cards are dealt.
		Assert.Equal(0, game.tableStacks.Sum(s => s.numCards()));

		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(3f);
		Assert.False(game.helpView.gameObject.activeInHierarchy);
		// 28 = 1 + 2 + ... + 7, the cards dealt into the seven columns.
		Assert.Equal(28, game.tableStacks.Sum(s => s.numCards()));

		HostApp.Execute("press SolitaireGameController.goBack");
		// After going back and playing again the help stays closed and a new deal comes straight
		// away.
		game = play(false, false);
		Assert.False(game.helpView.gameObject.activeInHierarchy);
		Assert.Equal(28, game.tableStacks.Sum(s => s.numCards()));
	}

	// The pause button and the app going to the background stop the clock and input; back in the
	// foreground a solo round goes on by itself, a match waits behind the pause dialog.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PauseAndBackgroundStopTheClockUntilResumed(bool skillz)
	{
		HostApp.Start(AppModel.GameConfig.Klondike, skillz);
		SolitaireGameController game = play(skillz);
		HostApp.Execute("tap drawStack");
		// The clock text is saved so that a stopped clock can be told apart from a running one.
		string clock = game.timerView.tm_timer.text;
		HostApp.Execute("press SolitaireGameController.pauseGame");
		HostApp.Execute("wait 2");
		Assert.Equal(clock, game.timerView.tm_timer.text);
		Assert.True(game.pauseGameDialog.gameObject.activeInHierarchy);
		int drawn = game.drawStack.numCards();
		HostApp.Execute("tap drawStack");
		// Taps are ignored while the game is paused.
		Assert.Equal(drawn, game.drawStack.numCards());
		// unpaused and paused again at once, while the dialog still fades out: it stays up
		game.unpauseGame();
		game.pauseGame();
		HostApp.Wait(1f);
		Assert.True(game.pauseGameDialog.gameObject.activeInHierarchy);
		HostApp.Execute("press SolitaireGameController.unpauseGame");
		HostApp.Execute("wait 2");
		// Compares the old text with the new one and keeps the new one for the background checks
		// below.
		Assert.NotEqual(clock, clock = game.timerView.tm_timer.text);
		Assert.False(game.pauseGameDialog.gameObject.activeInHierarchy);

		HostApp.Execute("pause");
		HostApp.Execute("tap drawStack");
		HostApp.Execute("wait 2");
		HostApp.Execute("resume");
		HostApp.Execute("wait 2");
		// After the background, a match keeps its clock stopped and shows the pause dialog, while
		// a solo round runs on.
		Assert.Equal(skillz, clock == game.timerView.tm_timer.text);
		Assert.Equal(skillz, game.pauseGameDialog.gameObject.activeInHierarchy);
		// input is off in the background, and back on in the foreground only for a solo round
		HostApp.Execute("tap drawStack");
		// Every tap so far was ignored, so in a solo round this one is the first draw and takes
		// three cards from the pile.
		Assert.Equal(drawn - (skillz ? 0 : 3), game.drawStack.numCards());

		// Golf's scene holds its summary and dialogs hidden too, so a match shows the pause dialog
		HostApp.Start(AppModel.GameConfig.GolfSolitaire, skillz);
		play(skillz);
		GolfSolitaireGameController golf = GolfSolitaireGameController.instance;
		HostApp.Execute("wait 2");
		HostApp.Execute("tap drawStack");
		Assert.False(golf.pauseGameDialog.gameObject.activeInHierarchy);
		HostApp.Execute("pause");
		HostApp.Execute("resume");
		// In Golf too, only a match comes back to the pause dialog.
		Assert.Equal(skillz, golf.pauseGameDialog.gameObject.activeInHierarchy);
		clock = golf.timerView.tm_timer.text;
		HostApp.Execute("press GolfSolitaireGameController.unpauseGame");
		HostApp.Execute("wait 2");
		Assert.NotEqual(clock, golf.timerView.tm_timer.text);
	}
}
