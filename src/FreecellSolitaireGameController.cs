using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using Sirenix.OdinInspector;
using Facebook.Unity;

public class FreecellSolitaireGameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate, IGameControllerDelegate
{
	public static FreecellSolitaireGameController instance;

	///////////////////////////////////////////////////////////////////////////

	public InstructionsView helpView;
	public ScoreSummaryView scoreSummaryView;
	public AlertDialog endGameDialog;
	public AlertDialog pauseGameDialog;

	public bool layoutTall = true;

	public FreecellSolitaireGameSession solGame;
	private FreecellSolitaireSolver solver;

	// audio
	public SolitaireAudioModel audioModel;
	public AudioPanel audioPanel;

	//////////////////////////////////////////////////////////////////////////

	private enum UndoAction
	{
		None = 0,
		MoveStack = 1,
		DrawCards = 2,
	}

	private UndoAction lastAction;
	private float undoScore;
	public CardStack undoStack;
	private CardStack undoMoveFrom;
	private CardStack undoMoveTo;
	private int undoDrawCardCount;
	public Button undoBtn;

	////////////////////////////////////////////////////////////////////////////

	public Button drawBtn;
	public Button endBtn;
	Vector2 touchPos;

	///////////////////////////////////////////////////////////////////////////

	// playing field
	public GameObject inPlayPanel;
	public float cardW;
	public float cardH;
	public GridLayoutGroup tableStackGrid;
	public GridLayoutGroup foundationStackGridH;
	public GridLayoutGroup freeStackGridH;

	public CardDeck deck;
	public CardStack dealStack;
	public CardStack dragStack;
	public CardStack doneStack;

	public CardStack[] freeStacks;
	public CardStack[] foundationStacks;
	public CardStack[] tableStacks;

	public RectTransform scorePanel;
	public RectTransform scorePanelTall;
	public RectTransform scorePanelWide;

	///////////////////////////////////////////////////////////////////////////

	// NOTE: The control system can automatically and dynamically resize the cards
	// based on available space. Currently this is based on the desired "width" of
	// the stacks, attempting to fill a pre-set percentage for cards and inter-stack padding.

	[TitleGroup("Timings")]
	public float celebrationDelay = 0.05f;
	public float drawCardDelay = 0.05f;
	public float dropCardDelay = 0.025f;

	public float solveCardDelayMin = 0.0333f;
	public float solveCardDelayMax = 0.2f;

	public float solveCardMin = 1f;
	public float solveCardMax = 10f;

	public float throwCardDelay = 0.1f;
	public float gameEndDelay = 2.0f;

	[TitleGroup("Sizing")]
	public float stackWidthPct = 95f;		// desired percentage of full width of collection of table stacks
	public float stackHeightPct = 95f;		// desired percentage of full height of collection of table stacks

	public float stackWidthPctWide = 95f;	// desired percentage of full width of collection of table stacks
	public float stackHeightPctWide = 22f;	// desired percentage of full height of collection of table stacks

	public float fitCardStackCount = 8f;	// number of card wide to fit horizontally

	////////////////////////////////////////////////////////////////////////////

	[TitleGroup("Misc")]
	public bool showInstructions = true;

	public Color transitionColor = Colors.green();

	////////////////////////////////////////////////////////////////////////////

	public bool cardsDealt = false;
	public bool gameDone = false;
	int topScoreToday;

	////////////////////////////////////////////////////////////////////////////

	private void Awake()
	{
		instance = this;

		// turn off multi-touch support
		Input.multiTouchEnabled = false;

		// make sure ads are turned off
		Ads.Instance.reset();

		// make sure we have a session...
		if (FreecellSolitaireGameSession.ActiveGame == null)
		{
			// initialize a new soltiaire game session object with default params
			FreecellSolitaireGameSession.ActiveGame = new FreecellSolitaireGameSession();
		}

		// snag the current session object for easy access
		solGame = FreecellSolitaireGameSession.ActiveGame;

		// load the default scoring parameters (mode specific)
		solGame.setDefaultParams();

		// get any saved preferences (e.g. volume controls....)
		AudioModel.loadSettings();

		// prime audio panel
		audioPanel.init();

		// create a solver object and initialize it with the default card stacks
		solver = new FreecellSolitaireSolver();
		solver.setupStacks(foundationStacks, tableStacks, freeStacks);

		Analytics.track("game Start", "mode", "freecell");

		////////////////////////////////////////////////////

		// init view
		prepareView();
	}

	private void Start()
	{
		// warm up the timer display....
		timerView.warmup();

		// app and/or multiplayer preferences will override defaults here....
		getGameParameters();

		// set cardW/H based on available card space
		computeCardSize();

		// create all drag and drop card game objects
		spawnCards();

		// clear undo tracking
		undoTrackClear();

		// and deal / play....
		if (showInstructions)
		{
			viewHelp(true);
		}
		else
		{
			hideHelp(false);
			inputPause();
			StartCoroutine(delayedDeal(1f));
		}
	}

	private void Update()
	{
		if (timeFlowing)
		{
			updateTimer();
		}

		// pause in editor....
		if (Input.GetKeyDown("space"))
		{
			Debug.Break();
		}
	}

	////////////////////////////////////////////////////////////////////////////

	private void updateCardStacks()
	{
		foreach (CardStack stack in foundationStacks)
		{
			stack.updateCards(0, false, null, false);
		}
		foreach (CardStack stack in tableStacks)
		{
			stack.updateCards(0, false, null, false);
		}
		foreach (CardStack wasteStack in freeStacks)
		{
			wasteStack.updateCards(0, false, null, false);
		}
	}

	////////////////////////////////////////////////////////////////////////////
	// Functions to support card rescaling when resizing....

	private void rescaleCardStack(CardStack stack)
	{
		// rescale all the card in this stack...
		Vector2 size = new Vector2(cardW, cardH);	// we don't rescale dealStack cards
		foreach (PlayingCard pc in stack.cards)
		{
			pc.scaleToSize(size);
		}
	}

	private void rescaleAllCards()
	{
		foreach (CardStack stack in foundationStacks)
		{
			rescaleCardStack(stack);
		}
		foreach (CardStack stack in tableStacks)
		{
			rescaleCardStack(stack);
		}
		foreach (CardStack stack in freeStacks)
		{
			rescaleCardStack(stack);
		}
	}

	////////////////////////////////////////////////////////////////////////////

	protected override void timeout()
	{
		// handle a solitaire game that runs out of time....
		timerView.spawnTimesUp();

		// delay and bring up the shuffle summary
		StartCoroutine(Anims.delay(gameEndDelay, () =>
		{
			confirmEndGame(0);	// reasonCode == 0 for timeout
		}));
	}

	////////////////////////////////////////////////////////////////////////////

	protected override void appPaused()
	{
		// Pausing does nothing once the game is over or while an ad is showing.
		if (gameDone || Ads.Instance.adVisible)
		{
			Debug.LogFormat("PAUSE FAIL: done {0}, VIS {1}", gameDone, Ads.Instance.adVisible);
			return;
		}

		base.appPaused();

		// audio adjustment...
		audioModel.PauseMusic();

		// skillz mode does not use user pause/unpause....
		if (AppModel.SkillzEnabled)
		{
			// While tournament play is active and no summary or help screen is showing, the pause
			// dialog appears only as a holding screen; the player does not use it to pause.
			if (scoreSummaryView.gameObject.activeInHierarchy ||
				helpView.gameObject.activeInHierarchy)
			{
				// skip showing the pause dialog
			}
			else
			{
				// turn on pause dialog (not really intended to pause/unpause, but as
				// something to show while waiting for Skillz to recover from deep sleep...)
				pauseGameDialog.gameObject.SetActive(true);
				pauseGameDialog.show(false);
			}
		}
	}

	protected override void appResumed()
	{
		// if instructions are up don't pause the game....
		if (helpView.gameObject.activeInHierarchy)
		{
			return;
		}

		// in Skillz mode we don't want to resume timer and input on foreground...
		if (AppModel.SkillzEnabled)
		{
			timeResumeOnForeground = false;
			inputResumeOnForeground = false;
		}
		base.appResumed();

		// audio adjustment...
		audioModel.ResumeMusic();
	}

