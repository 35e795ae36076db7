/*
 * Runs a timed Tri Peaks solitaire round on a Unity canvas. It sizes the card layout, spawns every
 * card face down into dealStack, and deals them out to the table stacks and the draw stack. It
 * then reacts to taps by drawing, by swapping cards between the waste and free stacks, or by
 * throwing a table card that is one rank from the waste top onto the waste. After each move,
 * updateCardsMoved recomputes which table cards are uncovered and asks the solver whether the
 * round is won or stuck. A single-step undo is kept in the undo fields, and input, timer and music
 * are paused and resumed together around dialogs, help and app focus changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TriPeaksSolitaireGameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate, IGameControllerDelegate
{
	/// <summary>
	/// Set in Awake to the most recently awoken controller; nothing here clears it.
	/// </summary>
	static public TriPeaksSolitaireGameController instance;
	public InstructionsView helpView;
	public ScoreSummaryView scoreSummaryView;
	public AlertDialog endGameDialog;
	public AlertDialog pauseGameDialog;

	/// <summary>
	/// The same object as TriPeaksSolitaireGameSession.ActiveGame, so the session outlives a scene
	/// reload; saveGame also hands it to GameSession.ActiveGame.
	/// </summary>
	public TriPeaksSolitaireGameSession game;
	TriPeaksSolitaireSolitaireSolver solver;

	public GolfTimerView golfTimerView;
	public GolfStreakView streakView;

	public SolitaireAudioModel audioModel;
	public AudioPanel audioPanel;

	/// <summary>
	/// Only one step of undo is kept: each tracked action overwrites these fields, and
	/// undoTrackClear drops them and disables undoBtn.
	/// </summary>
	enum UndoAction { None, SolveCard, DrawCards };
	UndoAction lastAction;
	/// <summary>
	/// Score captured before the tracked action; undoLastAction hands it back to game.undoScore.
	/// </summary>
	float undoScore;
	/// <summary>
	/// Set when the tracked solve emptied one of the first three table stacks, so undo also
	/// reverses the stack-clear score.
	/// </summary>
	bool undoStackCleared;
	PlayingCard undoCard;
	CardStack undoMoveFrom;
	/// <summary>
	/// How many cards undoDrawCards pulls back from the waste stack.
	/// </summary>
	int undoDrawCardCount;
	int undoStreakCount;
	public Button undoBtn;
	public Button endBtn;

	Vector2 touchPos;

	public Transform inPlayPanel;

	[Header("Card Grid")]
	public float drawCardDelay = 0.05f;
	public float dropCardDelay = 0.025f;
	public float throwCardDelay = 0.1f;
	/// <summary>
	/// Percent of the controller's width given to the card row; computeCardSize clamps the fraction
	/// to 0..1.
	/// </summary>
	public float stackWidthPct = 95;
	public float stackHeightPct = 95;
	/// <summary>
	/// Number of card widths the available width is divided into.
	/// </summary>
	public float fitCardStackCount = 8;
	[HideInInspector] public float cardW;
	[HideInInspector] public float cardH;
	public GridLayoutGroup[] tableStackGrids;
	public GridLayoutGroup drawStackGridV;

	public bool showInstructions = true;

	public Color transitionColor = Colors.green(1f);
	public float gameEndDelay = 2;
	public float gameCompleteDelay = 1;
	public float cardRemainDelay = 0.1f;

	public CardDeck deck;

	public CardStack drawStack;
	public CardStack wasteStack;
	public CardStack freeStack;
	public CardStack dealStack;
	public CardStack doneStack;
	public CardStack[] tableStacks;
	public GameObject drawStackVSpacer;
	public RectTransform scorePanel;
	public RectTransform scorePanelTall;
	public RectTransform scorePanelWide;

	/// <summary>
	/// Set at the start of delayedDeal, before its wait, so help opened during the deal fades the
	/// cards and instructionsDone does not deal a second time.
	/// </summary>
	public bool cardsDealt = false;
	/// <summary>
	/// Guards the end-of-round path so the solver check, the timeout and a manual end show the
	/// summary at most once per deal.
	/// </summary>
	public bool gameDone;

	/// <summary>
	/// Filled by recordHiScore and read as the summary's daily best.
	/// </summary>
	int topScoreToday;

	/// <summary>
	/// Order matters here: the session exists before setDefaultParams, the solver gets the stacks
	/// before any move, and prepareView creates and shuffles the deck before Start spawns cards
	/// from it.
	/// </summary>
	void Awake()
	{
		instance = this;

		// turn off multi-touch to prevent user dragging multiple cards at once
		Input.multiTouchEnabled = false;

		// reset
		Ads.Instance.reset();

		// restore game
		if (TriPeaksSolitaireGameSession.ActiveGame == null)
		{
			TriPeaksSolitaireGameSession.ActiveGame = new TriPeaksSolitaireGameSession();
		}
		game = TriPeaksSolitaireGameSession.ActiveGame;
		game.setDefaultParams();

		// load the audio settings
		AudioModel.loadSettings();
		audioPanel.init(null, true);

		solver = new TriPeaksSolitaireSolitaireSolver();
		solver.setupStacks(tableStacks, drawStack, wasteStack, freeStack);

		Analytics.track("game Start", "mode", "TriPeaksSolitaire");

		prepareView();
	}

	/// <summary>
	/// computeCardSize runs before spawnCards so every spawned card is scaled to the computed size.
	/// New players get the instructions first and instructionsDone deals afterwards; otherwise
	/// input stays paused and the deal starts after one second.
	/// </summary>
	void Start()
	{
		golfTimerView.warmup();
		streakView.reset(false);
		getGameParameters();

		computeCardSize();

		spawnCards();
		undoTrackClear();
		gameDone = false;

		if (showInstructions)
		{
			// Forced because input has not been started yet, which would otherwise make viewHelp
			// return early.
			viewHelp(true);
		}
		else
		{
			hideHelp(false);
			inputPause();
			StartCoroutine(delayedDeal(1));
		}
	}

	void Update()
	{
		if (timeFlowing)
		{
			updateTimer();
		}

        // Space pauses the editor through Debug.Break, a debugging aid.
        if (Input.GetKeyDown("space"))
        {
            Debug.Break();
        }
	}

	/// <summary>
	/// Called when the round clock runs out: play stops at once, and after gameEndDelay seconds the
	/// round ends with reason 0, Timeout.
	/// </summary>
	protected override void timeout()
	{
		inputPause();
		timerPause();

		audioModel.Play(audioModel.outOfTime);

		golfTimerView.spawnTimesUp(null);

		StartCoroutine(Anims.delay(gameEndDelay, () => {
			confirmEndGame(0);
		}));
	}

	/// <summary>
	/// Skipped once the round is over or while an ad is showing. The pause dialog is raised only
	/// under Skillz, and only when neither the summary nor the help view is on screen.
	/// </summary>
	protected override void appPaused()
	{
		if (gameDone || Ads.Instance.adVisible)
		{
			return;
		}

		base.appPaused();

		if (AppModel.SkillzEnabled && !scoreSummaryView.gameObject.activeInHierarchy && !helpView.gameObject.activeInHierarchy)
		{
			pauseGameDialog.gameObject.SetActive(true);
			pauseGameDialog.show();
		}

		audioModel.PauseMusic();
	}

	/// <summary>
	/// Nothing is resumed while the help view is up; instructionsDone restarts input and timer
	/// instead.
	/// </summary>
	protected override void appResumed()
	{
		if (helpView.gameObject.activeInHierarchy)
		{
			return;
		}

		// Under Skillz both resume-on-foreground flags are cleared before the base handler runs,
		// matching the pause dialog raised in appPaused.
		if (AppModel.SkillzEnabled)
		{
			timeResumeOnForeground = false;
			inputResumeOnForeground = false;
		}

		base.appResumed();

		audioModel.ResumeMusic();
	}

	/// <summary>
	/// Ignored unless input is active, so it cannot open over another dialog or during the deal.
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
		pauseGameDialog.show(true);
	}

	/// <summary>
	/// Also closes an end-game dialog left open, without animation.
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

		pauseGameDialog.hide(true);
	}

	/// <summary>
	/// Starts the music, resets streak, undo, timer and score, deals the cards, then draws one card
	/// to start the waste stack. The undo state is cleared again after that first draw so it cannot
	/// be undone, and only then are input and timer started.
	/// </summary>
	IEnumerator delayedDeal(float time)
	{
		audioModel.PlayMusic(audioModel.music, true);

		cardsDealt = true;

		if (time > 0)
		{
			yield return new WaitForSeconds(time);
		}

		streakView.reset(false);
		undoTrackClear();
		gameDone = false;
		timerReset();
		game.resetScore();
		golfTimerView.setScore(game.score);

		yield return dealFromDrawStack();
		requestDrawCards(1);

		// track for undo
		undoTrackClear();

		inputStart();
		timerStart();
	}

	/// <summary>
	/// Creates the deck model on first use and shuffles it with the same arguments shuffleAndDeal
	/// uses.
	/// </summary>
	public void prepareDeck()
	{
		if (deck == null)
		{
			deck = new CardDeck();
		}

		if (deck != null)
		{
			deck.shuffle(1, -1);
		}
	}

	/// <summary>
	/// Fetches the visible card object for a model card, moves it under inPlayPanel and scales it
	/// to cardW by cardH. Returns null for a null model, or when no object or PlayingCard component
	/// is found, which ends the loop in spawnCards.
	/// </summary>
	PlayingCard dealCard(Card card)
	{
		if (card == null)
		{
			return null;
		}

		Vector2 cardSize = new Vector2(cardW, cardH);
		GameObject c = VisibleCards.instance.getCard(this, card);

		if (c != null)
		{
			c.transform.SetParent(inPlayPanel);

			PlayingCard cScript = c.GetComponent<PlayingCard>();

			if (cScript != null)
			{
				cScript.setBaseSize();
				cScript.scaleToSize(cardSize);
				return cScript;
			}
		}
		return null;
	}

	/// <summary>
	/// Deals the whole deck model into dealStack face down, one visible card per dealt model, until
	/// deck.deal or dealCard yields null.
	/// </summary>
	void spawnCards()
	{
		bool done = false;
		do
		{
			Card model = deck.deal();
			PlayingCard c = dealCard(model);
			if (c == null)
			{
				done = true;
			}
			else
			{
				c.hideFace();
				dealStack.addCard(c, true);

				c.pickup(inPlayPanel);
				c.drop(dealStack, false, 0);
			}
		} while (!done);
	}

	/// <summary>
	/// Reshuffles the deck model, gathers every card back into dealStack through resetAllCards,
	/// then redeals without delay.
	/// </summary>
	public void shuffleAndDeal()
	{
		deck.shuffle(1, -1);

		resetAllCards();

		StartCoroutine(delayedDeal(0));
	}

	// ------------------------------------
	// setting card actions
	// ------------------------------------


	public IEnumerator dealFromDrawStack()
	{
		// Deals from dealStack to each table stack in order, then everything left to the draw
		// stack, yielding drawCardDelay between cards. dealStack must hold at least one card per
		// table stack, as each table deal uses the card it takes.
		audioModel.Play(audioModel.deckDealt);

		foreach (PlayingCard c in dealStack.cards)
		{
			c.setMoveable(false, true);
		}

		WaitForSeconds drawWait = new WaitForSeconds(drawCardDelay);

		int stackIndex = 0;
		// Only the last ten table stacks are dealt face up. With 28 table stacks, indices 0 to 17
		// go face down, and 18 to 27 go face up; those are the bottom row that updateCardsMoveable
		// always treats as free.
		int showAfter = tableStacks.Length - 10;
		PlayingCard pc;
		foreach (CardStack stack in tableStacks)
		{
			// deal the top card to the table stack
			pc = dealStack.topCard(true);
			if (stackIndex < showAfter)
			{
				pc.hideFace();
				stack.addCard(pc, true);
				pc.pickup(inPlayPanel);
				pc.drop(stack, true, 0);
				yield return drawWait;
			}
			else
			{
				stack.addCard(pc, true);
				pc.pickup(inPlayPanel);
				pc.dropAndFlip(stack, 0, true, true, true);
				yield return drawWait;
			}

			stackIndex++;
		}

		// deal remainder to draw stack
		while (pc = dealStack.topCard(true))
		{
			pc.hideFace();
			drawStack.addCard(pc, true, true);
			pc.pickup(inPlayPanel);
			pc.drop(drawStack, true, 0);
			yield return drawWait;
		}

		// finish updating the position of the cards in the draw stack
		drawStack.updateCards();

		// Sets which table cards are moveable and runs the solver check on the fresh layout.
		updateCardsMoved();
	}

	// ------------------------------------
	// user actions
	// ------------------------------------

	public void requestToggleWasteFree()
	{
		// A card on the free stack always goes back to the waste first; only with the free stack
		// empty does the waste top move to it.
		PlayingCard card = freeStack.topCard();
		if (card != null)
		{
			moveFreeCardToWaste(card);
		}
		else
		{
			card = wasteStack.topCard();
			if (card != null)
			{
				moveWasteCardToFree(card);
			}
		}
	}

	/// <summary>
	/// Draws exactly one card regardless of game.drawCards and tracks it for undo.
	/// </summary>
	public void requestDrawCardButton()
	{
		if (drawStack.numCards() > 0)
		{
			undoTrackDraw(1);
			drawCards(1);
			updateCardsMoved();
		}
	}

	/// <summary>
	/// A num of zero or less falls back to game.drawCards. The undo count, tracked first as num, is
	/// replaced by the count drawCards really moved: asking for 3 with 2 left in the draw stack
	/// records 2. Returns false when the draw stack is empty.
	/// </summary>
	public bool requestDrawCards(int num)
	{
		if (num <= 0) num = game.drawCards;

		if (drawStack.numCards() > 0)
		{
			undoTrackDraw(num);
			undoDrawCardCount = drawCards(num);
			updateCardsMoved();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves up to num cards from the draw stack onto the waste model first, then animates only
	/// those new top entries. With three moved and drawCardDelay 0.05, they start at 0, 0.05 and
	/// 0.10 seconds, and input is held for 0.15. Drawing always ends the current streak. Returns
	/// the number of cards actually moved.
	/// </summary>
	int drawCards(int num)
	{
		// flip and move waste cards
		// bottom card gets flipped and moved first, firsts lifted and dropped on top
		int cardsMoved = 0;
		float delay = 0.0f;

		// move the cards one at a time
		for (int i = 0; i < num; i++)
		{
			PlayingCard pc = drawStack.topCard(true);
			if (pc == null)
			{
				break;
			}
			wasteStack.addCard(pc, true);

			cardsMoved++;
		}

		// play card draw sound, only if we moved cards
		if (cardsMoved > 0)
		{
			audioModel.PlayRandomPitch(audioModel.draw3);
		}

		// finish any current drop operations
		int wasteCount = wasteStack.cards.Count;
		if (cardsMoved < wasteCount)
		{
			for (int i = 0; i < (wasteCount - cardsMoved); i++)
			{
				if (wasteStack.cards[i].state == PlayingCard.CardState.DroppingToStack)
				{
					wasteStack.cards[i].finishDrop();
				}
			}
		}

		// draw from deck one at a time
		for (int i = (wasteCount - cardsMoved); i < wasteCount; i++)
		{
			PlayingCard pc = wasteStack.cards[i];

			pc.pickup(inPlayPanel);
			pc.dropAndFlip(wasteStack, delay, true, false, false, false);
			pc.allowRaycasts(true);

			// delay the next card
			delay += drawCardDelay;
		}

		// set draw up in the hierarchy
		for (int i = wasteCount - 1; i >= (wasteCount - cardsMoved); i--)
		{
			// Walking down from the top index, each call moves a card to the end of the sibling
			// list, so the lowest of the new cards ends last and is rendered over the others.
			PlayingCard pc = wasteStack.cards[i];
			pc.mTransform.SetAsLastSibling();
		}

		// wait until all the cards are moved before playing the sound
		inputDelay(delay);

		// make sure position gets updated
		wasteStack.requestPositionUpdate();
		drawStack.requestPositionUpdate();

		// reset the card solved streak
		game.resetStreak();
		streakView.reset(true);

		return cardsMoved;
	}

	/// <summary>
	/// Reverses drawCards: pulls up to num cards off the waste back onto the draw stack, flips them
	/// face down with staggered delays, and restores the streak saved when the draw was tracked.
	/// </summary>
	void undoDrawCards(int num)
	{
		// flip and move waste cards
		// bottom card gets flipped and moved first, firsts lifted and dropped on top
		int cardsMoved = 0;
		float delay = 0.0f;

		// move the cards one at a time
		for (int i = 0; i < num; i++)
		{
			PlayingCard pc = wasteStack.topCard(true);
			if (pc == null)
			{
				break;
			}
			drawStack.addCard(pc, false);

			cardsMoved++;
		}

		// play card draw sound, only if we moved cards
		if (cardsMoved > 0)
		{
			audioModel.PlayRandomPitch(audioModel.draw3Undo);
		}

		// draw from deck one at a time
		int drawCount = drawStack.cards.Count;
		for (int i = drawCount - cardsMoved; i < drawCount; i++)
		{
			PlayingCard pc = drawStack.cards[i];

			pc.pickup(inPlayPanel);
			pc.dropAndFlip(drawStack, delay, false, false, false, true);

			// delay the next card
			delay += drawCardDelay;
		}

		// wait until all the cards are moved before playing the sound
		inputDelay(delay);

		wasteStack.updateCards();
		drawStack.requestPositionUpdate();
		// Recomputes moveability only; undoLastAction runs the solver check afterwards through
		// updateCardsMoved.
		updateCardsMoveable();

		// restore the streak
		game.streak = undoStreakCount;
		streakView.setStreak(game.streak);
	}

	/// <summary>
	/// Empties one stack from the top, turning each card face down, making it moveable and
	/// returning it to dealStack.
	/// </summary>
	void resetStackCards(CardStack stack)
	{
		bool done = false;
		do
		{
			PlayingCard pc = stack.topCard(true);
			if (pc == null)
			{
				done = true;
			}
			else
			{
				pc.setMoveable(true, false);
				pc.hideFace();
				pc.allowRaycasts(true);
				pc.parentStack.removeCard(pc, false);
				dealStack.addCard(pc, true);
				pc.pickup(inPlayPanel);
				pc.drop(dealStack, false, 0);
			}
		} while (!done);
	}

	/// <summary>
	/// Every card ends in dealStack, and then sortToDeck is handed the deck model, after which
	/// delayedDeal can deal again.
	/// </summary>
	public void resetAllCards()
	{
		foreach (CardStack stack in tableStacks)
		{
			resetStackCards(stack);
		}
		resetStackCards(drawStack);
		resetStackCards(wasteStack);
		resetStackCards(freeStack);
		resetStackCards(doneStack);

		dealStack.sortToDeck(deck);
	}

	// ------------------------------------
	// Prepare the view
	// ------------------------------------

	void computeCardSize()
	{
		// Card width is the usable width split into fitCardStackCount parts, then shrunk to fit
		// the first table grid's area. For example, a 1000-wide controller with stackWidthPct 95
		// and fitCardStackCount 8 gives 950 / 8 = 118.75, and cardH is that value divided by
		// VisibleCards.DefaultAspect.
		RectTransform t = (RectTransform)(this.transform);
		Rect mainRect = t.rect;

		float grid0width = Screen.width;
		float grid0height = Screen.height;

		RectTransform gridRect = (RectTransform)(tableStackGrids[0].transform);
		Rect toWorld = gridRect.rect;
		// Both limits of the first table grid are scaled by stackWidthPct.
		grid0height = Mathf.Clamp01(stackWidthPct / 100) * toWorld.height;
		grid0width = Mathf.Clamp01(stackWidthPct / 100) * toWorld.width;

		float ratio = VisibleCards.DefaultAspect;

		// this is the available size for all cards
		float w = Mathf.Clamp01(stackWidthPct / 100) * mainRect.width;

		// we want to show the whole current hand, compute the size that fits and capture the remainder in the spacing
		cardW = w / fitCardStackCount;
		cardH = cardW / ratio;

		// make sure one whole card will fit
		float spacing = cardW;
		// An over-wide card is clamped to the grid width, with the height following from the
		// aspect; the height check after it can shrink both again.
		if (cardW > grid0width)
		{
			cardW = grid0width;
			cardH = cardW / ratio;
			w = cardW * fitCardStackCount;
		}

		// make sure max height is not exceeded
		if (cardH > grid0height)
		{
			cardH = grid0height;
			cardW = cardH * ratio;
			w = cardW * fitCardStackCount;
		}

		Vector2 cSize = new Vector2(cardW, cardH);
		// spacing still holds the unclamped width, so the horizontal gap is that width over
		// fitCardStackCount + 1, e.g. 118.75 / 9 ≈ 13.2, with a fixed vertical gap of 5.
		Vector2 spacingVector = new Vector2(spacing / (fitCardStackCount + 1), (5));
		foreach (GridLayoutGroup grid in tableStackGrids)
		{
			grid.cellSize = cSize;
			grid.spacing = spacingVector;
		}
		drawStackGridV.cellSize = cSize;

		Rect r = tableStackGrids[0].transform.worldRect();
		foreach (CardStack stack in tableStacks)
		{
			stack.updateCardSize(cSize, r);
		}
		drawStack.updateCardSize(cSize);
		wasteStack.updateCardSize(cSize);
		freeStack.updateCardSize(cSize);
		doneStack.updateCardSize(cSize);

		// The deal, draw and free stack rects are set to exactly one card in size, centred on
		// their anchors by equal and opposite offsets.
		RectTransform rTop = (RectTransform)(dealStack.mTransform);
		rTop.offsetMax = (cSize) * 0.5f;
		rTop.offsetMin = -rTop.offsetMax;
		rTop = (RectTransform)(drawStack.mTransform);
		rTop.offsetMax = (cSize) * 0.5f;
		rTop.offsetMin = -rTop.offsetMax;
		rTop = (RectTransform)(freeStack.mTransform);
		rTop.offsetMax = (cSize) * 0.5f;
		rTop.offsetMin = -rTop.offsetMax;
	}

	/// <summary>
	/// Runs from Awake: readies the deck, hides the help view, zeroes the score display and sets
	/// the timer to game.roundTime.
	/// </summary>
	void prepareView()
	{
		// prepare the card deck
		prepareDeck();

		// setup the view
		if (helpView != null)
		{
			helpView.gameObject.SetActive(false);
		}
		golfTimerView.setScore(0);
		setRoundTime(game.roundTime);
		timerReset();
	}

	// ------------------------------------
	// ICardGameDelegate
	// ------------------------------------

	public bool dragAllowed()
	{
		// Dragging is disabled; cards move only through tapCard, so the drag-related delegate
		// members below do nothing.
		return false;
	}

	public bool isDraggingCard()
	{
		return false;
	}

	public PlayingCard getDragCard()
	{
		return null;
	}

	// select a card to pick up
	public bool pickupCard(PlayingCard card, bool force = false)
	{
		// Always refuses, so the call in solveCardRemain has no effect here.
		return false;
	}

	// drag a card and place it in the parent grid at the mouse position
	public void dragCard(PlayingCard card)
	{
	}

	// get the card from the parent stack panel and move it into the game board
	public void dropCard(PlayingCard card, bool onlyToParent = false)
	{
	}

	/// <summary>
	/// Two cards pair when their Card.Value numbers differ by exactly one, e.g. 7 and 8, or when
	/// they are an Ace and a King, which wraps the ranks around. Suits are ignored, and a null on
	/// either side never pairs.
	/// </summary>
	public bool canPairCards(PlayingCard c1, PlayingCard c2)
	{
		if (c1 == null || c2 == null)
		{
			return false;
		}

		int v1 = (int)c1.model.val;
		int v2 = (int)c2.model.val;

		if (Mathf.Abs(v1 - v2) == 1 ||
			(c1.model.val == Card.Value.Ace && c2.model.val == Card.Value.King) ||
			(c2.model.val == Card.Value.Ace && c1.model.val == Card.Value.King))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Routes a tap by the card's stack. Returns true only when a draw happened or a table card was
	/// solved; swaps, shakes and ignored taps return false.
	/// </summary>
	public bool tapCard(PlayingCard card)
	{
		if (!isInputActive())
		{
			return false;
		}

		if (card.parentStack == drawStack)
		{
			return requestDrawCards(game.drawCards);
		}
		else if (card.parentStack.type == CardStack.StackType.Waste)
		{
			// move waste card to the free stack
			if (freeStack.numCards() <= 0)
			{
				moveWasteCardToFree(card);
			}
			else
			{
				audioModel.PlayRandomPitch(audioModel.shakeCard);
				card.shake();
			}
		}
		else if (card.parentStack.type == CardStack.StackType.Free)
		{
			// move free card to waste stack
			moveFreeCardToWaste(card);
		}
		else if (card.parentStack.type != CardStack.StackType.Table)
		{
			audioModel.PlayRandomPitch(audioModel.shakeCard);
			card.shake();
		}
		else if (card.parentStack.isTop(card) && card.moveable)
		{
			// A table card must be on top of its stack, uncovered as set by updateCardsMoveable,
			// and must pair with the waste top.
			PlayingCard wasteCard = wasteStack.topCard();
			if (canPairCards(card, wasteCard))
			{
				// move card to the foundation
				solveCard(card);
				updateCardsMoved();
				return true;
			}
			else
			{
				audioModel.PlayRandomPitch(audioModel.shakeCard);
				card.shake();
			}
		}

		return false;
	}

	void moveFreeCardToWaste(PlayingCard card)
	{
		// Swaps between the waste and free stacks cannot be undone, so they drop any tracked undo
		// first.
		undoTrackClear();
		audioModel.PlayRandomPitch(audioModel.throwCard);

		CardStack stack = card.parentStack;
		stack.removeCard(card, false);

		wasteStack.addCard(card, true, true);
		card.pickup(inPlayPanel);
		card.drop(wasteStack, true, 0, inPlayPanel);
		card.allowRaycasts(true);
	}

	void moveWasteCardToFree(PlayingCard card)
	{
		undoTrackClear();
		audioModel.PlayRandomPitch(audioModel.throwCard);

		CardStack stack = card.parentStack;
		stack.removeCard(card, false);

		freeStack.addCard(card, true, true);
		card.pickup(inPlayPanel);
		card.drop(freeStack, true, 0, inPlayPanel);
		card.allowRaycasts(true);
	}

	/// <summary>
	/// Used after a win for each card left in the draw stack: throws it to doneStack and adds the
	/// remaining-card score.
	/// </summary>
	void solveCardRemain(PlayingCard card)
	{
		audioModel.Play(audioModel.moveToFoundation);
		audioModel.PlayRandomPitch(audioModel.throwCard);

		pickupCard(card, true);

		drawStack.removeCard(card, false);
		doneStack.addCard(card, true, true);
		card.dropThrow(doneStack, true, 0, inPlayPanel);
		game.scoreCardRemain();
		timerView.setScore(game.score, true, card.mTransform.position);
	}

	/// <summary>
	/// Score order matters: the stack-clear bonus comes first, then the card score, then
	/// scoreStreak, which works from the streak before this card. A source stack among
	/// tableStacks[0..2] counts as cleared; those are the top row that updateCardsMoveable lists
	/// first.
	/// </summary>
	void solveCard(PlayingCard card)
	{
		// track for undo
		undoTrackSolveCard(card);

		audioModel.Play(audioModel.moveToFoundation, game.streak);
		audioModel.PlayRandomPitch(audioModel.throwCard);

		CardStack stack = card.parentStack;
		stack.removeCard(card, false);

		wasteStack.addCard(card, true, true);
		card.tearDropThrow(wasteStack, 0, inPlayPanel);

		// track stacks completed
		bool completedStack = false;
		if (stack == tableStacks[0] ||
			stack == tableStacks[1] ||
			stack == tableStacks[2])
		{
			// stack completed!!!
			completedStack = true;
		}

		if (completedStack)
		{
			audioModel.Play(audioModel.clearStack, game.solvedStacks);

			// track for undo
			undoTrackSolveStack();

			game.scoreStackClear();
			golfTimerView.setScoreWithStackBonus(game.score, card.mTransform.position, game.solvedStacks - 1, false);
		}

		// update the score
		game.scoreCard();
		golfTimerView.setScore(game.score, true, card.mTransform.position);

		// update the streak after calculating bonus points, which uses the last streak
		float streakDelta;
		int bonus;
		game.scoreStreak(out streakDelta, out bonus);
		if (bonus > 0)
		{
			golfTimerView.setScoreWithStreakBonus(game.score, streakView.transform.position, bonus);
		}
		streakView.setStreak(game.streak);
	}

	/// <summary>
	/// Takes undoCard off the waste and puts it back on undoMoveFrom. The card that was the stack's
	/// top is marked unmoveable first, and updateCardsMoved in undoLastAction recomputes the rest.
	/// The caller has already restored the score, so only the stack-clear state is reversed here,
	/// when flagged.
	/// </summary>
	void undoSolveCard()
	{
		// undo streak and score
		game.undoScoreCard();
		streakView.setStreak(game.streak);

		// remove the card from the waste stack
		undoCard.parentStack.removeCard(undoCard, true);

		// return 'solved' flag to top card in main stack
		PlayingCard pc = undoMoveFrom.topCard();
		if (pc != null)
		{
			pc.setMoveable(false, true);
		}

		// return card to original stack
		undoMoveFrom.addCard(undoCard, false);
		undoCard.drop(undoMoveFrom, true, 0);

		// undo stack clear
		if (undoStackCleared)
		{
			game.undoStackClear();
		}
	}

	/// <summary>
	/// Records enough to reverse a draw: the count, the score and the current streak, since drawing
	/// resets the streak.
	/// </summary>
	void undoTrackDraw(int cards)
	{
		lastAction = UndoAction.DrawCards;
		undoBtn.interactable = true;
		undoScore = game.score;
		undoDrawCardCount = cards;
		undoStreakCount = game.streak;
	}

	/// <summary>
	/// Called before the card leaves its stack, so undoMoveFrom is the table stack;
	/// undoStackCleared starts false and undoTrackSolveStack may set it.
	/// </summary>
	void undoTrackSolveCard(PlayingCard card)
	{
		lastAction = UndoAction.SolveCard;
		undoMoveFrom = card.parentStack;
		undoCard = card;
		undoBtn.interactable = true;
		undoScore = game.score;
		undoStackCleared = false;
	}

	void undoTrackSolveStack()
	{
		undoStackCleared = true;
	}

	void undoTrackClear()
	{
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	/// <summary>
	/// Restores the saved score first, then reverses the board move. After any undo, or none, the
	/// tracked action is dropped, so a second press does nothing.
	/// </summary>
	public void undoLastAction()
	{
		if (!isInputActive())
		{
			return;
		}

		switch (lastAction)
		{
			case UndoAction.SolveCard:
				// restore score
				game.undoScore(undoScore);
				undoSolveCard();
				break;

			case UndoAction.DrawCards:
				// restore score
				game.undoScore(undoScore);
				undoDrawCards(undoDrawCardCount);
				break;
		}

		// set undo state
		updateCardsMoved();
		golfTimerView.setScore(game.score, true);
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	public void hideHelp(bool animated)
	{
		if (helpView == null)
		{
			return;
		}
		helpView.hideInstructions();
	}

	/// <summary>
	/// Fades the table and waste cards to fully transparent or fully opaque over 0.1 seconds,
	/// holding input for 0.2 seconds so taps are ignored during the fade.
	/// </summary>
	void toggleActiveCards(bool visible)
	{
		// disable card input for a moment
		inputDelay(0.2f);

		float alphaEnd = visible ? 1f : 0;
		float alphaStart = 1f - alphaEnd;

		StartCoroutine(Anims.interp(0.1f, 0f, Anims.Modes.EaseIn, (float pct) => {
			float a = Mathf.Lerp(alphaStart, alphaEnd, pct);
			foreach (CardStack stack in tableStacks)
			{
				foreach (PlayingCard pc in stack.cards)
				{
					CanvasGroup cg = pc.gameObject.GetComponent<CanvasGroup>();
					if (cg != null)
					{
						cg.alpha = a;
					}
				}
			}
			foreach (PlayingCard pc in wasteStack.cards)
			{
				CanvasGroup cg = pc.gameObject.GetComponent<CanvasGroup>();
				if (cg != null)
				{
					cg.alpha = a;
				}
			}
		}));
	}

	// button action
	public void viewHelp(bool forced = false)
	{
		// Without forced, help opens only during active play. Each opening bumps the FTUE counter
		// that getGameParameters reads to decide whether help is shown automatically next time.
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

		// hide any curently showing loading screen, it will restarted after instructions are done
		LoadingScreenView.Hide();

		// update the FTUE count
		int count = PlayerPrefs.GetInt("FTUE_seen_TriPeaksSolitaire", 0);
		PlayerPrefs.SetInt("FTUE_seen_TriPeaksSolitaire", count + 1);

		// update the state so this doesn't happen again
		showInstructions = false;

		helpView.showInstructions(this);
	}

	/// <summary>
	/// If no deal has started yet, this starts the first one from a reset dealStack; otherwise the
	/// faded cards come back and play resumes.
	/// </summary>
	public void instructionsDone()
	{
		// end the game if paused
		if (!cardsDealt)
		{
			resetAllCards();
			StartCoroutine(delayedDeal(0));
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

	// ------------------------------------
	// user actions
	// ------------------------------------

	public void goBack()
	{
		TransitionView.LoadScene(false, AppModel.HomeScene);
	}

	/// <summary>
	/// Every board change ends here: moveability is refreshed before the solver inspects the board.
	/// </summary>
	void updateCardsMoved()
	{
		updateCardsMoveable();
		updateSolver();
	}

	/// <summary>
	/// Maps a table index in the first three rows to the first of the two stacks that cover it; the
	/// second is always the next index. Row 2, indices 9 to 17, uses which + 9, so 9 is covered by
	/// 18 and 19.
	/// </summary>
	int getCoverParent(int which)
	{
		switch (which)
		{
			case 0:
				return 3;
			case 1:
				return 5;
			case 2:
				return 7;
			case 3:
				return 9;
			case 4:
				return 10;
			case 5:
				return 12;
			case 6:
				return 13;
			case 7:
				return 15;
			case 8:
				return 16;
			default:
				return which + 9;
		}
	}

	/// <summary>
	/// Walks the table as rows of 3, 6, 9 and 10 stacks, indexed 0 to 27. Bottom-row tops are
	/// always moveable. A higher card becomes moveable, and is flipped face up, only once both
	/// covering stacks are empty; for example, stack 0 opens only when stacks 3 and 4 have no
	/// cards.
	/// </summary>
	void updateCardsMoveable()
	{
		// the card to draw from is always moveable
		foreach (PlayingCard card in drawStack.cards)
		{
			card.setMoveable(true, true);
		}

		int index = 0;
		for (int r = 0; r < 4; r++)
		{
			int n = 10;
			switch (r)
			{
				case 0:
					n = 3;
					break;
				case 1:
					n = 6;
					break;
				case 2:
					n = 9;
					break;
				default:
					break;
			}

			for (int i = 0; i < n; i++)
			{
				CardStack stack = tableStacks[index];
				PlayingCard card = stack.topCard();
				if (card != null)
				{
					if (r >= 3)
					{
						// allow moving any top card on the last row
						card.setMoveable(true);
					}
					else
					{
						int cover = getCoverParent(index);
						CardStack covera = tableStacks[cover];
						CardStack coverb = tableStacks[cover + 1];

						if (covera.topCard() != null || coverb.topCard() != null)
						{
							// the cards covering this card are still in the stack
							card.setMoveable(false);
						}
						else
						{
							if (!card.faceUp)
							{
								card.showFace();
							}
							card.setMoveable(true);
						}
					}
				}
				index++;
			}
		}
	}

	/// <summary>
	/// A win is checked before out-of-moves. Both paths set gameDone, stop input and timer and drop
	/// the undo, so the final move cannot be taken back.
	/// </summary>
	void updateSolver()
	{
		// check for end game state
		if (gameDone)
		{
			return;
		}

		if (solver.checkGameComplete())
		{
			gameDone = true;

			// disable ui touch and timer
			inputPause();
			timerPause();

			undoTrackClear();

			StartCoroutine(solveRemainCards());
		}
		else if (solver.checkGameOutOfMoves())
		{
			gameDone = true;

			// disable ui touch and timer
			inputPause();
			timerPause();

			audioModel.Play(audioModel.outOfMoves);

			undoTrackClear();

			// display message
			golfTimerView.spawnOutOfMoves(null);

			StartCoroutine(Anims.delay(gameEndDelay, () => {
				showGameSummary(1);
			}));
		}
	}

	/// <summary>
	/// Plays the win, waits gameCompleteDelay, throws each leftover draw-stack card with
	/// cardRemainDelay between them, then shows the summary with reason 3, Complete.
	/// </summary>
	IEnumerator solveRemainCards()
	{
		audioModel.Play(audioModel.matchSolved);

		// display message
		golfTimerView.spawnGameComplete(null);

		yield return new WaitForSeconds(gameCompleteDelay);

		PlayingCard card;
		while (card = drawStack.topCard())
		{
			solveCardRemain(card);

			yield return new WaitForSeconds(cardRemainDelay);
		}

		showGameSummary(reasonCode: 3);
	}

	/// <summary>
	/// Works only from active play; pauses input, timer and music before showing the end-game
	/// confirmation.
	/// </summary>
	public void requestEndGame()
	{
		if (!isInputActive())
		{
			return;
		}

		// disable ui touch and timer
		inputPause();
		timerPause();

		// stop parent audio class from adjusting the music volume during an overlay
		audioModel.PauseMusic();

		audioModel.Play(audioModel.endgameShow);

		endGameDialog.gameObject.SetActive(true);
		endGameDialog.show(true);
	}

	public void cancelEndGame()
	{
		inputStart();
		timerStart();

		audioModel.Play(audioModel.endgameHide);

		audioModel.ResumeMusic();

		endGameDialog.hide(true);
	}

	/// <summary>
	/// Ends play whatever the source; the gameDone check means a round already ended by the solver
	/// does not show a second summary.
	/// </summary>
	public void confirmEndGame(int reasonCode)
	{
		// close any dialogs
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
	/// Updates the all-time best and the daily best in PlayerPrefs from the rounded score, and
	/// returns the all-time best. The stored daily best counts only if its saved day of year and
	/// year both match today, so a new day starts from 0.
	/// </summary>
	int recordHiScore()
	{
		// get the current hi-score and update if needed (score from game)
		int hiScore = PlayerPrefs.GetInt("HIGHSCORE_TriPeaksSolitaire", 0);
		int score = Mathf.RoundToInt(game.score);
		if (hiScore < score)
		{
			hiScore = score;
			PlayerPrefs.SetInt("HIGHSCORE_TriPeaksSolitaire", score);
		}

		DateTime now = DateTime.Now;
		int day = PlayerPrefs.GetInt("TriPeaksSolitaire_TopScoreTodayDay", -1);
		int year = PlayerPrefs.GetInt("TriPeaksSolitaire_TopScoreTodayYear", -1);
		if (now.DayOfYear != day || now.Year != year)
		{
			topScoreToday = 0;
		}
		else
		{
			topScoreToday = PlayerPrefs.GetInt("TriPeaksSolitaire_TopScoreToday");
		}

		if (topScoreToday < score)
		{
			topScoreToday = score;
			PlayerPrefs.SetInt("TriPeaksSolitaire_TopScoreToday", topScoreToday);
			PlayerPrefs.SetInt("TriPeaksSolitaire_TopScoreTodayDay", now.DayOfYear);
			PlayerPrefs.SetInt("TriPeaksSolitaire_TopScoreTodayYear", now.Year);
		}

		return hiScore;
	}

	/// <summary>
	/// The time bonus is added before the summary is built, so the shown totals include it. Reason
	/// codes: 0 Timeout, 1 NoMoves, 2 Manual, 3 Complete, and anything else Unknown.
	/// </summary>
	void showGameSummary(int reasonCode)
	{
		// add time remaining score after the scoreSummaryView has been shown
		game.scoreBonusTime(timeNow, timeMax);
		golfTimerView.setScore(game.score, true, golfTimerView.getTimerPosition());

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
				// app pause
				audioModel.Play(audioModel.gameDoneManual);
				reason = ScoreSummaryView.EndGameReason.Unknown;
				break;
		}
		audioModel.PauseMusic(true);

		scoreSummaryView.gameObject.SetActive(true);
		// C# evaluates arguments left to right, so recordHiScore runs before topScoreToday is read
		// and the summary gets the updated daily best.
		scoreSummaryView.show(this, reason, Mathf.RoundToInt(game.score), Mathf.RoundToInt(game.scoreFromTime), Mathf.RoundToInt(game.scoreFromCards),
										recordHiScore(), topScoreToday);

        Analytics.track("game Done TriPeaksSolitaire", "multiplayer", game.multiplayer ? 1 : 0, "score", Mathf.RoundToInt(game.score), "cards", game.solvedCards);
    }

	// ------------------------------------
	// score summary actions
	// ------------------------------------

	public void saveGame()
	{
		// Stops every running coroutine and the music before leaving. In a multiplayer match the
		// score is reported behind a transition blocker; otherwise the home scene loads.
		StopAllCoroutines();

		audioModel.StopMusic();

		GameSession.ActiveGame = TriPeaksSolitaireGameSession.ActiveGame = game;

		if (MultiplayerModel.IsMatchInProgress())
		{
			TransitionView.ShowBlocker(transitionColor, () => {
				audioModel.StopTrailingSounds();
				MultiplayerModel.ReportScore(Mathf.RoundToInt(game.score));
			});
		}
		else
		{
			audioModel.StopTrailingSounds();

			TransitionView.LoadScene(true, AppModel.HomeScene, Colors.black(1f));
		}
	}

	public void startNewGame()
	{
		// Stops pending coroutines, such as a delayed summary, before reusing the shuffle, reset
		// and immediate redeal path.
		StopAllCoroutines();
		shuffleAndDeal();
	}

	void getGameParameters()
	{
		// In a multiplayer match the match rules override the session's parameters, with -1 passed
		// for each missing key.
		game.multiplayer = MultiplayerModel.IsMatchInProgress();
		if (MultiplayerModel.IsMatchInProgress())
		{
			Dictionary<string, string> rules = MultiplayerModel.GetMatchRules();
			if (rules != null)
			{
				// get rules
				int drawCards = Tools.getInt("DrawCards", rules, -1);
				float roundTime = Tools.getFloat("RoundTime", rules, -1);
				float scoreGameDone = Tools.getFloat("ScoreGameDone", rules, -1);
				float scorePairWaste = Tools.getFloat("ScorePairWaste", rules, -1);
				float scoreTimeRemain = Tools.getFloat("ScoreTimeRemain", rules, -1);
				float scoreCardsRemain = Tools.getFloat("ScoreCardsRemain", rules, -1);
				float scoreStackBase = Tools.getFloat("ScoreStackBase", rules, -1);
				float scoreStackEach = Tools.getFloat("ScoreStackEach", rules, -1);
				float scoreStackFinal = Tools.getFloat("ScoreStackFinal", rules, -1);
				float scoreStreakStep = Tools.getFloat("ScoreStreakStep", rules, -1);

				game.addSolitaireParams(drawCards, roundTime, scoreGameDone, scorePairWaste, scoreTimeRemain, scoreCardsRemain, scoreStackBase, scoreStackEach, scoreStackFinal, scoreStreakStep);
			}
		}

		setRoundTime(game.roundTime);

		int seenFTUE = PlayerPrefs.GetInt("FTUE_seen_TriPeaksSolitaire", 0);
		// Instructions turn on only when the FTUE counter is still zero or less.
		showInstructions = (seenFTUE <= 0);
	}
}
