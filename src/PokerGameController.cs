/*
 * Runs a timed poker solitaire round in Unity. Every card is spawned into a deal stack and dealt
 * face down to a draw stack, and each stage fills the shared stacks and the play stacks from it.
 * The player moves play cards one at a time, by tap or drag, onto table stacks that take at most
 * two cards. Once the play stacks are empty, shared cards are revealed and the play stacks
 * refilled until the session reports the stage done. Scoring then judges each table stack together
 * with the shared cards through the solver, throws the cards to the done stack, and either starts
 * the next stage or shows a summary that also stores best hands and high scores in PlayerPrefs.
 * Input and timer are paused around every animated step, and one move can be undone until a stage
 * is scored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PokerGameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate, IGameControllerDelegate
{
	/// <summary>
	/// Set in Awake to the most recently awakened controller; nothing here clears it.
	/// </summary>
	public static PokerGameController instance;

	[Header("Dialogs & Dependencies")]
	public InstructionsView helpView;
	public PokerScoreSummaryView scoreSummaryView;
	public AlertDialog endGameDialog;
	public AlertDialog pauseGameDialog;

	/// <summary>
	/// Shared session object: reused from PokerGameSession.ActiveGame when one exists, and written
	/// back there by saveGame.
	/// </summary>
	public PokerGameSession game;
	/// <summary>
	/// Created in Awake and bound to the shared stacks. scoreStage asks it for each table stack's
	/// best hand and for the optimal hand over all played cards.
	/// </summary>
	private PokerSolitaireSolver solver;

	public PokerTimerView pokerTimerView;
	public PokerAudioModel audioModel;
	public AudioPanel audioPanel;
	public PokerPregameTipView tipView;

	/// <summary>
	/// Only one level of undo exists: lastAction records whether the most recent player move can
	/// still be reversed.
	/// </summary>
	private enum UndoAction
	{
		None,
		MoveCard
	}

	private UndoAction lastAction = UndoAction.None;
	/// <summary>
	/// Session score captured just before the last move; undoLastAction restores it through
	/// game.undoScore.
	/// </summary>
	private float undoScore = 0f;

	/// <summary>
	/// The card moved last; undoMoveCard drops it back onto undoMoveFrom, the stack it left.
	/// </summary>
	private PlayingCard undoCard;
	private CardStack undoMoveFrom;

	public Button undoBtn;
	/// <summary>
	/// Counts set by undoTrackDrawCards when a move emptied the play stacks. On undo,
	/// undoCardsDrawn play stacks return their top card to the draw stack, and undoCardsFlopped
	/// face-up shared cards are turned back down.
	/// </summary>
	public int undoCardsDrawn = 0;
	public int undoCardsFlopped = 0;
	public Transform inPlayPanel;
	/// <summary>
	/// Card size worked out by computeCardSize; prepareVisibleCard scales each spawned card to it.
	/// </summary>
	public float cardW, cardH;

	/// <summary>
	/// The rect of this area, scaled by stackWidthPct and stackHeightPct, is split into
	/// fitCardHCount by fitCardVCount card cells.
	/// </summary>
	[Header("Card area to fill")]
	public RectTransform cardFillSpace;

	/// <summary>
	/// When set, the reveal at cardsThisStage 2 flips three shared cards, later reveals flip one
	/// each until cardsThisStage reaches 8, and then none; when clear, two are flipped at 2 and one
	/// after that.
	/// </summary>
	[Header("Flop Size")]
	public bool useThreeCardFlop;
	
	public CardDeck deck;
	/// <summary>
	/// Cards go from dealStack to drawStack, then to the shared and play stacks, then to the table
	/// stacks and finally to doneStack; shared cards also go straight to doneStack when a stage
	/// begins. dragStack holds the card being dragged, and tableStackViews and playStackViews match
	/// tableStacks and playStacks by index.
	/// </summary>
	[Header("Stacks")]
	public CardStack drawStack;
	public CardStack[] playStacks;
	public CardStack[] sharedStacks;
	public CardStack dealStack;
	public CardStack doneStack;
	public CardStack dragStack;
	public PokerStackView[] tableStackViews;
	public PokerStackView[] playStackViews;
	public CardStack[] tableStacks;
	public Text drawStackRemain;

	/// <summary>
	/// Shows the solver's optimal hand during scoring: it fades in to optimalHandAlpha in the
	/// default color, turns to the hit or missed color, and after optimalHandDelay fades out over
	/// optimalHandFadeTime.
	/// </summary>
	[Header("Optimal Hand display")]
	public GameObject optimalHandParent;
	public GameObject optimalHandHitParent;
	public Text optimalHandTitle;
	public Text optimalHandText;
	public Color optimalHandColorDefault;
	public Color optimalHandColorHit;
	public Color optimalHandColorMissed;
	public float optimalHandAlpha = 0.5f;
	public float optimalHandFadeTime = 0.5f;
	public float optimalHandDelay = 2f;

	/// <summary>
	/// Set while a card is being dragged; LateUpdate then refreshes the hover hints every frame.
	/// </summary>
	private bool showStackHint;

	/// <summary>
	/// Starts true, but getGameParameters, run in Start, replaces it from the FTUE counter in
	/// PlayerPrefs.
	/// </summary>
	private bool showInstructions = true;
	/// <summary>
	/// Set once the first deal moves cards to the draw stack. The help screens use it to choose
	/// between dealing now and fading the cards back in.
	/// </summary>
	private bool cardsDealt = false;
	private bool gameDone = false;
	/// <summary>
	/// True while a stage is being scored. Timeouts are ignored, and hover hints and tap arrows are
	/// not shown.
	/// </summary>
	private bool scoringStage = false;
	/// <summary>
	/// Stays false until the player's first pickup or tap; until then Update keeps resetting
	/// timeBuffer.
	/// </summary>
	private bool firstInput = false;

	/// <summary>
	/// Delays in seconds: per card when dealing or filling play stacks, per shared card, between
	/// cards thrown to the done stack, and before the summary after a timeout.
	/// </summary>
	[Header("Card Animations")]
	public float postDrawDelay = 0.25f;
	public float drawCardDelay = 0.05f;
	public float drawSharedCardDelay = 0.25f;
	public float throwCardDelay = 0.1f;

	public float gameEndDelay = 2f;

	/// <summary>
	/// A hand's rank index divided by handRankMax, clamped to 0..1, picks a point in each range, so
	/// stronger hands shift and linger longer. With the defaults, rank 3 gives 3/7 ≈ 0.43 and a
	/// shift time of 0.8 + 0.2 × 0.43 ≈ 0.89 s.
	/// </summary>
	[Header("Hand based delays")]
	public float handRankMax = 7f;
	public Vector2 scoreStackCardShiftRange = new Vector2(0.8f, 1f);
	public Vector2 scoreStackDelayRange = new Vector2(0.6f, 0.9f);
	public Vector2 scoreStackhighlightWaitRange = new Vector2(0.4f, 0.7f);

	// bonus stuff
	private int topScoreToday = 0;
	/// <summary>
	/// Best hand of the current game, judged by rounded stack score. resetGame clears it, and
	/// recordBestHands compares it with the stored daily and all-time records.
	/// </summary>
	private int bestHandScoreGame = 0;
	private int bestHandSizeGame = 0;

	private int bestHandScoreToday = 0;
	private int bestHandSizeToday = 0;

	private int bestHandScoreAlltime = 0;
	private int bestHandSizeAlltime = 0;

	private PokerGameSession.HandType bestHandTypeGame = PokerGameSession.HandType.HighCard;
	private PokerGameSession.HandType bestHandTypeToday = PokerGameSession.HandType.HighCard;
	private PokerGameSession.HandType bestHandTypeAlltime = PokerGameSession.HandType.HighCard;

	/// <summary>
	/// Best hands as lists of at most five cards, with the kicker added when the scored hand had
	/// fewer than five.
	/// </summary>
	private List<Card> bestHandGame = new List<Card>(5);
	private List<Card> bestHandToday = new List<Card>(5);
	private List<Card> bestHandAlltime = new List<Card>(5);

	/// <summary>
	/// Reused buffers: the solver's best hand for the current stack, its optimal hand, and every
	/// card on the table stacks.
	/// </summary>
	private List<Card> bestHandCards;
	private List<Card> optimalHandCards;
	private List<Card> playedHandCards;


	/// <summary>
	/// Colors passed to each spawned card for its default, immobile and highlighted looks.
	/// </summary>
	[Header("Card Colors")]
	public Color cardColorDefault = new Color(1f,1f,1f);
	public Color cardColorHighlight = new Color(1f, 1f, 0.95f);
	public Color cardColorImmobile = new Color(0.9f, 0.95f, 1f);

	/// <summary>
	/// Share of the fill area used for cards, and how many cards across and down it must hold.
	/// </summary>
	public float stackWidthPct = 95f;
	public float stackHeightPct = 95f;
	public float fitCardHCount = 6f;
	public float fitCardVCount = 10f;

	/// <summary>
	/// Set while a stage is scored and exposed through isPauseInputActive; any inputStart clears
	/// it.
	/// </summary>
	private bool allowPauseOnly = false;

	/// <summary>
	/// Reuses or creates the active session, resets its parameters, loads audio settings and builds
	/// the solver before any card exists. prepareView shuffles the deck and resets the timer, so
	/// Start can deal right away.
	/// </summary>
	private void Awake()
	{
		instance = this;
		Input.multiTouchEnabled = false;

		audioModel.ResumeListener();

		if (PokerGameSession.ActiveGame == null)
		{
			PokerGameSession.ActiveGame = new PokerGameSession();
		}
		game = PokerGameSession.ActiveGame;
		game.setDefaultParams();
		AudioModel.loadSettings();
		audioPanel.init(null);

		solver = new PokerSolitaireSolver();
		solver.setupStacks(sharedStacks);

		bestHandCards = new List<Card>(5);
		optimalHandCards = new List<Card>(5);
		playedHandCards = new List<Card>(8);

		Analytics.track("game Start", "mode", "Poker");

		prepareView();
		TransitionView.HideBlocker();
	}

	/// <summary>
	/// Game parameters come first because they set the round time and whether instructions show,
	/// and the card size must be known before spawnCards scales the cards. On first play the help
	/// screen opens and dealing waits for instructionsDone; otherwise input stays paused and the
	/// deal starts after one second.
	/// </summary>
	private void Start()
	{
		pokerTimerView.warmup();
		getGameParameters();
		computeCardSize();
		spawnCards();
		if (showInstructions)
		{
			Debug.Log("Showing FTUE instructions");
			viewHelp(true);
		}
		else
		{
			hideHelp(false);
			inputPause();
			StartCoroutine(delayedDeal(1f));
		}
	}

	/// <summary>
	/// Fits one card into a cell of the fill area and keeps the card's aspect by shrinking
	/// whichever side is too large. For example, a 600×1000 area at 95% gives 570×950 and cells of
	/// 95×95; with an aspect of 0.7, the height needed for that width is 95/0.7 ≈ 136, which is
	/// over 95, so the width drops to 66.5 and the height stays 95.
	/// </summary>
	private void computeCardSize()
	{
		Rect cardSpace = cardFillSpace.rect;
		float w = Mathf.Clamp01(stackWidthPct / 100f) * cardSpace.width;
		float h = Mathf.Clamp01(stackHeightPct / 100f) * cardSpace.height;

		cardW = w / fitCardHCount;
		cardH = h / fitCardVCount;
		float aspect = VisibleCards.DefaultAspect;
		float calcW = cardW / aspect;
		if (calcW > cardH)
		{
			cardW = cardH * aspect;
		}
		else
		{
			cardH = calcW;
		}
		Vector2 cardSize = new Vector2(cardW, cardH);

		// Height for a table stack: its anchor span as a share of the fill height plus its offset
		// difference. It is taken from the first table stack and applied to every table and play
		// stack.
		RectTransform pstack = (RectTransform)tableStacks[0].mTransform;
		Rect stackSpace = cardSpace;
		stackSpace.height = (pstack.anchorMax.y - pstack.anchorMin.y) * stackSpace.height;
		stackSpace.height += (pstack.offsetMax.y - pstack.offsetMin.y);

		// Each card in a table stack sits 55% of a card height below the one before it.
		Vector3 fanOffset = new Vector3(0f, -cardSize.y * 0.55f, 0f);
		foreach (CardStack stack in tableStacks)
		{
			stack.baseOffsetV = fanOffset;
			stack.updateCardSize(cardSize, stackSpace);
		}
		foreach (CardStack stack in playStacks)
		{
			stack.updateCardSize(cardSize, stackSpace);
		}
		foreach (CardStack stack in sharedStacks)
		{
			stack.updateCardSize(cardSize);
		}
		drawStack.updateCardSize(cardSize);
		doneStack.updateCardSize(cardSize);

		// The deal and drag stacks are sized to exactly one card, centred on their anchors.
		RectTransform t = (RectTransform)dealStack.mTransform;
		t.offsetMax = cardSize * 0.5f;
		t.offsetMin = -t.offsetMax;

		RectTransform d = (RectTransform)dragStack.mTransform;
		d.offsetMax = t.offsetMax;
		d.offsetMin = t.offsetMin;
	}

	/// <summary>
	/// Puts the view in a fresh state with no cards dealt: shuffled deck, hidden optimal-hand and
	/// help panels, zero score and a full round time.
	/// </summary>
	private void prepareView()
	{
		prepareDeck();

		optimalHandParent.Deactivate();
		optimalHandHitParent.Deactivate();
		helpView.gameObject.Deactivate();
		pokerTimerView.setScore(0);

		setRoundTime(game.roundTime);

		timerReset();
	}

	/// <summary>
	/// During scoring the timeout is ignored here; moveCard checks timeNow after scoreStage and
	/// ends the game itself. Otherwise the game ends with reason 0 after gameEndDelay, going
	/// through confirmEndGame so the summary is shown only once.
	/// </summary>
	protected override void timeout()
	{
		if (scoringStage)
		{
			return;
		}
		inputPause();
		timerPause();
		audioModel.Play(audioModel.outOfTime);
		pokerTimerView.spawnTimesUp();
		StartCoroutine(Anims.delay(gameEndDelay,
			() => {
				confirmEndGame(0);
			}));
	}

	/// <summary>
	/// Does nothing once the game is over or while an ad is showing. When the AppModel mode flag
	/// tested here is set, the pause dialog opens unless the summary or help view is already
	/// showing.
	/// </summary>
	protected override void appPaused() 
	{
		if (gameDone || Ads.Instance.adVisible)
			return;

		base.appPaused();
		if (AppModel.SkillzEnabled && !scoreSummaryView.gameObject.activeInHierarchy
			&& !helpView.gameObject.activeInHierarchy)
		{
			pauseGameDialog.gameObject.SetActive(true);
			pauseGameDialog.show(false);
		}
		audioModel.PauseMusic();
	}

	/// <summary>
	/// While help is open, resuming is left to instructionsDone. Under the same AppModel flag as
	/// appPaused, the base class's resume-on-foreground flags for time and input are cleared before
	/// base.appResumed runs.
	/// </summary>
	protected override void appResumed() 
	{
		if (helpView.gameObject.activeInHierarchy)
		{
			return;
		}
		if (AppModel.SkillzEnabled)
		{
			timeResumeOnForeground = false;
			inputResumeOnForeground = false;
		}
		base.appResumed();
		audioModel.ResumeMusic();
	}

	/// <summary>
	/// Ignored unless input is active, so it cannot pause during deals, moves or dialogs that
	/// already paused input.
	/// </summary>
	public void pauseGame()
	{
		if (!isInputActive())
		{
			return;
		}
		inputPause();
		timerPause();
		audioModel.PauseMusic();
		pauseGameDialog.gameObject.SetActive(true);
		pauseGameDialog.show();
	}

	/// <summary>
	/// Resumes timer, input and music, and also hides the end-game dialog without animation if it
	/// was open underneath.
	/// </summary>
	public void unpauseGame()
	{
		inputStart();
		timerStart();
		audioModel.ResumeMusic();

		if (endGameDialog.gameObject.activeInHierarchy)
		{
			endGameDialog.hide(false);
		}
		pauseGameDialog.hide();
	}

	/// <summary>
	/// Pause-only flag that moveCard sets around scoreStage while normal input is paused.
	/// </summary>
	public bool isPauseInputActive() { return allowPauseOnly; }
	public void setPauseOnlyInput() { allowPauseOnly = true; }
	public void clearPauseOnlyInput() { allowPauseOnly = false; }

	/// <summary>
	/// Any return to normal input ends pause-only mode.
	/// </summary>
	protected override void inputStart() {
		base.inputStart();
		allowPauseOnly = false;
	}

	/// <summary>
	/// Clears per-game state before a deal: undo, flags, timer, score, stage display, arrows and
	/// the game's best hand. It does not touch the cards; resetAllCards handles those.
	/// </summary>
	private void resetGame()
	{
		undoTrackClear();

		gameDone = false;
		firstInput = false;
		timerReset();

		game.resetScore();
		pokerTimerView.setScore(game.score);
		pokerTimerView.setMaxStages(game.stageMax);
		pokerTimerView.setStage(0, 1f, false);
		audioModel.PlayMusic(audioModel.music);

		drawStackRemain.text = "";
		foreach (PokerStackView sv in tableStackViews)
		{
			sv.enableActiveArrow(false, false);
		}
		foreach (PokerStackView sv in playStackViews)
		{
			sv.enableActiveArrow(false, false);
		}
		bestHandScoreGame = 0;
		bestHandSizeGame = 0;
		bestHandGame.Clear();
		bestHandTypeGame = PokerGameSession.HandType.HighCard;
	}

	/// <summary>
	/// Creates the deck on first use and shuffles it; spawnCards later deals every card from it.
	/// </summary>
	public void prepareDeck()
	{
		if (deck == null)
		{
			deck = new CardDeck();
		}

		deck.shuffle();
	}

	/// <summary>
	/// Gets a visual card for a model from VisibleCards, parents it to the in-play panel, and sizes
	/// and colors it. Returns null for a null model or when the object has no PlayingCard, and
	/// spawnCards treats that as the end of the deck.
	/// </summary>
	private PlayingCard prepareVisibleCard(Card card)
	{
		Vector2 cardSize = new Vector2(cardW, cardH);
		if (card == null)
			return null;
		GameObject pbuf = VisibleCards.instance.getCard(this, card);
		if (pbuf != null)
		{
			pbuf.transform.SetParent(inPlayPanel);

			PlayingCard pc = pbuf.GetComponent<PlayingCard>();
			if (pc != null)
			{
				pc.setBaseSize();
				pc.scaleToSize(cardSize);
				pc.setColors(cardColorDefault, cardColorImmobile, cardColorHighlight);
				return pc;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the whole deck into the deal stack face down. The loop ends at the first card
	/// prepareVisibleCard cannot produce, such as a null from deck.deal.
	/// </summary>
	private void spawnCards()
	{
		bool done = false;
		do
		{
			Card card = deck.deal();
			PlayingCard pc = prepareVisibleCard(card);
			if (pc == null)
			{
				done = true;
				continue;
			}

			pc.hideFace(false);
			dealStack.addCard(pc, true, false, false);
			pc.pickup(inPlayPanel);
			pc.drop(dealStack, false);
		} while (!done);
	}

	/// <summary>
	/// Empties a stack from the top, card by card, turning each face down, making it moveable again
	/// and returning it to the deal stack.
	/// </summary>
	private void resetStackCards(CardStack stack)
	{
		bool done = false;
		do
		{
			PlayingCard pc = stack.topCard();
			if (pc == null)
			{
				done = true;
				continue;
			}

			pc.setMoveable(true);
			pc.hideFace(false);
			if (pc.parentStack != null)
			{
				pc.parentStack.removeCard(pc);
			}
			dealStack.addCard(pc, true, false, false);
			pc.pickup(inPlayPanel);
			pc.drop(dealStack, false);
		} while (!done);
	}

	/// <summary>
	/// Gathers every card from every stack back into the deal stack, then passes the deck to
	/// sortToDeck. The deck must be shuffled before this runs for a new order to apply.
	/// </summary>
	public void resetAllCards()
	{
		foreach (CardStack stack in tableStacks)
		{
			resetStackCards(stack);
		}

		foreach (CardStack stack in playStacks)
		{
			resetStackCards(stack);
		}

		foreach (CardStack stack in sharedStacks)
		{
			resetStackCards(stack);
		}

		resetStackCards(dragStack);
		resetStackCards(drawStack);
		resetStackCards(doneStack);

		dealStack.sortToDeck(deck);
	}

	/// <summary>
	/// The shuffle comes before the cards are gathered, so the gathered deal stack takes the new
	/// order; the deal starts with no delay.
	/// </summary>
	public void shuffleAndDeal()
	{
		deck.shuffle();
		resetAllCards();

		StartCoroutine(delayedDeal(0f));
	}

	/// <summary>
	/// Full deal sequence: reset per-game state, wait if asked, move all cards to the draw stack,
	/// start the first stage, then show the pregame tip.
	/// </summary>
	IEnumerator delayedDeal(float time)
	{
		resetGame();
		if (time > 0)
		{
			yield return new WaitForSeconds(time);
		}
		yield return dealToDrawStack();
		yield return beginNextStage();
		if (tipView != null)
		{
			tipView.gameObject.Activate();
			tipView.show();
		}
	}

	/// <summary>
	/// Moves cards one at a time, face down, from the deal stack to the draw stack, waiting
	/// drawCardDelay after each. The loop condition uses Unity's object-to-bool conversion, so it
	/// stops when topCard finds the deal stack empty.
	/// </summary>
	public IEnumerator dealToDrawStack()
	{
		cardsDealt = true;
		audioModel.Play(audioModel.deckDealt);

		WaitForSeconds drawWait = new WaitForSeconds(drawCardDelay);
		PlayingCard pc;
		while (pc = dealStack.topCard())
		{
			pc.hideFace(false);
			drawStack.addCard(pc, true, true, false);
			pc.pickup(inPlayPanel);
			pc.drop(drawStack, true);
			yield return drawWait;
		}
	}

	/// <summary>
	/// Hides the play arrows and freezes timer and input while shared and play cards are drawn. It
	/// then shows the new stage number with its bonus, resumes, and points at the first play stack.
	/// </summary>
	IEnumerator beginNextStage()
	{
		foreach (PokerStackView sv in playStackViews)
		{
			sv.enableActiveArrow(false, true);
		}
		timerPause();
		inputPause();
		yield return drawSharedCards();
		pokerTimerView.setStage(game.stage + 1, game.getBonusForStage(game.stage), true);
		yield return drawPlayCards();
		timerStart();
		inputStart();
		playStackViews[0].enableActiveArrow(true, true);
	}

	/// <summary>
	/// First throws whatever the shared stacks still hold to the done stack, then draws one
	/// face-down card from the draw stack into each shared stack. revealSharedCard turns those up
	/// later.
	/// </summary>
	IEnumerator drawSharedCards()
	{
		WaitForSeconds throwWait = new WaitForSeconds(0.005f);
		for (int i = 0; i < sharedStacks.Length; i++)
		{
			CardStack stack = sharedStacks[i];
			while (stack.numCards() > 0)
			{
				PlayingCard card = stack.topCard();
				card.pickup(inPlayPanel);
				doneStack.addCard(card, true, true, false);
				card.dropThrow(doneStack, true, 0f, inPlayPanel, false, 1f);
				yield return throwWait;
			}
		}

		WaitForSeconds drawWait = new WaitForSeconds(drawSharedCardDelay);
		for (int i = 0; i < sharedStacks.Length; i++)
		{
			audioModel.PlayRandomPitch(audioModel.dropCard);
			CardStack stack = sharedStacks[i];
			PlayingCard card = drawStack.topCard();
			card.hideFace(false);
			stack.addCard(card, true, true, false);
			card.pickup(inPlayPanel);
			card.drop(stack, true);
			yield return drawWait;
		}
	}

	/// <summary>
	/// Deals one face-up, moveable card to each play stack in order, stops early if the draw stack
	/// runs out, and updates the remaining-card label after each card.
	/// </summary>
	IEnumerator drawPlayCards()
	{
		WaitForSeconds drawWait = new WaitForSeconds(drawCardDelay);
		for (int i = 0; i < playStacks.Length; i++)
		{
			PlayingCard pc = drawStack.topCard();
			if (pc == null)
			{
				break;
			}
			playStacks[i].addCard(pc, true, false, false);
			audioModel.PlayRandomPitch(audioModel.dropCard);
			pc.pickup(inPlayPanel);
			pc.dropAndFlip(playStacks[i], 0f, true);
			pc.setMoveable(true);
			inputDelay(drawCardDelay);
			drawStackRemain.text = Formatter.commaSep(drawStack.numCards());
			yield return drawWait;
		}
		yield return new WaitForSeconds(postDrawDelay);
	}

	/// <summary>
	/// Undo counterpart of drawPlayCards: from play stack count-1 down to 0, each top card goes
	/// back on the draw stack face down and immobile; empty play stacks are skipped.
	/// </summary>
	void returnPlayCards(int count)
	{
		for (int i = count - 1; i >= 0; i--)
		{
			PlayingCard pc = playStacks[i].topCard();
			if (pc == null)
				continue;

			drawStack.addCard(pc, true, false, false);
			audioModel.PlayRandomPitch(audioModel.dropCard);
			pc.pickup(inPlayPanel);
			pc.dropAndFlip(drawStack, 0f, false);
			pc.setMoveable(false);
		}
		drawStackRemain.text = Formatter.commaSep(drawStack.numCards());
	}

	/// <summary>
	/// Flips face-down shared cards in stack order, 0.2 s apart after a first 0.2 s pause, until
	/// revealCount cards have turned or none are left.
	/// </summary>
	IEnumerator revealSharedCard(int revealCount)
	{
		float startDelay = 0.2f;
		float revealDelay = 0.2f;
		yield return new WaitForSeconds(startDelay);
		for (int i = 0; i < sharedStacks.Length; i++)
		{
			CardStack stack = sharedStacks[i];
			int numCards = stack.numCards();
			for (int c = 0; c < numCards; c++)
			{
				if (!stack.cards[c].faceUp)
				{
					audioModel.PlayRandomPitch(audioModel.flipCard);
					stack.cards[c].showFace(true);
					revealCount--;
					yield return new WaitForSeconds(revealDelay);
					if (revealCount <= 0)
						yield break;
				}
			}
		}
	}

	/// <summary>
	/// Undo counterpart of revealSharedCard: scans the shared stacks from last to first and turns
	/// face-up cards down, with no delay, until count is used up.
	/// </summary>
	void hideSharedCard(int count)
	{
		int sharedCount = sharedStacks.Length;
		for (int i = sharedCount - 1; i >= 0; i--)
		{
			CardStack stack = sharedStacks[i];
			int numCards = stack.numCards();

			for (int c = 0; c < numCards; c++)
			{
				if (stack.cards[c].faceUp)
				{
					audioModel.PlayRandomPitch(audioModel.flipCard);
					stack.cards[c].hideFace(true);
					count--;
					if (count <= 0)
						return;
				}
			}
		}
	}

	/// <summary>
	/// Tap alternative to dragging: moves the bottom card (cards[0]) of the first non-empty play
	/// stack onto table stack which. Ignored when input is inactive, when that table stack already
	/// holds two cards, or when every play stack is empty.
	/// </summary>
	public void tapStack(int which)
	{
		if (!isInputActive())
			return;

		if (tipView != null)
		{
			tipView.hide();
		}
		firstInput = true;

		CardStack fromStack = tableStacks[which];
		if (fromStack.numCards() >= 2)
			return;

		PlayingCard pc = null;
		for (int i = 0; i < playStacks.Length; i++)
		{
			if (playStacks[i].numCards() > 0)
			{
				pc = playStacks[i].cards[0];
				break;
			}
		}
		if (pc == null)
			return;

		audioModel.Play(audioModel.placeCard);
		AudioModel.TriggerImpact(AudioModel.Impact.Light);

		undoTrackMoveCard(pc);
		enableStackHints(false);
		dragStack.removeAll();
		pc.childStack = null;
		StartCoroutine(moveCard(pc, tableStackViews[which]));
	}

	/// <summary>
	/// Sends a tap on a card lying on a table stack to tapStack for that stack; returns false for
	/// any other card.
	/// </summary>
	public bool tapCard(PlayingCard card)
	{
		if (!isInputActive())
		{
			return false;
		}
		for (int i = 0; i < tableStacks.Length; i++)
		{
			if (card.parentStack == tableStacks[i])
			{
				tapStack(i);
				return true;
			}
		}
		return false;
	}

	public bool dragAllowed()
	{
		return true;
	}

	/// <summary>
	/// A drag is in progress whenever the drag stack holds a card; getDragCard returns its first
	/// card.
	/// </summary>
	public bool isDraggingCard()
	{
		bool dragCard = (dragStack.numCards() > 0);
		return dragCard;
	}

	public PlayingCard getDragCard()
	{
		if (dragStack.numCards() > 0)
			return dragStack.cards[0];
		return null;
	}

	/// <summary>
	/// Drag velocity is the change in position per frame, measured in updateStackHints;
	/// bestHoverStack pushes the card's rect ahead by it.
	/// </summary>
	Vector3 dragVel = Vector3.zero;
	Vector3 dragPosPrev = Vector3.zero;
	/// <summary>
	/// Starts a drag. Unless force is set, it needs active input and a moveable card. A card
	/// already in the drag stack is first dropped back to its parent. The drag stack is then placed
	/// on the card with its parent's fan offsets, and split moves the card and the cards after it
	/// into the drag stack.
	/// </summary>
	public bool pickupCard(PlayingCard card, bool force = false)
	{
		if (!force)
		{
			if (!isInputActive() || !card.moveable)
				return false;
		}

		dragVel = Vector2.zero;
		dragPosPrev = card.mTransform.position;

		if (tipView != null)
		{
			tipView.hide();
		}
		firstInput = true;

		if (dragStack.numCards() > 0)
		{
			PlayingCard buf = dragStack.cards[0];
			dropCard(buf, true);
		}
		audioModel.PlayRandomPitch(audioModel.pickupCard);

		if (card.mTransform.parent != dragStack.mTransform)
		{
			dragStack.copyStackOffsets(card.parentStack);
			dragStack.mTransform.position = new Vector3(card.mTransform.position.x, card.mTransform.position.y, 0f);
		}
		card.parentStack.split(card, dragStack);
		card.childStack = dragStack;
		foreach (PlayingCard c in dragStack.cards)
		{
			c.pickup(dragStack.mTransform);
		}
		dragStack.updateCards();
		enableStackHints(true);

		return true;
	}

	public void dragCard(PlayingCard card)
	{
		card.drag();
	}

	/// <summary>
	/// Returns all dragged cards to the stack they came from, with a stack or single-card sound and
	/// drops staggered 0.1 s apart.
	/// </summary>
	void dropDragCardToParent(PlayingCard card)
	{
		if (dragStack.numCards() > 1)
		{
			audioModel.Play(audioModel.dropStack);
		}
		else
			audioModel.Play(audioModel.dropCard);

		card.parentStack.addStack(dragStack);

		float delay = 0f;
		float delayStep = 0.1f;
		PlayingCard pc;
		while (pc = dragStack.topCard(true))
		{
			pc.drop(null, true, delay, inPlayPanel.transform);
			delay += delayStep;
		}
		card.childStack = null;
	}

	/// <summary>
	/// Ends a drag. With onlyToParent, or when no other table stack is under the card, the cards go
	/// back to their parent. Otherwise the move is recorded for undo and moveCard animates it onto
	/// the chosen table stack.
	/// </summary>
	public void dropCard(PlayingCard card, bool onlyToParent = false)
	{
		enableStackHints(false);
		CardStack bestStack = null;
		if (!onlyToParent)
		{
			bestStack = bestHoverStack(card);
		}

		if (bestStack == null || (bestStack == card.parentStack))
		{
			dropDragCardToParent(card);
			return;
		}

		audioModel.Play(audioModel.placeCard);
		AudioModel.TriggerImpact(AudioModel.Impact.Light);
		undoTrackMoveCard(card);

		dragStack.removeAll();
		card.childStack = null;

		// Finds the view that matches the target table stack by index.
		PokerStackView stackView = null;
		for (int i = 0; i < tableStacks.Length; i++)
		{
			if (bestStack == tableStacks[i])
			{
				stackView = tableStackViews[i];
				break;
			}
		}

		if (stackView == null)
		{
			Debug.LogFormat("ERROR - unable to drop card to stack {0}", bestStack);
			return;
		}
		StartCoroutine(moveCard(card, stackView));
	}

	/// <summary>
	/// Throws every card of a scored stack to the done stack, each throwCardDelay later and one
	/// pitch step higher than the one before. The sibling loop then walks the newly added cards
	/// from the top index down and moves each to the end, so the lowest-index new card is drawn
	/// last.
	/// </summary>
	void moveStackDone(CardStack fromStack)
	{
		int numCards = fromStack.numCards();

		float delay = 0f;
		PlayingCard pc;
		int pitchOffset = 0;
		while (pc = fromStack.topCard(true, true))
		{
			audioModel.PlayDelayed(audioModel.moveToFoundation, pitchOffset, delay);
			pitchOffset++;
			pc.pickup(inPlayPanel);
			doneStack.addCard(pc, true, true, false);
			pc.dropThrow(doneStack, true, delay, inPlayPanel.transform);
			delay += throwCardDelay;
		}
		int topC = doneStack.numCards();
		for (int i = topC - 1; i >= topC - numCards; i--)
		{
			doneStack.cards[i].mTransform.SetAsLastSibling();
		}
	}

	void solveStack(PokerStackView stackView)
	{
		moveStackDone(stackView.stack);
	}

	/// <summary>
	/// Puts the card into the target stack at its sorted position. Cards already dropping into this
	/// stack are only brought to the front; every other card is picked up and dropped again so each
	/// moves to its new sorted slot. It finishes in the same frame.
	/// </summary>
	IEnumerator moveCardToStack(PlayingCard card, CardStack stack)
	{
		audioModel.PlayRandomPitch(audioModel.throwCard);
		card.parentStack.removeCard(card);
		stack.addCardAndSort(card, true);

		int cardC = stack.numCards();
		for (int i = 0; i < cardC; i++)
		{
			PlayingCard c = stack.cards[i];
			if (c.state == PlayingCard.CardState.DroppingToStack && c.parentStack == stack)
			{
				c.mTransform.SetAsLastSibling();
			}
			else
			{
				c.pickup(inPlayPanel.transform);
				c.drop(stack, true, 0f, inPlayPanel);
			}
		}
		yield break;
	}

	/// <summary>
	/// Runs one play, with input paused while the card moves and the session scores it. When all
	/// play stacks are empty, undo counts are recorded, or undo is cleared if the stage ended;
	/// shared cards are then revealed and, mid-stage, the play stacks refilled. A finished stage is
	/// scored, after which the next stage starts or the summary is shown with reason 3; if time ran
	/// out during scoring, reason 0 is used instead.
	/// </summary>
	IEnumerator moveCard(PlayingCard card, PokerStackView stackView)
	{
		inputPause();
		yield return moveCardToStack(card, stackView.stack);
		bool stageDone = game.scoreCardPlayed();
		// A done stage counts as scoring from here, so a timeout during the reveal waits for it.
		if (stageDone)
		{
			scoringStage = true;
		}

		int remainingCount = 0;
		for (int i = 0; i < playStacks.Length; i++)
		{
			remainingCount += playStacks[i].numCards();
		}

		if (remainingCount <= 0)
		{
			if (stageDone)
			{
				undoTrackClear();
			}
			else
			{
				// Reveal count for this point in the stage, kept for undo. With the three-card
				// flop, cardsThisStage 2 gives three, 3 to 7 gives one and 8 or more gives none.
				// It is passed as the flopped count, with 2 as the drawn count.
				int drawn;
				if (useThreeCardFlop)
				{
					if (game.cardsThisStage == 2)
					{
						drawn = 3;
					}
					else if (game.cardsThisStage < 8)
					{
						drawn = 1;
					}
					else
					{
						drawn = 0;
					}
				}
				else
				{
					drawn = (game.cardsThisStage == 2) ? 2 : 1;
				}
				undoTrackDrawCards(2, drawn);
			}

			// The same rule drives the actual reveal; when nothing is revealed, a 0.333 s wait
			// keeps the pacing.
			if (useThreeCardFlop)
			{
				if (game.cardsThisStage == 2)
				{
					yield return revealSharedCard(3);
				}
				else if (game.cardsThisStage < 8)
				{
					yield return revealSharedCard(1);
				}
				else
				{
					yield return new WaitForSeconds(0.333f);
				}
			}
			else
			{
				int showCount = (game.cardsThisStage == 2) ? 2 : 1;
				yield return revealSharedCard(showCount);
			}

			if (!stageDone)
			{
				yield return drawPlayCards();
			}
		}

		if (!stageDone)
		{
			inputStart();
			timerStart();
		}
		else
		{
			// Only pause input is allowed while the stage is scored.
			setPauseOnlyInput();
			yield return scoreStage();
			clearPauseOnlyInput();

			// check if we ran out of time and end the game here
			if (timeNow <= 0)
			{
				inputPause();
				timerPause();
				gameDone = true;
				showGameSummary(0);
				yield break;
			}

			// The stage counter moves on after scoring; reaching stageMax ends the game as
			// complete.
			game.nextStage();
			if (game.stage < game.stageMax)
			{
				yield return beginNextStage();
			}
			else
			{
				inputPause();
				timerPause();
				gameDone = true;
				showGameSummary(3);
			}
		}
	}
	/// <summary>
	/// Last hover rect and chosen index, kept for the editor gizmos below.
	/// </summary>
	Rect debugHoverRect = new Rect();
	int debugHoverStack = -1;
	/// <summary>
	/// Editor view of drag targeting: the dragged card in green, the velocity-shifted hover rect in
	/// red, and the table stacks in cyan with the current target in yellow.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (dragStack.cards.Count > 0)
		{
			Gizmos.color = Color.green;
			Rect r = dragStack.cards[0].transform.worldRect();
			Gizmos.DrawWireCube(r.center, r.size);

			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(debugHoverRect.center, debugHoverRect.size);
			for (int i = 0; i < tableStacks.Length; i++)
			{
				if (i == debugHoverStack)
				{
					Gizmos.color = Color.yellow;
				}
				else
				{
					Gizmos.color = Color.cyan;
				}
				r = tableStacks[i].transform.worldRect();
				Gizmos.DrawWireCube(r.center, r.size);
			}
		}
	}

	/// <summary>
	/// Shifts the card's world rect by the drag velocity. Among table stacks other than the card's
	/// own and holding at most one card, it picks the one with the smallest non-negative
	/// Tools.RectOverlap value, or returns null when none qualifies.
	/// </summary>
	CardStack bestHoverStack(PlayingCard card)
	{
		Rect r = card.mTransform.worldRect();
		r.center += new Vector2(dragVel.x, dragVel.y);
		debugHoverRect = r;

		float bestOverlap = float.MaxValue;
		CardStack bestStack = null;
		debugHoverStack = -1;
		for (int i = 0; i < tableStacks.Length; i++)
		{
			CardStack s = tableStacks[i];
			if (s == card.parentStack || s.numCards() > 1)
				continue;

			Rect r2 = s.mTransform.worldRect();
			float overlap = Tools.RectOverlap(r, r2);
			if (overlap >= 0 && bestOverlap > overlap)
			{
				bestOverlap = overlap;
				bestStack = s;
				debugHoverStack = i;
			}
		}
		return bestStack;
	}


	/// <summary>
	/// Scores each table stack in index order. The solver finds the best hand using the shared
	/// cards; those cards shift while the rest are marked immobile. The session scores the hand
	/// plus any kicker, the score, sound and optimal-hand result are shown, and the stack is thrown
	/// to the done stack. The pauses between steps grow with hand rank.
	/// </summary>
	IEnumerator scoreStage()
	{
		scoringStage = true;
		WaitForSeconds handTypeWait = new WaitForSeconds(0.1f);
		// Stacks after the first are frozen up front; each stack's cards are set again when its
		// turn comes.
		for (int stackIndex = 1; stackIndex < tableStacks.Length; stackIndex++)
		{
			for (int i = 0; i < tableStacks[stackIndex].cards.Count; i++)
			{
				tableStacks[stackIndex].cards[i].setMoveable(false);
			}
		}

		PokerGameSession.HandType bestHandTypeThisRound = PokerGameSession.HandType.HighCard;
		Card.Value bestHandHighThisRound = Card.Value.Two;

		// Every card on the table stacks goes to the solver for the optimal hand, which is shown
		// next to what the player reached.
		playedHandCards.Clear();
		for (int stackIndex = 0; stackIndex < tableStacks.Length; stackIndex++)
		{
			CardStack stack = tableStacks[stackIndex];
			int stackCardCount = stack.numCards();
			for (int i = 0; i < stackCardCount; i++)
			{
				playedHandCards.Add(stack.cards[i].model);
			}
		}

		PokerGameSession.HandType optHandType = PokerGameSession.HandType.HighCard;
		Card.Value optHighCard = Card.Value.Two;
		optimalHandCards.Clear();
		solver.getOptimalHand(playedHandCards, ref optHandType, ref optHighCard, optimalHandCards);
		bool hitOptimal = false;
		if (optimalHandText != null)
		{
			optimalHandParent.Activate();
			optimalHandHitParent.Deactivate();
			optimalHandText.text = PokerGameSession.HandString(optHandType, optHighCard, optimalHandCards);
			optimalHandTitle.color = optimalHandColorDefault.alpha(0f);
			optimalHandText.color = optimalHandTitle.color;
			StartCoroutine(Anims.interp(optimalHandFadeTime, 0f, Anims.Modes.EaseInOut,
				(float pct) => {
					optimalHandTitle.color = optimalHandColorDefault.alpha(pct* optimalHandAlpha);
					optimalHandText.color = optimalHandColorDefault.alpha(pct* optimalHandAlpha);
				}));
		}

		for (int stackIndex = 0; stackIndex < tableStacks.Length; stackIndex++)
		{
			CardStack stack = tableStacks[stackIndex];
			for (int i = 0; i < tableStackViews.Length; i++)
			{
				tableStackViews[i].enableSpot(i == stackIndex);
			}

			PokerGameSession.HandType bestHandType = PokerGameSession.HandType.HighCard;
			Card.Value bestCard = Card.Value.Two;


			bestHandCards.Clear();
			solver.getBestHand(stack, ref bestHandType, ref bestCard, bestHandCards);

			// Round best: a higher hand type wins, and a tie goes to the higher high card by
			// Card.CompareValue.
			if (bestHandTypeThisRound < bestHandType)
			{
				bestHandTypeThisRound = bestHandType;
				bestHandHighThisRound = bestCard;
			}
			else if (bestHandTypeThisRound == bestHandType)
			{
				if(Card.CompareValue(bestHandHighThisRound, bestCard) < 0)
				{
					bestHandHighThisRound = bestCard;
				}
			}

			// hasKicker holds for any hand above rank 0 that uses fewer than five cards. The
			// kicker is the highest PokerValue among this stack's and the shared cards outside the
			// hand. Otherwise kickerValue stays 0, and it is passed to scoreStackClear either way.
			int handIndex = (int)bestHandType;
			float handPct = Mathf.Clamp01((float)handIndex / (float)handRankMax);
			bool hasKicker = bestHandCards.Count < 5 && handIndex > 0;
			int kickerValue = 0;
			Card kickerCard = new Card(Card.Value.Two, Card.Suit.Clubs);
			Transform kickerTransform = null;
			float shiftTime = Mathf.Lerp(scoreStackCardShiftRange.x, scoreStackCardShiftRange.y, handPct);
			for (int i = 0; i < stack.cards.Count; i++)
			{
				PlayingCard c = stack.cards[i];
				if (bestHandCards.Contains(c.model))
				{
					c.setMoveable(true);
					c.mTransform.SetAsLastSibling();
					c.startShift(shiftTime);
				}
				else
				{
					if (hasKicker && kickerValue < c.model.PokerValue)
					{
						kickerCard = c.model;
						kickerValue = c.model.PokerValue;
						kickerTransform = c.mTransform;
					}
					c.setMoveable(false);
				}
			}

			for (int j = 0; j < sharedStacks.Length; j++)
			{
				CardStack sharedStack = sharedStacks[j];
				for (int i = 0; i < sharedStack.cards.Count; i++)
				{
					PlayingCard c = sharedStack.cards[i];
					if (bestHandCards.Contains(c.model))
					{
						c.setMoveable(true);
						c.startShift(shiftTime);
					}
					else
					{
						if (hasKicker && kickerValue < c.model.PokerValue)
						{
							kickerCard = c.model;
							kickerValue = c.model.PokerValue;
							kickerTransform = c.mTransform;
						}
						c.setMoveable(false);
					}
				}
			}

			yield return handTypeWait;

			// The game best is recorded by rounded score; the strict comparison keeps the earlier
			// hand on a tie.
			float pts = game.scoreStackClear(bestHandType, bestCard, kickerValue); 
			int score = Mathf.RoundToInt(pts);
			if (bestHandScoreGame < score)
			{
				bestHandScoreGame = score;
				bestHandTypeGame = bestHandType;
				
				bestHandGame.Clear();
				for (int i = 0; i < bestHandCards.Count; i++)
				{
					bestHandGame.Add(bestHandCards[i]);
				}
				if (hasKicker && bestHandGame.Count < 5)
				{
					bestHandGame.Add(kickerCard);
				}

				bestHandSizeGame = bestHandGame.Count;
			}
			// With a kicker the gain is shown in two steps: the stack's bonus up to score minus
			// kickerValue, then the kicker's share at the kicker card.
			if (kickerValue > 0)
			{
				pokerTimerView.setScoreWithStackBonus(game.score - kickerValue, stack.transform.position, handIndex, stackIndex);
				if (kickerTransform != null)
				{
					pokerTimerView.setScoreForKicker(game.score, kickerTransform.position);
				}
			}
			else
			{
				pokerTimerView.setScoreWithStackBonus(game.score, stack.transform.position, handIndex, stackIndex);
			}

			switch (bestHandType)
			{
				case PokerGameSession.HandType.HighCard:
					audioModel.Play(audioModel.clearStackHighCard);
					break;
				case PokerGameSession.HandType.OnePair:
					audioModel.Play(audioModel.clearStackOnePair);
					break;
				case PokerGameSession.HandType.TwoPair:
					audioModel.Play(audioModel.clearStackTwoPair);
					break;
				case PokerGameSession.HandType.ThreeOfAKind:
					audioModel.Play(audioModel.clearStackThreeOfAKind);
					break;
				case PokerGameSession.HandType.Straight:
					audioModel.Play(audioModel.clearStackStraight);
					break;
				case PokerGameSession.HandType.Flush:
					audioModel.Play(audioModel.clearStackFlush);
					break;
				case PokerGameSession.HandType.FullHouse:
					audioModel.Play(audioModel.clearStackFullHouse);
					break;
				case PokerGameSession.HandType.FourOfAKind:
					audioModel.Play(audioModel.clearStackFourOfAKind);
					break;
				case PokerGameSession.HandType.StraightFlush:
					audioModel.Play(audioModel.clearStackStraightFlush);
					break;
				case PokerGameSession.HandType.RoyalFlush:
					audioModel.Play(audioModel.clearStackRoyalFlush);
					break;
			}

			// Counts as hitting the optimal hand when this stack's type is at least the optimal
			// type and the round's best high card is not below the optimal high card. Only the
			// first hit changes the display.
			if (bestHandType >= optHandType && Card.CompareValue(optHighCard, bestHandHighThisRound) <= 0)
			{
				if (!hitOptimal)
				{
					hitOptimal = true;
					if (optimalHandHitParent != null)
					{
						optimalHandHitParent.Activate();
					}
					if (optimalHandText != null)
					{
						optimalHandTitle.color = optimalHandColorHit.alpha(optimalHandAlpha);
						optimalHandText.color = optimalHandTitle.color;
					}
					StartCoroutine(Anims.interp(optimalHandFadeTime, optimalHandDelay, Anims.Modes.EaseInOut,
						(float pct) => {
							optimalHandTitle.color = optimalHandTitle.color.alpha((1f - pct) * optimalHandAlpha);
							optimalHandText.color = optimalHandTitle.color;
						}, null, () => {
							optimalHandParent.Deactivate();
						}));
				}
			}
			if (stackIndex >= tableStacks.Length - 1)
			{
				// still didn't hit 
				if (!hitOptimal && optimalHandText != null)
				{
					optimalHandTitle.color = optimalHandColorMissed.alpha(optimalHandAlpha);
					optimalHandText.color = optimalHandTitle.color;
					StartCoroutine(Anims.interp(optimalHandFadeTime, optimalHandDelay, Anims.Modes.EaseInOut,
						(float pct) => {
							optimalHandTitle.color = optimalHandTitle.color.alpha((1f - pct) * optimalHandAlpha);
							optimalHandText.color = optimalHandTitle.color;
						}, null, () => {
							optimalHandParent.Deactivate();
						}));
				}
			}

			// Pause before and after throwing the stack, longer for stronger hands. With the
			// defaults, a rank-0 hand waits 0.4 s then 0.6 s, and a hand at handRankMax waits 0.7
			// s then 0.9 s.
			float highlightDelay = Mathf.Lerp(scoreStackhighlightWaitRange.x, scoreStackhighlightWaitRange.y, handPct);
			yield return new WaitForSeconds(highlightDelay);
			solveStack(tableStackViews[stackIndex]);
			float handDelay = Mathf.Lerp(scoreStackDelayRange.x, scoreStackDelayRange.y, handPct);
			yield return new WaitForSeconds(handDelay);
		}
		for (int i = 0; i < tableStackViews.Length; i++)
		{
			tableStackViews[i].enableSpot(false);
		}

		scoringStage = false;
	}

	/// <summary>
	/// Turns hover hints on or off; turning them off also clears every table stack's arrow and
	/// spot.
	/// </summary>
	void enableStackHints(bool enable)
	{
		showStackHint = enable;
		if (!enable)
		{
			clearStackHints();
		}
	}

	void clearStackHints()
	{
		for (int i = 0; i < tableStackViews.Length; i++)
		{
			tableStackViews[i].enableActiveArrow(false, false);
			tableStackViews[i].enableSpot(false);
		}
	}

	/// <summary>
	/// Runs from LateUpdate during a drag. It measures how far the dragged card moved since the
	/// last call, with z dropped, and lights the arrow and spot of the stack bestHoverStack picks.
	/// </summary>
	void updateStackHints()
	{
		if (dragStack.numCards() <= 0)
		{ // shouldn't ever happen but lets be safe
			enableStackHints(false);
			dragVel = Vector2.zero;
			return;
		}
		PlayingCard dropCard = dragStack.cards[0];

		dragVel = dropCard.mTransform.position - dragPosPrev;
		dragVel.z = 0;
		dragPosPrev = dropCard.mTransform.position;

		CardStack bestStack = bestHoverStack(dropCard);
		for (int i = 0; i < tableStacks.Length; i++)
		{
			bool active = (tableStacks[i] == bestStack);
			tableStackViews[i].enableActiveArrow(active, true);
			tableStackViews[i].enableSpot(active);
		}
	}

	/// <summary>
	/// Until the first input, timeBuffer is held at two frame lengths, and the timer advances only
	/// while timeFlowing is set. Pressing space pauses the editor through Debug.Break.
	/// </summary>
	void Update()
	{
		if (!firstInput)
		{
			timeBuffer = Time.deltaTime * 2f;
		}

		if (timeFlowing)
		{
			updateTimer();
		}

		if (Input.GetKeyDown("space"))
		{
			Debug.Break();
		}
	}

	/// <summary>
	/// Shows an arrow only on the first play stack that still holds a card, which is the one
	/// tapStack takes from, and none while scoring or dragging.
	/// </summary>
	void updateTapStacks()
	{
		bool emptyFound = !scoringStage && !(dragStack.numCards() > 0);
		for (int i = 0; i < playStacks.Length; i++)
		{
			bool empty = false;
			if (emptyFound && playStacks[i].numCards() > 0)
			{
				emptyFound = false;
				empty = true;
			}
			playStackViews[i].enableActiveArrow(empty, true);
		}
	}
	/// <summary>
	/// Hover hints are refreshed only during a drag outside scoring; tap arrows are refreshed every
	/// frame.
	/// </summary>
	void LateUpdate()
	{
		if (!scoringStage && showStackHint)
		{
			updateStackHints();
		}
		updateTapStacks();
	}

	/// <summary>
	/// Reverses one move in the opposite order from how it happened. Refilled play cards go back to
	/// the draw stack and revealed shared cards are turned down. The moved card then drops back
	/// onto the stack it came from, and the stage's card count drops by one.
	/// </summary>
	void undoMoveCard()
	{
		inputDelay(drawCardDelay);
		if (undoCardsDrawn > 0)
		{
			returnPlayCards(undoCardsDrawn);
		}
		if (undoCardsFlopped > 0)
		{
			hideSharedCard(undoCardsFlopped);
		}

		undoCard.parentStack.removeCard(undoCard);
		undoMoveFrom.addCard(undoCard, false, false, false);
		undoCard.pickup(inPlayPanel);
		undoCard.drop(undoMoveFrom, true);
		game.cardsThisStage--;
	}

	/// <summary>
	/// Called before each move. It remembers the card, its source stack and the current score,
	/// resets the draw and reveal counts, and enables the undo button.
	/// </summary>
	void undoTrackMoveCard(PlayingCard card)
	{
		lastAction = UndoAction.MoveCard;
		undoCardsFlopped = 0;
		undoCardsDrawn = 0;
		undoMoveFrom = card.parentStack;
		undoCard = card;
		undoBtn.interactable = true;
		undoScore = game.score;
	}

	/// <summary>
	/// Sets the counts that undoMoveCard reverses; moveCard calls it only when a move emptied the
	/// play stacks.
	/// </summary>
	void undoTrackDrawCards(int drawn, int flopped)
	{
		undoCardsFlopped = flopped;
		undoCardsDrawn = drawn;
	}

	/// <summary>
	/// Disables undo, as after a scored stage or a reset.
	/// </summary>
	void undoTrackClear()
	{
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	/// <summary>
	/// Ignored unless input is active. Only a MoveCard action is reversed. Afterwards the score and
	/// draw count are refreshed and undo is disabled, so a second press does nothing.
	/// </summary>
	public void undoLastAction()
	{
		if (!isInputActive())
		{
			return;
		}
		switch (lastAction)
		{
			case UndoAction.MoveCard:
				{
					game.undoScore(undoScore);
					undoMoveCard();
					break;
				}
		}
		pokerTimerView.setScore(game.score, true);
		drawStackRemain.text = Formatter.commaSep(drawStack.numCards());
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	/// <summary>
	/// Hides the instructions when a help view is assigned.
	/// </summary>
	public void hideHelp(bool animated)
	{
		if (helpView == null)
		{
			return;
		}

		helpView.hideInstructions();
	}

	/// <summary>
	/// Fades every card on the table, play and shared stacks in or out over 0.1 s through each
	/// card's CanvasGroup, holding off input for 0.2 s meanwhile.
	/// </summary>
	void toggleActiveCards(bool visible)
	{
		inputDelay(0.2f);
		float alphaEnd = visible ? 1.0f : 0f;
		float alphaStart = 1.0f - alphaEnd;
		StartCoroutine(Anims.interp(0.1f, 0f, Anims.Modes.EaseIn,
			(float pct) => {
				float alpha = Mathf.Lerp(alphaStart, alphaEnd, pct);
				foreach (CardStack cs in tableStacks)
				{
					foreach (PlayingCard pc in cs.cards)
					{
						CanvasGroup can = pc.gameObject.GetComponent<CanvasGroup>();
						if (can != null)
						{
							can.alpha = alpha;
						}
					}
				}

				foreach (CardStack cs in playStacks)
				{
					foreach (PlayingCard pc in cs.cards)
					{
						CanvasGroup can = pc.gameObject.GetComponent<CanvasGroup>();
						if (can != null)
						{
							can.alpha = alpha;
						}
					}
				}

				foreach (CardStack cs in sharedStacks)
				{
					foreach (PlayingCard pc in cs.cards)
					{
						CanvasGroup can = pc.gameObject.GetComponent<CanvasGroup>();
						if (can != null)
						{
							can.alpha = alpha;
						}
					}
				}
			}));
	}

	/// <summary>
	/// Opens the instructions with timer and input paused; forced skips the active-input check, as
	/// Start does on first play. Each opening raises the FTUE counter, which getGameParameters
	/// reads to skip the instructions next time.
	/// </summary>
	public void viewHelp(bool forced = false)
	{
		if (helpView == null || (!isInputActive() && !forced))
		{
			return;
		}

		inputPause();
		timerPause();
		if (cardsDealt)
		{
			toggleActiveCards(false);
		}

		LoadingScreenView.Hide(true);
		int countSeenFTUE = PlayerPrefs.GetInt("FTUE_seen_Poker", 0);
		PlayerPrefs.SetInt("FTUE_seen_Poker", countSeenFTUE + 1);
		showInstructions = false;

		helpView.showInstructions(this);	// start the first message
	}

	/// <summary>
	/// Called when the instructions close. Before the first deal it gathers the cards and deals at
	/// once; after that it fades the cards back in and resumes timer and input.
	/// </summary>
	public void instructionsDone()
	{
		if (!cardsDealt)
		{
			resetAllCards();
			StartCoroutine(delayedDeal(0f));
		}
		else
		{
			if (cardsDealt)
			{
				toggleActiveCards(true);
			}
			inputStart();
			timerStart();
		}
	}

	public void goBack()
	{
		TransitionView.LoadScene(false, AppModel.HomeScene);
	}

	/// <summary>
	/// Opens the end-game confirmation with timer and input paused; cancelEndGame resumes them.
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
		endGameDialog.show();
	}

	public void cancelEndGame()
	{
		inputStart();
		timerStart();

		audioModel.Play(audioModel.endgameHide);
		endGameDialog.hide();
	}

	/// <summary>
	/// gameDone makes the summary appear only once, even if a timeout and a confirmation both
	/// arrive.
	/// </summary>
	public void confirmEndGame(int reasonCode)
	{
		if (endGameDialog.gameObject.activeSelf)
		{
			endGameDialog.hide();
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
	/// Merges this game's best hand into the stored daily and all-time records in PlayerPrefs. The
	/// daily record is loaded only when its saved day of year and year match today; otherwise it
	/// starts empty. Each record, with all its card keys and, for the daily one, today's date, is
	/// replaced only when the game's score is strictly higher. Cards are stored as a suit and a
	/// value per index.
	/// </summary>
	void recordBestHands()
	{
		DateTime now = DateTime.Now;

		int savedPokerHandDay = PlayerPrefs.GetInt("Poker_TopHandScoreTodayDay", -1);
		int savedPokerHandScoreYear = PlayerPrefs.GetInt("Poker_TopHandScoreTodayYear", -1);
		if ((now.DayOfYear != savedPokerHandDay) || (now.Year != savedPokerHandScoreYear))
		{
			bestHandScoreToday = 0;
			bestHandSizeToday = 0;
			bestHandToday.Clear();
			bestHandTypeToday = PokerGameSession.HandType.HighCard;
		}
		else
		{
			bestHandScoreToday = PlayerPrefs.GetInt("Poker_TopHandScoreToday", bestHandScoreToday);
			bestHandTypeToday = (PokerGameSession.HandType)PlayerPrefs.GetInt("Poker_TopHandTypeToday", (int)bestHandTypeToday);
			bestHandSizeToday = PlayerPrefs.GetInt("Poker_TopHandSizeToday", bestHandSizeToday);
			bestHandToday.Clear();
			for (int i = 0; i < bestHandSizeToday; i++)
			{
				int suit = PlayerPrefs.GetInt("Poker_TopHandToday_S" + i, 0);
				int val = PlayerPrefs.GetInt("Poker_TopHandToday_V" + i, 2);
				bestHandToday.Add(new Card((Card.Value)val, (Card.Suit) suit));
			}
		}

		if (bestHandScoreToday < bestHandScoreGame)
		{
			bestHandTypeToday = bestHandTypeGame;
			bestHandScoreToday = bestHandScoreGame;
			bestHandSizeToday = bestHandSizeGame;
			bestHandToday.Clear();
			for (int i = 0; i < bestHandGame.Count; i++)
			{
				bestHandToday.Add(bestHandGame[i]);
			}

			PlayerPrefs.SetInt("Poker_TopHandScoreToday", bestHandScoreToday);
			PlayerPrefs.SetInt("Poker_TopHandTypeToday", (int)bestHandTypeToday);
			PlayerPrefs.SetInt("Poker_TopHandSizeToday", bestHandSizeToday);
			for (int i = 0; i < bestHandSizeToday; i++)
			{
				PlayerPrefs.SetInt("Poker_TopHandToday_S" + i, (int)bestHandToday[i].suit);
				PlayerPrefs.SetInt("Poker_TopHandToday_V" + i, (int)bestHandToday[i].val);
			}

			PlayerPrefs.SetInt("Poker_TopHandScoreTodayDay", now.DayOfYear);
			PlayerPrefs.SetInt("Poker_TopHandScoreTodayYear", now.Year);
		}

		bestHandScoreAlltime = PlayerPrefs.GetInt("Poker_TopHandScoreAlltime", bestHandScoreAlltime);
		bestHandTypeAlltime = (PokerGameSession.HandType)PlayerPrefs.GetInt("Poker_TopHandTypeAlltime", (int)bestHandTypeAlltime);
		bestHandSizeAlltime = PlayerPrefs.GetInt("Poker_TopHandSizeAlltime", bestHandSizeAlltime);
		bestHandAlltime.Clear();
		for (int i = 0; i < bestHandSizeAlltime; i++)
		{
			int suit = PlayerPrefs.GetInt("Poker_TopHandAlltime_S" + i, 0);
			int val = PlayerPrefs.GetInt("Poker_TopHandAlltime_V" + i, 2);
			bestHandAlltime.Add(new Card((Card.Value)val, (Card.Suit)suit));
		}
		if (bestHandScoreAlltime < bestHandScoreGame)
		{
			bestHandTypeAlltime = bestHandTypeGame;
			bestHandScoreAlltime = bestHandScoreGame;
			bestHandSizeAlltime = bestHandSizeGame;
			bestHandAlltime.Clear();
			for (int i = 0; i < bestHandGame.Count; i++)
			{
				bestHandAlltime.Add(bestHandGame[i]);
			}

			PlayerPrefs.SetInt("Poker_TopHandScoreAlltime", bestHandScoreAlltime);
			PlayerPrefs.SetInt("Poker_TopHandTypeAlltime", (int)bestHandTypeAlltime);
			PlayerPrefs.SetInt("Poker_TopHandSizeAlltime", bestHandSizeAlltime);
			for (int i = 0; i < bestHandSizeAlltime; i++)
			{
				PlayerPrefs.SetInt("Poker_TopHandAlltime_S" + i, (int)bestHandAlltime[i].suit);
				PlayerPrefs.SetInt("Poker_TopHandAlltime_V" + i, (int)bestHandAlltime[i].val);
			}

		}
	}

	/// <summary>
	/// Updates the stored best hands, then the all-time and daily top scores with the rounded game
	/// score, and returns the all-time top. For example, with 900 stored and a game score of 950.4,
	/// the all-time top becomes 950; the daily top also becomes 950 if it was lower or was saved on
	/// another day.
	/// </summary>
	int recordHiScore()
	{
		recordBestHands();
		int topScore = PlayerPrefs.GetInt("Poker_TopScore", 0);
		int scoreTotal = Mathf.RoundToInt(game.score);

		if (topScore < scoreTotal)
		{
			topScore = scoreTotal;
			PlayerPrefs.SetInt("Poker_TopScore", scoreTotal);
		}

		DateTime now = DateTime.Now;
		int savedDay = PlayerPrefs.GetInt("Poker_TopScoreTodayDay", -1);
		int savedYear = PlayerPrefs.GetInt("Poker_TopScoreTodayYear", -1);
		if ((now.DayOfYear != savedDay) || (now.Year != savedYear))
		{
			topScoreToday = 0;
		}
		else
		{
			topScoreToday = PlayerPrefs.GetInt("Poker_TopScoreToday");
		}

		if (topScoreToday < scoreTotal)
		{
			topScoreToday = scoreTotal;
			PlayerPrefs.SetInt("Poker_TopScoreToday", topScoreToday);
			PlayerPrefs.SetInt("Poker_TopScoreTodayDay", now.DayOfYear);
			PlayerPrefs.SetInt("Poker_TopScoreTodayYear", now.Year);
		}

		return topScore;
	}

	/// <summary>
	/// Adds the time bonus from the done stack's card count and the remaining time. It maps
	/// reasonCode (0 timeout, 1 no moves, 2 manual, 3 complete, anything else unknown) to a sound
	/// and a reason, saves the records, opens the summary view and sends an analytics event.
	/// </summary>
	void showGameSummary(int reasonCode)
	{
		if (tipView != null)
		{
			tipView.hide();
		}

		int remainingCardsCount = doneStack.numCards();
		game.scoreBonusTime(remainingCardsCount, timeNow, timeMax);
		pokerTimerView.setScore(game.score, true, pokerTimerView.getTimerPosition(), "");
		gameDone = true;
		ScoreSummaryView.EndGameReason reason;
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
			default:
				audioModel.Play(audioModel.gameDoneManual);
				reason = ScoreSummaryView.EndGameReason.Unknown;
				break;
		}
		audioModel.PauseMusic(true);
		int hiScore = recordHiScore();
		scoreSummaryView.gameObject.SetActive(true);
		scoreSummaryView.setBestHand(bestHandGame, bestHandToday, bestHandAlltime,
			bestHandScoreGame, bestHandScoreToday, bestHandScoreAlltime,
			bestHandTypeGame, bestHandTypeToday, bestHandTypeAlltime);
		scoreSummaryView.showAnimated(this, reason, Mathf.RoundToInt(game.score), Mathf.RoundToInt(game.scoreFromTime), hiScore, topScoreToday, game.handScores, game.scoredHands);

		// Entry fee from the last match info: cash or points depending on IsCash, times 100, sent
		// as a truncated int string, or 0 when absent.
		bool isCash = false;
		float entryFee = 0f;
		if (TetherSkillzDelegateCommon.lastMatchInfo != null) {
			if (TetherSkillzDelegateCommon.lastMatchInfo.IsCash.HasValue) {
				isCash = TetherSkillzDelegateCommon.lastMatchInfo.IsCash.Value;
			}

			if (isCash) {
				if (TetherSkillzDelegateCommon.lastMatchInfo.EntryCash.HasValue) {
					entryFee = 100f * TetherSkillzDelegateCommon.lastMatchInfo.EntryCash.Value;
				}
			} else {
				if (TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints.HasValue) {
					entryFee = 100f * TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints.Value;
				}
			}
		}

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("multiplayer", game.multiplayer ? 1 : 0);
		param.Add("score", Mathf.RoundToInt(game.score));
		param.Add("reason", reason.ToString());
		param.Add("isCash", isCash);
		param.Add("entryFee", ((int)entryFee).ToString());
		Analytics.track("game Done Poker", param);
	}

	/// <summary>
	/// Stops all coroutines and music and stores the session in both static slots. When a match is
	/// in progress it reports the rounded score behind a transition blocker; otherwise it returns
	/// to the home scene.
	/// </summary>
	public void saveGame()
	{
		StopAllCoroutines();
		audioModel.StopMusic();
		GameSession.ActiveGame = PokerGameSession.ActiveGame = game;
		if (MultiplayerModel.IsMatchInProgress())
		{
			TransitionView.ShowBlocker(transitionColor, () => {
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

	public void startNewGame()
	{
		StopAllCoroutines(); // to clear any leftover cards still doing crap
		shuffleAndDeal();
	}

	public Color transitionColor = Colors.green();

	/// <summary>
	/// In a match, each rule missing from the rules dictionary is passed to addSolitaireParams as
	/// -1. Round time is then set from the session after the rules are added, and instructions show
	/// only while the FTUE counter is zero or less.
	/// </summary>
	void getGameParameters()
	{
		game.multiplayer = MultiplayerModel.IsMatchInProgress();
		if (MultiplayerModel.IsMatchInProgress())
		{
			Dictionary<string, string> mRules = MultiplayerModel.GetMatchRules();
			if (mRules != null)
			{
				float mRoundTime = Tools.getFloat("RoundTime", mRules, -1);
				float mScoreTimeRemain = Tools.getFloat("ScoreTimeRemain", mRules, -1);
				float mScoreMultStage1 = Tools.getFloat("ScoreMultStage1", mRules, -1);
				float mScoreMultStage2 = Tools.getFloat("ScoreMultStage2", mRules, -1);
				float mScoreMultStage3 = Tools.getFloat("ScoreMultStage3", mRules, -1);
				float mScoreMultStage4 = Tools.getFloat("ScoreMultStage4", mRules, -1);
				float mScoreHandOnePair = Tools.getFloat("ScoreHandOnePair", mRules, -1);
				float mScoreHandTwoPair = Tools.getFloat("ScoreHandTwoPair", mRules, -1);
				float mScoreHandThreeOfAKind = Tools.getFloat("ScoreHandThreeOfAKind", mRules, -1);
				float mScoreHandStraight = Tools.getFloat("ScoreHandStraight", mRules, -1);
				float mScoreHandFlush = Tools.getFloat("ScoreHandFlush", mRules, -1);
				float mScoreHandFullHouse = Tools.getFloat("ScoreHandFullHouse", mRules, -1);
				float mScoreHandFourOfAKind = Tools.getFloat("ScoreHandFourOfAKind", mRules, -1);
				float mScoreHandStraightFlush = Tools.getFloat("ScoreHandStraightFlush", mRules, -1);
				float mScoreHandRoyalFlush = Tools.getFloat("ScoreHandRoyalFlush", mRules, -1);
				game.addSolitaireParams(mRoundTime, mScoreTimeRemain,
					mScoreMultStage1, mScoreMultStage2, mScoreMultStage3, mScoreMultStage4,
					mScoreHandOnePair, mScoreHandTwoPair, mScoreHandThreeOfAKind, mScoreHandStraight,
					mScoreHandFlush, mScoreHandFullHouse, mScoreHandFourOfAKind,
					mScoreHandStraightFlush, mScoreHandRoyalFlush);
			}
		}
		setRoundTime(game.roundTime);
		int countSeenFTUE = PlayerPrefs.GetInt("FTUE_seen_Poker", 0);
		showInstructions = countSeenFTUE <= 0;
	}
}