	////////////////////////////////////////////////////////////////////////////

	public void pauseGame()
	{
		// Pausing is ignored while input is blocked, such as during animations, dialogs or the end
		// of a game.
		if (!isInputActive())
		{
			return;
		}

		inputPause();
		timerPause();

		// audio adjustment...
		audioModel.PauseMusic();

		pauseGameDialog.gameObject.SetActive(true);
		pauseGameDialog.show(true);
	}

	public void unpauseGame()
	{
		inputStart();
		timerStart();

		// audio adjustment...
		audioModel.ResumeMusic();

		if (endGameDialog.gameObject.activeInHierarchy)
		{
			endGameDialog.hide(false);
		}
		pauseGameDialog.hide(true);
	}

	////////////////////////////////////////////////////////////////////////////

	IEnumerator delayedDeal(float time)
	{
		// start music...
		audioModel.PlayMusic(audioModel.music, true, true);

		// Set before the wait, so the help screen treats the cards as dealt even while the deal is
		// still in progress.
		cardsDealt = true;
		if (time > 0)
		{
			yield return new WaitForSeconds(time);
		}

		undoTrackClear();

		// clear all timers...
		gameDone = false;
		timerReset();

		// score
		solGame.resetScore();
		timerView.setScore(solGame.score);

		// deal out game cards....
		yield return dealFromDrawStack();

		// unlock input, kick off game timer....
		inputStart();
		timerStart();
	}

	public void prepareDeck()
	{
		if (deck == null)
		{
			deck = new CardDeck();
		}

		// deck...
		if (deck != null)
		{
			deck.shuffle();
		}
	}

	////////////////////////////////////////////////////////////////////////////

	PlayingCard dealCard(Card card)
	{
		if (card == null)
		{
			return null;
		}

		// create a physical card that is mapped to the current card
		Vector2 size = new Vector2(cardW, cardH);
		GameObject pcGO = VisibleCards.instance.getCard(this, card);
		if (pcGO != null)
		{
			PlayingCard pc = pcGO.GetComponent<PlayingCard>();
			if (pc != null)
			{
				// NOTE: UI system requires transform parent change to happen before set...
				pc.mTransform.SetParent(inPlayPanel.transform);
				pc.setBaseSize();
				pc.scaleToSize(size);
				pc.setMoveable(false, false);
				return pc;
			}
		}

		return null;
	}

	////////////////////////////////////////////////////////////////////////////

	public void shuffleAndDeal()
	{
		deck.shuffle();

		// pick back up all the cards that might be in play....
		resetAllCards();

		// delayedDeal does dealFromDrawStack which uses deal stack to
		// deliver cards that start down....
		StartCoroutine(delayedDeal(0f));
	}

	public void spawnCards()
	{
		bool done = false;
		// Creates a card for each one the deck deals until getCard yields nothing. Every card
		// starts face down in the deal stack.
		do
		{
			Card card = deck.deal();
			PlayingCard pc = dealCard(card);
			if (pc == null)
			{
				done = true;
				break;
			}

			// put all cards in the deal stack...
			pc.hideFace(false, false, false, 0f);
			dealStack.addCard(pc, true, false, false);

			// note: Normally we don't place on stacket until we make sure the
			// card is coming in face up, but since we are spawning all cards
			// we will dealFromDrawStack now just to make our lives a little
			// easier and less redundant.
			pc.pickup(inPlayPanel.transform);
			pc.drop(dealStack, false, 0f, null, false, true);

		} while (!done);
	}

	////////////////////////////////////////////////////////////////////////////
	// setup is complete; deal the game out to stacks....

	public IEnumerator dealFromDrawStack()
	{
		// play the deck dealt sound...
		audioModel.Play(audioModel.deckDealt);

		// delay sequence of card motions slightly...
		var drawWait = new WaitForSeconds(drawCardDelay);

		// set all deal stack cards unmoveable...
		foreach (PlayingCard pc in dealStack.cards)
		{
			pc.setMoveable(false, false);
		}

		// deal out stacks a single card at a time...
		for (int row = 0; row < 6; row++)
		{
			// deal out the same card count to all of the table stacks
			for (int stackIndex = 0; stackIndex < tableStacks.Length; stackIndex++)
			{
				// deal out a card to this stack....
				PlayingCard pc = dealStack.topCard(true, false);
				if (pc != null)
				{
					// get the card ready for placement
					pc.showFace(true, true, true, 0f);

					// put each new card on the end of the stack...
					// moves the card to it's proper parent transform as well....
					tableStacks[stackIndex].addCard(pc, true, false, false);

					// NOTE: This is an awkward dance to make the card layout
					// do the things it should... We want the pc to be the
					// only draggable item to spawn, so we have to arrange
					// the GridLayoutGroup against the one draggable card....
					pc.pickup(inPlayPanel.transform);
					pc.drop(tableStacks[stackIndex], true, 0f, null, false, true);
					pc.allowRaycasts(true);

					// delay for effect...
					yield return drawWait;
				}
			}
		}

		// and four more cards in the first four stacks...
		for (int stackIndex = 0; stackIndex < 4; stackIndex++)
		{
			// deal out a card to this stack....
			PlayingCard pc = dealStack.topCard(true, false);
			if (pc != null)
			{
				// get the card ready for placement
				pc.showFace(true, true, true, 0f);

				// put each new card on the end of the stack...
				// moves the card to it's proper parent transform as well....
				tableStacks[stackIndex].addCard(pc, true, false, false);

				// NOTE: This is an awkward dance to make the card layout
				// do the things it should... We want the pc to be the
				// only draggable item to spawn, so we have to arrange
				// the GridLayoutGroup against the one draggable card....
				pc.pickup(inPlayPanel.transform);
				pc.drop(tableStacks[stackIndex], true, 0f, null, false, true);
				pc.allowRaycasts(true);

				// delay for effect...
				yield return drawWait;
			}
		}

		// run this once at start...
		updateCardsMoved();
	}

	////////////////////////////////////////////////////////////////////////////

	private void updateCardsMoved()
	{
		// enabled/disable moveable states
		updateCardColors();

		// check solver
		updateSolver();
	}

	private void udpateStackMoveable(CardStack stack)
	{
		int changedCount = 0;

		// check full pile...
		int numCards = stack.numCards();
		if (numCards > 0)
		{
			PlayingCard matchPc = stack.cards[numCards - 1];
			if (matchPc.setMoveable(true, false))
			{
				changedCount++;
			}

			// work from top...
			bool locked = false;
			Card.SuitColor lastSuit = matchPc.model.suitColor;
			Card.Value lastVal = matchPc.model.val;
			// Scans downward from the top card. Each card stays movable only while it is one rank
			// above the card on top of it and of the opposite color. After the first break, every
			// card below is locked.
			for (int i = numCards - 2; i >= 0; i--)
			{
				PlayingCard pc = stack.cards[i];

				// gather up all stacked, alternating color, in rank order cards
				// starting at the end of the stack....

				if (!locked &&
					(pc.model.suitColor == lastSuit ||
					 pc.model.val != (lastVal + 1))
				   )
				{
					// once the stack is broken, we will always have a locked
					// state through the rest of the check...
					locked = true;
				}

				if (pc.setMoveable(!locked, false))
				{
					changedCount++;
				}

				lastVal = pc.model.val;
				lastSuit = pc.model.suitColor;
			}
		}

		// score...
		if (changedCount > 0)
		{
			solGame.scoreCardUnlocked(changedCount);
			PlayingCard topPc = stack.topCard(false, false);
			Vector3 pos = (topPc != null) ? topPc.mTransform.position : stack.mTransform.position;
			timerView.setScore(solGame.score, true, pos);
		}
	}

	private void updateCardColors()
	{
		// check for cards that need to be colored and which are
		// bottom of stack and face up....
		foreach (CardStack cs in tableStacks)
		{
			udpateStackMoveable(cs);
		}
	}

