using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
 
 
 
 

/// <summary>
/// Timed controller for Blitz21: deals the deck, handles taps, scores stacks, keeps a single-level
/// undo and reports the end of the game.
/// </summary>
public class Blitz21GameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate, IGameControllerDelegate
{
	public static Blitz21GameController instance;										// used for simple singleton access
	
	public InstructionsView helpView;
	public Blitz21ScoreSummaryView scoreSummaryView;
	
	public AlertDialog endGameDialog;													// game end confirm prompt
	public AlertDialog pauseGameDialog;													// game pause prompt
	
	public Blitz21GameSession game;														// persistable model
	private Blitz21SolitaireSolver solver;												// to detect game ending conditions

	public Blitz21TimerView blitzTimerView;												// blitzy timer for the game
	public float drawCardDelay = 0.05f;												// delay between cards animations during draw time
	public float dropCardDelay = 0.025f;												// delay between cards animations when dealing cards
	public float throwCardDelay = 0.1f;

	public SolitaireAudioModel audioModel;												// audio controller 
	public AudioPanel audioPanel;														// for volume control
	
	public Blitz21PregameTipView tipView;												// the onscreen tip for available moves, extended from HintToastView 
	
	// handles a single action (for now) statefully for tracking undos, now with score and stack number comparing.
	private Blitz21GameController.UndoAction lastAction;
	private float undoScore;															// the score before the last action
	private int undoStackCards;															// the number of cards in the stack if the last action moved one
	private PlayingCard undoCard;													// the card that was moved on the last action if so
	private CardStack undoMoveFrom;													// the stack the card that was just moved (for "undos")
	private int undoStackCount;
	private int undoStreakCount;
	private int undoBustCount;
	private int undoBustStackCount;
	private int undoStrikeCount;

	public Button undoBtn;																// the ui element for accepting an undo request
	public Button endBtn;																// the ui element for ending the game early
	
	private Vector3 lastStackPos;

	public Transform inPlayPanel;														// for the screenspace conversions
	public float cardW;																	// the game card width
	public float cardH;																	// the game card height
	public RectTransform cardFillSpace;													// separate from any UI offsets
	public GridLayoutGroup[] tableStackGrids;											// the 4x5 grid of cards
	public GridLayoutGroup drawStackGridV;												// the draw pile in the lower left
	
	public CardDeck deck;																// the source deck
	public CardStack drawStack;															// the draw pile deck
	public CardStack wasteStack;														// this deck is available to play
	public CardStack dealStack;															// the dealers deck used during dealing cards
	public CardStack doneStack;															// the completed card deck
	public Blitz21StackView[] tableStackViews;												// the 4 stacks the cards are dealt on
	public CardStack[] tableStacks;														// the 4 stacks the cards are dealt on
	public GameObject drawStackGlow;													// the draw pile card effect when the player needs to draw cards
	public Text drawStackRemain;														// the cards remaining in the draw pile
	public bool showInstructions;														// whether to show the instructions panel the first time
	public bool cardsDealt;																// whether the player has seen the table cards
	public bool gameDone;																// whether the game is complete for any reason
	public float gameEndDelay = 2.0f;
	public float gameCompleteDelay = 1.0f;
	public float cardRemainDelay = 0.1f;
	public float stackWidthPct = 95f;													// percentage of total width for the stack layout grid
	public float stackHeightPct = 95f;													// percentage of total height for the stack layout grid
	public float fitCardHCount = 5f;													// grid width for table stacks
	public float fitCardVCount = 10f;													// grid width for table stacks (played to two cards per slot after 6);
	public float stackHeightTarget = 250f;												// target height for a 5x3 grid (the waste stack will be that tall)
	private int topScoreToday;															// top score of the day achieved by the player
	public Color transitionColor = Colors.green();
	private bool firstInput = false;
	public bool canDiscard = true;
	public bool discardWasteCards = false;												// whether to discard or recycle waste stacks when drawing new cards
	public bool allowBusts = false;														// whether to allow players to bust
	
	// ------------------------------------------------------------
	// initializations
	
	private void Awake()
	{
		instance = this;																// single instance of this script

		Input.multiTouchEnabled = false;												// no multitouch

		Ads.Instance.reset();															// track ads shown as game opens

		TransitionView.PrepareForGame();
		audioModel.ResumeListener();

		if (Blitz21GameSession.ActiveGame == null)
		{
			Blitz21GameSession.ActiveGame = new Blitz21GameSession();
		}
		
		game = Blitz21GameSession.ActiveGame;											// pull the shared model from the global context
		game.setDefaultParams();

		AudioModel.loadSettings();
		audioPanel.init(null);															// for volume control

		// The solver holds the same stack objects, so its end checks always see the live board.
		solver = new Blitz21SolitaireSolver();
		solver.setupStacks(tableStacks, drawStack, wasteStack);

		Analytics.track("game Start", "mode", "Blitz21");
		
		// Runs after game is assigned, because it reads game.roundTime.
		prepareView();																	// set view values from some deck/game initializations
	}

	void Start()
	{
		blitzTimerView.warmup();

		getGameParameters();
		computeCardSize();
		// Card size must be known before spawnCards, since dealCard scales each card to cardW and
		// cardH.
		spawnCards();

		if (showInstructions)							// needs to happen since the view before as the UI is drawn
		{
			viewHelp(true);
		}
		else
		{
			hideHelp(false);
			inputPause();
			StartCoroutine(delayedDeal(1.0f));
		}
	}

	// ------------------------------------------------------------------------------
	// listeners

