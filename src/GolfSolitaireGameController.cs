/*
 * Runs one timed round of golf solitaire in Unity. Awake and Start set up the shared session, the
 * solver and the card views. delayedDeal deals five face-up rows to the table columns, puts the
 * rest face down on the draw stack and flips one card to the waste. After that, play is driven by
 * taps through tapCard: a column's top card moves to the waste when its rank is one away from the
 * waste top, and drawing a card resets the streak. Each move keeps a one-step undo snapshot in
 * fields and then calls updateCardsMoved, whose solver check can end the round. Every ending goes
 * through showGameSummary with a reason code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dragging is switched off in the ICardGameDelegate methods, so every move comes through tap
/// handlers.
/// </summary>
public class GolfSolitaireGameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate, IGameControllerDelegate {
	/// <summary>
	/// Set in Awake, so it points at the controller that woke last.
	/// </summary>
	public static GolfSolitaireGameController instance;
	public InstructionsView helpView;
	public ScoreSummaryView scoreSummaryView;
	public AlertDialog endGameDialog;
	public AlertDialog pauseGameDialog;

	/// <summary>
	/// The same object as GolfSolitaireGameSession.ActiveGame; saveGame also publishes it as
	/// GameSession.ActiveGame.
	/// </summary>
	public GolfSolitaireGameSession game;
	/// <summary>
	/// Holds references to the stacks passed in Awake and is queried by updateSolver after every
	/// move.
	/// </summary>
	GolfSolitaireSolitaireSolver solver;
	public GolfTimerView golfTimerView;
	public GolfStreakView streakView;
	public SolitaireAudioModel audioModel;
	public AudioPanel audioPanel;

	/// <summary>
	/// Only one level of undo exists; None means the undo button stays disabled.
	/// </summary>
	enum UndoAction {
		None,
		SolveCard,
		DrawCards
	}
	UndoAction lastAction;
	/// <summary>
	/// Score taken before the last undoable action; undoLastAction restores it before reversing the
	/// move.
	/// </summary>
	float undoScore;
	/// <summary>
	/// Set when the solved card emptied its column, so undo also reverses the stack-clear scoring.
	/// </summary>
	bool undoStackCleared;
	PlayingCard undoCard;
	CardStack undoMoveFrom;
	/// <summary>
	/// requestDrawCards overwrites this with the count actually moved, which can be lower than
	/// requested when the draw stack runs short.
	/// </summary>
	int undoDrawCardCount;
	/// <summary>
	/// Streak before a draw; drawing resets the streak, so undoing a draw puts this value back.
	/// </summary>
	int undoStreakCount;
	public Button undoBtn;
	public Button endBtn;

	Vector2 touchPos;

	public Transform inPlayPanel;
	/// <summary>
	/// Overwritten by computeCardSize in Start; dealCard scales each card to this size.
	/// </summary>
	public float cardW;
	public float cardH;

	public GridLayoutGroup[] tableStackGrids;
	public GridLayoutGroup drawStackGridV;

	public CardDeck deck;

	public CardStack drawStack;
	public CardStack wasteStack;
	public CardStack freeStack;
	public CardStack dealStack;
	public CardStack doneStack;
	public CardStack[] tableStacks;

	public Transform[] tableFlares;

	public GameObject drawStackVSpacer;

	public RectTransform scorePanel;
	public RectTransform scorePanelTall;
	public RectTransform scorePanelWide;

	public Image drawStackGlow;
	public Text drawStackCost;
	public Text drawStackCostLabel;
	public Text drawNextTitleLabel;
	public Text drawNextValueLabel;

	/// <summary>
	/// Per-card stagger for deals, draws and undone draws; the total also sets how long input is
	/// blocked.
	/// </summary>
	public float drawCardDelay = 0.05f;
	public float dropCardDelay = 0.025f;
	public float throwCardDelay = 0.1f;

	/// <summary>
	/// Divided by 100 and clamped to 0..1, so values above 100 act as 100.
	/// </summary>
	public float stackWidthPct = 95.0f;
	public float stackHeightPct = 95.0f;
	/// <summary>
	/// Number of card widths fitted across the panel width in computeCardSize.
	/// </summary>
	public float fitCardStackCount = 8;

	/// <summary>
	/// x is the start and y the end of the vertical local offset used for a column's flare when
	/// that column is cleared.
	/// </summary>
	public Vector2 flareDist = new Vector2(-300, 300);
	public float flareTime = 0.5f;
	public Anims.Modes flareMode = Anims.Modes.Linear;

	public bool showInstructions = true;
	public Color transitionColor = Colors.green ();
	public float gameEndDelay = 2.0f;
	public float gameCompleteDelay = 1.0f;
	public float cardRemainDelay = 0.1f;

	/// <summary>
	/// Set at the start of delayedDeal; instructionsDone uses it to choose between dealing and
	/// resuming.
	/// </summary>
	public bool cardsDealt;
	/// <summary>
	/// Stops updateSolver, confirmEndGame and appPaused from acting once the round has ended, so
	/// the summary is shown once.
	/// </summary>
	public bool gameDone;

	/// <summary>
	/// Reuses the active session if one exists. setDefaultParams runs here, and match rules are
	/// layered on top later in Start by getGameParameters.
	/// </summary>
	void Awake() {
		instance = this;

		// Single touch keeps taps one at a time, which the one-step undo snapshot relies on.
		Input.multiTouchEnabled = false;
		Ads.Instance.reset ();

		audioModel.ResumeListener ();

		//load game session
		if (GolfSolitaireGameSession.ActiveGame == null) {
			GolfSolitaireGameSession.ActiveGame = new GolfSolitaireGameSession ();
		}
		game = GolfSolitaireGameSession.ActiveGame;
		game.setDefaultParams ();

		AudioModel.loadSettings ();
		audioPanel.init ();

		solver = new GolfSolitaireSolitaireSolver ();
		// Must run before the first updateSolver call, which happens after the deal.
		solver.setupStacks (tableStacks, drawStack, wasteStack, freeStack);

		Analytics.track ("game Start", "mode", "golfSolitaire");

		prepareView ();
	}

	/// <summary>
	/// Order matters: card size must be known before spawnCards, because dealCard scales each card
	/// to cardW and cardH.
	/// </summary>
	void Start() {
		golfTimerView.warmup ();
		streakView.reset ();

		getGameParameters ();

		computeCardSize ();
		spawnCards ();
		undoTrackClear ();

		gameDone = false;

		// On the first run the instructions open and the deal waits for instructionsDone.
		// Otherwise input stays paused and the deal starts after one second.
		if (showInstructions) {
			viewHelp (true);
		} else {
			hideHelp (false);
			inputPause ();
			StartCoroutine (delayedDeal(1.0f));
		}
	}

	bool firstInput = false;
	void Update() {
		// Until the first tap of a deal, timeBuffer is refreshed every frame to twice the frame
		// time. tapCard sets firstInput, which stops the refresh, and delayedDeal clears it again.
		if (!firstInput) {
			timeBuffer = Time.deltaTime * 2.0f;
		}

		if (timeFlowing) {
			updateTimer ();
		}

		// Pauses the editor when space is pressed.
		if (Input.GetKeyDown ("space")) {
			Debug.Break ();
		}
	}

	/// <summary>
	/// When the clock runs out, input and timer stop and confirmEndGame(0) runs after gameEndDelay.
	/// That maps to the Timeout reason unless the round already ended.
	/// </summary>
	protected override void timeout() {
		inputPause ();
		timerPause ();
		audioModel.Play (audioModel.outOfTime);
		AudioModel.TriggerImpact (AudioModel.Impact.Heavy);
		golfTimerView.spawnTimesUp ();
		StartCoroutine (Anims.delay (gameEndDelay, () => {
			confirmEndGame(0);
		}));
	}

	/// <summary>
	/// Does nothing after the round ends or while an ad is up. With the app flag on, the pause
	/// dialog appears only if neither the summary nor the help view is showing.
	/// </summary>
	protected override void appPaused() {
		if (gameDone || Ads.Instance.adVisible) {
			return;
		}

		base.appPaused();

		if (AppModel.SkillzEnabled) {
			if (!scoreSummaryView.gameObject.activeInHierarchy) {
				if (!helpView.gameObject.activeInHierarchy) {
					pauseGameDialog.gameObject.SetActive(true);
					pauseGameDialog.show (false);
				}
			}
		}

		audioModel.PauseMusic (false);
	}

	/// <summary>
	/// While help is open the game stays paused. With the app flag on, the base class's
	/// resume-on-foreground flags are cleared before calling it.
	/// </summary>
	protected override void appResumed() {
		if (helpView.gameObject.activeInHierarchy) {
			return;
		}

		if (AppModel.SkillzEnabled) {
			timeResumeOnForeground = false;
			inputResumeOnForeground = false;
		}

		base.appResumed ();

		audioModel.ResumeMusic (true);
	}

	public void pauseGame() {
		// Ignored while input is inactive, so it cannot open over another dialog or during a deal.
		if (!isInputActive ()) {
			return;
		}

		inputPause ();
		timerPause ();
		audioModel.PauseMusic (false);

		pauseGameDialog.gameObject.SetActive(true);
		pauseGameDialog.show (true);
	}

	public void unpauseGame() {
		inputStart ();
		timerStart ();

		audioModel.ResumeMusic (true);

		// Closes the end-game dialog too, in case both were open.
		if (endGameDialog.gameObject.activeInHierarchy) {
			endGameDialog.hide (false);
		}

		pauseGameDialog.hide (true);
	}

	/// <summary>
	/// Resets streak, undo, timer and score, runs the deal animation, then draws the starting waste
	/// card.
	/// </summary>
	IEnumerator delayedDeal(float time) {
		audioModel.PlayMusic (audioModel.music, true, true);

		cardsDealt = true;
		firstInput = false;
		if (time > 0.0f) {
			yield return new WaitForSeconds (time);
		}

		streakView.reset ();
		undoTrackClear ();
		gameDone = false;

		timerReset ();
		game.resetScore ();
		golfTimerView.setScore(game.score, false);

		yield return dealFromDrawStack ();

		requestDrawCards (1);

		// requestDrawCards recorded an undo snapshot, so it is cleared here to keep the opening
		// card from being undone.
		undoTrackClear ();
		inputStart ();
		timerStart ();
	}

	/// <summary>
	/// Creates the deck on first use, then shuffles it.
	/// </summary>
	public void prepareDeck() {
		if (deck == null) {
			deck = new CardDeck ();
		}
		if (deck != null) {
			deck.shuffle (1, -1);
		}
	}

	/// <summary>
	/// Takes a view for the model card, reparents it to the play panel and scales it to the current
	/// card size. Returns null for a null card or an object without PlayingCard.
	/// </summary>
	PlayingCard dealCard(Card card){
		if (card == null) {
			return null;
		}

		Vector2 cardSize = new Vector2 (cardW, cardH);

		GameObject cardObj = VisibleCards.instance.getCard (this, card);
		if (cardObj != null) {
			cardObj.transform.SetParent (inPlayPanel);
			PlayingCard playingCard = cardObj.GetComponent<PlayingCard> ();
			if (playingCard != null) {
				playingCard.setBaseSize();
				playingCard.scaleToSize (cardSize);
				return playingCard;
			}
		}

		return null;
	}

	/// <summary>
	/// Deals from the deck until dealCard returns null, placing each card face down on the deal
	/// stack. continue jumps to the loop condition, which then ends the loop.
	/// </summary>
	void spawnCards(){
		bool found = false;
		do {
			Card card = deck.deal ();
			PlayingCard pc = dealCard (card);
			if (pc == null) {
				found = true;
				continue;
			}

			pc.hideFace (false, false, false, 0f);
			dealStack.addCard (pc, true);
			pc.pickup (inPlayPanel);
			pc.drop (dealStack, false, 0.0f);
		} while(!found);
	}

	/// <summary>
	/// resetAllCards collects every card and orders the deal stack by the freshly shuffled deck, so
	/// the deal follows the new shuffle.
	/// </summary>
	public void shuffleAndDeal() {
		deck.shuffle (1, -1);
		resetAllCards (); 
		StartCoroutine(delayedDeal (0.0f));
	}

	/// <summary>
	/// Deals five rows round-robin across the table columns, each card face up. For example, with 7
	/// columns that is 35 cards, and every remaining card goes face down onto the draw stack.
	/// </summary>
	public IEnumerator dealFromDrawStack(){
		audioModel.Play (audioModel.deckDealt);

		foreach (PlayingCard pc in dealStack.cards) {
			pc.setMoveable (false, true);
		}

		WaitForSeconds drawWait = new WaitForSeconds (drawCardDelay);
		for (int row = 0; row < 5; ++row) {
			for (int stack = 0; stack < tableStacks.Length; ++stack) {
				PlayingCard pc = dealStack.topCard ();
				if (pc != null) {
					tableStacks [stack].addCard (pc, true);
					pc.pickup(inPlayPanel);
					pc.dropAndFlip (tableStacks [stack], 0, true, true, true);
					yield return drawWait;
				}
			}
		}
		// The loop condition uses Unity's object-to-bool conversion, so it stops once the deal
		// stack has no top card.
		for (PlayingCard pc = dealStack.topCard (); pc; pc = dealStack.topCard()) {
			pc.hideFace (false, false, false, 0f);
			drawStack.addCard (pc, true, true);
			pc.pickup (inPlayPanel);
			pc.drop (drawStack, true, 0.0f);
			yield return drawWait;
		}
		updateCardsMoved ();
	}

	/// <summary>
	/// A card in the free slot takes priority and goes back to the waste. Only when the slot is
	/// empty does the waste top move into it.
	/// </summary>
	public void requestToggleWasteFree() {
		PlayingCard pc = freeStack.topCard (false);
		if (pc != null) {
			moveFreeCardToWaste (pc);
		} else {
			pc = wasteStack.topCard (false);
			if (pc != null) {
				moveWasteCardToFree (pc);
			}
		}

		updateNextCardText ();
	}

	/// <summary>
	/// Always draws one card, whatever game.drawCards says, and records the requested count rather
	/// than the count actually moved.
	/// </summary>
	public void requestDrawCardButton() {
		if (drawStack.numCards () <= 0) {
			return;
		}

		undoTrackDraw (1);

		drawCards (1);
		updateCardsMoved ();
		updateNextCardText ();
	}

	/// <summary>
	/// A num of zero or less falls back to the session's draw count. For example, asking for 3 with
	/// 2 cards left moves 2 and stores 2 for undo.
	/// </summary>
	public bool requestDrawCards(int num) {
		if (num <= 0) {
			num = game.drawCards;
		}

		if (drawStack.numCards () > 0) {
			undoTrackDraw (num);
			undoDrawCardCount = drawCards (num);
			updateCardsMoved ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves up to num cards from draw to waste and returns how many moved.
	/// </summary>
	int drawCards(int num) {
		int cnt = 0;
		float drawDelay = 0;
		for (int i = 0; i < num; ++i) {
			PlayingCard pc = drawStack.topCard (true);
			if (pc == null) {
				break;
			}
			wasteStack.addCard (pc, true);
			cnt++;
		}

		if (cnt > 0) {
			audioModel.PlayRandomPitch (audioModel.draw3, 0);
		}
			
		int numWasteCard = wasteStack.cards.Count;
		// Older waste cards still animating are finished first, so they land before the new cards
		// start their staggered flips.
		if (cnt < numWasteCard) {
			for (int i = 0; i < numWasteCard - cnt; ++i) {
				if (wasteStack.cards [i].state == PlayingCard.CardState.DroppingToStack) {
					wasteStack.cards [i].finishDrop ();
				}
			}
		}

		// Each new card starts its flip one drawCardDelay after the previous one. For example, 3
		// cards at 0.05 give delays 0, 0.05 and 0.1, and input is blocked for 0.15.
		for (int i = numWasteCard - cnt; i < numWasteCard; ++i) {
			PlayingCard pc = wasteStack.cards [i];
			pc.pickup(inPlayPanel);
			pc.dropAndFlip (wasteStack, drawDelay, true);
			pc.allowRaycasts (true);
			drawDelay += drawCardDelay;
		}
		// Because the loop runs downward, the lowest new waste card is the last one moved to the
		// end of the sibling list.
		for (int i = numWasteCard - 1; i >= numWasteCard - cnt; --i) {
			PlayingCard t = wasteStack.cards[i];
			t.mTransform.SetAsLastSibling ();
		}

		inputDelay (drawDelay);

		wasteStack.requestPositionUpdate ();

		// Any draw breaks the streak.
		game.resetStreak ();
		streakView.reset (true);

		return cnt;
	}

	/// <summary>
	/// Pops waste tops back onto the draw stack face down. The last drawn card is popped first and
	/// goes lowest, which restores the original draw order.
	/// </summary>
	void undoDrawCards(int num) {
		int cnt = 0;
		float drawDelay = 0;
		for (int i = 0; i < num; ++i) {
			PlayingCard pc = wasteStack.topCard (true);
			if (pc == null) {
				break;
			}
			drawStack.addCard (pc, false);
			cnt++;
		}

		if (cnt > 0) {
			audioModel.PlayRandomPitch (audioModel.draw3Undo, 0);
		}

		int numDrawCard = drawStack.cards.Count;
		for (int i = numDrawCard - cnt; i < numDrawCard; ++i) {
			PlayingCard pc = drawStack.cards [i];
			pc.pickup(inPlayPanel);
			pc.dropAndFlip (drawStack, drawDelay, false, false, false, true);
			drawDelay += drawCardDelay;
		}

		inputDelay (drawDelay);

		wasteStack.updateCards (0, true, null, false);
		updateCardsMoveable ();
		updateNextCardText ();

		// Puts back the streak saved by undoTrackDraw.
		game.streak = undoStreakCount;
		streakView.setStreak (game.streak);
	}

	/// <summary>
	/// Moves every card of one stack onto the deal stack face down, moveable and raycastable.
	/// removeCard empties the source, which ends the loop.
	/// </summary>
	void resetStackCards(CardStack stack) {
		bool found = false;
		do {
			PlayingCard pc = stack.topCard ();
			if (pc == null) {
				found = true;
				continue;
			}

			pc.setMoveable (true, false);
			pc.hideFace (false, false, false, 0f);
			pc.allowRaycasts (true);
			pc.parentStack.removeCard (pc);
			dealStack.addCard (pc, true);
			pc.pickup (inPlayPanel);
			pc.drop (dealStack, false, 0.0f);
		} while (!found);
	}

	public void resetAllCards() {
		foreach (CardStack cs in tableStacks) {
			resetStackCards (cs);
		}
		resetStackCards (drawStack);
		resetStackCards (wasteStack);
		resetStackCards (freeStack);
		resetStackCards (doneStack);

		// Orders the gathered deal stack to match the deck.
		dealStack.sortToDeck (deck);
	}

	/// <summary>
	/// Width drives the size: stackW is the clamped percent of this panel's width, and cardW is
	/// that split over fitCardStackCount. The result is then capped by the scaled size of the first
	/// table grid, keeping the aspect. For example, a 1000-wide panel at 95 with a count of 8 gives
	/// cardW 118.75, and a horizontal gap of 50/9, about 5.56.
	/// </summary>
	void computeCardSize() {
		RectTransform t = (RectTransform)transform;
		Rect tr = t.rect;

		float w = Screen.width;
		float h = Screen.height;

		RectTransform stackRect = (RectTransform)tableStackGrids [0].transform;
		Rect srect = stackRect.rect;

		h = Mathf.Clamp01 (stackWidthPct / 100) * srect.height;
		w = Mathf.Clamp01 (stackWidthPct / 100) * srect.width;

		float cardAspect = VisibleCards.DefaultAspect;

		float stackW = Mathf.Clamp01 (stackWidthPct / 100) * tr.width;
		float gapW = tr.width - stackW;
		cardW = stackW / fitCardStackCount;
		cardH = cardW / cardAspect;

		if (cardW > w) {
			cardW = w;
			cardH = cardW / cardAspect;
			stackW = cardW * fitCardStackCount;
		}
		if (cardH > h) {
			cardH = h;
			cardW = cardH * cardAspect;
			stackW = cardW * fitCardStackCount;
		}

		Vector2 cardSize = new Vector2 (cardW, cardH);
		Vector2 gapSize = new Vector2 (gapW / (fitCardStackCount + 1.0f), 5.0f);

		foreach (GridLayoutGroup d in tableStackGrids) {
			d.cellSize = cardSize;
			d.spacing = gapSize;
		}

		drawStackGridV.cellSize = cardSize;

		Rect containerRect = tableStackGrids [0].transform.worldRect ();
		foreach (CardStack cs in tableStacks) {
			cs.updateCardSize (cardSize, containerRect);
		}
		drawStack.updateCardSize (cardSize);
		wasteStack.updateCardSize (cardSize);
		freeStack.updateCardSize (cardSize);
		doneStack.updateCardSize (cardSize);

		// Centers the deal stack's rect and makes it exactly one card in size.
		RectTransform dealRT = (RectTransform)dealStack.mTransform;
		dealRT.offsetMax = cardSize * 0.5f;
		dealRT.offsetMin = -dealRT.offsetMax;
	}

	/// <summary>
	/// Sets the round time from session defaults; Start sets it again after match rules are
	/// applied.
	/// </summary>
	void prepareView() {
		prepareDeck ();

		if (helpView != null) {
			helpView.gameObject.SetActive (false);
		}

		golfTimerView.setScore (0);
		setRoundTime (game.roundTime);
		timerReset ();
	}

	#region ICardGameDelegate

	public bool dragAllowed() {
		return false;
	}

	public bool isDraggingCard() {
		return false;
	}

	public PlayingCard getDragCard() {
		return null;
	}

	public bool pickupCard(PlayingCard card, bool force=false) {
		return false;
	}

	public void dragCard(PlayingCard card) {
	}

	public void dropCard(PlayingCard card, bool onlyToParent=false) {
	}

	#endregion ICardGameDelegate

	/// <summary>
	/// Ranks pair when their enum integers differ by one, so the enum must number ranks
	/// consecutively. For example, 7 and 8 pair. Ace and King also pair in either order.
	/// </summary>
	public bool canPairCards(PlayingCard c1, PlayingCard c2) {
		if (c1 == null || c2 == null) {
			return false;
		}

		int v1 = (int)(c1.model.val);
		int v2 = (int)c2.model.val;
		if (Mathf.Abs (v1 - v2) == 1) {
			return true;
		} else if ((c1.model.val == Card.Value.Ace && c2.model.val == Card.Value.King) ||
			(c2.model.val == Card.Value.Ace && c1.model.val == Card.Value.King)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Routes a tap by the card's stack. A draw-stack tap draws game.drawCards cards. A waste tap
	/// moves the card to the free slot only when the slot is empty. A table tap counts only on a
	/// column's top card, which must pair with the waste top. The method returns true only for a
	/// draw or a successful pair.
	/// </summary>
	public bool tapCard(PlayingCard card) {
		if (!isInputActive ()) {
			return false;
		}

		firstInput = true;
		if (card.parentStack == drawStack) {
			return requestDrawCards (game.drawCards);
		} else if (card.parentStack.type == CardStack.StackType.Waste) {
			if (freeStack.numCards () <= 0) {
				moveWasteCardToFree (card);
			} else {
				audioModel.PlayRandomPitch (audioModel.shakeCard, 0);
				card.shake ();
			}
		} else if (card.parentStack.type == CardStack.StackType.Free) {
			moveFreeCardToWaste (card);
		} else if (card.parentStack.type == CardStack.StackType.Table) {
			if (card.parentStack.isTop (card)) {
				PlayingCard topStackCard = wasteStack.topCard (false);
				if (canPairCards (card, topStackCard)) {
					solveCard (card);
					updateCardsMoved ();
					return true;
				}
				//bad pair move
				audioModel.PlayRandomPitch (audioModel.shakeCard, 0);
				card.shake ();
			}
		} else {
			//bad move!
			audioModel.PlayRandomPitch (audioModel.shakeCard, 0);
			card.shake ();
		}

		updateNextCardText ();

		return false;
	}

	void updateNextCardText() {
	}

	/// <summary>
	/// The waste/free swap cannot be undone, so it clears the undo snapshot.
	/// </summary>
	void moveFreeCardToWaste(PlayingCard card) {
		undoTrackClear ();

		audioModel.PlayRandomPitch (audioModel.throwCard, 0);
		AudioModel.TriggerImpact (AudioModel.Impact.Light);

		CardStack cs = card.parentStack;
		cs.removeCard (card);
		wasteStack.addCard (card, true, true);
		card.pickup (inPlayPanel.transform);
		card.drop (wasteStack, true, 0, inPlayPanel);
		card.allowRaycasts (true);
	}

	void moveWasteCardToFree(PlayingCard card) {
		undoTrackClear ();

		audioModel.PlayRandomPitch (audioModel.throwCard, 0);
		AudioModel.TriggerImpact (AudioModel.Impact.Light);

		CardStack cs = card.parentStack;
		cs.removeCard (card);
		freeStack.addCard (card, true, true);
		card.pickup(inPlayPanel.transform);
		card.drop (freeStack, true, 0, inPlayPanel);
		card.allowRaycasts (true);
	}

	/// <summary>
	/// Used only at game completion: each leftover draw card is thrown to the done stack and scored
	/// through scoreCardRemain.
	/// </summary>
	void solveCardRemain(PlayingCard card) {
		audioModel.Play (audioModel.moveToFoundation);
		audioModel.PlayRandomPitch (audioModel.throwCard, 0);
		AudioModel.TriggerImpact (AudioModel.Impact.Light);

		pickupCard (card, true);
		drawStack.removeCard (card);
		doneStack.addCard (card, true, true);
		card.dropThrow (doneStack, true, 0, inPlayPanel.transform);

		game.scoreCardRemain ();
		timerView.setScore (game.score, true, card.mTransform.position);
	}

	/// <summary>
	/// The undo snapshot is taken before removal, so parentStack is still the source column.
	/// </summary>
	void solveCard(PlayingCard card) {
		undoTrackSolveCard (card);

		audioModel.Play (audioModel.moveToFoundation, game.streak);
		audioModel.PlayRandomPitch (audioModel.throwCard, 0);
		AudioModel.TriggerImpact (AudioModel.Impact.Light);

		CardStack cs = card.parentStack;
		cs.removeCard (card);
		wasteStack.addCard (card, true, true);
		card.tearDropThrow (wasteStack, 0, inPlayPanel.transform);

		// A column emptied by this move scores the stack-clear bonus before the card score, and is
		// flagged so undo can reverse it.
		if (cs.numCards () <= 0) {
			audioModel.Play (audioModel.clearStack, game.solvedStacks);
			AudioModel.TriggerImpact (AudioModel.Impact.Medium);
			undoTrackSolveStack ();
			game.scoreStackClear ();

			for (int i = 0; i < tableStacks.Length; ++i) {
				if (cs == tableStacks [i]) {
					// Corner means the first or last column; with 7 columns those are indices 0
					// and 6.
					bool hasCorner = i == 0 || i == tableStacks.Length - 1;
					golfTimerView.setScoreWithStackBonus (game.score, card.mTransform.position, game.solvedStacks - 1, hasCorner);
					StartCoroutine (Anims.localMove (tableFlares [i], Vector3.up * flareDist.x, Vector3.up * flareDist.y,flareTime, 0.0f, flareMode));
					break;
				}
			}
		}

		game.scoreCard ();
		golfTimerView.setScore(game.score, true, card.mTransform.position);

		float streakBonus = 0;
		int streakAdded = 0;
		// Streak scoring runs after the card score, and the streak bonus is shown only when it
		// added something.
		game.scoreStreak (out streakBonus, out streakAdded);

		if (streakAdded > 0) {
			golfTimerView.setScoreWithStreakBonus (game.score, streakView.transform.position, streakAdded);
		}

		streakView.setStreak (game.streak);
	}

	/// <summary>
	/// The score value itself is restored by undoLastAction. Here the card's scoring is reversed,
	/// the column's current top is locked, and the card returns to its column.
	/// </summary>
	void undoSolveCard() {
		game.undoScoreCard ();
		streakView.setStreak (game.streak);
		undoCard.parentStack.removeCard (undoCard, true);
		PlayingCard pc = undoMoveFrom.topCard (false);
		if (pc != null) {
			pc.setMoveable (false);
		}
		undoMoveFrom.addCard (undoCard, false);
		undoCard.drop (undoMoveFrom, true, 0);
		if (undoStackCleared) {
			game.undoStackClear ();
		}
	}

	/// <summary>
	/// Snapshot taken before drawing; undoDrawCardCount may be replaced with the actual count
	/// afterwards.
	/// </summary>
	void undoTrackDraw(int cards) {
		lastAction = UndoAction.DrawCards;

		undoBtn.interactable = true;

		undoScore = game.score;
		undoDrawCardCount = cards;
		undoStreakCount = game.streak;
	}

	void undoTrackSolveCard(PlayingCard card) {
		lastAction = UndoAction.SolveCard;
		undoMoveFrom = card.parentStack;
		undoCard = card;
		undoBtn.interactable = true;
		undoScore = game.score;
		undoStackCleared = false;
	}

	void undoTrackSolveStack() {
		undoStackCleared = true;
	}

	void undoTrackClear() {
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	/// <summary>
	/// Reverses only the single recorded action, then clears it, so a second press does nothing.
	/// updateCardsMoved then re-runs the solver.
	/// </summary>
	public void undoLastAction() {
		if (!isInputActive ()) {
			return;
		}

		switch (lastAction) {
			case UndoAction.DrawCards:
				game.undoScore (undoScore);
				undoDrawCards (undoDrawCardCount);
				break;
			case UndoAction.SolveCard:
				game.undoScore (undoScore);
				undoSolveCard ();
				break;
			default:
				break;
		}
		updateCardsMoved ();

		golfTimerView.setScore (game.score, true);
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	public void hideHelp(bool animated) {
		if(helpView == null) return;
		helpView.hideInstructions ();
	}

	/// <summary>
	/// Fades the alpha of table and waste cards over 0.1s while input is blocked for 0.2s; used to
	/// hide the board under help.
	/// </summary>
	void toggleActiveCards(bool visible) {
		inputDelay (0.2f);

		float alphaEnd = visible ? 1 : 0;
		float alphaStart = 1 - alphaEnd;
		StartCoroutine (Anims.interp (0.1f, 0, Anims.Modes.EaseIn, (pct) => {
			float a = Mathf.Lerp(alphaStart, alphaEnd, pct);
			foreach(CardStack cs in tableStacks) {
				foreach(PlayingCard em in cs.cards) {
					CanvasGroup cg = em.gameObject.GetComponent<CanvasGroup>();
					if(cg != null){
						cg.alpha = a;
					}
				}
			}
			foreach(PlayingCard em in wasteStack.cards) {
				CanvasGroup cg = em.gameObject.GetComponent<CanvasGroup>();
				if(cg != null){
					cg.alpha = a;
				}
			}
		}));
	}

	/// <summary>
	/// forced bypasses the input check, which Start needs because input is not yet active. The seen
	/// counter it increments is what getGameParameters reads.
	/// </summary>
	public void viewHelp(bool forced = false) {
		if(helpView == null || (!isInputActive() && !forced)){
			return;
		}

		inputPause();
		timerPause();

		if (cardsDealt) {
			toggleActiveCards (false);
		}

		LoadingScreenView.Hide ();

		int seenCount = PlayerPrefs.GetInt ("FTUE_seen_GolfSolitaire", 0);
		PlayerPrefs.SetInt ("FTUE_seen_GolfSolitaire", seenCount+1);

		showInstructions = false;
		helpView.showInstructions(this);
	}

	/// <summary>
	/// Before the first deal this gathers the cards and deals. Otherwise it fades the board back in
	/// and resumes input and timer.
	/// </summary>
	public void instructionsDone() {
		if (!cardsDealt) {
			resetAllCards ();
			StartCoroutine (delayedDeal (0.0f));
		} else {
			if (cardsDealt) {
				toggleActiveCards (true);
			}
			inputStart ();
			timerStart ();
		}
	}

	public void goBack() {
		TransitionView.LoadScene(false, AppModel.HomeScene);
	}

	/// <summary>
	/// Call after every board change, so moveable flags, the end-of-game check and labels stay in
	/// step.
	/// </summary>
	void updateCardsMoved() {
		updateCardsMoveable ();
		updateSolver ();
		updateNextCardText ();
	}

	/// <summary>
	/// Makes all draw cards and each column's top card moveable; lower column cards are not touched
	/// here.
	/// </summary>
	void updateCardsMoveable(){
		foreach (PlayingCard pc in drawStack.cards) {
			pc.setMoveable (true);
		}

		foreach (CardStack cs in tableStacks) {
			PlayingCard pc = cs.topCard (false);
			if (pc != null) {
				pc.setMoveable (true, false);
			}
		}
	}

	/// <summary>
	/// Completion is checked before out-of-moves. gameDone is set at once so repeated calls cannot
	/// start a second ending.
	/// </summary>
	void updateSolver() {
		if (gameDone) {
			return;
		}

		if (solver.checkGameComplete ()) {
			gameDone = true;

			inputPause ();
			timerPause ();
			undoTrackClear ();

			StartCoroutine (solveRemainCards ());
		} else if (solver.checkGameOutOfMoves ()) {
			gameDone = true;

			inputPause ();
			timerPause ();
			audioModel.Play (audioModel.outOfMoves);
			AudioModel.TriggerImpact (AudioModel.Impact.Heavy);
			undoTrackClear ();
			golfTimerView.spawnOutOfMoves ();
			StartCoroutine (Anims.delay(gameEndDelay, () => {
				showGameSummary(1);
			}));
		}
	}

	/// <summary>
	/// topCard(false) only reads the top card; solveCardRemain removes it from the draw stack,
	/// which moves the loop forward. Code 3 is the Complete reason.
	/// </summary>
	IEnumerator solveRemainCards() {
		audioModel.Play(audioModel.matchSolved);
		golfTimerView.spawnGameComplete ();
		yield return new WaitForSeconds (gameCompleteDelay);
		for (PlayingCard card = drawStack.topCard(false); card; card = drawStack.topCard(false)) {
			solveCardRemain (card);
			yield return new WaitForSeconds(cardRemainDelay);
		}
		showGameSummary (3);
		yield break;
	}

	/// <summary>
	/// Opens the confirm dialog with play paused; cancelEndGame resumes and confirmEndGame finishes
	/// the round.
	/// </summary>
	public void requestEndGame() {
		if (!isInputActive ()) {
			return;
		}

		inputPause ();
		timerPause ();
		audioModel.Play (audioModel.endgameShow);
		endGameDialog.gameObject.SetActive (true);
		endGameDialog.show (true);
	}

	public void cancelEndGame() {
		inputStart ();
		timerStart ();
		audioModel.Play (audioModel.endgameHide);
		endGameDialog.hide (true);
	}

	/// <summary>
	/// reasonCode follows showGameSummary's mapping. The gameDone guard keeps a late call, such as
	/// a timeout after out-of-moves, from showing a second summary.
	/// </summary>
	public void confirmEndGame(int reasonCode) {
		if (endGameDialog.gameObject.activeSelf) {
			endGameDialog.hide (true);
		}

		inputPause ();
		timerPause ();
		if(!gameDone) {
			gameDone = true;
			showGameSummary(reasonCode);
		}
	}

	// returns the stored high score and updates today's top score
	int recordHiScore(){
		// The stored best is raised to this round's rounded score when that is higher, so the
		// returned value includes the current round.
		int hiScore = PlayerPrefs.GetInt ("HIGHSCORE_GolfSolitaire", 0);
		int score = Mathf.RoundToInt (game.score);
		if (hiScore < score) {
			hiScore = score;
			PlayerPrefs.SetInt ("HIGHSCORE_GolfSolitaire", score);
		}

		// Today's top is stored with day-of-year and year. If either differs from now, it starts
		// at 0, so the first positive score of a new day becomes today's top.
		DateTime now = DateTime.Now;

		int day = PlayerPrefs.GetInt ("GolfSolitaire_TopScoreTodayDay", -1);
		int year = PlayerPrefs.GetInt ("GolfSolitaire_TopScoreTodayYear", -1);
		if (now.DayOfYear != day || now.Year != year) {
			topScoreToday = 0;
		} else {
			topScoreToday = PlayerPrefs.GetInt ("GolfSolitaire_TopScoreToday");
		}
		if (topScoreToday < score) {
			topScoreToday = score;
			PlayerPrefs.SetInt ("GolfSolitaire_TopScoreToday", topScoreToday);
			PlayerPrefs.SetInt ("GolfSolitaire_TopScoreTodayDay", now.DayOfYear);
			PlayerPrefs.SetInt ("GolfSolitaire_TopScoreTodayYear", now.Year);
		}

		return hiScore;
	}

	int topScoreToday;

	/// <summary>
	/// The time bonus is added first, so the summary and the high score include it. Codes 0 to 3
	/// map to Timeout, NoMoves, Manual and Complete; any other code becomes Unknown with the manual
	/// sound.
	/// </summary>
	void showGameSummary(int reasonCode) {
		game.scoreBonusTime (timeNow, timeMax);
		golfTimerView.setScore (game.score, true, golfTimerView.getTimerPosition());

		gameDone = true;

		ScoreSummaryView.EndGameReason reason;
		switch (reasonCode) {
		case 0:
			audioModel.Play (audioModel.gameDoneTimeout);
			reason = ScoreSummaryView.EndGameReason.Timeout;
			break;
		case 1:
			audioModel.Play (audioModel.gameDoneNoMoves);
			reason = ScoreSummaryView.EndGameReason.NoMoves;
			break;
		case 2:
			audioModel.Play (audioModel.gameDoneManual);
			reason = ScoreSummaryView.EndGameReason.Manual;
			break;
		case 3:
			audioModel.Play (audioModel.gameDoneComplete);
			reason = ScoreSummaryView.EndGameReason.Complete;
			break;
		default:
			audioModel.Play (audioModel.gameDoneManual);
			reason = ScoreSummaryView.EndGameReason.Unknown;
			break;
		}

		audioModel.PauseMusic (true);
		scoreSummaryView.gameObject.SetActive (true);
		// Arguments are evaluated left to right, so recordHiScore runs before topScoreToday is
		// read and the value passed is the updated one.
		scoreSummaryView.show(this, reason, Mathf.RoundToInt(game.score),
			Mathf.RoundToInt(game.scoreFromTime), Mathf.RoundToInt(game.scoreFromCards), recordHiScore(), topScoreToday);

		// The fee comes from the last match info: cash or points depending on IsCash, times 100,
		// truncated to an int. Missing values leave isCash false and the fee 0.
		bool isCash = false;
		float fee = 0;
		if (TetherSkillzDelegateCommon.lastMatchInfo != null) {
			if (TetherSkillzDelegateCommon.lastMatchInfo.IsCash != null) {
				isCash = (bool)TetherSkillzDelegateCommon.lastMatchInfo.IsCash;
			}
			if (isCash) {
				if (TetherSkillzDelegateCommon.lastMatchInfo.EntryCash != null) {
					fee = 100 * (float)TetherSkillzDelegateCommon.lastMatchInfo.EntryCash;
				}
			} else {
				if (TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints != null) {
					fee = 100 * (float)TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints;
				}
			}
		}
		Analytics.track ("game Done", "score", Mathf.RoundToInt (game.score), "isCash", isCash, "entryFee", ((int)fee).ToString());
	}

	/// <summary>
	/// Stops pending deal and ending coroutines first. During a multiplayer match it reports the
	/// rounded score behind a blocker; otherwise it loads the home scene.
	/// </summary>
	public void saveGame() {
		StopAllCoroutines ();
		audioModel.StopMusic (false);

		GameSession.ActiveGame = GolfSolitaireGameSession.ActiveGame = game;

		if (MultiplayerModel.IsMatchInProgress ()) {
			TransitionView.ShowBlocker (transitionColor,
				() => {
					audioModel.StopTrailingSounds();
					MultiplayerModel.ReportScore(Mathf.RoundToInt(game.score));
				}, true);
		} else {
			audioModel.StopTrailingSounds();
			TransitionView.LoadScene (true, AppModel.HomeScene, Colors.black ());
		}
	}

	public void startNewGame() {
		// Stopping coroutines first keeps an in-flight deal or end timer from acting on the new
		// round.
		StopAllCoroutines ();
		shuffleAndDeal ();
	}

	/// <summary>
	/// Match rules, when present, override the session's draw count, round time and scoring values;
	/// keys missing from the rules are passed as -1.
	/// </summary>
	void getGameParameters() {
		if (MultiplayerModel.IsMatchInProgress ()) {
			Dictionary<string, string> rules = MultiplayerModel.GetMatchRules ();
			if (rules != null) {
				int numCards	= Tools.getInt("DrawCards", rules, -1);
				float roundTime	= Tools.getFloat("RoundTime", rules, -1);
				float scoreDone	= Tools.getFloat("ScoreGameDone", rules, -1);
				float scorePair	= Tools.getFloat("ScorePairWaste", rules, -1);
				float scoreTime = Tools.getFloat("ScoreTimeRemain", rules, -1);
				float scoreCard = Tools.getFloat("ScoreCardsRemain", rules, -1);
				float scoreSB	= Tools.getFloat("ScoreStackBase", rules, -1);
				float scoreSE	= Tools.getFloat("ScoreStackEach", rules, -1);
				float scoreSF	= Tools.getFloat("ScoreStackFinal", rules, -1);
				float scoreST	= Tools.getFloat("ScoreStreakStep", rules, -1);
				
				game.addSolitaireParams(numCards, roundTime, scoreDone, scorePair, scoreTime, scoreCard, scoreSB, scoreSE, scoreSF, scoreST);
			}
		}

		setRoundTime (game.roundTime);

		int seenCount = PlayerPrefs.GetInt ("FTUE_seen_GolfSolitaire", 0);
		// Instructions open on their own only while the seen counter that viewHelp increments is
		// still zero.
		showInstructions = (seenCount <= 0);
	}
}