	private PlayingCard findCard(Card.Suit suit, Card.Value val, bool checkFoundation = false)
	{
		// first look in the dealStack...
		PlayingCard pc = dealStack.findCard(suit, val);
		if (pc != null)
		{
			return pc;
		}

		// try the in play stacks...
		for (int i = 0; i < tableStacks.Length; i++)
		{
			pc = tableStacks[i].findCard(suit, val);
			if (pc != null)
			{
				return pc;
			}
		}

		// try the free stacks...
		for (int i = 0; i < freeStacks.Length; i++)
		{
			pc = freeStacks[i].findCard(suit, val);
			if (pc != null)
			{
				return pc;
			}
		}

		// try the foundation stacks...
		if (checkFoundation)
		{
			for (int i = 0; i < foundationStacks.Length; i++)
			{
				pc = foundationStacks[i].findCard(suit, val);
				if (pc != null)
				{
					return pc;
				}
			}
		}

		return null;
	}

	////////////////////////////////////////////////////////////////////////////

	private void throwCardToDoneStack(PlayingCard card)
	{
		audioModel.PlayRandomPitch(audioModel.throwCard);

		pickupCard(card, true);
		doneStack.addCard(card, true, true, false);
		card.dropThrow(doneStack, true, 0f, inPlayPanel.transform, true, 1f);

		// The forced pickup puts the card into the drag stack; clearing the drag stack and the
		// child link afterwards prevents the next drag from seeing it.
		dragStack.removeAll();
		card.childStack = null;
	}

	IEnumerator throwCardCelebration()
	{
		var celebWait = new WaitForSeconds(celebrationDelay);

		// grab cards from foundation stacks and stream them over to done
		bool done = false;
		// Cycles through the foundations taking one top card per stack per pass, until a full pass
		// finds them all empty.
		while (!done)
		{
			done = true;
			foreach (CardStack stack in foundationStacks)
			{
				PlayingCard pc = stack.topCard(true, false);
				if (pc != null)
				{
					throwCardToDoneStack(pc);
					done = false;
					yield return celebWait;
				}
			}
		}
	}

	//////////////////////////////////////////////////////////////////////

	// auto-finish: send all remaining cards home....

	IEnumerator solveToFoundation()
	{
		bool finished = true;
		List<PlayingCard> moveCards = new List<PlayingCard>(4);

		// iterate cards from Ace -> V -> ... -> King
		foreach (Card.Value val in System.Enum.GetValues(typeof(Card.Value)))
		{
			// find the next set in the series
			moveCards.Clear();
			foreach (Card.Suit suit in System.Enum.GetValues(typeof(Card.Suit)))
			{
				// find a card with matching suit and value
				PlayingCard pc = findCard(suit, val, true);
				if (pc != null && pc.parentStack.type != CardStack.StackType.Foundation)
				{
					moveCards.Add(pc);
				}
			}

			// send the cards over....
			int remain = moveCards.Count;
			// Repeats over the suits of one rank until all of them have gone home. If a full pass
			// moves nothing, remain becomes -1 to mark a dead stop.
			while (remain > 0)
			{
				bool done = false;

				// move cards over....
				for (int i = 0; i < moveCards.Count; i++)
				{
					PlayingCard pc = moveCards[i];
					if (pc.faceUp && pc.parentStack.isTop(pc) &&
						sendCardToFoundation(pc))
					{
						// yes we are moving an iterator while we might be
						// writing it, so skip out and refresh the list
						moveCards.RemoveAt(i);
						done = true;
						break;
					}
				}

				// if we found and moved a card, pause and reset...
				if (done)
				{
					remain--;
					yield return new WaitForSeconds(drawCardDelay);
				}
				else
				{
					// dead stop, we can't find the next card to move....
					remain = -1;
				}
			}

			// test progress
			if (remain < 0)
			{
				// a card is now stuck and can never reach home....
				finished = false;
				break;			// exits foreach (val)
			}
		}

		// did all the cards make it home?  if so, all is well in paradise!
		StartCoroutine(throwCardCelebration());

		// game over!
		if (finished)
		{
			confirmEndGame(3);	// reasonCode == 3 for complete
		}
	}

	private void resetStackCards(CardStack stack)
	{
		bool cardsRm = false;
		do
		{
			// remove the top card on the stack
			PlayingCard pc = stack.topCard(true, false);
			if (pc == null)
			{
				cardsRm = true;
			}
			else
			{
				// get the card to it's base state (remove tweens and whatnot)
				pc.hideFace(false, false, false, 0f);

				// remove it from this stack...
				dealStack.addCard(pc, true, false, false);

				// with the refactored forced card parenting, all we need to do...
				pc.pickup(inPlayPanel.transform);
				pc.drop(dealStack, false, 0f, null, false, true);
			}

		} while (!cardsRm);
	}

	public void resetAllCards()
	{
		// The done stack is emptied first so that cards thrown during a celebration come back to
		// the deal stack as well.
		resetStackCards(doneStack);

		foreach (CardStack stack in tableStacks)
		{
			resetStackCards(stack);
		}
		foreach (CardStack stack in freeStacks)
		{
			resetStackCards(stack);
		}
		foreach (CardStack stack in foundationStacks)
		{
			resetStackCards(stack);
		}

		// make sure the dealStack is sorted and ready to go...
		dealStack.sortToDeck(deck);
		foreach (PlayingCard pc in dealStack.cards)
		{
			pc.resetCard();
		}
	}
	///////////////////////////////////////////////////////////////////////////

	void computeCardSize()
	{
		RectTransform r = (RectTransform)transform;

		// Default to fill for narrow, or full height if we use "wide" mode
		float h = Screen.height;
		float w = Screen.width;

		// in "wide" mode we need to manually lookup the full height and use that...
		if (layoutTall)
		{
			RectTransform t = (RectTransform)tableStackGrid.transform;
			var tr = t.rect;
			// In the tall layout both height and width use stackWidthPct. stackHeightPct is not
			// read here.
			h = Mathf.Clamp01(stackWidthPct / 100f) * tr.height;
			w = Mathf.Clamp01(stackWidthPct / 100f) * tr.width;
		}
		else
		{
			RectTransform t = (RectTransform)tableStackGrid.transform;
			var tr = t.rect;
			h = Mathf.Clamp01(stackHeightPctWide / 100f) * tr.height;
			w = Mathf.Clamp01(stackWidthPctWide / 100f) * tr.width;
		}

		// Compute card size to perfectly fit the width...
		const float aspect = VisibleCards.DefaultAspect;		// playing card width / height
		// Cards are first sized to fill stackWidthPct of the controller's width divided across
		// fitCardStackCount columns. For example, a width of 800 at 95% gives 760, which is 95 per
		// card and about 131.9 high.
		float sw = Mathf.Clamp01(stackWidthPct / 100f) * r.rect.width;
		float wpad = r.rect.width - sw;
		cardW = sw / fitCardStackCount;
		cardH = cardW / aspect;

		// if card is too wide for device, clip it....
		if (cardW > w)
		{
			cardW = w;
			cardH = cardW / aspect;
			sw = cardW * fitCardStackCount;
		}

		// if card is too tall for device, clip it....
		if (cardH > h)
		{
			// set card height to match device, and override card width to match
			cardH = h;
			cardW = cardH * aspect;
			sw = cardW * fitCardStackCount;
		}
		Vector2 newSize = new Vector2(cardW, cardH);

		// set playing area grid cells....
		Vector2 spacing = new Vector2(wpad / (fitCardStackCount + 1), 5);
		tableStackGrid.cellSize = newSize;
		freeStackGridH.cellSize = newSize;
		foundationStackGridH.cellSize = newSize;
		tableStackGrid.spacing = spacing;
		freeStackGridH.spacing = spacing;
		foundationStackGridH.spacing = spacing;

		// update card size used at the stack level...
		dealStack.updateCardSize(newSize);
		foreach (CardStack stack in foundationStacks)
		{
			stack.updateCardSize(newSize);
		}
		foreach (CardStack stack in tableStacks)
		{
			stack.updateCardSize(newSize, tableStackGrid.transform.worldRect());
		}
		foreach (CardStack stack in freeStacks)
		{
			stack.updateCardSize(newSize);
		}

		// update the dragStack and undoStack containers to force the card to size...
		RectTransform dt = (RectTransform) dragStack.mTransform;
		dt.offsetMax = newSize * 0.5f;
		dt.offsetMin = -dt.offsetMax;

		RectTransform ut = (RectTransform) undoStack.mTransform;
		ut.offsetMax = newSize * 0.5f;
		ut.offsetMin = -ut.offsetMax;
	}