	void Update()
	{
		// Until the first tap, timeBuffer tracks two frames' delta. After that it keeps its last
		// value.
		if (!firstInput)
		{
			timeBuffer = Time.deltaTime * 2.0f;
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

	protected override void timeout()
	{
		inputPause();
		timerPause();

		audioModel.Play(audioModel.outOfTime);
		blitzTimerView.spawnTimesUp(null);

		StartCoroutine(Anims.delay(gameEndDelay, () => 
		{
			confirmEndGame(0);
		}));
	}
	
	protected override void appPaused()
	{
		// No pause dialog while an ad is up or once the game has ended.
		if (gameDone || Ads.Instance.adVisible)
		{
			return;
		}
		
		base.appPaused();		//no default refresh logic needed for this action,  a dialog will track state

		// show the timeout dialog when backing out of a round in skillz
		if (AppModel.SkillzEnabled && !scoreSummaryView.gameObject.activeInHierarchy && !helpView.gameObject.activeInHierarchy)
		{
			pauseGameDialog.gameObject.SetActive(true);
			pauseGameDialog.show(false);
		}

		audioModel.PauseMusic(false);
	}

	protected override void appResumed()
	{
		// no pausing if the instructions are open -- that takes priority
		if (helpView.gameObject.activeInHierarchy)
		{
			return;
		}
		// Cleared before base.appResumed so that call sees the flags off under Skillz.
		if (AppModel.SkillzEnabled)
		{
			timeResumeOnForeground = false;
			inputResumeOnForeground = false;
		}
		
		base.appResumed();
		audioModel.ResumeMusic(true);
	}

	// -----------------------------------------------
	// control flow

	public void pauseGame()
	{
		if (!isInputActive())
		{
			return;
		}
		
		inputPause();
		timerPause();
		audioModel.PauseMusic(false);
		pauseGameDialog.gameObject.SetActive(true);
		pauseGameDialog.show();
	}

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

	private void resetGame()
	{
		firstInput = false;
		undoTrackClear();
		
		gameDone = false;
		timerReset();
		game.resetScore();
		blitzTimerView.setScore(game.score);
		blitzTimerView.hideWild(false);
		blitzTimerView.setMaxStrikes(game.strikeMax);
		blitzTimerView.setStrikes(0);

		audioModel.PlayMusic(audioModel.music, true, true, 0.0f);
		drawStackRemain.text = string.Empty;
		
		foreach (Blitz21StackView blitzStackView in tableStackViews)
		{
			blitzStackView.updateHint(false, false);
			blitzStackView.updateScore();
		}
	}

	private IEnumerator delayedDeal(float time)
	{
		// Resets score, strikes and undo before the wait, so the old values are never shown during
		// the delay.
		resetGame();
		
		if (time > 0.0f)
		{
			yield return new WaitForSeconds(time);
		}
		
		yield return dealFromDrawStack();									// animates a deal, time to start, then start the backdrop timer if not in multiplayer
		// Opens the first waste card without undo tracking. Input and the timer start only after
		// the deal.
		requestDrawCards(false);											// a little remainder animation, add new scored points
		inputStart();
		timerStart();

		tipView.show();
	}

	private void forceDeck()
	{
		// for debugging or storyboarding
	}

	public void prepareDeck()
	{
		if (deck == null)
		{
			deck = new CardDeck();															// create the deck of cards to play with
		}
		
		if (deck != null)
		{
			deck.shuffle();
			forceDeck();
		}
	}

	private PlayingCard dealCard(Card card)
	{
		if (card == null)
		{
			return null;
		}

		Vector2 cardSize = new Vector2(cardW, cardH);
		GameObject newObject = VisibleCards.instance.getCard(this, card);
		
		if (newObject != null)
		{
			newObject.transform.SetParent(inPlayPanel);
			
			PlayingCard playingCard = newObject.GetComponent<PlayingCard>();
			if (playingCard != null)
			{
				playingCard.setBaseSize();
				playingCard.scaleToSize(cardSize);
				return playingCard;
			}
		}

		return null;
	}

	private void spawnCards()
	{
		bool done = false;
		// Stops at the first null, whether the deck is empty or a card object could not be built.
		while (!done)
		{
			Card card = deck.deal();
			PlayingCard newCard = dealCard(card);

			if (newCard == null)
			{
				done = true;
			}
			else
			{
				newCard.hideFace(false, false, false);
				dealStack.addCard(newCard, true);
				
				// makes exchange animation to the dealer stack easier
				newCard.pickup(inPlayPanel);
				// Drops without animation so each card starts in place on the dealer stack.
				newCard.drop(dealStack, false, 0.0f);
			}
		}
	}

	// for debugging
	private void forceLastWild()
	{
		for (int index = 0; index < deck.numCards(); ++index)
		{
			if (isWild(deck.cardAt(index)))
			{
				deck.exchange(index, (deck.numCards() - 1));
				break;
			}
		}
	}
	
	// for debugging
	private void peekDeck()
	{
		Debug.Log(string.Join(" ", Enumerable.Range(0, deck.numCards()).Select(i => deck.cardAt(i).ToString()).ToArray()));
	}

	public void shuffleAndDeal()
	{
		// The shuffle must come before resetAllCards, whose sortToDeck applies the new order.
		deck.shuffle();
		forceDeck();

		resetAllCards();
		StartCoroutine(delayedDeal(0.0f));
	}

	public IEnumerator dealFromDrawStack()
	{
		cardsDealt = true;
		
		audioModel.Play(audioModel.deckDealt);

		// Nothing can be played while the deal animates.
		foreach (PlayingCard pcard in dealStack.cards)
		{
			pcard.setMoveable(false, true);
		}

		var drawWait = new WaitForSeconds(drawCardDelay);
		PlayingCard card;
		// Moves the dealer stack's top card one at a time with drawCardDelay between them. The
		// loop ends when topCard() yields no card.
		while ((card = dealStack.topCard()))
		{
			card.hideFace(false, false, false);

			drawStack.addCard(card, true, true);
			card.pickup(inPlayPanel);
			card.drop(drawStack, true);

			yield return drawWait;
		}
	}

	// trigger a draw action from the ui while tracking the last click
	public void requestDrawCardButton()
	{
		if (drawStack.numCards() > 0)
		{
			undoTrackDraw();
			blitzTimerView.hideWild();
			drawCards();
			updateCardsMoved();
		}
	}

	public bool requestDrawCards(bool trackUndo)
	{
		if (drawStack.numCards() > 0)
		{
			if (trackUndo)
			{
				undoTrackDraw();
			}
			blitzTimerView.hideWild();
			drawCards();
			updateCardsMoved();
			return true;
		}
		return false;
	}

	// pop a card from the draw stack, move all the waste to a vanish new new pile,
	// and ship the new card from the draw stack to the waste pile for later play
	private int drawCards()
	{
		float delay = 0.0f;

		PlayingCard card = drawStack.topCard();
		// Returns 0 and changes nothing when the draw pile is empty.
		if (card == null)
		{
			return 0;
		}

		// move existing wastes somewhere else
		if (discardWasteCards)
		{
			PlayingCard lastCard = wasteStack.topCard();
			if (lastCard != null)
			{
				lastCard.pickup(inPlayPanel);
				doneStack.addCard(lastCard, true, true);
				lastCard.drop(doneStack, true, 0.0f, inPlayPanel);
				game.discards++;
			}
		}
		else
		{
			PlayingCard lastCard = wasteStack.topCard(false);
			// After a placement the top is an earlier discard, already counted.
			if (lastCard != null && lastCard.moveable)
			{
				lastCard.setMoveable(false, true);
				game.discards++;
			}
		}

		// assign this card to the waste deck animation end (in-place)
		wasteStack.addCard(card, true);

		// but with the movement of a dropped card
		audioModel.PlayRandomPitch(audioModel.draw3, 0);

		// Earlier waste cards still in flight are snapped into place, so only the new card
		// animates.
		int cardsCount = wasteStack.cards.Count;
		for (int index = 0; index < cardsCount - 1; index++)
		{
			if (wasteStack.cards[index].state == PlayingCard.CardState.DroppingToStack)
			{
				wasteStack.cards[index].finishDrop();
			}
		}

		card.pickup(inPlayPanel);
		card.dropAndFlip(wasteStack, delay, true, false, false, false);
		card.allowRaycasts(true);
		card.setMoveable(true);
		// Keeps the new waste card drawn above the cards beneath it.
		card.mTransform.SetAsLastSibling();

		inputDelay(drawCardDelay);
		drawStackRemain.text = Formatter.commaSep(drawStack.numCards());
		return 1;
	}

	private void undoDrawCards()
	{
		PlayingCard card = wasteStack.topCard();
		if (card == null)
		{
			return;
		}

		inputDelay(drawCardDelay);

		// put the last face up card back so it can be seen as moving back to the draw stack
		// and do the quick face down back animation straight up from the waste
		drawStack.addCard(card);
		audioModel.PlayRandomPitch(audioModel.draw3Undo, 0);

		int targetPos = drawStack.cards.Count;
		card.pickup(inPlayPanel);
		card.dropAndFlip(drawStack, 0.0f, false, false, false, true);

		if (discardWasteCards)
		{
			PlayingCard lastCard = doneStack.topCard();
			if (lastCard != null)
			{
				lastCard.pickup(inPlayPanel);
				wasteStack.addCard(lastCard, true);
				lastCard.drop(wasteStack, true, 0.0f, inPlayPanel);
				lastCard.setMoveable(true);
				game.discards--;
			}
		}
		else
		{
			wasteStack.updateCards(0, true);
			card = wasteStack.topCard(false);
			if (card != null)
			{
				card.setMoveable(true);
				game.discards--;
			}
		}

		// A draw only snapshots score and streak, so only those are restored.
		game.streak = undoStreakCount;
	}
	
	// unte any stack with values
	private void resetStackCards(CardStack stack)
	{
		bool done = false;
		while (!done)
		{
			PlayingCard card = stack.topCard();
			if (card == null)
			{
				done = true;
			}
			else
			{
				card.setMoveable(true);
				card.hideFace(false, false, false);
				card.allowRaycasts(true);

				card.parentStack.removeCard(card);
				dealStack.addCard(card, true);

				// the pivots are loaded slightly towards the edge attach point, so dropping to the same location just won't look right
				card.pickup(inPlayPanel);
				card.drop(dealStack, false, 0.0f);
			}
		}
	}
	public void resetAllCards()
	{
		foreach (CardStack tableStack in tableStacks)
		{
			resetStackCards(tableStack);
		}
		
		resetStackCards(wasteStack);
		resetStackCards(drawStack);
		resetStackCards(doneStack);

		// Puts the dealer stack back in the deck's current order, so the deck must be shuffled
		// before this runs.
		dealStack.sortToDeck(deck);
	}

	private void computeCardSize()
	{
		Rect fillSpace = cardFillSpace.rect;

		// Clamp01 caps each percentage at 100.
		float wTarget = (Mathf.Clamp01((stackWidthPct / 100.0f))) * fillSpace.width;
		float hTarget = (Mathf.Clamp01((stackHeightPct / 100.0f))) * fillSpace.height;
		
		// Example: a 1000x2000 fill at 95% gives targets 950x1900, cardW 190, and impliedH of
		// about 263.8.
		cardW = wTarget / fitCardHCount;
		cardH = hTarget / fitCardVCount;

		// Card width divided by height.
		float cardWByH = VisibleCards.DefaultAspect;
		float impliedH = cardW / cardWByH;
		
		// Width drives the size unless the implied height exceeds one card's share of the height.
		// Example: with cardH 190 and impliedH 263.8, the card becomes about 136.8x190.
		if (impliedH > cardH)
		{
			cardW = cardH * cardWByH;
		}
		else
		{
			cardH = impliedH;
		}
		
		Vector2 cardSize = new Vector2(cardW, cardH);

		if (drawStackGridV != null)
		{
			drawStackGridV.cellSize = cardSize;
		}
		
		// find the height of the entire stack container in the case of the table portion being inside the card-fill area
		RectTransform stackRoot = (RectTransform)tableStacks[0].mTransform;
		Rect stackContainerRect = fillSpace;
		// The anchored fraction of the fill height plus the offset span. Example: anchors 0.2 to
		// 0.9 on a 1900 fill give 1330 before offsets.
		stackContainerRect.height = (stackRoot.anchorMax.y - stackRoot.anchorMin.y) * stackContainerRect.height;
		stackContainerRect.height += (stackRoot.offsetMax.y - stackRoot.offsetMin.y);

		// shift the cards up, the stack will be taller than the container, moved up
		Vector3 offsetV = new Vector3(0.0f, -cardSize.y * 0.55f, 0.0f);
		foreach(CardStack stack in tableStacks)
		{
			stack.baseOffsetV = offsetV;
			stack.updateCardSize(cardSize, stackContainerRect);
		}

		drawStack.updateCardSize(cardSize);
		wasteStack.updateCardSize(cardSize);
		doneStack.updateCardSize(cardSize);

		RectTransform dealStackTransform = (RectTransform)dealStack.mTransform;
		// Centres the dealer stack on its anchor with exactly one card's size.
		dealStackTransform.offsetMax = cardSize * 0.5f;
		dealStackTransform.offsetMin = -dealStackTransform.offsetMax;
	}

	private void prepareView()
	{
		// called once; generate the deck of stuff, and resetGame the view
		prepareDeck();

		if (helpView != null)
		{
			helpView.gameObject.SetActive(false);
		}

		blitzTimerView.setScore(0);
		setRoundTime(game.roundTime);
		timerReset();
	}

	/// <summary>
	/// Dragging is disabled; all play happens through taps.
	/// </summary>
	public bool dragAllowed()
	{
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
	
	public bool pickupCard(PlayingCard card, bool force = false)
	{
		return false;
	}

	public void dragCard(PlayingCard card)
	{
	}

	public void dropCard(PlayingCard card, bool onlyToParent = false)
	{
	}

	public bool isWild(PlayingCard card)
	{
		return isWild(card.model);
	}
	
	/// <summary>
	/// Only black jacks are wild.
	/// </summary>
	public bool isWild(Card card)
	{
		if (card.val == Card.Value.Jack && card.suitColor == Card.SuitColor.Black)
		{
			return true;
		}
		return false;
	}


	public void tapStack(int which)
	{
		if (!isInputActive())
		{
			return;
		}
		// tableStackViews is indexed with a bound from tableStacks, so the two arrays must line up
		// one to one.
		if (which < 0 || which >= tableStacks.Length)
		{
			return;
		}

		firstInput = true;
		tapStack(tableStackViews[which]);
	}
	
	
	private void tapStack(Blitz21StackView stackView)
	{
		// find the top table card and the last waste card or return
		bool cardMoved = false;
		PlayingCard card = wasteStack.topCard(false);
		if (card == null || !card.moveable)
		{
			return;
		}

		firstInput = true;
		tipView.hide();

		// stack the wasteStackView top to this boxed card
		if (!cardMoved)
		{
			// A wild may go on any stack. With allowBusts every placement is accepted and judged
			// after it lands.
			if (isWild(card) || allowBusts || stackView.stack.canAdd(card))
			{
				StartCoroutine(moveCard(card, stackView));
			}
			else
			{
				audioModel.PlayRandomPitch(audioModel.shakeCard, 0);
				PlayingCard stackCard = stackView.stack.topCard(false);
				if (stackCard != null)
				{
					stackCard.shake();
				}
			}
		}
	}
	
	public bool tapCard(PlayingCard card)
	{
		if (!isInputActive())
		{
			return false;
		}
		firstInput = true;

		// Tapping the draw pile draws with undo tracking. With canDiscard off it only shakes.
		if (card.parentStack == drawStack && canDiscard)
		{
			return requestDrawCards(true);
		}

		if (card.parentStack == drawStack)
		{
			audioModel.PlayRandomPitch(audioModel.shakeCard, 0);
			card.shake();
			return false;
		}

		// Waste and done cards cannot be tapped into play; only table cards forward to their
		// stack.
		if (card.parentStack.type != CardStack.StackType.Table)
		{
			audioModel.PlayRandomPitch(audioModel.shakeCard, 0);
			card.shake();
			return false;
		}

		// use the table stack view from the table stacks that owns this
		for (int i = 0; i < tableStackViews.Length; i++)
		{
			if (card.parentStack == tableStackViews[i].stack)
			{
				tapStack(tableStackViews[i]);
			}
		}
		
		return false;
	}
	
	private IEnumerator moveCardToStack(PlayingCard card, CardStack stack)
	{
		undoTrackClear();
		// Waits frame by frame until the waste card has settled, so it is not re-parented
		// mid-animation. The wait never ends if the card never comes to rest (Static).
		while (card.state != PlayingCard.CardState.Static)
		{
			yield return null;
		}
		
		audioModel.PlayRandomPitch(audioModel.throwCard, 0);

		CardStack parentStack = card.parentStack;
		parentStack.removeCard(card);
		stack.addCard(card, true);

		card.pickup(inPlayPanel.transform);
		card.drop(stack, true, 0.0f, inPlayPanel);
		card.allowRaycasts(true);
	}

	private void moveStackDone(CardStack fromStack, bool playSounds = true)
	{
		int count = fromStack.numCards();
		
		float throwDelay = 0.0f;
		int playIndex = 0;
		PlayingCard card;
		while((card = fromStack.topCard(true, true)))
		{
			if (playSounds)
			{
				audioModel.PlayDelayed(audioModel.moveToFoundation, playIndex, throwDelay);
			}
			playIndex++;
			
			card.pickup(inPlayPanel);
			doneStack.addCard(card, true, true);
			card.dropThrow(doneStack, true, throwDelay, inPlayPanel);
			
			// Staggers the throws: five cards leave at 0, 0.1, 0.2, 0.3 and 0.4 seconds with the
			// default delay.
			throwDelay += throwCardDelay;
		}

		// make sure the cards are atop any waste glow
		var doneCount = doneStack.numCards();
		// The last count entries of doneStack are the cards just moved. They are raised above any
		// glow.
		for (int i = (doneCount - 1); i >= (doneCount - count); i--)
		{
			doneStack.cards[i].mTransform.SetAsLastSibling();
		}
	}

	// move the cards to the done stack and play the throw sound
	private void solveStack(Blitz21StackView stackView, bool playSounds = true)
	{
		// Must run before moveStackDone empties the stack, because it records stack.numCards() for
		// undoSolveStack.
		undoTrackSolveStack(stackView.stack);
		moveStackDone(stackView.stack, playSounds);
		stackView.showFlare();
	}
	
	// move the last card to the done stack and play the throw sound
	private void solveCardRemain(PlayingCard card)
	{
		audioModel.Play(audioModel.moveToFoundation);
		audioModel.PlayRandomPitch(audioModel.throwCard, 0);
		
		
		pickupCard(card, true);
		drawStack.removeCard(card);
		doneStack.addCard(card, true, true);
		card.dropThrow(doneStack, true, 0.0f, inPlayPanel);
	}
	
	private IEnumerator moveCard(PlayingCard card, Blitz21StackView stackView)
	{
		// input is off for you, but we need to wait for it to finish getting to the last stack position -- but no raycast tapping unil its done
		inputPause();
		yield return moveCardToStack(card, stackView.stack);

		blitzTimerView.hideWild();		// stop running the wild card to the score/timer glow here

		// clean up the any move glows turned back on if cards are being shuffled through
		foreach (Blitz21StackView blitzStackView in tableStackViews)
		{
			blitzStackView.updateHint(false, false);
		}

		float moveCardDelay = 0.28f;
		yield return new WaitForSeconds(moveCardDelay);
		
		stackView.updateScore(true);

		// evaluate this stack for game end

		bool busted = false;
		bool cleared = false;
		bool scoreWild = false;
		bool scoreFull = false;
		bool scoreExact = false;
		bool score777 = false;
		
		// Counts how many clear types apply, plus one for a streak above 1. It is passed to each
		// score popup.
		int speed = 0;		// speeds up the repeated UI calls

		// A wild clears the stack whatever its sum, and it also stops the stack from counting as
		// busted below.
		if (isWild(card))
		{
			cleared = true;
			scoreWild = true;
			speed++;
		}

		int sum = stackView.stack.blackjackSum();
		if (sum == 21)
		{
			cleared = true;
			scoreExact = true;
			speed++;

			// Lucky sevens needs exactly three cards, all sevens. Such a stack also meets sum ==
			// 21, so it scores both AllSevens and ExactValue.
			if (game.allowLucky7 && stackView.stack.cards.Count == 3)
			{
				score777 = true;
				for (int i = 0; i < 3; i++)
				{
					if (stackView.stack.cards[i].model.val != Card.Value.Seven)
					{
						score777 = false;
						break;
					}
				}
			}
		}

		// Busts only exist when allowBusts is set. Otherwise tapStack never lets a card go where
		// canAdd refuses it.
		if (allowBusts && !scoreWild && sum > 21)
		{
			busted = true;
		}

		int numCards = stackView.stack.numCards();
		// A non-busted stack with five or more cards clears as full. A five-card 21 scores both
		// ExactValue and FullCount.
		if (!busted && numCards >= 5)
		{
			cleared = true;
			scoreFull = true;
			speed++;
		}
		
		// sum over 21 and NOT a wild card
		if (busted)
		{
			AudioModel.TriggerImpact (AudioModel.Impact.Heavy);

			int removeCardCount = stackView.stack.numCards();
			solveStack(stackView, false);

			game.bustedCards += removeCardCount;
			game.bustedStacks++;

			game.scoreStrike();
			blitzTimerView.setStrikes(game.strikes);
			audioModel.PlayDelayed(audioModel.bustedStack);

			game.resetStreak();
			stackView.updateScore(false);

			lastStackPos = stackView.stack.mTransform.position;
			blitzTimerView.spawnBustEffect(lastStackPos);
		}
		else if (!cleared)
		{
			// Only a plain placement is tracked as MoveCard. Busts and clears were already tracked
			// as SolveStack inside solveStack, and moveCardToStack cleared the undo state
			// beforehand.
			undoTrackMoveCard(card);
			game.resetStreak();
		}
		else
		{
			AudioModel.TriggerImpact (AudioModel.Impact.Medium);

			solveStack(stackView);												// move to the done location

			float scoreDelay = 0.20f;
			lastStackPos = stackView.stack.mTransform.position;

			// put score numbers directly on top of it all
			
			if (game.streak > 1)
			{
				speed++;
			}

			// Bonuses are applied in the order sevens, exact, wild, full, then streak, each with a
			// 0.2s gap. The third argument picks the popup for that bonus type.
			if (score777)
			{
				game.scoreStackClear(Blitz21GameSession.StackClearType.AllSevens);
				float localDelay = blitzTimerView.setScoreWithStackBonus(game.score, lastStackPos, 3, speed);
				audioModel.PlayDelayed(audioModel.clearStack, 3, localDelay);
				yield return new WaitForSeconds(scoreDelay);
			}
			if (scoreExact)
			{
				game.scoreStackClear(Blitz21GameSession.StackClearType.ExactValue);
				float localDelay = blitzTimerView.setScoreWithStackBonus(game.score, lastStackPos, 2, speed);
				audioModel.PlayDelayed(audioModel.clearStack, 2, localDelay);
				yield return new WaitForSeconds(scoreDelay);
			}
			if (scoreWild)
			{
				game.scoreStackClear(Blitz21GameSession.StackClearType.Wild);
				float localDelay = blitzTimerView.setScoreWithStackBonus(game.score, lastStackPos, 0, speed);
				audioModel.PlayDelayed(audioModel.clearStack, 0, localDelay);
				yield return new WaitForSeconds(scoreDelay);
			}
			if (scoreFull)
			{
				game.scoreStackClear(Blitz21GameSession.StackClearType.FullCount);
				float localDelay = blitzTimerView.setScoreWithStackBonus(game.score, lastStackPos, 1, speed);
				audioModel.PlayDelayed(audioModel.clearStack, 1, localDelay);
				yield return new WaitForSeconds(scoreDelay);
			}

			game.solvedStacks++;
			float streakScore;
			int streakStep;
			game.scoreStreak(out streakScore, out streakStep);
			
			if (streakStep > 0)
			{
				// start at 1
				// start step 0
				float localDelay = blitzTimerView.setScoreWithStreakBonus(game.score, lastStackPos, streakStep - 1, speed);
				audioModel.PlayDelayed(audioModel.clearStack, 2 + streakStep, localDelay);
				yield return new WaitForSeconds(scoreDelay);
			}
			
			stackView.updateScore(false);
		}

		// ----------------------------------------------
		
		// if the player a standstill, give them a new card without updating the timer
		requestDrawCards(false);
		
		// requestDrawCards can end the game through updateSolver, and input must then stay paused.
		if (!gameDone)
		{
			inputStart();
		}
		
		updateCardsMoved();					// stuff to use for grading
	}
	
	private void undoMoveCard()
	{
		inputDelay(drawCardDelay);

		game.streak = undoStreakCount;
		game.bustedCards = undoBustCount;
		game.bustedStacks = undoBustStackCount;
		game.strikes = undoStrikeCount;
		game.solvedStacks = undoStackCount;
		
		
		// there is a card waiting in the waste stack
		PlayingCard drawCard = wasteStack.topCard(true);
		if (drawCard != null)
		{
			audioModel.PlayRandomPitch(audioModel.draw3Undo, 0);
			
			drawCard.pickup(inPlayPanel);
			drawStack.addCard(drawCard);
			
			drawCard.dropAndFlip(drawStack, 0.0f, false, false, false, true);
		}

		undoCard.parentStack.removeCard(undoCard, true);						// stop and card self animations on this card
		undoCard.pickup(inPlayPanel);
		
		wasteStack.addCard(undoCard);

		undoCard.drop(wasteStack, true);
		
	}

	private void undoSolveStack()
	{
		// there is a card waiting in the draw stack to move to the waste stack
		PlayingCard drawCard = wasteStack.topCard(true);
		if (drawCard != null)
		{
			audioModel.PlayRandomPitch(audioModel.draw3Undo, 0);

			drawCard.pickup(inPlayPanel);
			drawStack.addCard(drawCard);				// put the last face up card back so it can be seen as moving back to the draw stack
			drawCard.dropAndFlip(drawStack, 0.0f, false, false, false, true);
		}

		// remove number of cards that match the same amount moved to the done stack
		for (int i = 0; i < (undoStackCards - 1); i++)
		{
			PlayingCard card = doneStack.topCard(true);
			undoMoveFrom.addCard(card);
			card.pickup(inPlayPanel);
			card.drop(undoMoveFrom, true, 0.0f, inPlayPanel);
		}
		
		// and last put the final card to the waste stack
		{
			PlayingCard card = doneStack.topCard(true);
			wasteStack.addCard(card);
			card.pickup(inPlayPanel);
			card.drop(wasteStack, true, 0.0f, inPlayPanel);
		}
		
		game.bustedCards = undoBustCount;
		game.bustedStacks = undoBustStackCount;
		game.strikes = undoStrikeCount;
		game.streak = undoStreakCount;
		game.solvedStacks = undoStackCount;
	}
	
	private void undoTrackDraw()
	{
		lastAction = UndoAction.DrawCards;
		undoBtn.interactable = true;
		
		undoScore = game.score;
		undoStreakCount = game.streak;
	}
	
	private void undoTrackMoveCard(PlayingCard card)
	{
		lastAction = UndoAction.MoveCard;
		undoMoveFrom = card.parentStack;
		undoCard = card;

		undoBtn.interactable = true;
		
		undoScore = game.score;
		undoStackCount = game.solvedStacks;
		undoStreakCount = game.streak;
		undoBustCount = game.bustedCards;
		undoBustStackCount = game.bustedStacks;
		undoStrikeCount = game.strikes;
	}
	
	private void undoTrackSolveStack(CardStack stack)
	{
		lastAction = UndoAction.SolveStack;
		undoMoveFrom = stack;
		undoCard = null;

		undoStackCount = game.solvedStacks;
		undoStreakCount = game.streak;
		undoBustCount = game.bustedCards;
		undoBustStackCount = game.bustedStacks;
		undoStrikeCount = game.strikes;

		undoBtn.interactable = true;
		
		undoScore = game.score;
		undoStackCards = stack.numCards();
	}
	
	private void undoTrackClear()
	{
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	public void undoLastAction()
	{
		if (!isInputActive())
		{
			return;
		}

		switch(lastAction)
		{
			case UndoAction.DrawCards:
				// The score is restored before the action-specific undo, which then restores the
				// counters it saved.
				game.undoScore(undoScore);
				undoDrawCards();
				break;
			case UndoAction.MoveCard:
				game.undoScore(undoScore);
				undoMoveCard();
				break;
			case UndoAction.SolveStack:
				game.undoScore(undoScore);
				undoSolveStack();
				break;
			default:
				break;
		}
        blitzTimerView.hideWild();
        updateCardsMoved();
		
		foreach (Blitz21StackView stackView in tableStackViews)
		{
			stackView.updateScore();
		}

		blitzTimerView.setScore(game.score, true);
		blitzTimerView.setStrikes(game.strikes);
		drawStackRemain.text = Formatter.commaSep(drawStack.numCards());
		
		// Undo is one level only; a second undo does nothing until a new action is tracked.
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	// ------------------------------------------------------------------
	// ui listeners

	public void hideHelp(bool animated)
	{
		if (helpView == null)
		{
			return;
		}
		helpView.hideInstructions();
	}

	private void toggleActiveCards(bool visible)
	{
		// Blocks taps for longer than the 0.1s fade.
		inputDelay(0.2f);
		
		float alphaEnd = visible ? 1f : 0.0f;
		float alphaStart = 1.0f - alphaEnd;
		StartCoroutine(
			Anims.interp(0.1f, 0f, Anims.Modes.EaseIn, (pct) =>
			{
			    float r = Mathf.Lerp(alphaStart, alphaEnd, pct);
			    
				foreach (CardStack stack in tableStacks)
				{
					foreach (PlayingCard card in stack.cards)
					{
						CanvasGroup group = card.gameObject.GetComponent<CanvasGroup>();
						if (group != null)
						{
							group.alpha = r;
						}
					}
				}

				foreach (PlayingCard card in wasteStack.cards)
				{
					CanvasGroup group = card.gameObject.GetComponent<CanvasGroup>();
					if (group != null)
					{
						group.alpha = r;
					}
				}
				
			})
		);
	}

	public void viewHelp(bool forced = false)
	{
		// forced lets the first-run help open while input is still paused.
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

		int firsttime = PlayerPrefs.GetInt("FTUE_seen_Blitz21", 0);
		PlayerPrefs.SetInt("FTUE_seen_Blitz21", firsttime + 1);
		showInstructions = false;
		
		helpView.showInstructions(this);
	}

	public void instructionsDone()
	{
		// When help opens before any deal, closing it deals a fresh game instead of resuming.
		if (!cardsDealt)
		{
			resetAllCards();
			StartCoroutine(delayedDeal(0.0f));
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

	private void updateCardsMoved()
	{
		// try to find a stack for the head waste card to join
		PlayingCard card = wasteStack.topCard(false);
		bool canAddAny = false;

		if (card != null && card.moveable)
		{
			bool wild = isWild(card);
			
			foreach (Blitz21StackView blitzStackView in tableStackViews)
			{
				bool hint = false;
				
				if (wild || blitzStackView.stack.canAdd(card))
				{
					hint = true;
					canAddAny = true;
				}
				
				blitzStackView.updateHint(hint);
			}

			// flash message or glow to try one
			if (wild)
			{
				blitzTimerView.showWild();
			}
		}
		
		updateDrawStackGlow(canAddAny);
		
		updateSolver();
	}

	private void updateDrawStackGlow(bool canAddAny)
	{
		// With discards off, the draw pile is never suggested.
		if (!canDiscard)
		{
			if (drawStackGlow.activeInHierarchy)
			{
				drawStackGlow.Deactivate();	
			}
			return;
		}

		// check for player's need for more cards
		if (canAddAny && drawStack.numCards() > 0)
		{
			if (drawStackGlow.activeInHierarchy)
			{
				// also uses a fade back linear color animation
				StartCoroutine(
					Anims.fadeOut( drawStackGlow, ()=>
					{
						drawStackGlow.Deactivate();	
					})
				);
			}
		}
		else
		{
			// turn it on if not on
			if (!drawStackGlow.activeInHierarchy)
			{
				drawStackGlow.Activate();
				StartCoroutine(
					Anims.fadeIn( drawStackGlow, 0.3f, 0.0f, Anims.Modes.EaseInOut)
				);
			}
		}
	}

	private void updateSolver()
	{
		if (gameDone)
		{
			// bail before debug since the hit area wasn't disabled yet
			return;
		}

		// Discards left on the waste are counted in game.discards, so only its playable card is added.
		game.remaining = tableStacks.Sum(stack => stack.numCards()) + drawStack.numCards() + wasteStack.cards.Count(card => card.moveable);

		// Strikes are checked first, so reaching strikeMax ends with reason 1 (NoMoves) even if
		// the board is also complete.
		if (game.strikes >= game.strikeMax)
		{
			gameDone = true;

			inputPause();
			timerPause();
			
			audioModel.Play(audioModel.outOfMoves);
			undoTrackClear();

			blitzTimerView.spawnOutOfMoves(null);
			StartCoroutine(Anims.delay(gameEndDelay, () =>
			{
				showGameSummary(1);
			}));
		}
		else if (solver.checkGameComplete())
		{
			gameDone = true;
			inputPause();
			timerPause();

			undoTrackClear();
			// Both the complete and out-of-moves paths finish through solveRemainCards, which
			// reports reason 3 (Complete).
			StartCoroutine(solveRemainCards());
		}
		else if (solver.checkGameOutOfMoves())
		{
			gameDone = true;
			inputPause();
			timerPause();
			
			audioModel.Play(audioModel.outOfMoves);
			undoTrackClear();

			blitzTimerView.spawnOutOfMoves(null);
			StartCoroutine(solveRemainCards());
		}
	}

	private IEnumerator solveRemainCards()
	{
		// From here on, remaining counts only table cards. Draw-pile cards are thrown to the done
		// stack below and are not counted.
		game.remaining = tableStacks.Sum(stack => stack.numCards());		// send this value to show the score for remaining cards

		// bonus point
		if (game.discards <= 0 && game.bustedCards <= 0 && drawStack.numCards() <= 0 && wasteStack.numCards() <= 0)
		{
			int bonusSprite = 5;
			if (game.remaining <= 0)
			{
				game.scorePerfectGame();
				bonusSprite = 6;
			}
			else
			{
				game.scoreNoBustGame();
			}

			// play the no bonus animation, but add to the score like the other parts seen
			float localDelay = blitzTimerView.setScoreWithStreakBonus(game.score, lastStackPos, bonusSprite, 0);
			audioModel.PlayDelayed(audioModel.clearStack, game.solvedStacks, localDelay);

			float scoreDelay = 2.0f;
			yield return new WaitForSeconds(localDelay + scoreDelay);
		}


		audioModel.Play(audioModel.matchSolved);
		blitzTimerView.spawnGameComplete(null);

		yield return new WaitForSeconds(gameCompleteDelay);

		PlayingCard card;
		while ((card = drawStack.topCard(false)))
		{
			solveCardRemain(card);
			yield return new WaitForSeconds(cardRemainDelay);
		}

		showGameSummary(3);
	}
	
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

	public void confirmEndGame(int reasonCode)
	{
		// log / store all the stats
		
		if (endGameDialog.gameObject.activeSelf)
		{
			endGameDialog.hide();
		}

		inputPause();
		timerPause();

		// Guards against showing the summary twice when a timeout and a manual end overlap.
		if (gameDone == false)
		{
			gameDone = true;
			showGameSummary(reasonCode);
		}
	}

	private int recordHiScore()
	{
		int currentHigh = PlayerPrefs.GetInt("HIGHSCORE_Blitz21", 0);
		// High scores are stored as rounded ints. The returned all-time high already includes this
		// game.
		int gameScore = Mathf.RoundToInt(game.score);

		if (currentHigh < gameScore)
		{
			currentHigh = gameScore;
			PlayerPrefs.SetInt("HIGHSCORE_Blitz21", gameScore);
		}

		// handle new years and midnight crossovers for reporting "daily top score"
		DateTime dateTime = DateTime.Now;
		int day = PlayerPrefs.GetInt("Blitz21_TopScoreTodayDay", -1);
		int year = PlayerPrefs.GetInt("Blitz21_TopScoreTodayYear", -1);
		
		// The daily best is keyed by day-of-year and year together, so the same day number in a
		// new year still resets it. Uses local time.
		if (dateTime.DayOfYear != day || dateTime.Year != year)
		{
			topScoreToday = 0;
		}
		else
		{
			topScoreToday = PlayerPrefs.GetInt("Blitz21_TopScoreToday");
		}

		if (topScoreToday < gameScore)
		{
			topScoreToday = gameScore;
			PlayerPrefs.SetInt("Blitz21_TopScoreToday", topScoreToday);
			PlayerPrefs.SetInt("Blitz21_TopScoreTodayDay", dateTime.DayOfYear);
			PlayerPrefs.SetInt("Blitz21_TopScoreTodayYear", dateTime.Year);
		}
		return currentHigh;
	}

	private void showGameSummary(int reasonCode)
	{
		tipView.hide();

		// Assumes a 52-card deck: every card that left the draw pile counts toward the time bonus.
		int matching = 52 - drawStack.numCards();

		game.scoreBonusTime(matching, timeNow, timeMax);
		blitzTimerView.setScore(game.score, true, blitzTimerView.getTimerPosition());

		// show the score and save the game
		gameDone = true;
		ScoreSummaryView.EndGameReason reason;
		
		// Reason codes: 0 timeout, 1 no moves, 2 manual, 3 complete; anything else is Unknown.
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
				reason  = ScoreSummaryView.EndGameReason.Unknown;
				break;
		}

		audioModel.PauseMusic(true);		// pause but don't shut off the audio listener
		scoreSummaryView.gameObject.SetActive(true);
		int currentHigh = recordHiScore();
		// Discarded, busted and leftover cards all count as unused. Example: 4 discards, 6 busted
		// and 3 left give 13 unused and 39 complete.
		int remaining = game.discards + game.bustedCards + game.remaining;
		int complete = 52 - remaining;
		scoreSummaryView.showAnimated(this, reason, Mathf.RoundToInt(game.score),
			Mathf.RoundToInt(game.scoreFromTime), currentHigh, topScoreToday,
			game.solvedStacks, complete, remaining, game.streakMax);
		
		bool isCash = false;
		float entryFee = 0.0f;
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
					// Entry values are scaled by 100 and later truncated to int for analytics. For
					// example, 1.5 becomes "150".
					entryFee = 100.0f * TetherSkillzDelegateCommon.lastMatchInfo.EntryCash.Value;
				}
			}
			else
			{
				if (TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints.HasValue)
				{
					entryFee = 100.0f * TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints.Value;
				}
			}
		}

		var analyticsParams = new Dictionary<string, object>();
		analyticsParams.Add("multiplayer", (game.multiplayer ? 1 : 0));
		analyticsParams.Add("score", Mathf.RoundToInt(game.score));
		analyticsParams.Add("busts", game.bustedStacks);
		analyticsParams.Add("streakmax", game.streakMax);
		analyticsParams.Add("solved", game.solvedStacks);
		analyticsParams.Add("unused", remaining);
		analyticsParams.Add("reason", reason.ToString());
		analyticsParams.Add("isCash", isCash);
		analyticsParams.Add("entryFee", ((int)entryFee).ToString());
		Analytics.track("game Done Blitz21", analyticsParams);
	}

	// ------------------------------------------------------
	// scene handoff calls

	public void saveGame()
	{
		// Stops pending deal, scoring and end-game coroutines so none fire after leaving.
		StopAllCoroutines();
		audioModel.StopMusic(false);									// stop and shut off the audio listener

		GameSession.ActiveGame = Blitz21GameSession.ActiveGame = game;

		if (MultiplayerModel.IsMatchInProgress())
		{
			TransitionView.ShowBlocker(transitionColor, () =>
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

	public void startNewGame()
	{
		// Old deal or scoring coroutines must stop before cards are reshuffled under them.
		StopAllCoroutines();
		shuffleAndDeal();
	}

	private void getGameParameters()
	{
		game.multiplayer = MultiplayerModel.IsMatchInProgress();
		// Parameters from multiplayer take precedence if available
		if (MultiplayerModel.IsMatchInProgress())
		{
			Dictionary<string, string> r = MultiplayerModel.GetMatchRules();
			if (r != null)
			{
				// -1 is what each lookup returns when the match rules omit that key.
				float roundTime = Tools.getFloat("RoundTime", r, -1.0f);
				float scoreTimeRemain = Tools.getFloat("ScoreTimeRemain", r, -1.0f);
				float scoreStackExact = Tools.getFloat("ScoreStackExact", r, -1.0f);
				float scoreStackJack = Tools.getFloat("ScoreStackJack", r, -1.0f);
				float scoreStackFull = Tools.getFloat("ScoreStackFull", r, -1.0f);
				float scorePerfect = Tools.getFloat("ScorePerfect", r, -1.0f);
				float score777 = Tools.getFloat("Score777", r, -1.0f);
				float scoreNoBust = Tools.getFloat("ScoreNoBust", r, -1.0f);
				float scoreStreakStep = Tools.getFloat("ScoreStreakStep", r, -1.0f);
				int strikeMax = Tools.getInt("StrikeMax", r, -1);
				int allowLucky7 = Tools.getInt("ScoreAllowLucky7", r, -1);
				
				game.addSolitaireParams(roundTime, scoreTimeRemain, scoreStackExact, scoreStackJack, scoreStackFull,
					scorePerfect, score777, scoreNoBust, scoreStreakStep, strikeMax, allowLucky7);
			}
		}

		// Runs after the match rules so their round time applies.
		setRoundTime(game.roundTime);

		int firsttime = PlayerPrefs.GetInt("FTUE_seen_Blitz21", 0);
		// The instructions count as unseen only while the stored count is 0.
		showInstructions = firsttime > 0 ? false : true;
	}

	// the action after the last one
	private enum UndoAction
	{
		None,
		SolveStack,
		MoveCard,
		DrawCards,
	};
}
