/*
 * Runs the home screen: on start it picks which panels to show from the Skillz flag and the active
 * game config, loads audio settings and plays an intro overlay. The overlay fades its foreground
 * in, then out, and then either fades its background away or, on the first launch of the Poker
 * config, goes straight into a game. Each Play method stops the music and trailing sounds, logs an
 * analytics event and hands off to TransitionView, which loads the chosen game's scene or, for
 * multiplayer, shows a blocker and then launches. Pressing Escape quits the app.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class HomeScreenController : MonoBehaviour, IActionSheetDelegate, IAudioPanelDelegate {
	public Transform tester;
	public float testTime;
	public ActionSheet actionSheet;

	public HomeAudioModel audioModel;
	public AudioPanel audioPanel;

	public GameObject allPanel;
	public GameObject[] klondikePanels;
	public GameObject[] spiderPanels;
	public GameObject[] pyramidPanels;
	public GameObject[] freecellPanels;
	public GameObject[] triPeaksPanels;
	public GameObject[] golfPanels;
	public GameObject[] blitz21Panels;

	public GameObject soloPanel;
	public GameObject multiplayerPanel;

	public Anims.Modes testMode = Anims.Modes.Spring;

	public Color transitionColor = Colors.green(1f);

	public Image overlayBG;
	public Image[] overlayFG;
	public GameObject overlayBGParent;
	public GameObject overlayFGParent;
	public Color overlayColorBG;
	public Color overlayColorFG;
	public float fadeDelayFG = 0.4f;
	public float fadeTime = 0.4f;
	public float fadeTimeBG = 0.3f;
	public float fadeDelay = 0.4f;

	private static Action js;

	/// <summary>
	/// Facebook is initialised only if no earlier load has done it. ActivateApp waits for the init
	/// callback rather than running here, because init completes asynchronously.
	/// </summary>
	private void Awake() {
		Analytics.track("view Home");

		// Facebook SDK
		if (!Facebook.Unity.FB.IsInitialized) {
            Facebook.Unity.FB.Init(this.OnFBInitComplete, null);
        }
	}

	/// <summary>
	/// FB.Init calls this when it finishes. ActivateApp is skipped if init did not succeed.
	/// </summary>
	public void OnFBInitComplete() {
        if (Facebook.Unity.FB.IsInitialized) {
            Facebook.Unity.FB.ActivateApp();
        }
    }

    public void OnFBHide(bool isGameShown) {
	}

	/// <summary>
	/// With Skillz enabled the multiplayer panel replaces the solo panel. Each per-game panel array
	/// is switched on only when ActiveConfig is that game. Under the All config only allPanel stays
	/// visible, and under a single-game config only that game's panels do.
	/// </summary>
	private void Start() {
		if (AppModel.SkillzEnabled) {
			if (soloPanel != null) {
				soloPanel.gameObject.SetActive(false);
			}

			if (multiplayerPanel != null) {
				multiplayerPanel.gameObject.SetActive(true);
			}
		} else {
			if (soloPanel != null) {
				soloPanel.gameObject.SetActive(true);
			}

			if (multiplayerPanel != null) {
				multiplayerPanel.SetActive(false);
			}
		}
		
		if (allPanel != null) {
			allPanel.SetActive(AppModel.ActiveConfig == AppModel.GameConfig.All);
		}

		bool activeFlag = AppModel.ActiveConfig == AppModel.GameConfig.Klondike;
		foreach(GameObject panel in klondikePanels) {
			panel.SetActive(activeFlag);
		}

		activeFlag = AppModel.ActiveConfig == AppModel.GameConfig.Spider;
		foreach(GameObject panel in spiderPanels) {
			panel.SetActive(activeFlag);
		}

		activeFlag = AppModel.ActiveConfig == AppModel.GameConfig.Pyramid;
		foreach(GameObject panel in pyramidPanels) {
			panel.SetActive(activeFlag);
		}

		activeFlag = AppModel.ActiveConfig == AppModel.GameConfig.Freecell;
		foreach(GameObject panel in freecellPanels) {
			panel.SetActive(activeFlag);
		}

		activeFlag = AppModel.ActiveConfig == AppModel.GameConfig.TriPeaks;
		foreach(GameObject panel in triPeaksPanels) {
			panel.SetActive(activeFlag);
		}

		activeFlag = AppModel.ActiveConfig == AppModel.GameConfig.GolfSolitaire;
		foreach(GameObject panel in golfPanels) {
			panel.SetActive(activeFlag);
		}

		activeFlag = AppModel.ActiveConfig == AppModel.GameConfig.Blitz21;
		foreach(GameObject panel in blitz21Panels) {
			panel.SetActive(activeFlag);
		}

		AudioModel.loadSettings();
		audioPanel.init(this, true);

		// The overlay starts last, so it plays over panels that are already in their final state.
		showOverlay();
	}

#region "Navigation"
	/// <summary>
	/// This loads AppModel.GameScene for whatever config is active, instead of looking up a scene
	/// by mode the way the per-game methods below do.
	/// </summary>
	public void PlayCurrent() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home Singleplayer");
		TransitionView.LoadScene(true, AppModel.GameScene, transitionColor);
	}

	/// <summary>
	/// No scene is loaded here. The blocker covers the screen in transitionColor, and
	/// MultiplayerModel.Launch runs in its callback.
	/// </summary>
	public void PlayMultiplayer() {
		Analytics.track("home Multiplayer");

		audioModel.StopMusic(false);
		audioModel.StopTrailingSounds();

		TransitionView.ShowBlocker(transitionColor, 
			() => {
				MultiplayerModel.Launch();
			}, true);
	}

	/// <summary>
	/// The per-game methods differ only in their analytics label and the config passed to
	/// gameSceneForMode. Klondike logs the same "home Singleplayer" label as PlayCurrent.
	/// </summary>
	public void PlayKlondike() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home Singleplayer");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.Klondike);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}

	public void PlaySpider() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home Spider");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.Spider);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}

	public void PlayPyramid() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home Pyramid");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.Pyramid);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}

	public void PlayFreecell() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home Freecell");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.Freecell);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}

	public void PlayTriPeaks() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home TriPeaks");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.TriPeaks);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}

	public void PlayGolf() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home Golf");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.GolfSolitaire);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}

	public void PlayBlitz21() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home 21 Blitz");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.Blitz21);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}

	public void PlayPoker() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home Poker");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.Poker);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}

	public void PlayCribbage() {
		audioModel.StopMusic(true);
		audioModel.StopTrailingSounds();

		Analytics.track("home Cribbage");
		var newScene = AppModel.gameSceneForMode(AppModel.GameConfig.Cribbage);
		TransitionView.LoadScene(true, newScene, transitionColor);
	}
#endregion

#region ActionSheetDelegate
	public void actionSheetSelected(int index) {}
	/// <summary>
	/// Cancelling plays the tap sound and hides the sheet. Selections are ignored.
	/// </summary>
	public void actionSheetCanceled() {
		audioModel.Play(audioModel.buttonTap);
		hidePanel();
	}
#endregion

#region "ActionPanel"
	public void showPanel() {
		audioModel.Play(audioModel.buttonTap);
	}

	public void hidePanel() {
		actionSheet.hide(true);
	}
#endregion

#region "Ads"
	public void TestAds() {
		Ads.Instance.showTest();
	}
#endregion

#region "AudioPanelDelegate"
	public void audioPanelShown() {}
	public void audioPanelHidden() {}
#endregion

#region "Overlay"
	/// <summary>
	/// The background is made opaque and the foreground is hidden, and then the foreground fades in
	/// and chains to hideOverlay. With the defaults (delay 0.4, time 0.4), the foreground is fully
	/// in at about 0.8s, fades out over roughly another 0.8s, and the background then takes 0.3s,
	/// about 1.9s in all.
	/// </summary>
	private void showOverlay() {
		overlayBG.color = overlayColorBG.alpha(1f);
		foreach(Image fg in overlayFG) {
			fg.color = overlayColorFG;
		}

		overlayFGParent.Hide();
		overlayBGParent.setAlpha(1f);

		// If fadeTime is 0, no coroutine starts, so neither the fade nor hideOverlay runs.
		if (fadeTime > 0 && overlayBG != null) {
			overlayBG.gameObject.Activate();
			
			StartCoroutine(
				Anims.fadeIn(overlayFGParent, fadeTime, fadeDelayFG, Anims.Modes.EaseIn, 
					() => {
						hideOverlay();
					}
				)
			);
		}
	}

	private void hideOverlay() {
		StartCoroutine(
			Anims.fadeOut(overlayFGParent, fadeTime, fadeDelay, Anims.Modes.EaseIn, 
				() => {
					// The flag makes Poker jump into a game only once. The first time, it is set
					// to 1 and the background fade is skipped because the scene is being left
					// anyway. Later launches, and every other config, take the fade branch.
					var dontAnimate = PlayerPrefs.GetInt("isReturningPlayer_Poker", 0) == 1;
					if (AppModel.ActiveConfig == AppModel.GameConfig.Poker && !dontAnimate) {
						PlayerPrefs.SetInt("isReturningPlayer_Poker", 1);
						// Skillz builds enter multiplayer, and the rest load the Poker scene
						// directly.
						if (AppModel.SkillzEnabled) {
							PlayMultiplayer();
						} else {
							PlayPoker();
						}
					} else {
						StartCoroutine(
							Anims.fadeOut(overlayBGParent, fadeTimeBG, 0f, Anims.Modes.EaseIn, 
								() => {
									// Once it is fully transparent, the background object is
									// deactivated so it no longer stays active over the home
									// panels.
									overlayBG.gameObject.Deactivate();
								}
							)
						);
					}
				}
			)
		);
	}
#endregion

	private void Update() {
	    // On Android, Unity reports the back button as KeyCode.Escape, so pressing back on the
	    // home screen exits the app.
	    if (Input.GetKeyDown(KeyCode.Escape)) {
	        Application.Quit();
	    }
	}
}