	///////////////////////////////////////////////////////////////////////////

	void prepareView()
	{
		// generate deck from stream if available or (as needed)....
		prepareDeck();

		// positional and size adjustments for smooth resizing...
		if (helpView != null)
		{
			helpView.gameObject.SetActive(false);
		}

		// score
		timerView.setScore(0f);

		// timer
		timerReset();
	}

	///////////////////////////////////////////////////////////////////////////
	// when the game spawns all cards, one or more will appear to be on top
	// of the stack(s), and clicking or dragging that card will go normally
	// but any other cards obscured will not respond, such is life...

	public bool dragAllowed()
	{
		return true;
	}

	// new method for same feature we use in SpiderSolitaireGameController...
	public bool isDraggingCard()
	{
		bool drag = dragStack.numCards() > 0;
		return drag;
	}

	public PlayingCard getDragCard()
	{
		if (dragStack.numCards() > 0)
		{
			return dragStack.cards[0];
		}
		return null;
	}

	public Transform pickupStack(CardStack stack)
	{
		return inPlayPanel.transform;
	}

	public Transform dropStack(CardStack stack)
	{
		audioModel.PlayRandomPitch(audioModel.dropStack);
		return inPlayPanel.transform;
	}

	public bool pickupCard(PlayingCard card, bool forced = false)
	{
		if (!(isInputActive() || forced))
		{
			return false;
		}

		// Any drag still in progress is dropped back to its own stack first, so only one drag
		// stack exists at a time.
		if (dragStack.numCards() > 0)
		{
			PlayingCard dragCard = dragStack.cards[0];
			Debug.Log("Dropping drag stack to pickup a new one");
			dropCard(dragCard, false);		// ok
		}

		// start a drag effect always
		audioModel.PlayRandomPitch(audioModel.pickupCard);

		// are we picking up a single card or a stack of cards?
		if (card.parentStack != null)
		{
			// for new cards pickup the stack they initially belong to to pass
			// to the drag stack for easing...
			if (card.mTransform.parent == dragStack.mTransform)
			{
				// part of a base dragStack; in this case we can grab it right off the stack...
				if (!dragStack.isBot(card))
				{
					// don't do anything
				}
			}
			else
			{
				// from top of linked stack....

				// adjust dragStack offset...
				dragStack.copyStackOffsets(card.parentStack);

				// prep quick parenting to move in unison to parent...and force a recompute
				dragStack.mTransform.position = new Vector3(card.mTransform.position.x, card.mTransform.position.y, 0f);
			}

			// copy the top cards into drag stack (they stay in their stack until dropped)...
			card.parentStack.split(card, dragStack, false);
			card.childStack = dragStack;

			foreach (PlayingCard pc in dragStack.cards)
			{
				pc.pickup(dragStack.mTransform);
			}
			// The drag stack is drawn above the board but below modal dialogs.
			dragStack.requestReorder(Depths.Dragging);	// midway from BG and MODAL
			dragStack.updateCards(0, false, null, false);
		}
		else
		{
			// card is the first card in the game spawned for us, no stacks yeet....
			card.childStack = null;
			card.pickup(inPlayPanel.transform);
		}

		// should never fail
		return true;
	}

	public void dragCard(PlayingCard card)
	{
		// drag the card immediately....
		card.drag();

		// update the shadow if needed
		if (dragStack.stackShadow != null)
		{
			dragStack.updateShadow();
		}
	}

	private void scoreCardDrop(Card card, CardStack fromStack, CardStack toStack)
	{
		switch (fromStack.type)
		{
			case CardStack.StackType.Table:
				{
					switch (toStack.type)
					{
						case CardStack.StackType.Table:
							break;
						case CardStack.StackType.Foundation:
							solGame.scoreCardTableToFoundation(card);
							break;
						case CardStack.StackType.Free:
							break;
					}
					break;
				}
			case CardStack.StackType.Foundation:
				{
					switch (toStack.type)
					{
						case CardStack.StackType.Table:
							solGame.scoreCardFoundationToTable(card);
							break;
						case CardStack.StackType.Foundation:
							break;
						case CardStack.StackType.Free:
							solGame.scoreCardFoundationToFree(card);
							break;
					}
					break;
				}
			case CardStack.StackType.Free:
				{
					switch (toStack.type)
					{
						case CardStack.StackType.Table:
							break;
						case CardStack.StackType.Foundation:
							solGame.scoreCardFreeToFoundation(card);
							break;
						case CardStack.StackType.Free:
							break;
					}
					break;
				}
		}
		
		// timer update
		timerView.setScore(solGame.score, true, toStack.topCard(false, false).mTransform.position);
	}

	private bool canMoveStack(CardStack moveStack, CardStack fromStack, CardStack toStack)
	{
		// preview a move stack operation to see if it will be allowed....

		int layIndex = 0;

		// get the free card count
		int freeCount = 0;
		foreach (CardStack stack in freeStacks)
		{
			// count a free card if one is free
			if (stack.numCards() <= 0)
			{
				freeCount++;
			}
		}
		// The starting counts are kept so the budget can be refilled when an empty column is
		// consumed.
		int freeBase = freeCount;

		// count the open table stacks...
		int tableCount = 0;
		foreach (CardStack stack in tableStacks)
		{
			// count a table card opening
			if (stack.numCards() <= 0 && stack != toStack && stack != fromStack)
			{
				tableCount++;
			}
		}
		int tableBase = tableCount;

		int numCards = moveStack.numCards();

		// move stack in order, so whatever is left is acceptable...
		for (int moveIndex = numCards - 1; moveIndex > 0; moveIndex--)
		{
			// for each card, find a place to land it....
			PlayingCard pc = moveStack.cards[moveIndex];

			bool found = false;

			// see if we have a table slot that accepts this card...
			foreach (CardStack stack in tableStacks)
			{
				// don't consider smashing the from or to stack...
				if (stack != fromStack && stack != toStack && stack.numCards() > 0 && stack.canAdd(pc))
				{
					found = true;
					break;
				}
			}

			if (!found)
			{
				// or else we look for free stacks,
				// or congregate the table stacks....
				if (freeCount > 0)
				{
					freeCount--;
				}
				else
				{
					// we have to dedicate a table stack to empty, and then we can calc
					// one fewer stack and reset the cycle...
					if (tableCount > 0)
					{
						tableCount--;

						// this will spill back into free card moves, of course, but we have
						// counted one less....
						if (tableCount < 1)
						{
							// this will cause the next free stack iteration
							tableCount = --tableBase;
							freeCount = freeBase;
						}
					}
					else
					{
						// fail!!
						string msg = "Can only move\n" + (layIndex + 1) + " of " + numCards + " cards";
						timerView.spawnInfoEffect(msg);

						// audio...
						audioModel.Play(audioModel.rejectMove);

						// generate haptic feedback...
						AudioModel.TriggerImpact(AudioModel.Impact.Heavy, 0f);

						return false;
					}
				}
			}

			// count this card as a layed card
			layIndex++;
		}

		// all is OK
		return true;
	}

