/*
 * Runs a timed cribbage game against a CPU as a state machine over card stacks. Each round, cards
 * are drawn into the player's hand, the CPU stack and the flop, and the player discards two. Both
 * sides then play toward 31 through two play rows that share one order, and the hand and then the
 * crib are counted by tapping sets, with missed sets scored as muggins plus a strike. Card input,
 * Next and Undo dispatch on the current State, and coroutines chain the animated steps while input
 * is paused. Scores live in the shared CribbageGameSession; legality and set finding live in
 * CribbageSolver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All card stacks and views are wired in the inspector. The Sizing, Anims and Settings groups tune
/// the layout, the pacing of every coroutine and the button tints.
/// </summary>
public class CribbageGameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate, IGameControllerDelegate
{
	/// <summary>
	/// Phases the controller moves through. Input handlers, drag permission, Next and Undo all
	/// switch on the current value.
	/// </summary>
	public enum State
	{
		DrawingDeck,
		DealingRound,
		DealingFinalRound,
		DiscardingCrib,
		PlayingCardsPlayer,
		PlayingCardsCPU,
		CountingHand,
		MugginsHand,
		CountingCrib,
		MugginsCrib
	}

	/// <summary>
	/// Set in Awake, so it refers to the controller that woke last.
	/// </summary>
	public static CribbageGameController instance;

	[FoldoutGroup("Refs", 0)]
	public InstructionsView helpView;

	[FoldoutGroup("Refs", 0)]
	public CribbageScoreSummaryView scoreSummaryView;

	[FoldoutGroup("Refs", 0)]
	public AlertDialog endGameDialog;

	[FoldoutGroup("Refs", 0)]
	public AlertDialog pauseGameDialog;

	/// <summary>
	/// Replaced in Awake by the shared active session, so any value set in the inspector is
	/// overwritten.
	/// </summary>
	[FoldoutGroup("Refs", 0)]
	public CribbageGameSession game;

	[FoldoutGroup("Refs", 0)]
	public CribbageTimerView cribbageTimerView;

	[FoldoutGroup("Refs", 0)]
	public CribbageHandSummaryView handSummaryView;

	[FoldoutGroup("Refs", 0)]
	public CribbageAudioModel audioModel;

	[FoldoutGroup("Refs", 0)]
	public AudioPanel audioPanel;

	[FoldoutGroup("Refs", 0)]
	public CribbagePhaseTracker phaseTracker;

	[FoldoutGroup("Refs", 0)]
	public CribbageStageTipView tipView;

	/// <summary>
	/// Built in Awake over the session. The controller reads its playResults after playCard, and
	/// its cribResults after checkSelectedSet or checkMissed.
	/// </summary>
	private CribbageSolver solver;

	[FoldoutGroup("Settings", 0)]
	public Color nextBtnColorOn;

	[FoldoutGroup("Settings", 0)]
	public Color nextBtnColorOff;

	[FoldoutGroup("Refs", 0)]
	public Graphic nextBtnLabel;

	[FoldoutGroup("Refs", 0)]
	public Graphic nextBtnIcon;

	[FoldoutGroup("Refs", 0)]
	public Button nextBtn;

	[FoldoutGroup("Refs", 0)]
	public Button undoBtn;

	[FoldoutGroup("Refs", 0)]
	public Transform animationPanel;

	[FoldoutGroup("Refs", 0)]
	public GameObject roundParent;

	[FoldoutGroup("Refs", 0)]
	public GameObject[] roundMarkers;

	[FoldoutGroup("Refs", 0)]
	public TMP_Text roundLabel;

	[FoldoutGroup("Refs", 0)]
	public TMP_Text labelInfoTop;

	[FoldoutGroup("Refs", 0)]
	public TMP_Text labelInfoSide;

	[Title("Turn Indicators", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Refs", 0)]
	public GameObject parentTurnPlayer;

	[FoldoutGroup("Refs", 0)]
	public GameObject parentTurnCPU;

	/// <summary>
	/// Recomputed by computeCardSize at Start, so the inspector value is overwritten.
	/// </summary>
	[FoldoutGroup("Sizing", 0)]
	public float cardW;

	[FoldoutGroup("Sizing", 0)]
	public float cardH;

	[FoldoutGroup("Sizing", 0)]
	public RectTransform cardFillSpace;

	/// <summary>
	/// Created lazily in prepareDeck. Its order feeds spawnCards and the sortToDeck call in
	/// resetAllCards.
	/// </summary>
	public CardDeck deck;

	[FoldoutGroup("Stacks", 0)]
	public TMP_Text drawStackRemain;

	/// <summary>
	/// Holds every card face down between games; dealToDrawStack empties it into drawStack.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public CardStack dealStack;

	/// <summary>
	/// Source of each round's cards. Its count is shown in drawStackRemain, and once it is empty
	/// the game ends after the crib is counted.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public CardStack drawStack;

	/// <summary>
	/// Receives burned cards, discards made without a crib, and counted hands. Drawing falls back
	/// to its top card when both the flop and the draw pile are empty.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public CardStack doneStack;

	/// <summary>
	/// Holds the card being dragged; computeCardSize sizes it like dealStack.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public CardStack dragStack;

	/// <summary>
	/// Holds the flop card, which is passed to the solver for both hand and crib counting.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public CardStack flopStack;

	/// <summary>
	/// The player's six dealt cards, then four after discarding. During crib counting it holds the
	/// crib instead, so the same tap-to-select code counts both.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public CardStack handStack;

	/// <summary>
	/// The CPU's two dealt cards plus the player's two discards. The CPU plays from this stack, and
	/// afterwards it is counted as the crib.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public CardStack cpuStack;

	/// <summary>
	/// Holds the two cards picked during the discard, then the player's cards as they are played
	/// toward 31.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public CardStack playStackPlayer;

	[FoldoutGroup("Stacks", 0)]
	public CardStack playStackCPU;

	/// <summary>
	/// A dragged card dropped at or above this transform's y counts as dropped in the play area.
	/// </summary>
	[FoldoutGroup("Stacks", 0)]
	public RectTransform playArea;

	/// <summary>
	/// Written only through setState, which also restarts the hint animation when the value
	/// changes.
	/// </summary>
	[FoldoutGroup("Debug", 0)]
	public State state;

	/// <summary>
	/// Seconds spent in the current state while time flows; drives the top hint's fade and scale.
	/// </summary>
	private float stateTime;

	/// <summary>
	/// When true, the flop card stays out at round end and drawCardToStack takes it as the next
	/// round's first hand card. When false, discardHand sends it to doneStack.
	/// </summary>
	[FoldoutGroup("Settings", 0)]
	public bool reuseFlopCard = true;

	/// <summary>
	/// Percentages of cardFillSpace that the cards may use; computeCardSize clamps them to the
	/// range 0 to 100.
	/// </summary>
	[FoldoutGroup("Sizing", 0)]
	public float stackWidthPct = 95f;

	[FoldoutGroup("Sizing", 0)]
	public float stackHeightPct = 100f;

	/// <summary>
	/// How many cards must fit down and across the fill space; computeCardSize divides the fill
	/// height and width by these.
	/// </summary>
	[FoldoutGroup("Sizing", 0)]
	public float fitCardVCount = 10f;

	[FoldoutGroup("Sizing", 0)]
	public float fitCardHCount = 6f;

	[Title("Dealing", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float dealCardDelay = 0.01f;

	[Title("Drawing", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float drawCardDelay = 0.2f;

	[FoldoutGroup("Anims", 0)]
	public float postDrawFlip = 0.5f;

	[FoldoutGroup("Anims", 0)]
	public float postDrawFlipWait = 0.1f;

	[Title("Playing Cards Cards", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float playedCardFlipDelay = 0.0667f;

	[FoldoutGroup("Anims", 0)]
	public float showPlayCardEffectDelay = 0.25f;

	[FoldoutGroup("Anims", 0)]
	public float showPlayCardEffectStepDelay = 0.05f;

	[Title("Counting Cards", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float postCountingScoreDelay = 0.333f;

	[FoldoutGroup("Anims", 0)]
	public float mugginsShowDelay = 1f;

	[FoldoutGroup("Anims", 0)]
	public float mugginsFadeDelay = 0.2f;

	[FoldoutGroup("Anims", 0)]
	public float mugginsDoneDelay = 0.5f;

	[Title("Discarding", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float cardReturnDelay = 0.0666f;

	[FoldoutGroup("Anims", 0)]
	public float roundDoneDelay = 0.5f;

	[FoldoutGroup("Anims", 0)]
	public float handDoneDelay = 0.5f;

	[Title("Turn Indicators", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float turnIndicatorFadeTime = 0.2f;

	[Title("Game Complete", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float gameCompleteDelay = 1f;

	[FoldoutGroup("Anims", 0)]
	public float gameEndDelay = 2f;

	[Title("State Info Labels", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float stageInfoAlphaMax = 0.5f;

	[FoldoutGroup("Anims", 0)]
	public float stageInfoDelay = 2f;

	[FoldoutGroup("Anims", 0)]
	public float stageInfoFadeTime = 0.5f;

	[FoldoutGroup("Anims", 0)]
	public Anims.Modes stageInfoFadeMode = Anims.Modes.EaseInOut;

	[FoldoutGroup("Anims", 0)]
	public Vector2 stageInfoScaleRange = new Vector2(0.5f, 1f);

	[FoldoutGroup("Anims", 0)]
	public float stageInfoScaleDelay = 2f;

	[FoldoutGroup("Anims", 0)]
	public float stageInfoScaleTime = 0.5f;

	[FoldoutGroup("Anims", 0)]
	public Anims.Modes stageInfoScaleMode = Anims.Modes.EaseInOut;

	[Title("Round Labels", null, TitleAlignments.Left, true, true)]
	[FoldoutGroup("Anims", 0)]
	public float roundMarkerDelay = 0.25f;

	[FoldoutGroup("Anims", 0)]
	public float roundLabelFadeTime = 0.4f;

	[FoldoutGroup("Anims", 0)]
	public float roundLabelFadeOutTime = 0.3f;

	[FoldoutGroup("Anims", 0)]
	public float roundLabelScaleOutMin = 0.5f;

	[FoldoutGroup("Anims", 0)]
	public float roundLabelScaleOutTime = 0.4f;

	[FoldoutGroup("Anims", 0)]
	public Anims.Modes roundLabelScaleOutMode = Anims.Modes.EaseIn;

	/// <summary>
	/// Set from the first-run counter in getGameParameters; cleared in Start and in viewHelp.
	/// </summary>
	private bool showInstructions;

	/// <summary>
	/// Set once the game's end has begun. It keeps the summary from being shown twice and stops
	/// app-pause handling.
	/// </summary>
	private bool gameDone;

	/// <summary>
	/// False until the player first picks up or taps a card; until then Update keeps timeBuffer at
	/// two frames' time.
	/// </summary>
	private bool firstInput;

	/// <summary>
	/// Filled by recordHiScore and passed to the summary view.
	/// </summary>
	private int topScoreToday;

	/// <summary>
	/// Exposed through isPauseInputActive. Any inputStart clears it.
	/// </summary>
	private bool allowPauseOnly;

	// The session's score, base and hand totals when counting began; undo puts them back so the
	// sets found before it do not score twice.
	private Vector3 countStart;

	/// <summary>
	/// Color of the transition blocker and scene fade used by saveGame.
	/// </summary>
	[FoldoutGroup("Settings", 0)]
	public Color transitionColor = Colors.green();

	/// <summary>
	/// Reuses the session already in CribbageGameSession.ActiveGame, or creates one, and applies
	/// setDefaultParams to it on every Awake. The view is prepared here, so the deck is shuffled
	/// before Start spawns the cards.
	/// </summary>
	private void Awake()
	{
		instance = this;
		// Only one touch is handled, so two fingers cannot drive two cards at once.
		Input.multiTouchEnabled = false;
		audioModel.ResumeListener();
		if (CribbageGameSession.ActiveGame == null)
		{
			CribbageGameSession.ActiveGame = new CribbageGameSession();
		}
		game = CribbageGameSession.ActiveGame;
		game.setDefaultParams();
		AudioModel.loadSettings();
		audioPanel.init(null, false);
		// The solver must be set up with the session before any card is played or counted.
		solver = new CribbageSolver();
		solver.setupStacks(game);
		Analytics.track("game Start", "mode", "Cribbage");
		prepareView();
		PlayingCard.setPickupTapTimeFast(true);
		PlayingCard.setSpringHardness(true);
		TransitionView.HideBlocker(false);
	}

	/// <summary>
	/// Order matters: match rules and round time are read before cards are sized, and cards are
	/// sized before they are spawned. Input stays paused until drawToHands enables it after the
	/// deal, which starts one second later.
	/// </summary>
	private void Start()
	{
		cribbageTimerView.warmup();
		getGameParameters();
		computeCardSize();
		spawnCards();
		showInstructions = false;
		hideHelp(false);
		inputPause();
		StartCoroutine(delayedDeal(1f));
	}

	public void instructionsDone()
	{
	}

	/// <summary>
	/// Sets the top and side hint text for the new state; the 80% size tag shrinks the first line.
	/// resetState runs only on a real change, so re-entering the same state, as beginPlayingCards
	/// can, leaves the hint where it is.
	/// </summary>
	private void setState(State newState)
	{
		switch (newState)
		{
		case State.DrawingDeck:
			labelInfoTop.text = string.Empty;
			labelInfoSide.text = string.Empty;
			break;
		case State.DiscardingCrib:
			enableNextBtn(false);
			// Two CPU cards mean the discards will build the crib; with none, the label says they
			// are simply discarded.
			if (cpuStack.numCards() > 0)
			{
				labelInfoTop.text = "<size=80%>Pick 2 cards for\n</size>YOUR CRIB";
			}
			else
			{
				labelInfoTop.text = "<size=80%>Pick 2 cards\n</size>to DISCARD";
			}
			labelInfoSide.text = string.Empty;
			break;
		case State.PlayingCardsPlayer:
			labelInfoTop.text = "<size=80%>Tap any card\n</size>to PLAY";
			break;
		case State.PlayingCardsCPU:
			labelInfoTop.text = string.Empty;
			break;
		case State.CountingHand:
			labelInfoTop.text = string.Empty;
			labelInfoSide.text = string.Empty;
			break;
		case State.CountingCrib:
			labelInfoTop.text = string.Empty;
			labelInfoSide.text = string.Empty;
			break;
		case State.MugginsHand:
		case State.MugginsCrib:
			labelInfoTop.text = "You missed something";
			labelInfoSide.text = string.Empty;
			break;
		default:
			labelInfoTop.text = string.Empty;
			labelInfoSide.text = string.Empty;
			break;
		}
		if (state != newState)
		{
			resetState();
		}
		state = newState;
		tipView.showState(newState);
	}

	/// <summary>
	/// Hides the top hint and shrinks it to stageInfoScaleRange.x, so updateState can bring it back
	/// in each time the state changes.
	/// </summary>
	private void resetState()
	{
		stateTime = 0f;
		labelInfoTop.color = Colors.alpha(labelInfoTop.color, 0f);
		labelInfoTop.transform.localScale = Vector3.one * stageInfoScaleRange.x;
	}

	/// <summary>
	/// Runs every frame while time flows. Each tween is fed the state's elapsed time minus its own
	/// delay, so the fade waits stageInfoDelay and the growth waits stageInfoScaleDelay. The scale
	/// moves from stageInfoScaleRange.x toward stageInfoScaleRange.y.
	/// </summary>
	private void updateState()
	{
		stateTime += Time.deltaTime;
		float pct = Anims.getPct(stateTime - stageInfoDelay, stageInfoFadeTime, stageInfoFadeMode);
		labelInfoTop.color = Colors.alpha(labelInfoTop.color, pct);
		float pct2 = Anims.getPct(stateTime - stageInfoScaleDelay, stageInfoScaleTime, stageInfoScaleMode);
		labelInfoTop.transform.localScale = Vector3.one * Mathf.Lerp(stageInfoScaleRange.x, stageInfoScaleRange.y, pct2);
	}

	/// <summary>
	/// Shows the indicator for whoever is to play and fades out the other. The activeSelf checks
	/// keep a fade that has already been shown from restarting. Outside the two playing states,
	/// both indicators fade out.
	/// </summary>
	private void showTurnIndicators()
	{
		if (state == State.PlayingCardsPlayer)
		{
			if (parentTurnCPU.activeSelf)
			{
				StartCoroutine(Anims.fadeOut(parentTurnCPU, turnIndicatorFadeTime, 0f, Anims.Modes.EaseInOut, delegate
				{
					parentTurnCPU.Deactivate();
				}));
			}
			if (!parentTurnPlayer.activeSelf)
			{
				parentTurnPlayer.Activate();
				StartCoroutine(Anims.fadeIn(parentTurnPlayer, turnIndicatorFadeTime, 0f));
			}
		}
		else if (state == State.PlayingCardsCPU)
		{
			if (!parentTurnCPU.activeSelf)
			{
				parentTurnCPU.Activate();
				StartCoroutine(Anims.fadeIn(parentTurnCPU, turnIndicatorFadeTime, 0f));
			}
			if (parentTurnPlayer.activeSelf)
			{
				StartCoroutine(Anims.fadeOut(parentTurnPlayer, turnIndicatorFadeTime, 0f, Anims.Modes.EaseInOut, delegate
				{
					parentTurnPlayer.Deactivate();
				}));
			}
		}
		else
		{
			hideTurnIndicators(true);
		}
	}

	/// <summary>
	/// The animated path deactivates each indicator only when its fade ends. The immediate path is
	/// used at setup and on reset.
	/// </summary>
	private void hideTurnIndicators(bool animated)
	{
		if (animated)
		{
			if (parentTurnCPU.activeSelf)
			{
				StartCoroutine(Anims.fadeOut(parentTurnCPU, turnIndicatorFadeTime, 0f, Anims.Modes.EaseInOut, delegate
				{
					parentTurnCPU.Deactivate();
				}));
			}
			if (parentTurnPlayer.activeSelf)
			{
				StartCoroutine(Anims.fadeOut(parentTurnPlayer, turnIndicatorFadeTime, 0f, Anims.Modes.EaseInOut, delegate
				{
					parentTurnPlayer.Deactivate();
				}));
			}
		}
		else
		{
			parentTurnCPU.Deactivate();
			parentTurnPlayer.Deactivate();
		}
	}

	/// <summary>
	/// Fits fitCardHCount cards across and fitCardVCount cards down, keeping the card aspect by
	/// taking the tighter bound. Example: a 600 by 1000 area, the default percentages and counts,
	/// and aspect 0.7. The width gives 95 wide or 135.7 tall; the height gives 100 tall or 70 wide.
	/// widthRatio 1.36 is not below heightRatio 0.74, so cardW becomes 70 and cards are 70 by 100.
	/// </summary>
	private void computeCardSize()
	{
		float cardAspect = VisibleCards.DefaultAspect;
		Rect rect = cardFillSpace.rect;
		float fillWidth = Mathf.Clamp01(stackWidthPct / 100f) * rect.width;
		float fillHeight = Mathf.Clamp01(stackHeightPct / 100f) * rect.height;
		cardW = fillWidth / fitCardHCount;
		float heightFromWidth = cardW / cardAspect;
		cardH = fillHeight / fitCardVCount;
		float widthFromHeight = cardH * cardAspect;
		float widthRatio = cardW / widthFromHeight;
		float heightRatio = cardH / heightFromWidth;
		// The two ratios are reciprocals, so this holds only when the width bound is the tighter
		// one.
		if (widthRatio < heightRatio)
		{
			cardH = heightFromWidth;
		}
		else
		{
			cardW = widthFromHeight;
		}
		Vector2 cardSize = new Vector2(cardW, cardH);
		handStack.updateCardSize(cardSize);
		cpuStack.updateCardSize(cardSize);
		playStackPlayer.updateCardSize(cardSize);
		playStackCPU.updateCardSize(cardSize);
		flopStack.updateCardSize(cardSize);
		drawStack.updateCardSize(cardSize);
		doneStack.updateCardSize(cardSize);
		// The deal and drag stacks are sized to exactly one card, centred on their anchor.
		RectTransform dealRect = (RectTransform)dealStack.mTransform;
		dealRect.offsetMax = cardSize * 0.5f;
		dealRect.offsetMin = -dealRect.offsetMax;
		RectTransform dragRect = (RectTransform)dragStack.mTransform;
		dragRect.offsetMax = dealRect.offsetMax;
		dragRect.offsetMin = dealRect.offsetMin;
	}

	/// <summary>
	/// Shuffles the deck and puts the screen in its pre-deal look: empty hints, hidden indicators,
	/// tracker, round banner and help, a zero score, and a timer reset to the session's round time.
	/// </summary>
	private void prepareView()
	{
		prepareDeck();
		labelInfoTop.text = string.Empty;
		labelInfoSide.text = string.Empty;
		hideTurnIndicators(false);
		phaseTracker.hide(false);
		roundParent.Deactivate();
		helpView.gameObject.Deactivate();
		timerView.setScore(0f, false, string.Empty);
		setRoundTime(game.roundTime);
		timerReset();
	}

	/// <summary>
	/// Called by the base timer when time runs out. After gameEndDelay the game ends with reason 0,
	/// which showGameSummary reports as Timeout.
	/// </summary>
	protected override void timeout()
	{
		inputPause();
		timerPause();
		audioModel.Play(audioModel.outOfTime);
		AudioModel.TriggerImpact(AudioModel.Impact.Light);
		timerView.spawnTimesUp();
		StartCoroutine(Anims.delay(gameEndDelay, delegate
		{
			confirmEndGame(0);
		}));
	}

	/// <summary>
	/// Ignored once the game is done or while an ad is showing. With SkillzEnabled, the pause
	/// dialog opens unless the summary or help is already on screen.
	/// </summary>
	protected override void appPaused()
	{
		if (!gameDone && !Ads.Instance.adVisible)
		{
			base.appPaused();
			if (AppModel.SkillzEnabled && !scoreSummaryView.gameObject.activeInHierarchy && !helpView.gameObject.activeInHierarchy)
			{
				pauseGameDialog.gameObject.SetActive(true);
				pauseGameDialog.show(false);
			}
			audioModel.PauseMusic(false);
		}
	}

	/// <summary>
	/// Does nothing while help is open. With SkillzEnabled, the base class's resume-on-foreground
	/// flags are cleared before the base resume runs.
	/// </summary>
	protected override void appResumed()
	{
		if (!helpView.gameObject.activeInHierarchy)
		{
			if (AppModel.SkillzEnabled)
			{
				timeResumeOnForeground = false;
				inputResumeOnForeground = false;
			}
			base.appResumed();
			audioModel.ResumeMusic(true);
		}
	}

	/// <summary>
	/// Works only while input is active, so a pause request during an animation or a dialog is
	/// ignored.
	/// </summary>
	public void pauseGame()
	{
		if (isInputActive())
		{
			inputPause();
			timerPause();
			audioModel.PauseMusic(false);
			pauseGameDialog.gameObject.SetActive(true);
			pauseGameDialog.show(true);
		}
	}

	/// <summary>
	/// Restarts input and the timer unconditionally, and also closes the end-game dialog if it is
	/// open.
	/// </summary>
	public void unpauseGame()
	{
		inputStart();
		timerStart();
		audioModel.ResumeMusic(true);
		if (endGameDialog.gameObject.activeInHierarchy)
		{
			endGameDialog.hide(false);
		}
		pauseGameDialog.hide(true);
	}

	/// <summary>
	/// allowPauseOnly is set only by setPauseOnlyInput and cleared by clearPauseOnlyInput or by any
	/// inputStart.
	/// </summary>
	public bool isPauseInputActive()
	{
		return allowPauseOnly;
	}

	public void setPauseOnlyInput()
	{
		allowPauseOnly = true;
	}

	public void clearPauseOnlyInput()
	{
		allowPauseOnly = false;
	}

	protected override void inputStart()
	{
		base.inputStart();
		allowPauseOnly = false;
	}

	/// <summary>
	/// Clears per-game state before a deal: score and pegs, three allowed strikes shown as none
	/// used, the hand summary hidden, and the music restarted. delayedDeal calls it, so it runs for
	/// the first game and for every new one.
	/// </summary>
	private void resetGame()
	{
		gameDone = false;
		firstInput = false;
		hideTurnIndicators(false);
		timerReset();
		game.resetScore();
		cribbageTimerView.setScoreAndUpdatePegs(game.score, false, Vector3.zero);
		cribbageTimerView.setMaxStrikes(3);
		cribbageTimerView.setStrikes(0);
		handSummaryView.gameObject.Deactivate();
		audioModel.PlayMusic(audioModel.music);
		drawStackRemain.text = string.Empty;
	}

	public void prepareDeck()
	{
		if (deck == null)
		{
			deck = new CardDeck();
		}
		deck.shuffle();
	}

	/// <summary>
	/// Builds the on-screen card for a deck card, parents it to the animation panel and scales it
	/// to the current card size, so computeCardSize must run first. Returns null for a null card,
	/// or when no object with a PlayingCard component comes back.
	/// </summary>
	private PlayingCard prepareVisibleCard(Card card)
	{
		if (card == null)
		{
			return null;
		}
		Vector2 size = new Vector2(cardW, cardH);
		GameObject cardObject = VisibleCards.instance.getCard(this, card);
		if (cardObject != null)
		{
			cardObject.transform.SetParent(animationPanel);
			PlayingCard playingCard = cardObject.GetComponent<PlayingCard>();
			if (playingCard != null)
			{
				playingCard.setBaseSize();
				playingCard.scaleToSize(size);
				return playingCard;
			}
		}
		return null;
	}

	/// <summary>
	/// Turns the whole deck into face-down visible cards on dealStack. The loop stops at the first
	/// null, so an empty deck or a card that fails to build ends spawning there.
	/// </summary>
	private void spawnCards()
	{
		bool done = false;
		do
		{
			Card card = deck.deal();
			PlayingCard playingCard = prepareVisibleCard(card);
			if (playingCard == null)
			{
				done = true;
				continue;
			}
			playingCard.hideFace();
			dealStack.addCard(playingCard);
			playingCard.pickup(animationPanel);
			playingCard.drop(dealStack, false);
		}
		while (!done);
	}

	/// <summary>
	/// Takes cards off the top until the stack is empty, restoring each one to movable, face down,
	/// unselected and unhighlighted in dealStack. Removing each card from its parent stack is what
	/// lets topCard finally return null.
	/// </summary>
	private void resetStackCards(CardStack stack)
	{
		bool done = false;
		do
		{
			PlayingCard playingCard = stack.topCard();
			if (playingCard == null)
			{
				done = true;
				continue;
			}
			playingCard.setMoveable(true);
			playingCard.hideFace();
			playingCard.clearForcedIndex();
			playingCard.clearSelected();
			playingCard.clearSecondaryHighlight(false);
			if (playingCard.parentStack != null)
			{
				playingCard.parentStack.removeCard(playingCard);
			}
			dealStack.addCard(playingCard);
			playingCard.pickup(animationPanel);
			playingCard.drop(dealStack, false);
		}
		while (!done);
	}

	/// <summary>
	/// Gathers every card from every stack into dealStack, then passes dealStack and the deck to
	/// sortToDeck. shuffleAndDeal shuffles before calling this.
	/// </summary>
	public void resetAllCards()
	{
		resetStackCards(handStack);
		resetStackCards(cpuStack);
		resetStackCards(playStackPlayer);
		resetStackCards(playStackCPU);
		resetStackCards(dragStack);
		resetStackCards(drawStack);
		resetStackCards(doneStack);
		resetStackCards(flopStack);
		dealStack.sortToDeck(deck);
	}

	public void shuffleAndDeal()
	{
		deck.shuffle();
		resetAllCards();
		StartCoroutine(delayedDeal(0f));
	}

	/// <summary>
	/// Deal sequence for a game: reset, optional wait, every card onto the draw pile, the first
	/// round dealt, then the timer started. The clock therefore runs only once the first hand is
	/// turned up.
	/// </summary>
	private IEnumerator delayedDeal(float time)
	{
		resetGame();
		setState(State.DrawingDeck);
		if (time > 0f)
		{
			yield return new WaitForSeconds(time);
		}
		yield return dealToDrawStack();
		yield return drawToHands();
		timerStart();
	}

	/// <summary>
	/// Takes the flop card first, then the top of the draw pile, then the top of the done pile, and
	/// lands it face down on the given stack. With reuseFlopCard, the previous round's flop card
	/// becomes the new round's first hand card. Returns false only when all three piles are empty.
	/// </summary>
	private bool drawCardToStack(CardStack stack)
	{
		PlayingCard playingCard = ((flopStack.numCards() <= 0) ? ((drawStack.numCards() <= 0) ? doneStack.topCard() : drawStack.topCard()) : flopStack.topCard());
		if (playingCard == null)
		{
			return false;
		}
		audioModel.PlayRandomPitch(audioModel.dropCard);
		AudioModel.TriggerImpact(AudioModel.Impact.Light);
		// Leaving the pile turned its next card up (PlayingCard.drop flips the old stack's top).
		playingCard.hideFace();
		stack.addCard(playingCard);
		playingCard.pickup(animationPanel);
		playingCard.drop(stack, true);
		// The remaining count is refreshed after each draw, so it counts down as the round is
		// dealt.
		drawStackRemain.text = Formatter.commaSep(drawStack.numCards());
		return true;
	}

	/// <summary>
	/// Same source order as drawCardToStack; the card is out of play for the round.
	/// </summary>
	private bool burnDrawCard(CardStack stack)
	{
		PlayingCard playingCard = ((flopStack.numCards() <= 0) ? ((drawStack.numCards() <= 0) ? doneStack.topCard() : drawStack.topCard()) : flopStack.topCard());
		if (playingCard == null)
		{
			return false;
		}
		audioModel.PlayRandomPitch(audioModel.dropCard);
		AudioModel.TriggerImpact(AudioModel.Impact.Light);
		playingCard.hideFace();
		stack.addCard(playingCard);
		playingCard.pickup(animationPanel);
		playingCard.drop(stack, true);
		drawStackRemain.text = Formatter.commaSep(drawStack.numCards());
		return true;
	}

	/// <summary>
	/// Advances the session's stage and shows the banner: FINAL ROUND once stage reaches stageMax,
	/// otherwise ROUND and the stage number. Markers below the stage spring in one after another;
	/// for stage 3, markers 0 to 2 start at 0, 0.25 and 0.5 seconds, and any later markers are
	/// hidden.
	/// </summary>
	private void showNextRound()
	{
		game.nextStage();
		if (game.stage >= game.stageMax)
		{
			roundLabel.text = "FINAL\nROUND";
		}
		else
		{
			roundLabel.text = "ROUND " + game.stage.ToString();
		}
		for (int i = 0; i < game.stage; i++)
		{
			roundMarkers[i].Activate();
			StartCoroutine(Anims.scale(roundMarkers[i].transform, 0f, 1f, 1f, i * roundMarkerDelay, Anims.Modes.SpringLoose));
		}
		int markerCount = roundMarkers.Length;
		for (int j = game.stage; j < markerCount; j++)
		{
			roundMarkers[j].Deactivate();
		}
		roundParent.Activate();
		StartCoroutine(Anims.fadeIn(roundParent, roundLabelFadeTime, 0f));
		// The scale is reset because hideNextRound leaves the banner shrunk to
		// roundLabelScaleOutMin.
		roundParent.transform.localScale = Vector3.one;
	}

	private void hideNextRound()
	{
		StartCoroutine(Anims.fadeOut(roundParent, roundLabelFadeOutTime, 0f));
		StartCoroutine(Anims.scale(roundParent.transform, 1f, roundLabelScaleOutMin, roundLabelScaleOutTime, 0f, roundLabelScaleOutMode, delegate
		{
			roundParent.Deactivate();
		}));
	}

	/// <summary>
	/// Deals one round, one card per drawCardDelay: three to the hand, two to the CPU stack, three
	/// more to the hand, four burned to the done pile and one to the flop. That is 13 cards,
	/// leaving six in the hand and two in the CPU stack. The hand is then turned up card by card
	/// and the discard phase opens with input on.
	/// </summary>
	private IEnumerator drawToHands()
	{
		setState(State.DealingRound);
		phaseTracker.show();
		phaseTracker.setPhase(CribbagePhaseTracker.Phase.Drawing);
		showNextRound();
		WaitForSeconds throwWait = new WaitForSeconds(drawCardDelay);
		drawCardToStack(handStack);
		yield return throwWait;
		drawCardToStack(handStack);
		yield return throwWait;
		drawCardToStack(handStack);
		yield return throwWait;
		drawCardToStack(cpuStack);
		yield return throwWait;
		drawCardToStack(cpuStack);
		yield return throwWait;
		drawCardToStack(handStack);
		yield return throwWait;
		drawCardToStack(handStack);
		yield return throwWait;
		drawCardToStack(handStack);
		yield return throwWait;
		burnDrawCard(doneStack);
		yield return throwWait;
		burnDrawCard(doneStack);
		yield return throwWait;
		burnDrawCard(doneStack);
		yield return throwWait;
		burnDrawCard(doneStack);
		yield return throwWait;
		drawCardToStack(flopStack);
		yield return throwWait;
		// Both stacks are laid out before the flips, so each card turns over in its final slot.
		handStack.updateCards(0, true);
		cpuStack.updateCards(0, true);
		yield return new WaitForSeconds(postDrawFlip);
		// The fixed count of six matches the hand cards dealt above.
		for (int i = 0; i < 6; i++)
		{
			audioModel.PlayRandomPitch(audioModel.flipCard);
			handStack.cards[i].showFace();
			yield return new WaitForSeconds(postDrawFlipWait);
		}
		hideNextRound();
		setState(State.DiscardingCrib);
		phaseTracker.setPhase(CribbagePhaseTracker.Phase.Discard);
		inputStart();
	}

	/// <summary>
	/// CPU turn. After half a second it plays the first card, in stack order, that the solver
	/// allows, scores it through playPlayerCard and shows the running count. If no card is
	/// playable, nothing is played and the turn still advances with the CPU as the last player. At
	/// the peg maximum the game ends instead.
	/// </summary>
	private IEnumerator playCPUCard()
	{
		float cpuCardDelay = 0.5f;
		float cpuCardPlayedDelay = 0.5f;
		setState(State.PlayingCardsCPU);
		showTurnIndicators();
		yield return new WaitForSeconds(cpuCardDelay);
		int count = cpuStack.numCards();
		for (int i = 0; i < count; i++)
		{
			PlayingCard playingCard = cpuStack.cards[i];
			if (solver.canPlay(playingCard))
			{
				// false puts the gap in the player's row, keeping both rows aligned to the shared
				// order of play.
				updateSharedStackGaps(false, playingCard);
				moveCard(playingCard, playStackCPU);
				adjustStack(playStackPlayer);
				playPlayerCard(playingCard);
				labelInfoSide.text = Formatter.commaSep(game.playedCardValue);
				yield return new WaitForSeconds(cpuCardPlayedDelay);
				// Only one card per turn. moveCard has just removed it from cpuStack, so the loop
				// must stop here.
				break;
			}
		}
		if (game.score >= CribbageGameSession.MaxPegScore)
		{
			StartCoroutine(finishGame(false));
		}
		else
		{
			StartCoroutine(animateAdvanceTurnPlaying(false));
		}
	}

	/// <summary>
	/// Starts hand counting. Played cards go back, the CPU's face down and the player's face up,
	/// walking each list backwards because moveCard removes from it. The solver is primed with the
	/// hand and the flop card, and the score, base and hand totals are captured for undo before
	/// input and Next are enabled.
	/// </summary>
	private IEnumerator beginCountingHand()
	{
		inputPause();
		setState(State.CountingHand);
		phaseTracker.setPhase(CribbagePhaseTracker.Phase.CountHand);
		hideTurnIndicators(true);
		clearSharedStackGaps();
		int count = playStackCPU.cards.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			PlayingCard playingCard = playStackCPU.cards[i];
			playingCard.clearForcedIndex();
			moveCard(playingCard, cpuStack, false, false);
			audioModel.PlayRandomPitch(audioModel.pickupCard);
			yield return new WaitForSeconds(cardReturnDelay);
		}
		count = playStackPlayer.cards.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			PlayingCard playingCard = playStackPlayer.cards[i];
			playingCard.clearForcedIndex();
			moveCard(playingCard, handStack, true, false);
			audioModel.PlayRandomPitch(audioModel.pickupCard);
			yield return new WaitForSeconds(cardReturnDelay);
		}
		solver.prepareHandCounting(handStack, flopStack.topCard(false, false), false);
		countStart = new Vector3(game.score, game.scoreBase, game.scoreHands);
		handSummaryView.gameObject.Activate();
		handSummaryView.reset();
		handSummaryView.setModeScoringHand();
		inputStart();
		enableNextBtn(true);
	}

	/// <summary>
	/// Handles missed sets in the hand. It adds a strike, then for each set in solver.cribResults
	/// highlights its cards, scores the set with the muggins flag and adds it to the summary,
	/// pausing between sets. Three strikes end the game; otherwise play moves on without waiting
	/// for Next.
	/// </summary>
	private IEnumerator beginMugginsHand()
	{
		setState(State.MugginsHand);
		inputPause();
		enableNextBtn(false);
		game.scoreStrike();
		cribbageTimerView.setStrikes(game.strikes);
		handSummaryView.reset();
		handSummaryView.setModeMugginsHand();
		List<PlayingCard> solverCards = solver.getCribCards();
		int len = solver.cribResults.Count;
		for (int i = 0; i < len; i++)
		{
			CribbageGameSession.CribResult res = solver.cribResults[i];
			for (int j = 0; j < res.numCards; j++)
			{
				// res.cards holds indexes into the solver's card list, not into handStack.
				PlayingCard playingCard = solverCards[res.cards[j]];
				playingCard.setSecondaryHighlight();
				VisibleCards.instance.spawnCardMuggins(playingCard.getPosition());
			}
			float delta = game.scoreCribResult(solver.cribResults[i], true);
			handSummaryView.addScoreToSum(Mathf.RoundToInt(delta), res, true);
			audioModel.Play(audioModel.scoreMugginsHand, i);
			AudioModel.TriggerImpact(AudioModel.Impact.Light);
			yield return new WaitForSeconds(mugginsShowDelay);
			for (int j = 0; j < res.numCards; j++)
			{
				solverCards[res.cards[j]].clearSecondaryHighlight();
			}
			yield return new WaitForSeconds(mugginsFadeDelay);
		}
		yield return new WaitForSeconds(mugginsDoneDelay);
		if (game.strikes >= 3)
		{
			strikeout();
		}
		else
		{
			requestNextMuggins();
		}
	}

	/// <summary>
	/// Starts crib counting. The four counted hand cards go face down to doneStack, then the crib
	/// in cpuStack moves face up into handStack, so the same tap-to-select counting applies with
	/// the crib flag passed to the solver. Totals are captured again for undo.
	/// </summary>
	private IEnumerator beginCountingCrib()
	{
		inputPause();
		enableNextBtn(false);
		setState(State.CountingCrib);
		phaseTracker.setPhase(CribbagePhaseTracker.Phase.CountCrib);
		int count = handStack.cards.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			moveCard(handStack.cards[i], doneStack, false, false);
			audioModel.PlayRandomPitch(audioModel.pickupCard);
			yield return new WaitForSeconds(cardReturnDelay);
		}
		count = cpuStack.cards.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			moveCard(cpuStack.cards[i], handStack, true, false);
			audioModel.PlayRandomPitch(audioModel.pickupCard);
			yield return new WaitForSeconds(cardReturnDelay);
		}
		solver.prepareHandCounting(handStack, flopStack.topCard(false, false), true);
		countStart = new Vector3(game.score, game.scoreBase, game.scoreHands);
		handSummaryView.reset();
		handSummaryView.setModeScoringCrib();
		inputStart();
		enableNextBtn(true);
	}

	/// <summary>
	/// Crib counterpart of beginMugginsHand, with the same three-strike limit. From this state
	/// requestNextMuggins finishes the round or the game.
	/// </summary>
	private IEnumerator beginMugginsCrib()
	{
		inputPause();
		enableNextBtn(false);
		setState(State.MugginsCrib);
		handSummaryView.reset();
		handSummaryView.setModeMugginsCrib();
		game.scoreStrike();
		cribbageTimerView.setStrikes(game.strikes);
		List<PlayingCard> solverCards = solver.getCribCards();
		int len = solver.cribResults.Count;
		for (int i = 0; i < len; i++)
		{
			CribbageGameSession.CribResult res = solver.cribResults[i];
			for (int j = 0; j < res.numCards; j++)
			{
				PlayingCard playingCard = solverCards[res.cards[j]];
				playingCard.setSecondaryHighlight();
				VisibleCards.instance.spawnCardMuggins(playingCard.getPosition());
			}
			float delta = game.scoreCribResult(solver.cribResults[i], true);
			handSummaryView.addScoreToSum(Mathf.RoundToInt(delta), res, true);
			audioModel.Play(audioModel.scoreMugginsCrib, i);
			AudioModel.TriggerImpact(AudioModel.Impact.Light);
			yield return new WaitForSeconds(mugginsShowDelay);
			for (int j = 0; j < res.numCards; j++)
			{
				solverCards[res.cards[j]].clearSecondaryHighlight();
			}
			yield return new WaitForSeconds(mugginsFadeDelay);
		}
		yield return new WaitForSeconds(mugginsDoneDelay);
		if (game.strikes >= 3)
		{
			strikeout();
		}
		else
		{
			requestNextMuggins();
		}
	}

	/// <summary>
	/// Ends the game on the third strike; the gameDone guard makes repeat calls do nothing. It
	/// calls showGameSummary directly with reason 1 after gameEndDelay, because confirmEndGame
	/// skips the summary once gameDone is set.
	/// </summary>
	private void strikeout()
	{
		if (gameDone)
		{
			return;
		}
		gameDone = true;
		inputPause();
		timerPause();
		audioModel.Play(audioModel.outOfMoves);
		AudioModel.TriggerImpact(AudioModel.Impact.Medium);
		cribbageTimerView.spawnOutOfMoves();
		StartCoroutine(Anims.delay(gameEndDelay, delegate
		{
			showGameSummary(1);
		}));
	}

	/// <summary>
	/// Scores each set the solver found in the current selection and turns the selected cards'
	/// highlight into the scored one. When there was at least one set, it plays a sound picked by
	/// the summary's scoring count and previews the new score. Input returns before the short
	/// delay, after which the scored highlights are cleared.
	/// </summary>
	private IEnumerator scoreCribResults()
	{
		handSummaryView.gameObject.Activate();
		switchToSecondaryHighlights();
		int len = solver.cribResults.Count;
		for (int i = 0; i < len; i++)
		{
			CribbageGameSession.CribResult res = solver.cribResults[i];
			float delta = game.scoreCribResult(solver.cribResults[i], false);
			handSummaryView.addScoreToSum(Mathf.RoundToInt(delta), res, false);
		}
		if (len > 0)
		{
			if (state == State.CountingHand)
			{
				audioModel.Play(audioModel.scoreScaleHand, handSummaryView.getScoringCount());
			}
			else
			{
				audioModel.Play(audioModel.scoreScaleCrib, handSummaryView.getScoringCount());
			}
			AudioModel.TriggerImpact(AudioModel.Impact.Light);
			cribbageTimerView.showPreviewScore(handSummaryView.getScore());
		}
		inputStart();
		yield return new WaitForSeconds(postCountingScoreDelay);
		clearSelectedCards(false, true);
	}

	/// <summary>
	/// Each selected card in the hand, CPU and flop stacks loses its selection, gains the secondary
	/// highlight and spawns a score effect where it sits.
	/// </summary>
	private void switchToSecondaryHighlights()
	{
		int i = handStack.numCards();
		for (int j = 0; j < i; j++)
		{
			PlayingCard playingCard = handStack.cards[j];
			if (playingCard.selected)
			{
				playingCard.clearSelected();
				playingCard.setSecondaryHighlight(false);
				VisibleCards.instance.spawnCardScored(playingCard.getPosition());
			}
		}
		i = cpuStack.numCards();
		for (int j = 0; j < i; j++)
		{
			PlayingCard playingCard = cpuStack.cards[j];
			if (playingCard.selected)
			{
				playingCard.clearSelected();
				playingCard.setSecondaryHighlight(false);
				VisibleCards.instance.spawnCardScored(playingCard.getPosition());
			}
		}
		i = flopStack.numCards();
		for (int j = 0; j < i; j++)
		{
			PlayingCard playingCard = flopStack.cards[j];
			if (playingCard.selected)
			{
				playingCard.clearSelected();
				playingCard.setSecondaryHighlight(false);
				VisibleCards.instance.spawnCardScored(playingCard.getPosition());
			}
		}
	}

	/// <summary>
	/// Clears selection, the secondary highlight, or both, across the hand, CPU and flop stacks.
	/// </summary>
	private void clearSelectedCards(bool clearPrimary, bool clearSecondary)
	{
		int i = handStack.numCards();
		for (int j = 0; j < i; j++)
		{
			if (clearPrimary)
			{
				handStack.cards[j].clearSelected();
			}
			if (clearSecondary)
			{
				handStack.cards[j].clearSecondaryHighlight();
			}
		}
		i = cpuStack.numCards();
		for (int j = 0; j < i; j++)
		{
			if (clearPrimary)
			{
				cpuStack.cards[j].clearSelected();
			}
			if (clearSecondary)
			{
				cpuStack.cards[j].clearSecondaryHighlight();
			}
		}
		i = flopStack.numCards();
		for (int j = 0; j < i; j++)
		{
			if (clearPrimary)
			{
				flopStack.cards[j].clearSelected();
			}
			if (clearSecondary)
			{
				flopStack.cards[j].clearSecondaryHighlight();
			}
		}
	}

	/// <summary>
	/// Next pressed while counting. Reaching 71 ends the game with the score clamped to the peg
	/// board. Otherwise any missed combination triggers muggins before play continues. The next
	/// step is crib counting if a crib exists, then a new round while the draw pile has cards and
	/// stageMax is not reached, then the end of the game.
	/// </summary>
	private void requestNextCountingCrib()
	{
		inputPause();
		enableNextBtn(false);
		clearSelectedCards(true, true);
		if (game.score >= CribbageGameSession.MaxPegScore)
		{
			game.clampScoreToMaxPeg();
			cribbageTimerView.setScoreAndUpdatePegs(game.score, true, handStack.getPosition());
			StartCoroutine(finishGame(false));
		}
		else
		{
			cribbageTimerView.setScoreAndUpdatePegs(game.score, true, handStack.getPosition());
			if (state == State.CountingHand)
			{
				// When sets were missed, the muggins step reads them from solver.cribResults.
				if (solver.checkMissed())
				{
					StartCoroutine(beginMugginsHand());
				}
				else if (cpuStack.numCards() > 0)
				{
					StartCoroutine(beginCountingCrib());
				}
				else
				{
					// An empty CPU stack means no crib was built, and the game ends here instead
					// of starting another round.
					StartCoroutine(finishGame(true));
				}
			}
			else if (state == State.CountingCrib)
			{
				if (solver.checkMissed())
				{
					StartCoroutine(beginMugginsCrib());
					return;
				}
				handSummaryView.hide();
				if (drawStack.numCards() > 0 && game.stage < game.stageMax)
				{
					StartCoroutine(finishRound());
				}
				else
				{
					StartCoroutine(finishGame(true));
				}
			}
		}
	}

	/// <summary>
	/// Continues after muggins. From the hand it always moves on to the crib. Otherwise it hides
	/// the summary, then deals another round while the draw pile has cards and the stage is below
	/// stageMax, or ends the game.
	/// </summary>
	private void requestNextMuggins()
	{
		inputPause();
		enableNextBtn(false);
		if (state == State.MugginsHand)
		{
			StartCoroutine(beginCountingCrib());
			return;
		}
		handSummaryView.hide();
		if (drawStack.numCards() > 0 && game.stage < game.stageMax)
		{
			StartCoroutine(finishRound());
		}
		else
		{
			StartCoroutine(finishGame(true));
		}
	}

	/// <summary>
	/// Clears the table: hand and CPU cards go face down to doneStack, last card first. The flop
	/// card joins them only when reuseFlopCard is off.
	/// </summary>
	private IEnumerator discardHand()
	{
		int count = handStack.cards.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			PlayingCard playingCard = handStack.cards[i];
			playingCard.clearSecondaryHighlight(false);
			moveCard(playingCard, doneStack, false, false);
			audioModel.Play(audioModel.pickupCard);
			yield return new WaitForSeconds(cardReturnDelay);
		}
		count = cpuStack.cards.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			PlayingCard playingCard = cpuStack.cards[i];
			playingCard.clearSecondaryHighlight(false);
			moveCard(playingCard, doneStack, false, false);
			audioModel.Play(audioModel.pickupCard);
			yield return new WaitForSeconds(cardReturnDelay);
		}
		if (!reuseFlopCard)
		{
			count = flopStack.cards.Count;
			for (int i = count - 1; i >= 0; i--)
			{
				PlayingCard playingCard = flopStack.cards[i];
				playingCard.clearSecondaryHighlight(false);
				moveCard(playingCard, doneStack, false, false);
				audioModel.Play(audioModel.pickupCard);
				yield return new WaitForSeconds(cardReturnDelay);
			}
		}
	}

	/// <summary>
	/// Waits for discardHand to complete before the next deal begins drawing from the piles.
	/// </summary>
	private IEnumerator finishRound()
	{
		yield return discardHand();
		StartCoroutine(drawToHands());
	}

	/// <summary>
	/// Ends play. Below the peg maximum the cards ran out: reason 4, plus the no-bust bonus when
	/// there are no strikes. At the maximum the game is complete: reason 3, the gameCompleteDelay,
	/// plus the perfect-game bonus when there are no strikes. When asked, it first sweeps the flop,
	/// hand and CPU cards to doneStack.
	/// </summary>
	private IEnumerator finishGame(bool shouldDiscardHand)
	{
		timerPause();
		inputPause();
		enableNextBtn(false);
		float delay;
		int reason;
		if (game.score < CribbageGameSession.MaxPegScore)
		{
			audioModel.Play(audioModel.outOfCards);
			AudioModel.TriggerImpact(AudioModel.Impact.Medium);
			cribbageTimerView.spawnOutOfCards();
			delay = gameEndDelay;
			reason = 4;
			if (game.strikes <= 0)
			{
				game.scoreNoBustGame();
				cribbageTimerView.setScoreWithEndGameBonus(game.score, playStackPlayer.getPosition(), false);
			}
		}
		else
		{
			audioModel.Play(audioModel.matchSolved);
			AudioModel.TriggerImpact(AudioModel.Impact.Medium);
			cribbageTimerView.spawnGameComplete();
			delay = gameCompleteDelay;
			reason = 3;
			if (game.strikes <= 0)
			{
				game.scorePerfectGame();
				cribbageTimerView.setScoreWithEndGameBonus(game.score, playStackPlayer.getPosition(), true);
			}
		}
		if (shouldDiscardHand)
		{
			int count = flopStack.cards.Count;
			for (int i = count - 1; i >= 0; i--)
			{
				moveCard(flopStack.cards[i], doneStack, false);
				audioModel.Play(audioModel.pickupCard);
				yield return new WaitForSeconds(cardReturnDelay);
			}
			yield return discardHand();
		}
		yield return new WaitForSeconds(delay);
		confirmEndGame(reason);
	}

	/// <summary>
	/// Moves every card from dealStack onto drawStack face down, one per dealCardDelay, until
	/// dealStack's top is null.
	/// </summary>
	public IEnumerator dealToDrawStack()
	{
		audioModel.Play(audioModel.deckDealt);
		WaitForSeconds drawWait = new WaitForSeconds(dealCardDelay);
		PlayingCard pc;
		while ((pc = dealStack.topCard()) != null)
		{
			pc.hideFace();
			drawStack.addCard(pc, true, true);
			pc.pickup(animationPanel);
			pc.drop(drawStack, true);
			yield return drawWait;
		}
	}

	/// <summary>
	/// Starts a drag. An unforced pickup needs active input and a movable card, and during the
	/// player's turn only hand cards can be picked, forced or not. A card already in the drag stack
	/// is dropped back first. The drag stack is moved onto the new card and copies its source
	/// stack's offsets.
	/// </summary>
	public bool pickupCard(PlayingCard card, bool forced = false)
	{
		if (!forced)
		{
			if (!isInputActive() || !card.moveable)
			{
				return false;
			}
		}
		if (state == State.PlayingCardsPlayer && card.parentStack != handStack)
		{
			return false;
		}
		firstInput = true;
		tipView.hide();
		if (dragStack.numCards() > 0)
		{
			PlayingCard playingCard = dragStack.cards[0];
			Debug.Log("Dropping drag stack to pickup a new one");
			dropCardToParent(playingCard);
		}
		audioModel.PlayRandomPitch(audioModel.pickupCard);
		if (card.mTransform.parent != dragStack.mTransform)
		{
			dragStack.copyStackOffsets(card.parentStack);
			dragStack.mTransform.position = new Vector3(card.mTransform.position.x, card.mTransform.position.y, 0f);
		}
		dragStack.addCard(card, false);
		foreach (PlayingCard draggedCard in dragStack.cards)
		{
			draggedCard.pickup(dragStack.mTransform);
		}
		dragStack.requestReorder(Depths.Dragging);
		dragStack.updateCards(0, false);
		return true;
	}

	/// <summary>
	/// Only the vertical position counts; anything at or above the play area's y is in, whatever
	/// its x.
	/// </summary>
	private bool isDroppingToPlayArea(PlayingCard card)
	{
		return card.mTransform.position.y >= playArea.position.y;
	}

	/// <summary>
	/// Sends a card back to the stack it came from, re-adding it if it was removed, then refreshes
	/// the Next button.
	/// </summary>
	private void dropCardToParent(PlayingCard card)
	{
		audioModel.Play(audioModel.dropCard);
		if (!card.parentStack.cards.Contains(card))
		{
			card.parentStack.addCard(card, false);
		}
		card.drop(null, true, 0f, animationPanel);
		updateCardsMoved();
	}

	/// <summary>
	/// Routes a drop by state: the discard and player-turn states decide where the card lands, and
	/// any other state sends it home. The drag stack is emptied afterwards on every path except
	/// onlyToParent.
	/// </summary>
	public void dropCard(PlayingCard card, bool onlyToParent = false)
	{
		if (onlyToParent)
		{
			dropCardToParent(card);
			return;
		}
		switch (state)
		{
		case State.DiscardingCrib:
			dropCardDiscardingCrib(card);
			break;
		case State.PlayingCardsPlayer:
			dropCardPlayerPlaying(card);
			break;
		default:
			dropCardToParent(card);
			break;
		}
		dragStack.removeAll();
		updateCardsMoved();
	}

	/// <summary>
	/// Above the play line the card joins the discard row; below it, the hand. A drop onto the
	/// stack the card already belongs to just snaps it back. dropCard then refreshes Next, which
	/// turns on only with exactly two cards chosen.
	/// </summary>
	private void dropCardDiscardingCrib(PlayingCard card)
	{
		if (isDroppingToPlayArea(card))
		{
			if (card.parentStack == playStackPlayer)
			{
				dropCardToParent(card);
			}
			else
			{
				playStackPlayer.addCard(card);
				card.drop(playStackPlayer, true, 0f, animationPanel);
				audioModel.Play(audioModel.placeCard);
			}
		}
		else if (card.parentStack == handStack)
		{
			dropCardToParent(card);
		}
		else
		{
			handStack.addCard(card);
			card.drop(handStack, true, 0f, animationPanel);
			audioModel.Play(audioModel.placeCard);
		}
	}

	/// <summary>
	/// Both play rows share one sequence of slots. The side that did not play gets a gap, and the
	/// card is forced to the next child index of the CPU row's card transform. Both rows get
	/// offsets for the played cards plus this one, since the count is read before the card is
	/// played: with two cards already played, both are laid out for three.
	/// </summary>
	private void updateSharedStackGaps(bool addGapToCPU, PlayingCard card)
	{
		if (addGapToCPU)
		{
			playStackCPU.addGap();
		}
		else
		{
			playStackPlayer.addGap();
		}
		card.forceParentIndex(playStackCPU.cardTransform.childCount);
		int offsetCount = game.playedCards.Count + 1;
		playStackCPU.forceStackOffsets(offsetCount);
		playStackPlayer.forceStackOffsets(offsetCount);
	}

	/// <summary>
	/// Removes all gaps and forced offsets. Used when played cards are turned over, at the first
	/// play of a hand and before counting.
	/// </summary>
	private void clearSharedStackGaps()
	{
		playStackCPU.clearGaps();
		playStackCPU.forceStackOffsets(0);
		playStackPlayer.clearGaps();
		playStackPlayer.forceStackOffsets(0);
	}

	/// <summary>
	/// A dragged card is played only if the solver allows it and it lands in the play area;
	/// otherwise it returns to the hand. The play steps match tapCardPlayingCard.
	/// </summary>
	private void dropCardPlayerPlaying(PlayingCard card)
	{
		if (!solver.canPlay(card) || !isDroppingToPlayArea(card))
		{
			dropCardToParent(card);
			return;
		}
		updateSharedStackGaps(true, card);
		moveCard(card, playStackPlayer);
		adjustStack(playStackCPU);
		playPlayerCard(card);
		if (game.score >= CribbageGameSession.MaxPegScore)
		{
			StartCoroutine(finishGame(false));
		}
		else
		{
			StartCoroutine(animateAdvanceTurnPlaying(true));
		}
	}

	/// <summary>
	/// Decides who plays after a card. A count of 31 ends the sequence at once. After the player's
	/// card, the CPU plays if it can; failing that, a Go for the CPU leaves the player the turn;
	/// failing that, the player scores last card and the sequence ends. After the CPU's card, the
	/// player plays if able, else the CPU plays again after a Go, else the sequence ends. An ended
	/// sequence is turned over and the other side leads; if neither can, the hand is counted.
	/// </summary>
	private IEnumerator animateAdvanceTurnPlaying(bool playerPlayedLast)
	{
		bool roundDone = false;
		if (game.playedCardValue >= 31)
		{
			roundDone = true;
			inputPause();
			yield return new WaitForSeconds(roundDoneDelay);
			// turnOverRoundCards resets the session's count to zero, so the lead checks below run
			// against a fresh sequence.
			yield return turnOverRoundCards();
		}
		else if (playerPlayedLast)
		{
			if (checkPlayableCards(cpuStack))
			{
				StartCoroutine(playCPUCard());
			}
			else if (checkPlayableCards(handStack))
			{
				// The player keeps the turn, so state and input stay as they are.
				cribbageTimerView.spawnGo(flopStack.getPosition(), false);
				audioModel.Play(audioModel.scoreGo);
				AudioModel.TriggerImpact(AudioModel.Impact.Light);
			}
			else
			{
				game.scoreLastCard(true, false);
				audioModel.Play(audioModel.scoreLastCard);
				AudioModel.TriggerImpact(AudioModel.Impact.Light);
				StartCoroutine(showPlayScoreCards(1));
				cribbageTimerView.setScoreWithPlayBonus(game.score, labelInfoSide.transform.position, new CribbageGameSession.PlayResult(CribbageGameSession.PlayScoreType.PlayLastCard));
				roundDone = true;
				if (game.score >= CribbageGameSession.MaxPegScore)
				{
					StartCoroutine(finishGame(false));
					yield break;
				}
			}
		}
		else if (checkPlayableCards(handStack))
		{
			beginPlayingCards();
		}
		else if (checkPlayableCards(cpuStack))
		{
			cribbageTimerView.spawnGo(flopStack.getPosition(), true);
			audioModel.Play(audioModel.scoreGo);
			AudioModel.TriggerImpact(AudioModel.Impact.Light);
			StartCoroutine(playCPUCard());
		}
		else
		{
			// Neither side can play after the CPU's card, so the sequence ends with no last-card
			// score.
			roundDone = true;
		}
		if (!roundDone)
		{
			yield break;
		}
		yield return new WaitForSeconds(roundDoneDelay);
		yield return turnOverRoundCards();
		bool handDone = false;
		if (playerPlayedLast)
		{
			if (checkPlayableCards(cpuStack))
			{
				StartCoroutine(playCPUCard());
			}
			else if (checkPlayableCards(handStack))
			{
				beginPlayingCards();
			}
			else
			{
				handDone = true;
			}
		}
		else if (checkPlayableCards(handStack))
		{
			beginPlayingCards();
		}
		else if (checkPlayableCards(cpuStack))
		{
			StartCoroutine(playCPUCard());
		}
		else
		{
			handDone = true;
		}
		if (handDone)
		{
			yield return new WaitForSeconds(handDoneDelay);
			StartCoroutine(beginCountingHand());
		}
		else
		{
			// A gap in both rows separates the new sequence from the turned-over cards.
			playStackCPU.addGap();
			playStackPlayer.addGap();
		}
	}

	/// <summary>
	/// Flips every card played in the current sequence face down where it lies, then empties the
	/// session's played list and resets the count to zero.
	/// </summary>
	private IEnumerator turnOverRoundCards()
	{
		clearSharedStackGaps();
		int count = game.playedCards.Count;
		for (int i = 0; i < count; i++)
		{
			PlayingCard playingCard = game.playedCards[i];
			playingCard.dropAndFlip(playingCard.parentStack);
			audioModel.PlayRandomPitch(audioModel.pickupCard);
			yield return new WaitForSeconds(playedCardFlipDelay);
		}
		game.playedCards.Clear();
		game.playedCardValue = 0;
	}

	/// <summary>
	/// True as soon as any card in the stack is playable by the solver; false for an empty stack.
	/// </summary>
	private bool checkPlayableCards(CardStack stack)
	{
		int count = stack.cards.Count;
		for (int i = 0; i < count; i++)
		{
			if (solver.canPlay(stack.cards[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Plays a card for either side through the solver, then scores each result it reports: 15, 31,
	/// pairs of 2, 3 or 4 cards, and runs of the reported length. Each result pegs the score and
	/// highlights the cards behind it, the last N played. The side label always shows the updated
	/// count.
	/// </summary>
	private void playPlayerCard(PlayingCard card)
	{
		bool scored = solver.playCard(card);
		if (scored)
		{
			int count = solver.playResults.Count;
			for (int i = 0; i < count; i++)
			{
				CribbageGameSession.PlayResult playResult = solver.playResults[i];
				switch (playResult.type)
				{
				case CribbageGameSession.PlayScoreType.Play15:
					game.score15(true, false);
					audioModel.Play(audioModel.score15);
					AudioModel.TriggerImpact(AudioModel.Impact.Light);
					// A 15 can involve every card in the sequence, so all played cards are
					// highlighted.
					StartCoroutine(showPlayScoreCards(game.playedCards.Count));
					break;
				case CribbageGameSession.PlayScoreType.Play31:
					game.score31(true, false);
					audioModel.Play(audioModel.score31);
					AudioModel.TriggerImpact(AudioModel.Impact.Light);
					// Only the card that reached 31 is highlighted.
					StartCoroutine(showPlayScoreCards(1));
					break;
				case CribbageGameSession.PlayScoreType.PlayPair:
					if (playResult.count == 4)
					{
						game.scoreQuad(true, false);
						audioModel.Play(audioModel.scoreQuad);
						AudioModel.TriggerImpact(AudioModel.Impact.Light);
						StartCoroutine(showPlayScoreCards(4));
					}
					else if (playResult.count == 3)
					{
						game.scoreTriple(true, false);
						audioModel.Play(audioModel.scoreTriple);
						AudioModel.TriggerImpact(AudioModel.Impact.Light);
						StartCoroutine(showPlayScoreCards(3));
					}
					else if (playResult.count == 2)
					{
						game.scorePair(true, false);
						audioModel.Play(audioModel.scorePair);
						AudioModel.TriggerImpact(AudioModel.Impact.Light);
						StartCoroutine(showPlayScoreCards(2));
					}
					break;
				case CribbageGameSession.PlayScoreType.PlayRun:
					game.scoreRun(true, false, playResult.count);
					audioModel.Play(audioModel.scoreRun, playResult.count);
					AudioModel.TriggerImpact(AudioModel.Impact.Light);
					StartCoroutine(showPlayScoreCards(playResult.count));
					break;
				}
				cribbageTimerView.setScoreWithPlayBonus(game.score, labelInfoSide.transform.position, playResult);
			}
		}
		labelInfoSide.text = Formatter.commaSep(game.playedCardValue);
	}

	/// <summary>
	/// After a short delay, highlights the last num played cards one at a time. The bound is
	/// rechecked on each step because turnOverRoundCards can clear the played list while this
	/// waits. With five cards played and num 3, indexes 2, 3 and 4 are shown.
	/// </summary>
	private IEnumerator showPlayScoreCards(int num)
	{
		yield return new WaitForSeconds(showPlayCardEffectDelay);
		int len = game.playedCards.Count;
		for (int i = len - num; i < len && i < game.playedCards.Count; i++)
		{
			PlayingCard playingCard = game.playedCards[i];
			playingCard.clearSelected();
			playingCard.setSecondaryHighlight(false);
			VisibleCards.instance.spawnCardScored(playingCard.getPosition());
			yield return new WaitForSeconds(showPlayCardEffectStepDelay);
		}
	}

	public void dragCard(PlayingCard card)
	{
		card.drag();
		shiftHandStack(card);
	}

	/// <summary>
	/// Reorders the hand while dragging: finds the hand slot nearest the dragged card by squared
	/// distance and swaps the card into it. Dragging the card at index 0 over slot 3 swaps cards 0
	/// and 3 and lays out the hand again. Cards from other stacks are left alone.
	/// </summary>
	private void shiftHandStack(PlayingCard card)
	{
		if (card == null)
		{
			return;
		}
		int closestIndex = 0;
		if (card.parentStack == handStack)
		{
			float closestDistance = float.MaxValue;
			Vector3 position = card.getPosition();
			int count = handStack.numCards();
			for (int i = 0; i < count; i++)
			{
				Vector3 pos = Vector3.zero;
				Vector3 rot = Vector3.zero;
				handStack.nthPosition(i, out pos, out rot);
				float sqrMagnitude = (position - pos).sqrMagnitude;
				if (closestDistance > sqrMagnitude)
				{
					closestDistance = sqrMagnitude;
					closestIndex = i;
				}
			}
			int currentIndex = handStack.cards.IndexOf(card);
			if (currentIndex != closestIndex)
			{
				Tools.Swap(handStack.cards, currentIndex, closestIndex);
				handStack.updateCards(0, true, card);
			}
		}
	}

	/// <summary>
	/// Tap entry point. Ignored without active input; otherwise it records the first input, hides
	/// the tip and dispatches by state, reporting the tap as unhandled in any other state.
	/// </summary>
	public bool tapCard(PlayingCard card)
	{
		if (!isInputActive())
		{
			return false;
		}
		firstInput = true;
		tipView.hide();
		switch (state)
		{
		case State.DiscardingCrib:
			return tapCardDiscardingCrib(card);
		case State.CountingHand:
		case State.CountingCrib:
			return tapCardCountingHand(card);
		case State.PlayingCardsPlayer:
			return tapCardPlayingCard(card);
		default:
			return false;
		}
	}

	/// <summary>
	/// Tap-to-play: a hand card the solver allows is played exactly like a dropped one. The game
	/// then ends at the peg maximum, or the turn advances.
	/// </summary>
	private bool tapCardPlayingCard(PlayingCard card)
	{
		if (card.parentStack != handStack)
		{
			return false;
		}
		if (!solver.canPlay(card))
		{
			return false;
		}
		updateSharedStackGaps(true, card);
		moveCard(card, playStackPlayer);
		adjustStack(playStackCPU);
		playPlayerCard(card);
		if (game.score >= CribbageGameSession.MaxPegScore)
		{
			StartCoroutine(finishGame(false));
		}
		else
		{
			StartCoroutine(animateAdvanceTurnPlaying(true));
		}
		return true;
	}

	/// <summary>
	/// Moves a card between the hand and the discard row. With two already chosen, tapping a third
	/// hand card sends the second chosen one back: with A and B chosen, tapping C leaves A and C.
	/// </summary>
	private bool tapCardDiscardingCrib(PlayingCard card)
	{
		if (card.parentStack == handStack)
		{
			if (playStackPlayer.numCards() < 2)
			{
				moveCard(card, playStackPlayer);
			}
			else
			{
				moveCard(playStackPlayer.cards[1], handStack);
				moveCard(card, playStackPlayer);
			}
		}
		else if (card.parentStack == playStackPlayer)
		{
			moveCard(card, handStack);
		}
		updateCardsMoved();
		return true;
	}

	/// <summary>
	/// Toggles selection of a hand or flop card, re-dropping it in place first. After each tap the
	/// solver checks the selected set; if it scores, input pauses while scoreCribResults scores it
	/// and switches its cards to the scored highlight.
	/// </summary>
	private bool tapCardCountingHand(PlayingCard card)
	{
		if (card.parentStack != handStack && card.parentStack != flopStack)
		{
			return false;
		}
		bool wasSelected = card.selected;
		card.drop(card.parentStack, true, 0f, null, false, false);
		if (wasSelected)
		{
			card.clearSelected();
		}
		else
		{
			card.setSelected();
		}
		solver.checkSelectedSet(handStack);
		if (solver.cribResults.Count > 0)
		{
			inputPause();
			StartCoroutine(scoreCribResults());
		}
		return true;
	}

	/// <summary>
	/// Only the states where the player acts allow dragging; dealing, the CPU turn and muggins
	/// refuse it.
	/// </summary>
	public bool dragAllowed()
	{
		switch (state)
		{
		case State.DiscardingCrib:
		case State.PlayingCardsPlayer:
		case State.CountingHand:
		case State.CountingCrib:
			return true;
		default:
			return false;
		}
	}

	public bool isDraggingCard()
	{
		bool result = dragStack.numCards() > 0;
		return result;
	}

	/// <summary>
	/// The first card of the drag stack, or null when nothing is being dragged.
	/// </summary>
	public PlayingCard getDragCard()
	{
		if (dragStack.numCards() > 0)
		{
			return dragStack.cards[0];
		}
		return null;
	}

	/// <summary>
	/// Moves a card between stacks and lays out the target stack, turning the moved card to faceUp
	/// if needed. Batch moves pass playSound false and play their own sound.
	/// </summary>
	private void moveCard(PlayingCard cardToMove, CardStack stack, bool faceUp = true, bool playSound = true)
	{
		cardToMove.parentStack.removeCard(cardToMove);
		stack.addCard(cardToMove);
		if (playSound)
		{
			audioModel.Play(audioModel.placeCard);
		}
		adjustStack(stack, cardToMove, faceUp);
	}

	/// <summary>
	/// Re-drops every card that is not already settling into this stack and leaves cards mid-drop
	/// alone. The moved card is lifted to the animation panel and flipped on the way when its face
	/// differs from faceUp; the others are dropped in place.
	/// </summary>
	private void adjustStack(CardStack stack, PlayingCard cardToMove = null, bool faceUp = true)
	{
		int count = stack.numCards();
		for (int i = 0; i < count; i++)
		{
			PlayingCard playingCard = stack.cards[i];
			if (playingCard.state != PlayingCard.CardState.DroppingToStack || playingCard.parentStack != stack)
			{
				Transform newParent = playingCard == cardToMove ? animationPanel : null;
				playingCard.pickup(newParent);
				if (playingCard == cardToMove && playingCard.faceUp != faceUp)
				{
					playingCard.dropAndFlip(stack, 0f, faceUp);
				}
				else
				{
					playingCard.drop(stack, true, 0f, null, false, false);
				}
			}
		}
	}

	private void updateCardsMoved()
	{
		if (state == State.DiscardingCrib)
		{
			updateCardsMovedDiscardingCrib();
		}
	}

	/// <summary>
	/// Next is enabled only with exactly two cards in the discard row; one or three keep it off.
	/// </summary>
	private void updateCardsMovedDiscardingCrib()
	{
		if (playStackPlayer.numCards() == 2)
		{
			enableNextBtn(true);
		}
		else
		{
			enableNextBtn(false);
		}
	}

	/// <summary>
	/// Next button handler, ignored without active input. Other states do nothing.
	/// </summary>
	public void requestNext()
	{
		if (!isInputActive())
		{
			return;
		}
		switch (state)
		{
		case State.DiscardingCrib:
			StartCoroutine(requestNextDiscardingCrib());
			break;
		case State.CountingHand:
		case State.CountingCrib:
			requestNextCountingCrib();
			break;
		case State.MugginsHand:
		case State.MugginsCrib:
			requestNextMuggins();
			break;
		}
	}

	/// <summary>
	/// Confirms the two discards. Without CPU cards they go face down to doneStack and counting
	/// starts at once. Otherwise they join cpuStack face up to form the crib, and play begins with
	/// the count reset. Either way the flop card is turned up first. The second card moves before
	/// the first so index 0 is still valid.
	/// </summary>
	private IEnumerator requestNextDiscardingCrib()
	{
		if (playStackPlayer.numCards() == 2)
		{
			inputPause();
			enableNextBtn(false);
			if (cpuStack.numCards() <= 0)
			{
				moveCard(playStackPlayer.cards[1], doneStack, false);
				yield return new WaitForSeconds(drawCardDelay);
				moveCard(playStackPlayer.cards[0], doneStack, false);
				yield return new WaitForSeconds(drawCardDelay);
				PlayingCard flop = flopStack.topCard(false, false);
				flop.showFace();
				audioModel.PlayRandomPitch(audioModel.pickupCard);
				yield return new WaitForSeconds(drawCardDelay);
				StartCoroutine(beginCountingHand());
			}
			else
			{
				moveCard(playStackPlayer.cards[1], cpuStack);
				yield return new WaitForSeconds(drawCardDelay);
				moveCard(playStackPlayer.cards[0], cpuStack);
				yield return new WaitForSeconds(drawCardDelay);
				PlayingCard flop = flopStack.topCard(false, false);
				flop.showFace();
				audioModel.PlayRandomPitch(audioModel.pickupCard);
				yield return new WaitForSeconds(drawCardDelay);
				beginPlayingCards(true);
			}
		}
	}

	/// <summary>
	/// Gives the turn to the player. resetScore is passed only at the start of play, clearing the
	/// played cards, the count and the gaps left from the previous hand.
	/// </summary>
	private void beginPlayingCards(bool resetScore = false)
	{
		if (resetScore)
		{
			game.playedCards.Clear();
			game.playedCardValue = 0;
			clearSharedStackGaps();
		}
		setState(State.PlayingCardsPlayer);
		phaseTracker.setPhase(CribbagePhaseTracker.Phase.Playing);
		showTurnIndicators();
		inputStart();
	}

	/// <summary>
	/// While time flows, advances the base timer and the hint animation. The space key pauses the
	/// editor through Debug.Break.
	/// </summary>
	private void Update()
	{
		if (!firstInput)
		{
			timeBuffer = Time.deltaTime * 2f;
		}
		if (timeFlowing)
		{
			updateTimer();
			updateState();
		}
		if (Input.GetKeyDown("space"))
		{
			Debug.Break();
		}
	}

	public void hideHelp(bool animated)
	{
		if (!(helpView == null))
		{
			helpView.hideInstructions();
		}
	}

	/// <summary>
	/// Opens the instructions when input is active or forced. Unless the end-game dialog is already
	/// up, it first calls requestEndGame, which pauses input and the timer. Each opening increments
	/// the FTUE_seen_Cribbage counter that getGameParameters reads.
	/// </summary>
	public void viewHelp(bool forced = false)
	{
		if (!(helpView == null) && (isInputActive() || forced))
		{
			if (!endGameDialog.gameObject.activeInHierarchy)
			{
				requestEndGame();
			}
			LoadingScreenView.Hide();
			int seenCount = PlayerPrefs.GetInt("FTUE_seen_Cribbage", 0);
			PlayerPrefs.SetInt("FTUE_seen_Cribbage", seenCount + 1);
			showInstructions = false;
			helpView.showInstructions(this);
		}
	}

	public void goBack()
	{
		TransitionView.LoadScene(false, AppModel.HomeScene);
	}

	/// <summary>
	/// Keeps the Next button's interactivity and the tint of its label and icon in step.
	/// </summary>
	private void enableNextBtn(bool en)
	{
		nextBtn.interactable = en;
		Color color = (en ? nextBtnColorOn : nextBtnColorOff);
		nextBtnLabel.color = color;
		nextBtnIcon.color = color;
	}

	/// <summary>
	/// Undo while counting restores the totals from the countStart snapshot, restarts that counting
	/// step and clears the selections, including the flop card's.
	/// </summary>
	public void requestUndo()
	{
		if (!isInputActive())
		{
			return;
		}
		bool clearSelection = false;
		switch (state)
		{
		// The crib goes back to cpuStack first, because beginCountingCrib sends whatever is in
		// handStack to doneStack and then takes the crib from cpuStack.
		case State.CountingCrib:
		case State.MugginsCrib:
		{
			// undoScore gets the captured score; the base and hand totals are written back
			// directly.
			game.undoScore(countStart.x);
			game.scoreBase = countStart.y;
			game.scoreHands = countStart.z;
			int count = handStack.cards.Count;
			for (int i = count - 1; i >= 0; i--)
			{
				moveCard(handStack.cards[i], cpuStack, false);
			}
			StartCoroutine(beginCountingCrib());
			clearSelection = true;
			break;
		}
		case State.CountingHand:
		case State.MugginsHand:
			game.undoScore(countStart.x);
			game.scoreBase = countStart.y;
			game.scoreHands = countStart.z;
			StartCoroutine(beginCountingHand());
			clearSelection = true;
			break;
		// Undo during discard gives up the round: the next round is dealt, or the game ends if the
		// draw pile is empty or the final round (stageMax) is reached. Cards already picked go back
		// to the hand first, so they are discarded with it rather than left in the play row.
		case State.DiscardingCrib:
			inputPause();
			for (int i = playStackPlayer.numCards() - 1; i >= 0; i--)
			{
				moveCard(playStackPlayer.cards[i], handStack, true, false);
			}
			if (drawStack.numCards() > 0 && game.stage < game.stageMax)
			{
				StartCoroutine(finishRound());
			}
			else
			{
				StartCoroutine(finishGame(true));
			}
			break;
		}
		if (clearSelection)
		{
			int handCount = handStack.numCards();
			for (int i = 0; i < handCount; i++)
			{
				handStack.cards[i].clearSelected();
			}
			flopStack.cards[0].clearSelected();
		}
	}

	/// <summary>
	/// Shows the end-game confirmation with input and the timer paused; ignored without active
	/// input.
	/// </summary>
	public void requestEndGame()
	{
		if (!isInputActive())
		{
			return;
		}
		inputPause();
		timerPause();
		audioModel.Play(audioModel.endgameShow);
		endGameDialog.gameObject.SetActive(true);
		endGameDialog.show(true);
	}

	public void cancelEndGame()
	{
		inputStart();
		timerStart();
		audioModel.Play(audioModel.endgameHide);
		endGameDialog.hide(true);
	}

	/// <summary>
	/// timeout and finishGame end here. The gameDone check lets the summary appear only once, even
	/// if two end paths overlap.
	/// </summary>
	public void confirmEndGame(int reasonCode)
	{
		if (endGameDialog.gameObject.activeSelf)
		{
			endGameDialog.hide(true);
		}
		inputPause();
		timerPause();
		if (!gameDone)
		{
			gameDone = true;
			showGameSummary(reasonCode);
		}
	}

	/// <summary>
	/// Inspector button that logs, then deletes, the stored all-time and daily top scores.
	/// </summary>
	[Button]
	private void clearHighScore()
	{
		int topScore = PlayerPrefs.GetInt("CRIBBAGE_71_TopScore", 0);
		int todayScore = PlayerPrefs.GetInt("CRIBBAGE_71_TopScoreToday");
		Debug.LogFormat("Deleting High score {0} and Today {1}", topScore, todayScore);
		PlayerPrefs.DeleteKey("CRIBBAGE_71_TopScore");
		PlayerPrefs.DeleteKey("CRIBBAGE_71_TopScoreToday");
		PlayerPrefs.DeleteKey("CRIBBAGE_71_TopScoreTodayDay");
		PlayerPrefs.DeleteKey("CRIBBAGE_71_TopScoreTodayYear");
	}

	/// <summary>
	/// Saves the rounded score as the all-time top if it is higher, and returns the all-time top.
	/// The daily top is read only when both the stored day of year and the stored year match now;
	/// otherwise it starts at 0, so a stored day 45 against a current day 46 resets it. A new daily
	/// top is saved with today's day and year.
	/// </summary>
	private int recordHiScore()
	{
		int topScore = PlayerPrefs.GetInt("CRIBBAGE_71_TopScore", 0);
		int score = Mathf.RoundToInt(game.score);
		if (topScore < score)
		{
			topScore = score;
			PlayerPrefs.SetInt("CRIBBAGE_71_TopScore", score);
		}
		DateTime now = DateTime.Now;
		int savedDay = PlayerPrefs.GetInt("CRIBBAGE_71_TopScoreTodayDay", -1);
		int savedYear = PlayerPrefs.GetInt("CRIBBAGE_71_TopScoreTodayYear", -1);
		if (now.DayOfYear != savedDay || now.Year != savedYear)
		{
			topScoreToday = 0;
		}
		else
		{
			topScoreToday = PlayerPrefs.GetInt("CRIBBAGE_71_TopScoreToday");
		}
		if (topScoreToday < score)
		{
			topScoreToday = score;
			PlayerPrefs.SetInt("CRIBBAGE_71_TopScoreToday", topScoreToday);
			PlayerPrefs.SetInt("CRIBBAGE_71_TopScoreTodayDay", now.DayOfYear);
			PlayerPrefs.SetInt("CRIBBAGE_71_TopScoreTodayYear", now.Year);
		}
		return topScore;
	}

	/// <summary>
	/// Applies the base multiplier and the time bonus to the final score, maps the reason code to a
	/// sound and a summary reason, records high scores, shows the animated summary and sends an
	/// analytics event.
	/// </summary>
	private void showGameSummary(int reasonCode)
	{
		game.multiplyBaseScore();
		cribbageTimerView.setScore(game.score, false, timerView.tm_timer.transform.position);
		int cardCount = doneStack.numCards();
		// Under the current time-bonus rule, a completed game counts as all 52 cards used,
		// whatever actually reached doneStack.
		if (!game.useLegacyTimeBonus && reasonCode == 3)
		{
			cardCount = 52;
		}
		game.scoreBonusTime(cardCount, timeNow, timeMax);
		cribbageTimerView.setScore(game.score, true, timerView.tm_timer.transform.position);
		gameDone = true;
		ScoreSummaryView.EndGameReason reason;
		// Code 0 comes from timeout, 1 from strikeout, and 3 and 4 from finishGame. Code 4 has its
		// own sound but is reported as NoMoves.
		switch (reasonCode)
		{
		case 0:
			audioModel.Play(audioModel.gameDoneTimeout);
			reason = ScoreSummaryView.EndGameReason.Timeout;
			break;
		case 1:
			audioModel.Play(audioModel.gameDoneNoMoves);
			reason = ScoreSummaryView.EndGameReason.NoMoves;
			break;
		case 2:
			audioModel.Play(audioModel.gameDoneManual);
			reason = ScoreSummaryView.EndGameReason.Manual;
			break;
		case 3:
			audioModel.Play(audioModel.gameDoneComplete);
			reason = ScoreSummaryView.EndGameReason.Complete;
			break;
		case 4:
			audioModel.Play(audioModel.gameDoneOutOfCards);
			reason = ScoreSummaryView.EndGameReason.NoMoves;
			break;
		default:
			audioModel.Play(audioModel.gameDoneManual);
			reason = ScoreSummaryView.EndGameReason.Unknown;
			break;
		}
		audioModel.PauseMusic(true);
		int topScore = recordHiScore();
		scoreSummaryView.gameObject.SetActive(true);
		scoreSummaryView.showAnimated(this, reason, game, Mathf.RoundToInt(game.score), Mathf.RoundToInt(game.scoreFromTime), topScore, topScoreToday);
		// The entry fee comes from the last match info: cash for a cash match, points otherwise.
		// It is multiplied by 100 and truncated, so 1.5 becomes 150.
		bool isCash = false;
		float entryFee = 0f;
		if (TetherSkillzDelegateCommon.lastMatchInfo != null)
		{
			if (TetherSkillzDelegateCommon.lastMatchInfo.IsCash.HasValue)
			{
				isCash = TetherSkillzDelegateCommon.lastMatchInfo.IsCash.Value;
			}
			if (isCash)
			{
				if (TetherSkillzDelegateCommon.lastMatchInfo.EntryCash.HasValue)
				{
					entryFee = 100f * TetherSkillzDelegateCommon.lastMatchInfo.EntryCash.Value;
				}
			}
			else if (TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints.HasValue)
			{
				entryFee = 100f * TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints.Value;
			}
		}
		Dictionary<string, object> props = new Dictionary<string, object>();
		props.Add("multiplayer", game.multiplayer ? 1 : 0);
		props.Add("score", Mathf.RoundToInt(game.score));
		props.Add("reason", reason.ToString());
		props.Add("isCash", isCash);
		props.Add("entryFee", ((int)entryFee).ToString());
		Analytics.track("game Done Cribbage", props);
	}

	/// <summary>
	/// Leaves the game: stops every coroutine and the music, and stores the session as the active
	/// one for both session types. In a multiplayer match it then reports the rounded score behind
	/// the transition blocker; otherwise it loads the home scene.
	/// </summary>
	public void saveGame()
	{
		StopAllCoroutines();
		audioModel.StopMusic(false);
		GameSession.ActiveGame = CribbageGameSession.ActiveGame = game;
		if (MultiplayerModel.IsMatchInProgress())
		{
			TransitionView.ShowBlocker(transitionColor, delegate
			{
				audioModel.StopTrailingSounds();
				MultiplayerModel.ReportScore(Mathf.RoundToInt(game.score));
			}, true);
		}
		else
		{
			audioModel.StopTrailingSounds();
			TransitionView.LoadScene(true, AppModel.HomeScene, transitionColor);
		}
	}

	/// <summary>
	/// Stopping coroutines first keeps animations from the old game from acting on cards that are
	/// being reset.
	/// </summary>
	public void startNewGame()
	{
		StopAllCoroutines();
		shuffleAndDeal();
	}

	/// <summary>
	/// Records whether a multiplayer match is running. When the match supplies rules, each rule is
	/// passed to addParams, read with -1 as the default. The round time is then applied to the
	/// timer, and instructions are flagged for a player whose FTUE counter is still zero.
	/// </summary>
	private void getGameParameters()
	{
		game.multiplayer = MultiplayerModel.IsMatchInProgress();
		if (MultiplayerModel.IsMatchInProgress())
		{
			Dictionary<string, string> matchRules = MultiplayerModel.GetMatchRules();
			if (matchRules != null)
			{
				float roundTime = Tools.getFloat("RoundTime", matchRules, -1f);
				float score15 = Tools.getFloat("Score15", matchRules, -1f);
				float score31 = Tools.getFloat("Score31", matchRules, -1f);
				float scoreLastCard = Tools.getFloat("ScoreLastCard", matchRules, -1f);
				float scoreRun = Tools.getFloat("ScoreRun", matchRules, -1f);
				float scorePair = Tools.getFloat("ScorePair", matchRules, -1f);
				float scoreTriple = Tools.getFloat("ScoreTriple", matchRules, -1f);
				float scoreQuad = Tools.getFloat("ScoreQuad", matchRules, -1f);
				float scoreFlush = Tools.getFloat("ScoreFlush", matchRules, -1f);
				float scoreNibs = Tools.getFloat("ScoreNibs", matchRules, -1f);
				float scoreNobs = Tools.getFloat("ScoreNobs", matchRules, -1f);
				float scoreTimeRemain = Tools.getFloat("ScoreTimeRemain", matchRules, -1f);
				int useLegacy = Tools.getInt("UseLegacyTimeBonus", matchRules, -1);
				game.addParams(roundTime, score15, score31, scoreLastCard, scoreRun, scorePair, scoreTriple, scoreQuad, scoreFlush, scoreNibs, scoreNobs, scoreTimeRemain, useLegacy);
			}
		}
		setRoundTime(game.roundTime);
		int seenCount = PlayerPrefs.GetInt("FTUE_seen_Cribbage", 0);
		showInstructions = seenCount <= 0;
	}
}