	private CardStack bestDropStack(PlayingCard card)
	{
		// don't base decision on overlap; use the top child card position to determine whatever
		// is the nearest top card on a single stack...

		// consider the main stack
		Rect crect = card.mTransform.worldRect();

		// use the combo rect for movestacks....
		if (card.childStack != null)
		{
			// When a run is dragged, the whole run's rectangle is used for the overlap test
			// instead of just the lead card's.
			crect = card.childStack.worldRect();
		}

		// using rect overlap...
		float overlapBest = -1f;
		CardStack overlapStack = null;

		// Foundations and free cells can take only a single card, so they are considered only when
		// the dragged card is the top of its drag or parent stack. Table columns are always
		// considered.
		if (dragStack.isTop(card) || card.parentStack.isTop(card))
		{
			foreach (CardStack stack in foundationStacks)
			{
				// with touch tolerance that exceeds some percentage in
				// some direction we need to consider other stack sizes too...
				if (!stack.canAdd(card))
				{
					continue;
				}

				// does the card center overlap with the stack?
				Rect brect = stack.worldRect();
				float overlap = Tools.RectOverlap(crect, brect);

				// NOTE: It's odd, but center of mass based picking does not seem to
				// detect card on card stack interactions as accurately as RectOverlap does...
				Vector2 pointB = brect.center;
				// Any overlap qualifies, and among the qualifying stacks the one whose center is
				// closest to the dragged rectangle's center wins, measured by squared distance.
				if (overlap >= 0f)
				{
					float overlapDist = (crect.center - pointB).sqrMagnitude;
					if (overlapBest < 0f || overlapBest > overlapDist)
					{
						overlapBest = overlapDist;
						overlapStack = stack;
					}
				}
			}

			// try the free stacks
			foreach (CardStack stack in freeStacks)
			{
				if (!stack.canAdd(card))
				{
					continue;
				}

				// does the card center overlap with the stack?
				Rect brect = stack.worldRect();
				float overlap = Tools.RectOverlap(crect, brect);
				Vector2 pointB = brect.center;
				if (overlap >= 0f)
				{
					float overlapDist = (crect.center - pointB).sqrMagnitude;
					if (overlapBest < 0f || overlapBest > overlapDist)
					{
						overlapBest = overlapDist;
						overlapStack = stack;
					}
				}
			}
		}

		// always consider table stacks...
		foreach (CardStack stack in tableStacks)
		{
			// check to make sure card will fit somewhere
			if (!stack.canAdd(card))
			{
				continue;
			}

			// does the card center overlap with the stack?
			Rect brect = stack.worldRect();
			float overlap = Tools.RectOverlap(crect, brect);

			// NOTE: It's odd, but center of mass based picking does not seem to
			// detect card on card stack interactions as accurately as RectOverlap does...
			Vector2 pointB = brect.center;
			if (overlap >= 0f)
			{
				float overlapDist = (crect.center - pointB).sqrMagnitude;
				if (overlapBest < 0f || overlapBest > overlapDist)
				{
					overlapBest = overlapDist;
					overlapStack = stack;
				}
			}
		}

		// try a test for the move stack type; we don't even want to
		// try if we can't move the pile in a move stack!
		if (overlapStack != null && card.childStack != null &&
			!canMoveStack(card.childStack, card.parentStack, overlapStack))
		{
			// bad stack...
			return null;
		}

		return overlapStack;
	}

	public void dropCard(PlayingCard card, bool onlyToParent = false)
	{
		// try drop on nearest stack or
		CardStack dropStack = null;
		if (!onlyToParent)
		{
			dropStack = bestDropStack(card);
		}

		// new placement? (face might match parent for good drop!)
		if (dropStack != null && dropStack != card.parentStack)
		{
			// set baseline scoring info...
			CardStack fromStack = card.parentStack;	// tracking for undo

			// track an undo event
			undoTrackMoveStack(dragStack, fromStack, dropStack);

			// place it and drop with drop transform, which should release
			// from drag stack into target stack...
			// NOTE: Move card calls made with updated cards removed.
			if (dragStack.numCards() > 1)
			{
				// move the stack...
				moveStackAnimated(dragStack, fromStack, dropStack);
			}
			else
			{
				// audio...
				if (dragStack.numCards() > 1)
				{
					audioModel.Play(audioModel.placeStack);

					AudioModel.TriggerImpact(AudioModel.Impact.Medium, 0f);
				}
				else
				{
					// audio event
					if (dropStack.type == CardStack.StackType.Foundation)
					{
						// audio for foundation stacks...
						// NOTE: This isn't about stack count, just how many cards we have in our
						// home stacks at a time...
						int foundationSum = 0;
						for (int i = 0; i < foundationStacks.Length; i++)
						{
							foundationSum += foundationStacks[i].numCards();
						}

						audioModel.Play(audioModel.moveToFoundation, foundationSum);

						// celebration sounds....
						timerView.spawnCelebrationPrefab(dropStack.getPosition());
					}
					audioModel.Play(audioModel.placeCard);
					AudioModel.TriggerImpact(AudioModel.Impact.Light, 0f);
				}

				// move a card...
				moveStack(dragStack, fromStack, dropStack);
			}

			// don't forget to clear out this card if it has a child stack...
			card.childStack = null;
		}
		else
		{
			// audio event...
			if (dragStack.numCards() > 1)
			{
				// if we dropped part of the card stack we still get a drop sound...
				audioModel.PlayRandomPitch(audioModel.dropStack);
			}
			else
			{
				// move the card back to original parent stack....
				audioModel.PlayRandomPitch(audioModel.dropCard);
			}

			// drop the current drag stack on top of the drop card for precice card ordering....
			card.parentStack.addStack(dragStack);		// add stack handles reorderRequest

			// let all the cards drop as a stack added to whatever the card is
			// already residing in...
			float absDelay = 0f;
			float dropHeight = 0f;
			float dropHeightDelta = -1f;

			foreach (PlayingCard pc in dragStack.cards)
			{
				// if we are dropping onto the parent stack we need to get the drop card Z position lower each time...
				pc.setDropHeight(dropHeight);

				// drop it back home...
				pc.drop(null, true, absDelay, inPlayPanel.transform, false, true);

				// remove the drop action
				pc.disableDropHeight();

				// update add height
				dropHeight += dropHeightDelta;

				// delay....
				absDelay += dropCardDelay;
			}

			// drop all the cards...
			dragStack.removeAll();

			// don't forget to clear out this card if it has a child stack...
			card.childStack = null;
		}

		// update anything that is left on the board...
		updateCardsMoved();
	}

	private void moveCard(PlayingCard card, CardStack fromStack, CardStack toStack, float delay = 0f)
	{
		// would effectively move card home to toStack, tracking sources and scoring as needed....

		// move the mapping...
		fromStack.removeCard(card, false);
		toStack.addCard(card, false, false, false);

		// adjust the display....
		card.drop(toStack, true, delay, null, false, true);
		// Scoring reads the top card of the target for the position of the score popup, so it must
		// run after the card is added.
		scoreCardDrop(card.model, fromStack, toStack);
	}

	private void moveStack(CardStack moveStack, CardStack fromStack, CardStack toStack)
	{
		// move an entire stack of cards....

		// move the mapping...
		fromStack.removeStack(moveStack);
		toStack.addStack(moveStack, false);

		float delay = 0f;
		foreach (PlayingCard pc in moveStack.cards)
		{
			// adjust the display....
			pc.drop(toStack, true, delay, inPlayPanel.transform, false, true);
			delay += dropCardDelay;

			// score each card....
			scoreCardDrop(pc.model, fromStack, toStack);
		}

		// don't free up the actual cards, just the mapping...
		moveStack.removeAll();
	}

	////////////////////////////////////////////////////////////////////////////

	private CardStack bestStackForMove(PlayingCard card, CardStack skipStack1 = null, CardStack skipStack2 = null)
	{
		// payout priority: table stacks > free stacks > empty stacks

		// try table stacks with matching layout pattern first
		foreach (CardStack stack in tableStacks)
		{
			if (stack != skipStack1 && stack != skipStack2 &&
				stack.numCards() > 0 && stack.canAdd(card))
			{
				return stack;
			}
		}

		// try free stacks...
		foreach (CardStack stack in freeStacks)
		{
			if (stack != skipStack1 && stack != skipStack2 && stack.canAdd(card))
			{
				return stack;
			}
		}

		// finally use empty table stacks
		foreach (CardStack stack in tableStacks)
		{
			if (stack != skipStack1 && stack != skipStack2 && stack.canAdd(card))
			{
				return stack;
			}
		}

		// yikes!
		return null;
	}

	// The idea here is to rearrange the stacks with an animation that converges
	// to collapse the offset stack and free up the target column for the move...

	IEnumerator moveStackTables(CardStack moveStack, CardStack fromStack, CardStack toStack)
	{
		// pace the animation by the number of cards moved...
		int numCards = moveStack.numCards();
		// The number of cards maps linearly from solveCardMin..solveCardMax to 0..1, clamped, and
		// the per-step delay is interpolated from that. With the defaults, 1 card gives 0.0333 s,
		// 10 or more cards give 0.2 s, and 5 cards give roughly 0.107 s.
		float cardPct = Mathf.Clamp01((numCards - solveCardMin) / (solveCardMax - solveCardMin));
		float solveCardDelay = Mathf.Lerp(solveCardDelayMin, solveCardDelayMax, cardPct);

		// drop all cards to z 0 during the demo...
		float dropHeight = 0f;
		float dropHeightDelta = -1f;
		foreach (PlayingCard pc in moveStack.cards)
		{
			// if we are dropping onto the parent stack we need to get the drop card Z position lower each time...
			pc.setDropHeight(dropHeight);

			// update add height
			dropHeight += dropHeightDelta;
		}

		// force stack shadow off...
		if (moveStack.stackShadow != null)
		{
			moveStack.stackShadow.gameObject.Deactivate();
		}

		// track progress and results...
		List<CardStack> histFrom = new List<CardStack>();
		List<CardStack> histTo = new List<CardStack>();
		List<PlayingCard> histCard = new List<PlayingCard>();
		List<int> histAct = new List<int>();
		List<int> histIndex = new List<int>();
		List<int> histIndex2 = new List<int>();

		// keep input blocked for each step...
		float inputStepDelay = solveCardDelay * 2f;
		inputDelay(inputStepDelay);

		// step through the stack until we move all cards
		int steps = moveStack.numCards();
		bool done = false;
		bool breakNext = false;
		bool ignoreOrder = false;
		// Records the card index where the last collapse ran, so that a later collapse stops
		// before repeating moves beyond it.
		int lastCollapse = -1;		// kind of a lame loop detector for when the collapse action is mal-formed...

		// Cards are parked from the top of the run downward. Index 0 is left for the final
		// placement onto the target.
		int cardIndex = numCards - 1;
		while (!done)
		{
			PlayingCard card = moveStack.cards[cardIndex];

			// bestStackForMove prefers a fitting non-empty column, then a free cell, then an empty
			// column. The source and target are always excluded.
			CardStack bestStack = bestStackForMove(card, fromStack, toStack);

			if (bestStack == null)
			{
				// check for break mode
				if (breakNext)
				{
					// fail!!
					Debug.Log("ERROR: Failed to move stack after collapse");

					// dump the history...
					for (int i = 0; i < histAct.Count; i++)
					{
						Debug.Log(i + "- A[" + histAct[i] + "] C[" + histCard[i] + "] f[" + histFrom[i] + "] t[" + histTo[i] + "] i[" + histIndex[i] + "]");
					}

					done = true;
					ignoreOrder = true;
					break;
				}

				breakNext = true;

				// we didn't find a good table stack for the card we want to move....

				// our approach is to consider the next bottom card on the stack and then
				// move all cards above that card on every subsequent iteration until we
				// find a stack we can home the chain on....
				PlayingCard collapseCard = moveStack.cards[cardIndex + 1];
				CardStack collapseMid = collapseCard.parentStack;
				if (collapseCard.parentStack.type == CardStack.StackType.Table)
				{
					// get the bottom card to move up out of the way...
					for (int ci = cardIndex + 2; ci < numCards; ci++)
					{
						// yikes!  (this nearly ends up in an infinite loop if we are not careful)
						if (ci > lastCollapse && lastCollapse > 0)
						{
							// done here, move back along, nothing to see....
							break;			// breaks "for(ci)" loop
						}

						// bottom card in the movestack...
						PlayingCard bottomCard = moveStack.cards[ci];

						// add to hist...
						histFrom.Add(bottomCard.parentStack);
						histTo.Add(collapseMid);
						histCard.Add(bottomCard);
						histAct.Add(2);
						histIndex.Add(cardIndex);
						histIndex2.Add(ci);

						// try to put it in the collapse stack....
						// bypass card rules to force these moves when we are collapsing the stack...
						collapseMid.addCard(bottomCard, true, true, false);
						bottomCard.pickup(inPlayPanel.transform, 1);
						bottomCard.drop(collapseMid, true, 0f, null, true, true);	// skip forcer()

						// NOTE: placed before sound calls to make sure input stays dead until we are done....
						inputDelay(inputStepDelay);

						yield return new WaitForSeconds(solveCardDelay);
					}

					// update so we don't loop on an infinite collapse op...
					lastCollapse = cardIndex;
				}
				else
				{
					Debug.Log("Collapse card on the wrong type of stack...");
				}
			}
			else
			{
				// we found a new stack for this card to stack on that is not the parent
				// stack or the from stack, so deal it in....
				if (breakNext)
				{
					// we are running in to the bottom of the stack at this point,
					// so we expect to keep breaking to the end at this point...
					breakNext = false;
				}

				// add to hist...
				histFrom.Add(card.parentStack);
				histTo.Add(bestStack);
				histCard.Add(card);
				histAct.Add(1);
				histIndex.Add(cardIndex);
				histIndex2.Add(0);

				// place and drop this card....
				// NOTE: we're forcing *all* these placements to cut through any card rules...
				bestStack.addCard(card, true, false, false);
				card.pickup(inPlayPanel.transform, 1);
				card.drop(bestStack, true, 0f, null, true, true);	// skip forcer()

				// move our index....
				cardIndex--;

				// audio...
				audioModel.PlayPitched(audioModel.placeCard, steps, 0);
				AudioModel.TriggerImpact(AudioModel.Impact.Light, 0f);

				// NOTE: placed before sound calls to make sure input stays dead until we are done....
				inputDelay(inputStepDelay);

				// a short delay here to let tweens happen....
				yield return new WaitForSeconds(solveCardDelay);
			}

			// our stack can move no further....
			if (cardIndex <= 0)
			{
				done = true;
			}
		}

		// unwind the collapse ops...
		for (int i = 0; i < numCards; i++)
		{
			PlayingCard card = moveStack.cards[i];

			if (!ignoreOrder && !card.parentStack.isTop(card))
			{
				// unwind the stack if we have to
				int stackCards = card.parentStack.numCards();
				// Stops before index 0 and at the run card itself, so only cards above the run
				// card are moved away.
				for (int j = stackCards - 1; j > 0; j--)
				{
					PlayingCard key = card.parentStack.cards[j];

					if (key == card)
					{
						break;
					}

					// we have to find a good home for this card....
					CardStack bestStack = bestStackForMove(key, key.parentStack, toStack);
					if (bestStack == null)
					{
						Debug.Log("ERROR: Failed to move stack during unwind");
						Debug.Break();
						// Ending the coroutine here skips the clearing of moveStack and
						// updateCardsMoved, so the board is left partly moved.
						yield break;
					}

					// place and drop this card....
					bestStack.addCard(key, true, false, false);
					key.pickup(inPlayPanel.transform, 1);
					key.drop(bestStack, true, 0f, null, true, true);	// skip forcer()

					// audio...
					audioModel.PlayPitched(audioModel.placeCard, steps, 0);
					AudioModel.TriggerImpact(AudioModel.Impact.Light, 0f);

					// NOTE: placed before sound calls to make sure input stays dead until we are done....
					inputDelay(inputStepDelay);

					// a short delay here to let tweens happen....
					yield return new WaitForSeconds(solveCardDelay);
				}
			}

			// add to correct stack...
			toStack.addCard(card, false, false, false);

			// audio...
			audioModel.PlayPitched(audioModel.placeCard, steps, 0);
			AudioModel.TriggerImpact(AudioModel.Impact.Light, 0f);

			// bring card to top, mark as ignoreCardRules...
			card.pickup(inPlayPanel.transform, 1);
			card.drop(toStack, true, 0f, null, true, true);

			// NOTE: placed before sound calls to make sure input stays dead until we are done....
			inputDelay(inputStepDelay);

			// a short delay here to let tweens happen....
			yield return new WaitForSeconds(solveCardDelay);
		}

		// enforce card to correct height...
		foreach (PlayingCard pc in moveStack.cards)
		{
			pc.disableDropHeight();
		}

		// don't free up the actual cards, just the mapping...
		moveStack.removeAll();

		// done + scoring / updating
		updateCardsMoved();
	}

	///////////////////////////////////////////////////////////////////////////

	// alternate with delay for single card....
	private void moveStackAnimated(CardStack moveStack, CardStack fromStack, CardStack toStack)
	{
		StartCoroutine(moveStackTables(moveStack, fromStack, toStack));
	}

	private void undoMoveStack(CardStack moveStack, CardStack fromStack, CardStack toStack)
	{
		// audio...
		if (moveStack.numCards() > 1)
		{
			audioModel.Play(audioModel.moveStack);
		}
		else
		{
			audioModel.Play(audioModel.moveCard);
		}

		// move the mapping...
		toStack.removeStack(moveStack);
		fromStack.addStack(moveStack, false);

		float delay = 0f;
		foreach (PlayingCard pc in moveStack.cards)
		{
			// adjust the display....
			pc.pickup(inPlayPanel.transform);
			pc.drop(fromStack, true, delay, null, false, true);
			delay += dropCardDelay;
		}

		// let the app update the last parent...
		fromStack.updateCards(0, true, null, false);

		// update anything that is left on the board...
		updateCardsMoved();
	}

	///////////////////////////////////////////////////////////////////////////

	public bool sendCardToFoundation(PlayingCard card)
	{
		// find a good home...
		// calc rings for celebration....
		int foundationSum = 0;
		for (int i = 0; i < foundationStacks.Length; i++)
		{
			foundationSum += foundationStacks[i].numCards();
		}

		// try to send any click from the table into a stack
		for (int i = 0; i < foundationStacks.Length; i++)
		{
			CardStack stack = foundationStacks[i];
			if (stack.canAdd(card))
			{
				// first track the information we need to undo this op...
				CardStack fromStack = card.parentStack;

				// audio
				audioModel.Play(audioModel.moveToFoundation, foundationSum);

				// player feedback...
				AudioModel.TriggerImpact(AudioModel.Impact.Light, 0f);

				// celebration sounds....
				timerView.spawnCelebrationPrefab(stack.getPosition());

				// for scoring trigger a "card unlock" event if the top card is now
				// physically unlocked and this is a new "unlock"...
				if (card.setMoveable(true, false))
				{
					solGame.scoreCardUnlocked(1);
				}

				// since we are not manually lerping these cards like the active drag
				// stack we have to put the card back in its native tree....
				card.pickup(inPlayPanel.transform);

				// track for undo
				undoTrackMoveCard(card, fromStack, stack);

				// move the card home...
				moveCard(card, fromStack, stack);

				// success!
				return true;
			}
		}

		return false;
	}

	public bool tapCard(PlayingCard card)
	{
		if (!isInputActive())
		{
			return false;
		}

		if (card.parentStack.isTop(card))
		{
			// move to best home...

			// do not auto-hom foundation stacks
			if (card.parentStack.type != CardStack.StackType.Foundation && sendCardToFoundation(card))
			{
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

	///////////////////////////////////////////////////////////////////////////

	private void undoTrackMoveStack(CardStack moveStack, CardStack fromStack, CardStack toStack)
	{
		lastAction = UndoAction.MoveStack;
		undoBtn.interactable = true;

		// Undo puts the score back to this snapshot instead of reversing the individual scoring
		// steps.
		undoScore = solGame.score;

		// The list is cleared directly instead of through a stack call, because the cards are
		// still owned by their real stacks. undoStack only records which cards moved.
		undoStack.cards.Clear();
		foreach (PlayingCard pc in moveStack.cards)
		{
			undoStack.addCard(pc, true, true, false);
		}

		undoMoveFrom = fromStack;
		undoMoveTo = toStack;
	}

	private void undoTrackMoveCard(PlayingCard moveCard, CardStack fromStack, CardStack toStack)
	{
		lastAction = UndoAction.MoveStack;
		undoScore = solGame.score;
		undoBtn.interactable = true;

		undoStack.cards.Clear();
		undoStack.addCard(moveCard, true, true, false);

		undoMoveFrom = fromStack;
		undoMoveTo = toStack;
	}

	private void undoTrackClear()
	{
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	/// <summary>
	/// Only a single step can be undone: any undo, including one with nothing recorded, clears the
	/// recorded action and disables the button.
	/// </summary>
	public void undoLastAction()
	{
		if (!isInputActive())
		{
			return;
		}

		switch (lastAction)
		{
			case UndoAction.MoveStack:
				// pickup all cards...
				solGame.undoScore(undoScore);
				undoMoveStack(undoStack, undoMoveFrom, undoMoveTo);
				break;
		}
		timerView.setScore(solGame.score, true);

		// clear undo...
		lastAction = UndoAction.None;
		undoBtn.interactable = false;
	}

	///////////////////////////////////////////////////////////////////////////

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
		// Input stays blocked while the 0.1 s fade runs, so cards cannot be tapped while they are
		// invisible.
		inputDelay(0.2f);
		float alphaEnd = visible ? 1f : 0f;
		float alphaStart = 1 - alphaEnd;
		StartCoroutine(Anims.interp(0.1f, 0f, Anims.Modes.EaseIn, (pct) =>
		{
			float alpha = Mathf.Lerp(alphaStart, alphaEnd, pct);

			// hide or show the stacks...
			foreach (CardStack stack in foundationStacks)
			{
				foreach (PlayingCard pc in stack.cards)
				{
					CanvasGroup cg = pc.gameObject.GetComponent<CanvasGroup>();
					if (cg != null)
					{
						cg.alpha = alpha;
					}
				}
			}
			foreach (CardStack stack in tableStacks)
			{
				foreach (PlayingCard pc in stack.cards)
				{
					CanvasGroup cg = pc.gameObject.GetComponent<CanvasGroup>();
					if (cg != null)
					{
						cg.alpha = alpha;
					}
				}
			}
			foreach (CardStack stack in freeStacks)
			{
				foreach (PlayingCard pc in stack.cards)
				{
					CanvasGroup cg = pc.gameObject.GetComponent<CanvasGroup>();
					if (cg != null)
					{
						cg.alpha = alpha;
					}
				}
			}
		}));
	}

	public void viewHelp(bool forced = false)
	{
		if (helpView == null || (!isInputActive() && !forced))
		{
			return;
		}

		inputPause();
		timerPause();

		// hide existing active cards if any
		if (cardsDealt)
		{
			toggleActiveCards(false);
		}
		    
		// interrupt any loading screen...
		LoadingScreenView.Hide(true);

		// FTUE count
		int seenProgress = PlayerPrefs.GetInt("FTUE_seen", 0);
		// Every viewing increments the count, so the instructions open by themselves only on the
		// very first visit.
		PlayerPrefs.SetInt("FTUE_seen", seenProgress + 1);

		// kill Instructions flag
		 showInstructions = false;

		// show the help and wait...
		helpView.showInstructions(this);
	}

	public void instructionsDone()
	{
		// no cards on the board at the start of the game...
		if (!cardsDealt)
		{
			resetAllCards();
			StartCoroutine(delayedDeal(0f));
		}
		else
		{
			// un-hide any or all active cards if we hid any
			if (cardsDealt)
			{
				toggleActiveCards(true);
			}

			// resume timer and restore active input
			inputStart();
			timerStart();
		}
	}

	public void goBack()
	{
		// back to home screen....
		TransitionView.LoadScene(false, AppModel.HomeScene);
	}

	private void updateSolver()
	{
		// Completion is checked before lock. A win blocks input and auto-finishes, while a lock
		// only shows a notice and leaves the game running.
		if (solver.checkGameComplete())
		{
			// game over; you won!
			inputPause();
			timerPause();
			timerView.spawnGameComplete();

			// start the clean up....
			StartCoroutine(solveToFoundation());
		}
		else if (solver.checkGameLocked())
		{
			// game over; you lose...
			timerView.spawnOutOfMoves();
		}
	}

	public void requestEndGame()
	{
		if (!isInputActive())
		{
			return;
		}

		inputPause();
		timerPause();

		// play the show dialog sound...
		audioModel.Play(audioModel.endgameShow);

		endGameDialog.gameObject.SetActive(true);
		endGameDialog.show(true);
	}

	public void cancelEndGame()
	{
		inputStart();
		timerStart();

		// play the hide dialog sound...
		audioModel.Play(audioModel.endgameHide);

		endGameDialog.hide(true);
	}

	////////////////////////////////////////////////////////////////////////////

	int recordHiScore()
	{
		int hiScoreB4 = PlayerPrefs.GetInt("HIGHSCORE_freecell", 0);

		// record hi score....
		int testScore = Mathf.RoundToInt(solGame.score);
		if (hiScoreB4 < testScore)
		{
			hiScoreB4 = testScore;
			PlayerPrefs.SetInt("HIGHSCORE_freecell", testScore);
		}

		// but also track a daily high score...
		System.DateTime now = System.DateTime.Now;
		int listedDay = PlayerPrefs.GetInt("FREECELL_TopScoreTodayDay", -1);
		int listedYear = PlayerPrefs.GetInt("FREECELL_TopScoreTodayYear", -1);
		// The daily best resets when either the day of the year or the year changes; checking both
		// keeps the same day in different years apart.
		if (now.DayOfYear != listedDay || now.Year != listedYear)
		{
			topScoreToday = 0;
		}
		else
		{
			topScoreToday = PlayerPrefs.GetInt("FREECELL_TopScoreToday");
		}

		if (topScoreToday < testScore)
		{
			topScoreToday = testScore;
			PlayerPrefs.SetInt("FREECELL_TopScoreToday", topScoreToday);
			PlayerPrefs.SetInt("FREECELL_TopScoreTodayDay", now.DayOfYear);
			PlayerPrefs.SetInt("FREECELL_TopScoreTodayYear", now.Year);
		}

		return hiScoreB4;
	}

	// stop the timer, give an explanation....

	public void confirmEndGame(int reasonCode)
	{
		// Several paths can end the game, including timeout, win and the end dialog, so only the
		// first call has any effect.
		if (gameDone)
		{
			// bail on conflicting end game calls...
			return;
		}
		gameDone = true;

		// pause game...
		inputPause();
		timerPause();

		// hide the dialog if the user asked to end the game....
		if (endGameDialog.gameObject.activeSelf)
		{
			endGameDialog.hide(true);
		}

		////////////////////////////////////////////////////////

		// secondary scoring by home squares and time remain....
		int squareCount = 0;
		for (int i = 0; i < foundationStacks.Length; i++)
		{
			squareCount += foundationStacks[i].numCards();
		}
		squareCount += doneStack.numCards();

		// time score
		solGame.scoreBonusTime(timeNow, timeMax, squareCount);

		///////
		// update timer for final score sum
		timerView.setScore(solGame.score, true, timerView.getTimerPosition());

		///////////////////////////////////////
		// shum it up with analytics...

		ScoreSummaryView.EndGameReason reason = ScoreSummaryView.EndGameReason.Timeout;
		switch (reasonCode)
		{
			// The code is 0 for timeout, 1 for no moves, 2 for manual, and 3 for complete. Other
			// values are reported as Unknown, using the manual sound.
			case 0: audioModel.Play(audioModel.gameDoneTimeout); reason = ScoreSummaryView.EndGameReason.Timeout; break;
			case 1: audioModel.Play(audioModel.gameDoneNoMoves); reason = ScoreSummaryView.EndGameReason.NoMoves; break;
			case 2: audioModel.Play(audioModel.gameDoneManual); reason = ScoreSummaryView.EndGameReason.Manual; break;
			case 3: audioModel.Play(audioModel.gameDoneComplete); reason = ScoreSummaryView.EndGameReason.Complete; break;
			default: audioModel.Play(audioModel.gameDoneManual); reason = ScoreSummaryView.EndGameReason.Unknown; break;
		}

		// bye music...
		audioModel.PauseMusic(true);

		// do a score stack-up with extra info in multiplayer mode...
		scoreSummaryView.gameObject.SetActive(true);
		// recordHiScore runs as an argument and sets topScoreToday before that field is passed as
		// the next argument; the left-to-right evaluation order of C# arguments keeps them in that
		// order.
		scoreSummaryView.show(
			this,
			reason,
			Mathf.RoundToInt(solGame.score),
			Mathf.RoundToInt(solGame.scoreFromTime),
			0,
			recordHiScore(),
			topScoreToday
		);

		////////////////////////////////////////////////////////

		bool isCash = false;
		float entryFee = 0f;
		if (TetherSkillzDelegateCommon.lastMatchInfo != null)
		{
			if (TetherSkillzDelegateCommon.lastMatchInfo.IsCash != null)
				isCash = (bool)TetherSkillzDelegateCommon.lastMatchInfo.IsCash;
			if (isCash)
			{
				if (TetherSkillzDelegateCommon.lastMatchInfo.EntryCash != null)
				{
					// convert to cents
					entryFee = 100f * (float)TetherSkillzDelegateCommon.lastMatchInfo.EntryCash;
				}
			}
			else
			{
				if (TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints != null)
				{
					// number of points
					entryFee = 100f * (float)TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints;
				}
			}
		}
		// for LTV value...
		Analytics.track("game Done", "score", Mathf.RoundToInt(solGame.score), "isCash", isCash, "entryFee", ((int)entryFee).ToString());
	}

	///////////////////////////////////////////////////////////////////////////

	public void saveGame()
	{
		// safe mode: If our coroutines don't stop, we might
		// carry over some serious state weirdness....
		StopAllCoroutines();

		// stop the backround music
		audioModel.StopMusic();

		// load freecell session...
		GameSession.ActiveGame = FreecellSolitaireGameSession.ActiveGame = solGame;

		if (MultiplayerModel.IsMatchInProgress())
		{
			TransitionView.ShowBlocker(transitionColor, () =>
			{
				MultiplayerModel.ReportScore(Mathf.RoundToInt(solGame.score));
			}, true);
		}
		else
		{
			TransitionView.LoadScene(true, AppModel.HomeScene, Colors.black());
		}
	}

	public void startNewGame()
	{
		// safe mode: If our coroutines don't stop, we might
		// carry over some serious state weirdness....
		StopAllCoroutines();

		shuffleAndDeal();
	}

	///////////////////////////////////////////////////////////////////////////

	void getGameParameters()
	{
		if (MultiplayerModel.IsMatchInProgress())
		{
			// skillz will override these settings via the contract rule set...
			Dictionary<string, string> rules = MultiplayerModel.GetMatchRules();
			if (rules != null)
			{
				// Any rule missing from the match defaults to -1, and the session is given the
				// full set.
				float gameTime = Tools.getFloat("RoundTime", rules, -1f);

				// game controls and scoring params...
				float ScoreFoundationPerValue = Tools.getFloat("ScoreFoundationPerValue", rules, -1f);
				float ScoreFoundationPerFace = Tools.getFloat("ScoreFoundationPerFace", rules, -1f);
				float ScoreTableToFoundation = Tools.getFloat("ScoreTableToFoundation", rules, -1f);
				float ScoreWasteToFoundation = Tools.getFloat("ScoreWasteToFoundation", rules, -1f);
				float ScoreCardUnlock = Tools.getFloat("ScoreCardUnlock", rules, -1f);
				float ScoreTimeRemain = Tools.getFloat("ScoreTimeRemain", rules, -1f);

				solGame.addSolitaireParams(
					gameTime,
					ScoreFoundationPerValue,
					ScoreFoundationPerFace,
					ScoreTableToFoundation,
					ScoreWasteToFoundation,
					ScoreCardUnlock,
					ScoreTimeRemain
				);
			}
		}

		// backup rule for this mode...
		setRoundTime(solGame.roundTime);

		// lookup FTUE state....
		int seenProgress = PlayerPrefs.GetInt("FTUE_seen", 0);
		// Instructions are shown only while the instruction screen has never been seen; viewHelp
		// increments the counter each time.
		showInstructions = seenProgress <= 0;
	}
}
