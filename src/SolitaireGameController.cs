/*
 * Runs one timed Klondike solitaire round in Unity. It builds and shuffles the deck, sizes and
 * spawns the cards, and deals a layout that the simulator and solver accept; taps and drags then
 * become moves between the draw, waste, table, foundation and done stacks. Each move scores
 * through the shared game session, saves one step of undo state, refreshes the draw-stack hint and
 * asks the solver whether the board is complete. Awake sets up the session, solver and deck, and
 * Start sizes and spawns the cards before either showing instructions or dealing after a delay. A
 * complete board runs the automatic solve to the foundations, and confirmEndGame then shows the
 * summary, records high scores and sends analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Timer state used here, such as timeFlowing, timeNow, timeMax and timeBuffer, and the input and
/// timer pause and start calls all come from TimedGameController. The interface methods below are
/// called back by the card, instruction and pause views.
/// </summary>
public class SolitaireGameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate , IGameControllerDelegate, IPauseViewDelegate 
{
    //Properties
    //Properties - Public
    public static SolitaireGameController instance;

    public InstructionsView helpView;
    public ScoreSummaryView scoreSummaryView;
    public SolitairePauseView endGameDialog;
    public AlertDialog pauseGameDialog;
    /// <summary>
    /// Comes from SolitaireGameSession.ActiveGame in Awake, so a session that already exists is
    /// reused. Every scoring, redraw-count and draw-count rule goes through it.
    /// </summary>
    public SolitaireGameSession game;
    /// <summary>
    /// Receives the foundation, table, draw and waste stacks in Awake. It runs the dead-deck check
    /// while dealing and the completion and locked checks after every move.
    /// </summary>
    SolitaireSolver solver;
    /// <summary>
    /// Plays out a shuffled deck before the real deal. predealAndReshuffleOnDead rejects a deck
    /// whose simulated move count or solved-card count falls below the session minimums.
    /// </summary>
    GameSimModelKlondike simulator;
    public SolitaireAudioModel audioModel;
    public AudioPanel audioPanel;

    /// <summary>
    /// Only the latest action can be undone. Each undoTrack call overwrites this field and the undo
    /// fields below, and undoLastAction sets it back to None after one use.
    /// </summary>
    SolitaireGameController.UndoAction lastAction;
    /// <summary>
    /// Session score saved before the tracked action's scoring runs. Every undoTrack call happens
    /// before its move scores, so undoing gives back exactly the score from before the move.
    /// </summary>
    float undoScore;
    /// <summary>
    /// Holds the cards of the last move so undoMoveStack can carry them back. computeCardSize gives
    /// its rect the same card-sized extents as the drag stack.
    /// </summary>
    public CardStack undoStack;
    /// <summary>
    /// Source stack of the last move. Undo returns the cards to it.
    /// </summary>
    CardStack undoMoveFrom;
    /// <summary>
    /// Destination stack of the last move. Undo takes the cards back out of it.
    /// </summary>
    CardStack undoMoveTo;
    /// <summary>
    /// True when the move left a face-down card on top of the source stack and that card was turned
    /// up. Undo must turn it back down before returning the cards.
    /// </summary>
    bool undoMoveFlippedCard;
    /// <summary>
    /// Redraw counter from before a waste-to-draw recycle. undoRedraw writes it back into the
    /// session.
    /// </summary>
    int undoRedraws;
    /// <summary>
    /// Number of cards the last draw really moved. This can be fewer than asked for when the draw
    /// stack runs low, so undo returns only that many.
    /// </summary>
    int undoDrawCardCount;
    public Button undoBtn;
    public GameObject inPlayPanel;

    /// <summary>
    /// Card size in canvas units, set by computeCardSize. dealCard and rescaleCardStack apply it to
    /// every card.
    /// </summary>
    public Single cardW;
    public Single cardH;
    /// <summary>
    /// Seconds between each card thrown off the foundations in the end-of-game celebration.
    /// </summary>
    public float celebrationDelay = 0.03f;
    /// <summary>
    /// Seconds between each card that solveToFoundation moves.
    /// </summary>
    public float solveCardDelay = 0.05f;
    /// <summary>
    /// Seconds between cards in the deal and in each draw. drawCards also blocks input for the
    /// total stagger.
    /// </summary>
    public float drawCardDelay = 0.05f;
    /// <summary>
    /// Seconds between cards of a group dropped onto a stack, and between cards recycled from waste
    /// to draw.
    /// </summary>
    public float dropCardDelay = 0.025f;

    public UnityEngine.UI.GridLayoutGroup tableStackGrid;
    public UnityEngine.UI.GridLayoutGroup foundationStackGridH;

    public CardDeck deck;
    public CardStack doneStack;
    public CardStack drawStack;
    public CardStack wasteStack;
    public CardStack dragStack;
    public CardStack[] foundationStacks;
    public CardStack[] tableStacks;
    public GameObject foundationSpacer;
    public GameObject foundationSpacerSmall;
    public GameObject drawStackVSpacer;
    /// <summary>
    /// Percentage of the panel width, and of the foundation grid's rect, that cards may use.
    /// computeCardSize divides it by 100 and clamps the result to 0–1.
    /// </summary>
    public Single stackWidthPct = 95f;
    public Single stackHeightPct = 95f;
    public Single stackWidthPctWide = 95f;
    public Single stackHeightPctWide = 22f;
    /// <summary>
    /// computeCardSize divides the usable width by this count to get one card's width. It also uses
    /// the count to work out the gap between columns.
    /// </summary>
    public Single fitCardStackCount = 7f;

    public Anims.Modes cardFlipMode = Anims.Modes.EaseInOut;
    public Single cardFlipSpeed = 0.25f;

    public RectTransform scorePanel;
    public RectTransform scorePanelTall;
    public RectTransform scorePanelWide;

    /// <summary>
    /// Set when dealing starts. instructionsDone uses it to tell the first instructions view, which
    /// must deal, apart from one shown mid-game, which only fades the cards back in.
    /// </summary>
    public bool cardsDealt = false;
    /// <summary>
    /// Guards updateSolver so the automatic solve starts only once per deal.
    /// </summary>
    public bool gameSolving = false;
    /// <summary>
    /// Guards confirmEndGame so only the first end request runs. appPaused also checks it.
    /// </summary>
    public bool gameDone = false;

    public Image drawStackGlow;
    public TMP_Text drawStackCost;
    public TMP_Text drawStackCostLabel;

    public bool showInstructions = true;

    int topScoreToday = 0;

    //Properties - Private

    public Color transitionColor = Colors.green(1f);
    /// <summary>
    /// Seed passed to deck.shuffle in prepareDeck outside a multiplayer match. During a match, -1
    /// is passed instead.
    /// </summary>
    public int forcedDeckSeed = -1;
    /// <summary>
    /// Set by the first pickup or tap. Until then, Update keeps timeBuffer at two frames.
    /// </summary>
    bool firstInput = false;
    //Methods
    //Methods - Unity

    void Awake()
    {
        SolitaireGameController.instance = this;
        // Only one touch is tracked, which fits the single dragStack that every pickup and drop
        // goes through.
        Input.multiTouchEnabled = false;
        Ads.Instance.reset();
        TransitionView.PrepareForGame();

        // The session outlives this scene. It is created only when none exists, and
        // setDefaultParams then resets its rules every time. Match rules may replace those
        // defaults later in getGameParameters.
        if (SolitaireGameSession.ActiveGame == null)
        {
            SolitaireGameSession.ActiveGame = new SolitaireGameSession();
        }
        game = SolitaireGameSession.ActiveGame;
        game.setDefaultParams();

        AudioModel.loadSettings();
        audioPanel.init(null);

        // The solver must have the stacks before any deal, because predealAndReshuffleOnDead calls
        // solver.checkDeadDeck.
        solver = new SolitaireSolver();
        solver.setupStacks(foundationStacks, tableStacks, drawStack, wasteStack);

        simulator = new GameSimModelKlondike();
        Analytics.track("game Start", "mode", "klondike");
        // Shuffles the deck here in Awake, so spawnCards in Start deals from a shuffled deck.
        prepareView();
    }

    public float gameEndDelay = 2f;
    //Use this for initialization
    void Start()
    {
        timerView.warmup(); //Needed for IL2CPP stripping fix - don't trim this
        endGameDialog.init(this, audioModel);
        // Must come before the showInstructions check below, because it sets that flag from the
        // "FTUE_seen" preference. It also applies the round time.
        getGameParameters();
        // Must run before spawnCards, because dealCard scales each new card to cardW by cardH.
        computeCardSize();
        // Puts every card face down on the draw stack. Cards reach the table only later, in
        // delayedDeal.
        spawnCards();
        undoTrackClear();

        if (showInstructions == true)
        {
            // forced is true because input has not started yet and viewHelp would otherwise
            // return. Dismissing the help calls instructionsDone, which deals because cardsDealt
            // is still false.
            viewHelp(true);
        }
        else
        {
            hideHelp(false);
            inputPause();
            // Input stays paused through the one-second wait and the whole deal. delayedDeal
            // starts input and the timer when it finishes.
            StartCoroutine(delayedDeal(1f));
        }
    }
     
    // Update is called once per frame
    void Update()
    {
        if (firstInput == false)  { timeBuffer = Time.deltaTime * 2f; } //we wait for the end of all the card drawing and deal time before enabling the timer, unless we start a gesture, then we give it time
        if (timeFlowing == true)
        {
            updateTimer();
        }

        // Keyboard shortcuts: space pauses the editor through Debug.Break, and D asks for a
        // three-card draw through the same path as a tap.
        if (Input.GetKeyDown("space"))
        {
            Debug.Break();
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            requestDrawCards(3);
        }
    }

    /// <summary>
    /// Re-lays out the foundation, table and waste stacks with no animation. The draw stack is not
    /// included.
    /// </summary>
    void updateCardStacks()
    {

        foreach (CardStack stack in foundationStacks)
        {
            stack.updateCards(0, false, null);
        }
        foreach (CardStack stack in tableStacks)
        {
            stack.updateCards(0, false, null);
        }

        wasteStack.updateCards(0, false, null);
    }

    /// <summary>
    /// Scales every card in one stack to the current cardW by cardH.
    /// </summary>
    void rescaleCardStack(CardStack stack)
    {
        Vector2 newSize = new Vector2(cardW, cardH);
        foreach (PlayingCard card in stack.cards)
        {
            card.scaleToSize(newSize);
        }
    }
    /// <summary>
    /// Rescales the foundation, table, waste and draw stacks. The done and drag stacks are left as
    /// they are.
    /// </summary>
    void rescaleAllCards()
    {
        foreach (CardStack stack in foundationStacks)
        {
            rescaleCardStack(stack);
        }
        foreach (CardStack stack in tableStacks)
        {
            rescaleCardStack(stack);
        }
        rescaleCardStack(wasteStack);
        rescaleCardStack(drawStack);
    }

    /// <summary>
    /// Runs when the base timer runs out. It shows the times-up effect, waits gameEndDelay seconds,
    /// then ends with reason 0, which is Timeout. If the game already ended during the wait, the
    /// gameDone guard makes the late call do nothing.
    /// </summary>
    protected override void timeout()
    {
        timerView.spawnTimesUp();
        StartCoroutine( Anims.delay(gameEndDelay, delegate
        {
            confirmEndGame(0);//end timed out
        }));
    }

    protected override void appPaused()
    {
        // A finished game or a showing ad does not trigger the pause handling.
        if (gameDone || Ads.Instance.adVisible) { return; }

        base.appPaused();
        audioModel.PauseMusic();
        // The pause dialog appears only when that AppModel flag is set and neither the score
        // summary nor the help is on screen.
        if (AppModel.SkillzEnabled && scoreSummaryView.gameObject.activeInHierarchy == false && helpView.gameObject.activeInHierarchy == false)
        {
            pauseGameDialog.gameObject.SetActive(true);
            pauseGameDialog.show(false);
        }
    }

    protected override void appResumed()
    {
        // If the help is showing, it returns before base.appResumed. Timer and input then stay
        // paused until instructionsDone restarts them.
        if (helpView.gameObject.activeInHierarchy == true) { return; }
        if (AppModel.SkillzEnabled)
        {
            // With the flag set, both base resume flags are cleared before base.appResumed reads
            // them. The player then resumes through the pause dialog, which leads to unpauseGame.
            timeResumeOnForeground = false;
            inputResumeOnForeground = false;
        }
        audioModel.ResumeMusic();
        base.appResumed();
    }

    public void pauseGame()
    {
        // Ignored while input is inactive, for example during a deal, the automatic solve or while
        // another dialog is open.
        if (isInputActive() == false) { return; }
        
        inputPause();
        timerPause();
        audioModel.PauseMusic();
        pauseGameDialog.gameObject.SetActive(true);
        pauseGameDialog.show(true);
    }

    /// <summary>
    /// Restarts input, timer and music whatever state they were in, and also closes the end-game
    /// dialog if it is still open.
    /// </summary>
    public void unpauseGame()
    {
        inputStart();
        timerStart();
        audioModel.ResumeMusic();
        if (endGameDialog.gameObject.activeInHierarchy == true)
        {
            endGameDialog.hide(false);
        }
        pauseGameDialog.hide(true);
    }

    /// <summary>
    /// Runs the start of a round in order. Flags, undo state, timer and score are reset only after
    /// the optional wait. Input and timer start only after every yield of dealFromDrawStack is
    /// done, so the player cannot touch cards during the deal.
    /// </summary>
    IEnumerator delayedDeal(float time)
    {
        firstInput = false;
        audioModel.PlayMusic(audioModel.music, true, true);
        // Set before the wait, so a help view opened after this point counts as mid-game.
        cardsDealt = true;

        if (time > 0f)
        {
            yield return new WaitForSeconds(time);
        }
        undoTrackClear();
        gameDone = false;
        gameSolving = false;
        timerReset();
        game.resetScore();
        timerView.setScore(game.score);
        yield return dealFromDrawStack();
        inputStart();
        timerStart();
    }

    /// <summary>
    /// Creates the deck if none is assigned. A multiplayer match shuffles with -1 as the seed, and
    /// solo play uses forcedDeckSeed.
    /// </summary>
    public void prepareDeck()
    {
        if (deck == null) { deck = new CardDeck(); }
        if (deck != null)
        {
            if (MultiplayerModel.IsMatchInProgress())
            {
                deck.shuffle(1, -1);
            }
            else
            {
                deck.shuffle(1, forcedDeckSeed);
            }
        }
    }

    /// <summary>
    /// Gets the visual card for a model card from VisibleCards and parents it under inPlayPanel. It
    /// sets the card's base size and then scales it to the current card size. It returns null when
    /// there is no object or the object has no PlayingCard, and spawnCards takes that as the end of
    /// spawning.
    /// </summary>
    PlayingCard dealCard(Card card)
    {
        if (card == null ) { return null; }
        Vector2 newSize = new Vector2(cardW, cardH);
        GameObject go = VisibleCards.instance.getCard(this, card);
        if (go != null)
        {
            PlayingCard obj = go.GetComponent<PlayingCard>();
            if (obj != null)
            {
                obj.mTransform.SetParent(inPlayPanel.transform);
                obj.setBaseSize();
                obj.scaleToSize(newSize);
                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Shuffles again, gathers every card back onto the draw stack in the new deck order, and deals
    /// with no wait.
    /// </summary>
    public void shuffleAndDeal()
    {
        deck.shuffle();
        resetAllCards();
        StartCoroutine(delayedDeal(0f));
    }

    /// <summary>
    /// Deals models from the deck until deal() returns null. Each card becomes a face-down card
    /// snapped onto the draw stack without animation. If dealCard returns null, spawning stops and
    /// the rest of the deck stays unspawned.
    /// </summary>
    public void spawnCards()
    {
        bool done = false;
        do
        {
            Card card = deck.deal();
            if (card == null )
            {
                done = true;
                break;
            }

            PlayingCard obj = dealCard(card);
            if ( obj == null) { done = true; break; }
            obj.hideFace(false, false, delay: 0f);
            drawStack.addCard(obj);
            obj.pickup(inPlayPanel.transform);
            obj.drop(drawStack, false);

        } while (done == false);
    }




    /// <summary>
    /// Repeats until a deck passes both checks, reshuffling after each rejection, and returns how
    /// many decks were rejected. The first check is the simulator's move and solved-card minimums.
    /// Only a deck that passes it is laid out on the table with no animation for the solver's
    /// dead-deck check. In every pass the table cards go back to the draw stack face down and are
    /// sorted into deck order. The animated deal then starts from the same order that was just
    /// tested.
    /// </summary>
    int predealAndReshuffleOnDead()
    {
        // Here done means try again. The loop keeps going while it is true.
        bool done = true;
        int deadCount = 0;
        while (done == true)
        {
            int moves = 0;
            int solved = 0;
            simulator.checkDeckSolvable(game.drawCards, deck, ref moves, ref solved);

            // Example: with minDeckMoves 20 and minCardsSolved 10, a simulation giving 25 moves
            // but only 8 solved cards is rejected and the deck is reshuffled.
            if (moves < game.minDeckMoves
                || solved < game.minCardsSolved
                )
            {
                done = true;
                deck.shuffle();
                deadCount += 1;
                Debug.LogFormat("Rejecting moves {0}:{1}, solved {2}/{3}", moves, game.minDeckMoves, solved, game.minCardsSolved);
            }
            else
            {
                // Pass k puts one face-up card on table stack k and one face-down card on every
                // stack to its right. Stack k therefore ends with k face-down cards under one
                // face-up card. With seven stacks that is 1+2+…+7 = 28 cards.
                for (int stackIndex = 0; stackIndex < tableStacks.Length; stackIndex++)
                {
                    PlayingCard obj = drawStack.topCard(true, true);
                    if (obj != null)
                    {
                        obj.showFace(false, false, delay: 0f);
                        tableStacks[stackIndex].addCard(obj, true, true);
                    }
                    for (int row = stackIndex + 1; row < tableStacks.Length; row++)
                    {
                        obj = drawStack.topCard(true, true);
                        if (obj != null)
                        {
                            obj.hideFace(false, false, delay: 0f);
                            tableStacks[row].addCard(obj, true, true);
                        }
                    }
                }
                //Detect impossible deck
                done = solver.checkDeadDeck(game.drawCards);
                if (done == true)
                {
                    deck.shuffle();
                    deadCount += 1;
                    Debug.LogFormat("Dead Decks!!! {0}  Go again", deadCount);
                }
            }

            // Runs after both accepted and rejected passes, so the board is always empty again
            // before the next loop test or the real deal.
            foreach (CardStack stack in tableStacks)
            {
                stack.split(0, drawStack, true);
            }

            foreach (PlayingCard card in drawStack.cards)
            {
                card.hideFace(false, false, delay: 0);
            }

            // Puts the draw stack back into the deck's order, which after a reshuffle is the new
            // order. The following deal then takes cards in that sequence.
            drawStack.sortToDeck(deck);
        }
        return deadCount;
    }

    /// <summary>
    /// The glow is brighter when the waste is empty and cards can be drawn, and fainter when only a
    /// recycle of the waste is possible. It is hidden when both stacks have cards or both are
    /// empty.
    /// </summary>
    void updateDrawStackGlow()
    {
        if (drawStack.cards.Count <= 0 && wasteStack.cards.Count > 0) //Show Glow around draw stack because its ready for a redraw
        {
            drawStackGlow.gameObject.SetActive(true);
            drawStackGlow.color = Colors.white(50f / 255f);
        }
        else if (drawStack.cards.Count > 0 && wasteStack.cards.Count <= 0) //Show Glow around card stack because its ready for a draw 3
        {
            drawStackGlow.gameObject.SetActive(true);
            drawStackGlow.color = Colors.white(75f / 255f);
        }
        else
        {
            drawStackGlow.gameObject.SetActive(false);
        }

        // The label shows free draws first and the redraw cost only when none are left. Example: 1
        // free draw shows "1 free" and "draw"; no free draws and a cost of 12.6 show "13" and
        // "points"; a cost of 0 blanks both labels.
        int freeCards = game.freeDrawsLeft();
        if (freeCards > 0)
        {
            drawStackCost.text = Formatter.commaSep(freeCards) + " free";
            if (freeCards > 1)
            {
                drawStackCostLabel.text = "draws";
            }
            else
            {
                drawStackCostLabel.text = "draw";
            }
        }
        else
        {
            float cost = game.redrawCost();
            if (cost > 0f)
            {
                drawStackCost.text = Formatter.commaSep((int)Mathf.Round(cost));
                drawStackCostLabel.text = "points";
            }
            else
            {
                drawStackCost.text = String.Empty;
                drawStackCostLabel.text = String.Empty;
            }
        }

    }
    /// <summary>
    /// Runs the synchronous dead-deck filter first, which may reshuffle several times. It then
    /// animates the same layout pattern as the filter, one card every drawCardDelay seconds. The
    /// top card of each stack flips face up with animation, and the cards below are hidden at once.
    /// </summary>
    public IEnumerator dealFromDrawStack()
    {
        audioModel.Play(audioModel.deckDealt);
        predealAndReshuffleOnDead();

        updateDrawStackGlow();
        WaitForSeconds drawWait = new WaitForSeconds(drawCardDelay);
        for (int stackIndex = 0; stackIndex < tableStacks.Length; stackIndex++) 
        {
            PlayingCard pc = drawStack.topCard(true);
            if (pc != null)  
            {               
                pc.showFace(true, true);       
                tableStacks[stackIndex].addCard(pc, true);
                pc.pickup(inPlayPanel.transform);
                pc.drop(tableStacks[stackIndex], true);

                //have the table card stack manager allow interaction again on this last card
                pc.allowRaycasts(true);

                yield return drawWait;
            }

            for (int row = stackIndex + 1; row < tableStacks.Length; row++)
            { 
                pc = drawStack.topCard(true);
                if (pc != null) 
                { 
                    pc.hideFace(false, false, delay: 0f);
                    tableStacks[row].addCard(pc, true);
                    pc.pickup(inPlayPanel.transform);
                    pc.drop(tableStacks[row], true);
                    
                    //have the table card stack manager allow interaction again on this last card
                    pc.allowRaycasts(true);

                    yield return drawWait; 
                }
            }
        }


    }

    /// <summary>
    /// Searches the draw, waste and table stacks in that order, and the foundations only when
    /// asked. It returns the first card with that suit and value, or null.
    /// </summary>
    PlayingCard findCard(Card.Suit suit, Card.Value val, bool checkFoundation = false)
    {
        PlayingCard pc;

        pc = drawStack.findCard(suit, val);
        if (pc != null) { return pc; }

        pc = wasteStack.findCard(suit, val);
        if (pc != null) { return pc; }

        foreach (CardStack stack in tableStacks)
        {
            pc = stack.findCard(suit, val);
            if (pc != null) { return pc; }
        }

        if (checkFoundation == true)
        {
            foreach (CardStack stack in foundationStacks)
            {
                pc = stack.findCard(suit, val);
                if (pc != null) { return pc; }
            }
        }
        return null;
    }

    /// <summary>
    /// Uses a forced pickup because input is paused while this runs. The card is thrown onto the
    /// done stack, and the drag stack is emptied so no leftover drag remains.
    /// </summary>
    void throwCardToDoneStack(PlayingCard card)
    {
        audioModel.PlayRandomPitch(audioModel.throwCard);

        pickupCard(card, true);
        doneStack.addCard(card, true, true);
        card.dropThrow(doneStack, true, 0f, inPlayPanel.transform);
        dragStack.removeAll();
        card.childStack = null;
    }

    /// <summary>
    /// Sweeps the foundations in turn, throwing one top card from each stack that still has one. It
    /// stops after a sweep finds them all empty. Cards therefore leave in a round-robin, one every
    /// celebrationDelay seconds; for example, four full foundations of 13 cards give 52 throws.
    /// </summary>
    IEnumerator throwCardCelebration()
    {
        WaitForSeconds celebWait = new WaitForSeconds(celebrationDelay);
        bool done = false;
        while (done == false)
        {
            done = true;
            foreach (CardStack stack in foundationStacks)
            {
                PlayingCard card = stack.topCard();
                if (card != null)
                {
                    throwCardToDoneStack(card);
                    done = false;
                    yield return celebWait;
                }
            }
        }
    }

    IEnumerator solveToFoundation()
    {
        /*
         * Strategy is to loop over card values going sequentially acros the suits
         * If we can't move the cards found, we fail the solve
         * If we find them, we move one at a time to the foundation stacks
         */
        bool finished = true;
        List<PlayingCard> moveCards = new List<PlayingCard>(4);
        // Values are walked in Card.Value's declared order. All cards of one value must reach the
        // foundations before the next value is tried.
        Array allValues = Enum.GetValues(typeof(Card.Value));
        Array allSuits = Enum.GetValues(typeof(Card.Suit));
        WaitForSeconds drawWait = new WaitForSeconds(solveCardDelay);
        foreach (Card.Value val in allValues)
        {
            moveCards.Clear();
            foreach (Card.Suit suit in allSuits)
            {
                PlayingCard card = findCard(suit, val, true);
                // Cards already on a foundation are skipped, so only the cards still to move are
                // counted in remain.
                if (card != null && card.parentStack.type != CardStack.StackType.Foundation)
                {
                    moveCards.Add(card);
                }
            }
            int remain = moveCards.Count;
            while (remain > 0)
            {
                bool found = false;
                // Each pass moves the first face-up top-of-stack card that a foundation accepts.
                // The list is then searched again, because that move may have exposed another card
                // of the same value.
                for (int tst = 0; tst < moveCards.Count; tst++)
                {
                    PlayingCard card = moveCards[tst];
                    if (card.faceUp == true && card.parentStack.isTop(card) == true)
                    {
                        if (sendCardToFoundation(card, true) == true)
                        {
                            moveCards.RemoveAt(tst);
                            found = true;
                            break;
                        }
                    }
                }
                if (found == true)
                {
                    remain -= 1;
                    yield return drawWait;
                }
                else
                {
                    // -1 marks that no card of this value could be placed. It ends the loop and,
                    // below, the walk over values.
                    remain = -1;
                }
            }
            if (remain == -1)
            {
                finished = false;
                break;
            }
        }

        // The celebration starts whether or not the solve finished. Only a full solve ends the
        // game with reason 3, which is Complete.
        StartCoroutine(throwCardCelebration());

        if (finished == true)
        {
            confirmEndGame(3);//end game
        }
    }

    /// <summary>
    /// Any card still held is dropped through dropCard before drawing. A value of 0 or less means
    /// use the session's draw count. An empty draw stack recycles the waste, which scores and is
    /// tracked before the recycle. If both stacks are empty, nothing happens except refreshing the
    /// hint and the solver.
    /// </summary>
    public void requestDrawCards(int num)
    {
        if (isInputActive() == false) { return; }
        if (dragStack.numCards() > 0)
        {
            dropCard(dragStack.topCard(false, false), false);
        }
        if(num <= 0) { num = game.drawCards; }
        if (drawStack.numCards() <= 0)
        {
            if (wasteStack.numCards() > 0)
            {
                // Tracked before scoreWasteToHand, so undo gives back the score from before the
                // redraw charge.
                undoTrackRedraw();
                game.scoreWasteToHand();
                timerView.setScoreAndFloatUpEffect(game.score, drawStack.mTransform.worldRect());
                redrawWasteCards(true);
            }
        }
        else
        {
            int cards = drawCards(num);
            // Tracks the real number drawn, which may be less than num.
            undoTrackDraw(cards);
        }

        updateDrawStackGlow();
        updateSolver();
    }

    /// <summary>
    /// Moves up to num cards from the draw stack to the waste and returns how many moved. It
    /// animates them flipping over in a stagger and blocks input for the total stagger time.
    /// Example: 3 cards with drawCardDelay 0.05 give a 0.15 s input delay.
    /// </summary>
    int drawCards(int num)
    {
        int numCards = 0;
        float delay = 0f;
        for (int index = 0; index < num; index++)
        {
            PlayingCard card = drawStack.topCard(true);
            if (card == null)
            {
                break;
            }
            wasteStack.addCard(card, true);
            card.allowRaycasts(true);
            numCards += 1;
        }

        if (numCards > 0)
        {
            audioModel.PlayRandomPitch(audioModel.draw3);
        }

        int end = wasteStack.cards.Count;
        // Older waste cards still dropping from an earlier draw are finished at once, so they are
        // in place before the new cards animate over them.
        if (numCards < end)
        {
            for (int idx = 0; idx < (end - numCards); idx++)
            {
                PlayingCard crd = wasteStack.cards[idx];
                if (crd.state == PlayingCard.CardState.DroppingToStack) 
                { 
                    crd.finishDrop(); 
                }
            }
        }
        for (int index = end - numCards; index < end; index++)
        {
            PlayingCard card = wasteStack.cards[index];
            card.pickup(inPlayPanel.transform);
            card.dropAndFlip(wasteStack, delay, true);
            delay += drawCardDelay;
        }
        // Walking from the top down and moving each card to the last sibling reverses the new
        // cards' render order. For cards at indices 5, 6, 7 the sibling order becomes 7, 6, 5, so
        // index 5 renders on top.
        for (int index = end - 1; index >= end - numCards; index--)
        {
            PlayingCard card = wasteStack.cards[index];
            card.mTransform.SetAsLastSibling();
        }
        inputDelay(delay);
        wasteStack.requestPositionUpdate();
        
        return numCards;
    }

    /// <summary>
    /// Reverses a draw. Up to num cards go from the waste top back to the draw stack, flipping face
    /// down in a stagger. Input is blocked until the stagger ends, and the remaining waste is
    /// re-laid out with animation.
    /// </summary>
    void undoDrawCards(int num)
    {
        int numCards = 0;
        float delay = 0f;

        for (int index = 0; index < num; index++)
        {
            PlayingCard card = wasteStack.topCard(true);
            if (card == null)
            {
                break;
            }
            drawStack.addCard(card, false);
            numCards += 1;
        }

        if (numCards > 0)
        {
            audioModel.PlayRandomPitch(audioModel.draw3Undo);
        }

        int end = drawStack.cards.Count;
        for (int index = end - numCards; index < end; index++)
        {
            PlayingCard card = drawStack.cards[index];
            card.pickup(inPlayPanel.transform);
            card.dropAndFlip(drawStack, delay, false);
            delay += drawCardDelay;
        }

        inputDelay(delay);
        wasteStack.updateCards(0, true);

    }

    /// <summary>
    /// Moves every waste card to the draw stack, taking the waste top first. The card that was
    /// lowest in the waste ends up on top of the draw stack. Example: waste A, B, C with C on top
    /// becomes draw C, B, A with A on top. Recycled cards stop taking raycasts until they are drawn
    /// again.
    /// </summary>
    public void redrawWasteCards(bool animated = false)
    {
        audioModel.Play(audioModel.redrawWaste);
        PlayingCard card;
        int numCards = 0;
        bool done = false;
        do
        {
            card = wasteStack.topCard(true);
            if (card == null)
            {
                done = true;
            }
            else
            {
                drawStack.addCard(card);
                card.allowRaycasts(false);
                numCards += 1;
            }
        } while (done == false);

        int end = drawStack.cards.Count;
        int start = end - numCards;
        // Without animation each card snaps into place. With animation the cards flip back one
        // after another, dropCardDelay seconds apart.
        if (animated == false)
        {
            for (int index = start; index < end; index++)
            {
                card = drawStack.cards[index];
                card.pickup(inPlayPanel.transform);
                card.drop(drawStack, false);
            }
        }
        else
        {
            float delay = 0f;
            float interval = animated==true?dropCardDelay:0f;
            
            for (int index = start; index < end; index++)
            {
                card = drawStack.cards[index];
                card.pickup(inPlayPanel.transform);
                card.dropAndFlip(drawStack, delay, false, false, true, true);
                delay += interval;
            }
        }
    }
    /// <summary>
    /// Undoes a waste recycle by restoring the redraw counter and moving draw cards back to the
    /// waste face up with no animation. Moving the draw stack's cards is exact only because a
    /// recycle happens only when the draw stack is empty, and only the latest action can be undone.
    /// </summary>
    void undoRedraw()
    {
        audioModel.Play(audioModel.redrawWaste);
        game.setRedraws(undoRedraws);
        PlayingCard card;
        bool done = false;
        do
        {
            card = drawStack.topCard();
            if (card == null)
            {
                done = true;
            }
            else
            {
                card.showFace(false, false, delay: 0f);
                wasteStack.addCard(card, false);
                card.pickup(inPlayPanel.transform);
                card.drop(wasteStack, false);
                card.allowRaycasts(true);
            }
        } while (done == false);
        updateDrawStackGlow();
    }
    /// <summary>
    /// Empties one stack onto the draw stack face down, with each card snapped into place and
    /// taking raycasts again.
    /// </summary>
    void resetStackCards(CardStack stack)
    {
        bool done = false;
        do
        {
            PlayingCard card = stack.topCard(true);
            if (card == null)
            {
                done = true;
            }
            else
            { 
                card.hideFace(false, false, delay: 0f);
                card.allowRaycasts(true);
                drawStack.addCard(card);
                card.pickup(inPlayPanel.transform);
                card.drop(drawStack, false);
            }
        } while (done == false);
    }
    /// <summary>
    /// Gathers every card from the waste, table, foundation and done stacks onto the draw stack. It
    /// then sorts that stack into the deck's current order, which shuffleAndDeal has just
    /// reshuffled.
    /// </summary>
    public void resetAllCards()
    {
        redrawWasteCards();
        foreach (CardStack stack in tableStacks)
        {
            resetStackCards(stack);
        }
        foreach (CardStack stack in foundationStacks)
        {
            resetStackCards(stack);
        }

        resetStackCards(doneStack);

        drawStack.sortToDeck(deck);
    }

    /// <summary>
    /// Works out card size from the panel width, then shrinks it to fit the foundation grid's rect.
    /// Example: panel width 1000, stackWidthPct 95, fitCardStackCount 7 give a usable width of 950
    /// and cardW 135.7. cardH is then 135.7 / (368/511) ≈ 188.4. If the foundation grid is 150
    /// tall, its 95% limit of 142.5 caps cardH, and cardW becomes 142.5 × 368/511 ≈ 102.6. The
    /// spare 50 units are shared over 8 gaps, giving 6.25 spacing.
    /// </summary>
    void computeCardSize()
    {
        RectTransform rctTransform = (RectTransform)this.transform;
        Rect padRct = rctTransform.rect;
        
        float scrWidth = Screen.width;
        float scrHeight = Screen.height;


        RectTransform foundationStackGrid = (RectTransform)foundationStackGridH.transform;
        Rect foundStackRct = foundationStackGrid.rect;
        // Both limits use stackWidthPct, applied to the foundation grid rect's height and width.
        scrHeight = Mathf.Clamp01(stackWidthPct / 100f) * foundStackRct.height;
        scrWidth = Mathf.Clamp01(stackWidthPct / 100f) * foundStackRct.width;

        float aspectW2H = 368f / 511f;

        float useScrWidth = Mathf.Clamp01(stackWidthPct / 100f) * padRct.width;
        float addedSpace = padRct.width - useScrWidth;


        cardW = useScrWidth / fitCardStackCount;
        cardH = cardW / aspectW2H;

        if ( cardW > scrWidth)
        {
            cardW = scrWidth;
            cardH = cardW / aspectW2H;
            useScrWidth = cardW * fitCardStackCount;
        }
        if (cardH> scrHeight)
        {
            cardH = scrHeight;
            cardW = cardH * aspectW2H;
            useScrWidth = cardW * fitCardStackCount;
        }

        Vector2 newSize = new Vector2(cardW, cardH);
        Vector2 newMargin = new Vector2(addedSpace / (fitCardStackCount + 1), 5f);

        tableStackGrid.cellSize = newSize;
        foundationStackGridH.cellSize = newSize;
        tableStackGrid.spacing = newMargin;
        foundationStackGridH.spacing = newMargin;

        Rect gridRct = tableStackGrid.transform.worldRect();

        drawStack.updateCardSize(newSize);
        wasteStack.updateCardSize(newSize);
        doneStack.updateCardSize(newSize);
        foreach (CardStack stack in foundationStacks)
        {
            stack.updateCardSize(newSize);
        }
        foreach (CardStack stack in tableStacks)
        {
            // Table stacks also get the grid's world rect, which the other stacks do not.
            stack.updateCardSize(newSize, gridRct);
        }

        RectTransform dragTransform = (RectTransform)dragStack.mTransform;
        // Centres the drag stack's rect on its anchor with exactly one card's size, so
        // bestDropStack measures against a card-sized area.
        dragTransform.offsetMax = newSize * 0.5f;
        dragTransform.offsetMin = -dragTransform.offsetMax;

        RectTransform undoTransform = (RectTransform)undoStack.mTransform;
        undoTransform.offsetMax = newSize * 0.5f;
        undoTransform.offsetMin = -undoTransform.offsetMax;
    }

    /// <summary>
    /// When the banner is on, the panel's top edge moves down by the banner offset so cards are not
    /// covered. Otherwise the edge goes back to zero.
    /// </summary>
    void adjustLayoutForBanner(bool enabled)
    {
        float bannerOffset = Ads.Instance.getBannerOffset();

        RectTransform MainPanel = (RectTransform)transform;
        if (enabled == true)
        {
            MainPanel.offsetMax = new Vector2(0, -bannerOffset);
        }
        else
        {
            MainPanel.offsetMax = Vector2.zero;
        }
    }

    /// <summary>
    /// Shuffles the deck, hides the help, and resets the score display, timer and undo state before
    /// Start runs.
    /// </summary>
    void prepareView()
    {
        prepareDeck();
        if (helpView != null) {helpView.gameObject.SetActive(false);}

        timerView.setScore(0f);
        timerReset();
        undoTrackClear();
    }

    /* ========================================================================
        ICardGameDelegate
    */
    public Boolean dragAllowed()
    {
        // Dragging is never refused at this level. Pickups are limited by isInputActive in
        // pickupCard instead.
        return true;
    }

    public Boolean isDraggingCard()
    {
        Boolean result = dragStack.numCards() > 0;
        return result;
    }

    public PlayingCard getDragCard()
    {
        // Index 0 is the card the player grabbed, with any cards above it in the drag stack after
        // it.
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
    /// <summary>
    /// forced lets automatic moves pick up cards while input is paused. Any earlier drag is dropped
    /// first, so only one group is ever held. A card on a stack takes itself and every card above
    /// it into the drag stack, which copies that stack's offsets and moves to the card's position.
    /// A card with no stack is just moved under the play panel.
    /// </summary>
    public Boolean pickupCard(PlayingCard card, bool forced=false)
    {
        if (!forced && isInputActive() == false)
        {
            return false;
        }

        firstInput = true;

        if (dragStack.numCards() > 0)//we have a previous drag that we have to drop in place because we are trying to pick-up/drag something else
        {
            PlayingCard crd = dragStack.cards[0];
            Debug.Log("Dropping drag stack to pickup a new one");
            dropCard(crd);
        }

        audioModel.PlayRandomPitch(audioModel.pickupCard);

        if (card.parentStack != null)
        {//make sure the card has a parent (Not already picked up)
            // Moving the drag stack again would shift cards that are already held, so its position
            // is set only for a fresh pickup.
            if (card.mTransform.parent != dragStack.mTransform)//only reposition the drag stack if the card is not already in it
            {
                dragStack.copyStackOffsets(card.parentStack);
                dragStack.mTransform.position = new Vector3(card.mTransform.position.x, card.mTransform.position.y, 0f);
            }
            card.parentStack.split(card, dragStack, false);
            card.childStack = dragStack;
            foreach (PlayingCard crd in dragStack.cards)
            {
                crd.pickup(dragStack.mTransform, 1);
            }
            dragStack.requestReorder(Depths.Dragging);
            dragStack.updateCards(0, false, null);
        }
        else
        {
            card.childStack = null;
            card.pickup(inPlayPanel.transform);
        }

        return true;
    }

    /** Card is being dragged */
    public void dragCard(PlayingCard card)
    {
        card.drag();
        if (dragStack.stackShadow != null)
        {
            dragStack.updateShadow();
        }
    }

    /// <summary>
    /// Scores one card for its move by source and target stack type. Pairs not listed, such as
    /// table to table, score nothing, but the score display still refreshes. The display anchors on
    /// the target's top card, which always exists here because the card was just added.
    /// </summary>
    void scoreCardDrop(Card card, CardStack fromStack, CardStack toStack)
    {
        switch (fromStack.type)
        {
            case CardStack.StackType.Table:
                {
                    switch (toStack.type)
                    {
                        case CardStack.StackType.Foundation:
                            game.scoreCardTableToFoundation(card);
                            break;
                        case CardStack.StackType.Waste:
                            game.scoreCardTableToWaste(card);//should never happen but we will catch it
                            break;
                    }
                    break;
                }
            case CardStack.StackType.Foundation:
                {
                    switch (toStack.type)
                    {
                        case CardStack.StackType.Table:
                            game.scoreCardFoundationToTable(card);
                            break;
                        case CardStack.StackType.Waste:
                            game.scoreCardFoundationToWaste(card);//should never happen but we will catch it
                            break;
                    }
                    break;
                }
            case CardStack.StackType.Waste:
                {
                    switch (toStack.type)
                    {
                        case CardStack.StackType.Foundation:
                            game.scoreCardWasteToFoundation(card);
                            break;
                        case CardStack.StackType.Table:
                            game.scoreCardWasteToTable(card);
                            break;
                    }
                    break;
                }
        }

        timerView.setScore(game.score, true, toStack.topCard(false, false).mTransform.position);
    }

    /// <summary>
    /// Picks the stack whose rect is nearest by squared centre distance, among stacks that accept
    /// the card and have an overlap value of at least 0. Foundations and table stacks compete on
    /// the same distance. Example: accepting stacks 30 and 50 units away compare 900 against 2500,
    /// so the first wins. Returns null when no stack qualifies.
    /// </summary>
    CardStack bestDropStack(PlayingCard card)
    {
        Rect cardRct = card.mTransform.worldRect();
        if (card.childStack != null)
        {
            // When a group is held, its whole rect is measured, not just the grabbed card.
            cardRct = card.childStack.worldRect();
        }

        float dist = -1f;
        CardStack bestStack = null;

        if (dragStack.isTop(card) == true || card.parentStack.isTop(card) == true)
        {
            //Only test foundation if we are dragging a SINGLE CARD!
            for (int stackIndex = 0; stackIndex < foundationStacks.Length; stackIndex++)
            {
                CardStack tst = foundationStacks[stackIndex];
                if (tst.canAdd(card) == false) { continue; }

                Rect tstRct = tst.worldRect();
                float ovr = Tools.RectOverlap(cardRct, tstRct);
                if (ovr >= 0f)
                {
                    float cntrDist = (cardRct.center - tstRct.center).sqrMagnitude;
                    if (dist < 0f || dist > cntrDist)
                    {
                        dist = cntrDist;
                        bestStack = tst;
                    }
                }
            }
        }
        for (int stackIndex = 0; stackIndex < tableStacks.Length; stackIndex++)
        {
            CardStack tst = tableStacks[stackIndex];
            if (tst.canAdd(card) == false) { continue; }

            Rect tstRct = tst.worldRect();
            float ovr = Tools.RectOverlap(cardRct, tstRct);
            if (ovr >= 0f)
            {
                float cntrDist = (cardRct.center - tstRct.center).sqrMagnitude;
                if (dist < 0f || dist > cntrDist)
                {
                    dist = cntrDist;
                    bestStack = tst;
                }
            }
        }
        return bestStack;
    }

    /** Card was let go, should it drop into a destination */
    public void dropCard(PlayingCard card, bool onlyToParent = false)
    {
        CardStack bestStack = onlyToParent==true?null:bestDropStack(card);

        if (bestStack != null && bestStack != card.parentStack)
        {
            if (dragStack.numCards() > 1)
            {
                audioModel.Play(audioModel.placeStack);
                AudioModel.TriggerImpact(AudioModel.Impact.Medium);
            }
            else
            {
                if (bestStack.type == CardStack.StackType.Foundation)
                {
                    int totalCards = 0;
                    for (int stackIndex = 0; stackIndex < foundationStacks.Length; stackIndex++)
                    {
                        totalCards += foundationStacks[stackIndex].numCards();
                    }
                    // The number of cards already on the foundations is passed along with the
                    // sound.
                    audioModel.Play(audioModel.moveToFoundation, totalCards);
                    timerView.spawnCelebrationPrefab(bestStack.getPosition());
                }
                audioModel.Play(audioModel.placeCard);
                AudioModel.TriggerImpact(AudioModel.Impact.Light);
            }
            CardStack fromStack = card.parentStack;
            //store prev stack things
            bool flip = fromStack.willFlipAfter(card);

            // Tracked before moveStack scores, so the undo score excludes this move's points.
            undoTrackMoveStack(dragStack, fromStack, bestStack, flip);
            moveStack(dragStack, fromStack, bestStack);
            dragStack.removeAll();
            card.childStack = null;

            if (flip == true)
            {
                flipTopOnStack(fromStack);
            }

        }
        else
        {
            if (dragStack.numCards() > 1)
            {
                audioModel.PlayRandomPitch(audioModel.dropStack);
            }
            else
            {
                audioModel.PlayRandomPitch(audioModel.dropCard);
            }

            card.parentStack.addStack(dragStack, false);
            float delay = 0f;
            foreach (PlayingCard crd in dragStack.cards)
            {
                crd.drop(null, true, delay, inPlayPanel.transform);
                delay += dropCardDelay;
            }
            dragStack.removeAll();
            card.childStack = null;
        }

        updateDrawStackGlow();
        updateSolver();
    }

    /// <summary>
    /// Moves one card with an animated drop and scores it for its source and target types.
    /// </summary>
    void moveCard(PlayingCard card, CardStack fromStack, CardStack toStack, float delay = 0f)
    {
        fromStack.removeCard(card, false);
        toStack.addCard(card, false);
        card.drop(toStack, true, delay);

        scoreCardDrop(card.model, fromStack, toStack);
    }

    /// <summary>
    /// Moves a whole group and scores each card separately. A group of n cards calls scoreCardDrop
    /// n times for the same stack pair.
    /// </summary>
    void moveStack(CardStack moveStack, CardStack fromStack, CardStack toStack)
    {
        fromStack.removeStack(moveStack);
        toStack.addStack(moveStack, false);

        float delay = 0f;
        foreach (PlayingCard card in moveStack.cards)
        {
            card.drop(toStack, true, delay, inPlayPanel.transform);
            delay += dropCardDelay;

            scoreCardDrop(card.model, fromStack, toStack);
        }

    }

    /// <summary>
    /// Turns the source's exposed card back face down first, so the returned cards land on it as
    /// before the move. The cards then go back with a stagger, and the source is re-laid out. The
    /// score is not changed here; undoLastAction restores it.
    /// </summary>
    void undoMoveStack(CardStack moveStack, CardStack fromStack, CardStack toStack, bool flipTop)
    {
        if (moveStack.numCards() > 1)
        {
            audioModel.Play(audioModel.moveStack);
        }
        else
        {
            audioModel.Play(audioModel.moveCard);
        }

        if (flipTop == true)
        {
            fromStack.undoFlipTop();
        }

        toStack.removeStack(moveStack);
        fromStack.addStack(moveStack, false);

        float delay = 0f;
        foreach (PlayingCard card in moveStack.cards)
        {
            card.pickup(inPlayPanel.transform);
            card.drop(fromStack, true, delay);
            delay += dropCardDelay;

        }
        fromStack.updateCards(0, true);
    }

    /// <summary>
    /// Sounds only when a card really turned over. Points are given only for a table stack,
    /// anchored on the card that flipped.
    /// </summary>
    void flipTopOnStack(CardStack stack)
    {
        bool flipped = stack.flipTop();

        if (flipped == true)
        {
            audioModel.Play(audioModel.flipCard);
        }

        if (flipped == true && stack.type == CardStack.StackType.Table)
        {
            PlayingCard pc = stack.topCard(false, false);
            if (pc != null)
            {
                game.scoreCardTableFlip(pc.model);
                timerView.setScore(game.score, true, pc.mTransform.position);
            }
        }
    }

    /// <summary>
    /// Sends the card to the first foundation, in array order, that accepts it. It saves undo state
    /// before moveCard scores, then turns over any card left exposed. Returns false when no
    /// foundation accepts the card. The foundation card count is taken before the move.
    /// </summary>
    public Boolean sendCardToFoundation(PlayingCard card, bool solving = false)
    {
        int totalCards = 0;
        for (int stackIndex = 0; stackIndex < foundationStacks.Length; stackIndex++)
        {
            totalCards += foundationStacks[stackIndex].numCards();
        }

        for (int stackIndex = 0; stackIndex < foundationStacks.Length; stackIndex++)
        {
            CardStack stack = foundationStacks[stackIndex];
            if (stack.canAdd(card) == true)
            {        
                CardStack fromStack = card.parentStack;
                //store prev stack things
                bool flip = fromStack.willFlipAfter(card);
                audioModel.Play(audioModel.moveToFoundation, totalCards);
                AudioModel.TriggerImpact(AudioModel.Impact.Light);
                timerView.spawnCelebrationPrefab(stack.getPosition());

                // Uses the card's own pickup, not pickupCard, so the drag stack and the input
                // check are not involved.
                card.pickup(inPlayPanel.transform);
                undoTrackMoveCard(card, fromStack, stack, flip);
                moveCard(card, fromStack, stack);

                if (flip == true)
                {
                    flipTopOnStack(fromStack);
                }

                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// A face-down card on the draw stack draws cards. A face-down top card elsewhere flips face
    /// up, scores if on a table stack and clears undo, so a flip cannot be undone. A face-up top
    /// card tries a foundation, then a King tries the first empty table stack that accepts it; if
    /// neither works, the card shakes. Face-up cards that are not on top are ignored. Returns true
    /// only when a card moved.
    /// </summary>
    public Boolean tapCard(PlayingCard card)
    {
        if (isInputActive() == false) { return false; }
        
        firstInput = true;

        Boolean can_flip = card.parentStack.isTop(card);
        if (card.faceUp == false)
        {
            //It was not face up, so if its the first face down card, flip it over
            if (card.parentStack == drawStack)
            {
                //if there are cards left, draw from the stack
                if (card.parentStack.numCards() > 0)
                {
                    requestDrawCards(game.drawCards);
                }
            }
            else if (can_flip == true)
            {
                audioModel.Play(audioModel.flipCard);
                card.showFace();
                undoTrackClear();
                if (card.parentStack.type == CardStack.StackType.Table)
                {
                    game.scoreCardTableFlip(card.model);
                    timerView.setScore(game.score, true, card.mTransform.position);
                }
                updateSolver();
            }
        }     //check if its the top card, if so, see if we can drop into foundation
        else if (can_flip == true)
        {
            if (sendCardToFoundation(card) == true)
            {
                updateDrawStackGlow();
                updateSolver();
                return true;
            }
            else
            {
                if (card.model.val == Card.Value.King)
                {//try to move a bunch at once
                    // A King already lowest in a table stack is left alone, but a King from the
                    // waste may always move.
                    if (card.parentStack.isBot(card) == false || card.parentStack.type == CardStack.StackType.Waste)//don't allow the table stacks to move themselves, that is silly
                    {
                        foreach (CardStack tstack in tableStacks)
                        {
                            if (tstack.numCards() == 0)//empty
                            {
                                if (tstack.canAdd(card) == true)
                                {
                                    CardStack fromStack = card.parentStack;
                                    //store prev stack things
                                    bool flip = fromStack.willFlipAfter(card);

                                    audioModel.Play(audioModel.moveCard);
                                    AudioModel.TriggerImpact(AudioModel.Impact.Light);


                                    card.pickup(inPlayPanel.transform);
                                    undoTrackMoveCard(card, fromStack, tstack, flip);
                                    moveCard(card, fromStack, tstack);

                                    if (flip == true)
                                    {//store the flip info so we can undo it if it was the last move
                                        flipTopOnStack(fromStack);
                                    }
                                    updateDrawStackGlow();
                                    updateSolver();
                                    return true;
                                }
                            }
                        }
                    }
                }

                audioModel.PlayRandomPitch(audioModel.shakeCard);
                card.shake();
            }
        }

        return false;
    }

    /*========================================
     * undo handling
     */

    enum UndoAction
    {
        /// <summary>
        /// No action can be undone.
        /// </summary>
        None,
        /// <summary>
        /// Used for single-card moves as well as groups.
        /// </summary>
        MoveStack,
        /// <summary>
        /// A recycle of the waste back onto the draw stack.
        /// </summary>
        RedrawWaste,
        /// <summary>
        /// A draw from the draw stack to the waste.
        /// </summary>
        DrawCards
    }

    /// <summary>
    /// Called after drawCards with the number really drawn. Drawing is not scored, so the saved
    /// score equals the current one.
    /// </summary>
    void undoTrackDraw(int cards)
    {
        lastAction = UndoAction.DrawCards;
        undoBtn.interactable = true;
        undoScore = game.score;
        undoDrawCardCount = cards;
    }

    /// <summary>
    /// Saves the redraw counter and score before scoreWasteToHand charges the redraw.
    /// </summary>
    void undoTrackRedraw()
    {
        lastAction = UndoAction.RedrawWaste;
        undoRedraws = game.getRedraws();
        undoBtn.interactable = true;
        undoScore = game.score;

    }
    /// <summary>
    /// Copies the held group's cards into undoStack, after clearing it so only this move's cards
    /// are kept. Called before moveStack, so moveStack still holds the cards.
    /// </summary>
    void undoTrackMoveStack(CardStack moveStack, CardStack fromStack, CardStack toStack, bool flippedCard)
    {
        lastAction = UndoAction.MoveStack;
        undoBtn.interactable = true;
        undoScore = game.score;

        undoStack.cards.Clear();
        foreach (PlayingCard card in moveStack.cards)
        {
            undoStack.addCard(card);
        }
        undoMoveFrom = fromStack;
        undoMoveTo = toStack;
        undoMoveFlippedCard = flippedCard;
    }

    /// <summary>
    /// Single-card version used by taps and the automatic solve. Only this card is kept for undo.
    /// </summary>
    void undoTrackMoveCard(PlayingCard moveCard, CardStack fromStack, CardStack toStack, bool flippedCard)
    {
        lastAction = UndoAction.MoveStack;
        undoScore = game.score;
        undoBtn.interactable = true;

        undoStack.cards.Clear();
        undoStack.addCard(moveCard);

        undoMoveFrom = fromStack;
        undoMoveTo = toStack;
        undoMoveFlippedCard = flippedCard;
    }

    void undoTrackClear()
    {
        lastAction = UndoAction.None;
        undoBtn.interactable = false;
    }

    /// <summary>
    /// Replays the saved inverse of the last action and restores the saved score. With None it only
    /// refreshes the score display. Afterwards the action is cleared and the button disabled, so a
    /// second undo does nothing.
    /// </summary>
    public void undoLastAction()
    {
        if (isInputActive() == false) { return; }

        switch (lastAction)
        {
            case UndoAction.DrawCards:
                audioModel.PlayRandomPitch(audioModel.draw3);
                game.undoScore(undoScore);
                undoDrawCards(undoDrawCardCount);
                break;

            case UndoAction.RedrawWaste:
                audioModel.Play(audioModel.redrawWaste);
                game.undoScore(undoScore);
                undoRedraw();
                break;

            case UndoAction.MoveStack:
                audioModel.PlayRandomPitch(audioModel.moveStack);
                game.undoScore(undoScore);
                undoMoveStack(undoStack, undoMoveFrom, undoMoveTo, undoMoveFlippedCard);
                break;
        }
        timerView.setScore(game.score, true);
        lastAction = UndoAction.None;
        undoBtn.interactable = false;
    }

    /* ========================================
     * Help ( Instructions) handling
     */

    public void hideHelp(bool animated)
    {
        if( helpView == null ) { return; }
        helpView.hideInstructions();
    }

    /// <summary>
    /// Fades the CanvasGroups of foundation, table and waste cards over 0.1 s. Draw stack cards are
    /// not faded. Input is blocked for 0.2 s around the fade.
    /// </summary>
    void toggleActiveCards(bool visible)
    {
        inputDelay(0.2f);

        float alphaEnd = visible == true ? 1f : 0f;
        float alphaStart = 1f - alphaEnd;

        StartCoroutine(Anims.interp(0.1f, 0f, Anims.Modes.EaseIn, delegate (float pct)
        {
            //foreach controller, change the alpha on their playing Cards only

            float alpha = Mathf.Lerp(alphaStart, alphaEnd, pct);
            foreach (CardStack tableStack in foundationStacks)
            {
                foreach (PlayingCard pc in tableStack.cards)
                {
                    CanvasGroup cg = pc.gameObject.GetComponent<CanvasGroup>();
                    if (cg != null)
                    {
                        cg.alpha = alpha;
                    }
                }
            }
            foreach (CardStack tableStack in tableStacks)
            {
                foreach (PlayingCard pc in tableStack.cards)
                {
                    CanvasGroup cg = pc.gameObject.GetComponent<CanvasGroup>();
                    if (cg != null)
                    {
                        cg.alpha = alpha;
                    }
                }
            }

            foreach (PlayingCard pc in wasteStack.cards)
            {
                CanvasGroup cg = pc.gameObject.GetComponent<CanvasGroup>();
                if (cg != null)
                {
                    cg.alpha = alpha;
                }
            }

        }));
    }

    /// <summary>
    /// Without forced, it does nothing while input is inactive. It pauses input and timer, hides
    /// dealt cards behind the help and adds 1 to the "FTUE_seen" count. getGameParameters shows
    /// instructions at start only while that count is 0.
    /// </summary>
    public void viewHelp(bool forced = false)
    {
        if (helpView == null || (isInputActive() == false && forced == false)) { return; }

        inputPause();
        timerPause();
        if (cardsDealt == true)
        {
            toggleActiveCards(false);
        }

        LoadingScreenView.Hide(true);

        int vc = PlayerPrefs.GetInt("FTUE_seen", 0);
        PlayerPrefs.SetInt("FTUE_seen", vc + 1);
        showInstructions = false;
        helpView.showInstructions(this);
    }

    /// <summary>
    /// Called when the help closes. The first view, before any deal, gathers the cards and deals at
    /// once. Later views fade the cards back in and resume input and timer.
    /// </summary>
    public void instructionsDone()
    {
        if (cardsDealt == false) //first time running start() instructions
        {
            resetAllCards();
            StartCoroutine(delayedDeal(0f));
        }
        else
        {
            if (cardsDealt == true)
            {
                toggleActiveCards(true);
            }
            //cards are already dealt
            inputStart();
            timerStart();
        }
    }

    /* ========================================
     * Game control handling
     */
    public void goBack()
    {
        TransitionView.LoadScene(false, AppModel.HomeScene);
    }
    /// <summary>
    /// Runs after every move. A complete board starts the automatic solve once, with input and
    /// timer paused so the player cannot interfere.
    /// </summary>
    void updateSolver()
    {

        if (solver.checkGameComplete() == true)
        {
            if (gameSolving == false)
            {
                gameSolving = true;
                inputPause();
                timerPause();
                timerView.spawnGameComplete();
                StartCoroutine(solveToFoundation());
            }
        }
        else if (solver.checkGameLocked() == true)
        {
            //if game is locked up, do NOT end it... the player may still want to look at the board
        }
    }

    /// <summary>
    /// Opens the end-game dialog with input and timer paused. cancelEndGame restores both.
    /// </summary>
    public void requestEndGame()
    {
        if (isInputActive() == false) { return; }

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
        endGameDialog.hide(true);
    }

    public void hidePauseView()
    {
        cancelEndGame();
    }

    /// <summary>
    /// Keeps an all-time best and a best for today, compared on rounded scores. Example: stored
    /// best 1200 and score 1350.4 round to 1350, which replaces it. Today's best resets to 0 when
    /// the stored day-of-year or year differs from the local date. After a date change, any
    /// positive score becomes today's best. Returns the all-time best after the update.
    /// </summary>
    int recordHiScore()
    {
        int hiScore = PlayerPrefs.GetInt("HIGHSCORE_klondike", 0);
        int curScore = (int)Mathf.Round(game.score);
        if (hiScore < curScore)
        {
            hiScore = curScore;
            PlayerPrefs.SetInt("HIGHSCORE_klondike", curScore);
        }

        DateTime dt = DateTime.Now;
        int day = PlayerPrefs.GetInt("KLONDIKE_TopScoreTodayDay", -1);
        int year = PlayerPrefs.GetInt("KLONDIKE_TopScoreTodayYear", -1);
        if (dt.DayOfYear != day || dt.Year != year)
        {
            topScoreToday = 0;
        }
        else
        {
            topScoreToday = PlayerPrefs.GetInt("KLONDIKE_TopScoreToday");
        }

        if (topScoreToday < curScore)
        {
            topScoreToday = curScore;
            PlayerPrefs.SetInt("KLONDIKE_TopScoreToday", topScoreToday);
            PlayerPrefs.SetInt("KLONDIKE_TopScoreTodayDay", dt.DayOfYear);
            PlayerPrefs.SetInt("KLONDIKE_TopScoreTodayYear", dt.Year);
        }

        return hiScore;
    }

    public void confirmEndGame(int reasonCode)
    {
        // Only the first request ends the game. Later calls, such as a timeout that fires after
        // the solve finished, do nothing.
        if (gameDone == true) { return; }
        gameDone = true;
        inputPause();
        timerPause();

        if (endGameDialog.gameObject.activeSelf)
        {
            endGameDialog.hide(true);
        }

        int totalCards = 0;
        for (int stackIndex = 0; stackIndex < foundationStacks.Length; stackIndex++)
        {
            totalCards += foundationStacks[stackIndex].numCards();
        }
        // Done-stack cards count too, because the celebration may already have thrown foundation
        // cards there before this runs.
        totalCards += doneStack.numCards();

        game.scoreBonusTime(timeNow, timeMax, totalCards);
        timerView.setScore(game.score, true, timerView.getTimerPosition());

        ScoreSummaryView.EndGameReason reason = ScoreSummaryView.EndGameReason.Unknown;
        // Reason codes are 0 timeout, 1 no moves, 2 manual and 3 complete. Any other code plays
        // the manual sound and reports Unknown.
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
        scoreSummaryView.gameObject.SetActive(true);
        // recordHiScore is called while the arguments are built, left to right, before
        // topScoreToday is read. The summary therefore gets today's best already updated.
        scoreSummaryView.show(this, reason, (int)Mathf.Round(game.score), (int)Mathf.Round(game.scoreFromTime), 0, recordHiScore(), topScoreToday);

        bool isCash = false;
        float entryFee = 0f;
        if (TetherSkillzDelegateCommon.lastMatchInfo != null)
        {
            if (TetherSkillzDelegateCommon.lastMatchInfo.IsCash != null) { isCash = (bool)TetherSkillzDelegateCommon.lastMatchInfo.IsCash; }
            if (isCash)
            {
                if (TetherSkillzDelegateCommon.lastMatchInfo.EntryCash != null)
                {
                    // The entry amount is multiplied by 100 and then cut to an int when sent to
                    // analytics.
                    entryFee = 100f * (float)TetherSkillzDelegateCommon.lastMatchInfo.EntryCash;
                }
            }
            else
            {
                if (TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints != null)
                {
                    entryFee = 100f * (float)TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints;
                }
            }
        }

        Analytics.track("game Done", "score", (int)Mathf.Round(game.score), "isCash", isCash, "entryFee", ((int)entryFee).ToString());
    }

    /// <summary>
    /// Stops coroutines and music, removes the banner and hides the summary. It publishes the
    /// session in both static slots, then either reports the score to the match or loads the home
    /// scene.
    /// </summary>
    public void submitGame()
    {
        StopAllCoroutines();
        audioModel.StopMusic();

        Ads.Instance.releaseBanner();
        scoreSummaryView.hide(false);
        GameSession.ActiveGame = SolitaireGameSession.ActiveGame = game;


        if (MultiplayerModel.IsMatchInProgress())
        {
            TransitionView.ShowBlocker(transitionColor, ()=> { MultiplayerModel.ReportScore((int)Mathf.Round(game.score)); }, false );
        }
        else
        {
            TransitionView.LoadScene(true, AppModel.HomeScene, Colors.black(1f));
        }
    }
    /// <summary>
    /// Same as submitGame, but the summary is left alone and ShowBlocker gets true instead of
    /// false.
    /// </summary>
    public void saveGame()
    {
        StopAllCoroutines();
        audioModel.StopMusic();
        Ads.Instance.releaseBanner();

        GameSession.ActiveGame = SolitaireGameSession.ActiveGame = game;


        if (MultiplayerModel.IsMatchInProgress())
        {
            TransitionView.ShowBlocker(transitionColor, () => { MultiplayerModel.ReportScore((int)Mathf.Round(game.score)); }, true);
        }
        else
        {
            TransitionView.LoadScene(true, AppModel.HomeScene, Colors.black(1f));
        }
    }

    public void startNewGame()
    {
        // Stops any deal, solve or celebration still running before resetAllCards gathers the
        // cards.
        StopAllCoroutines();
        shuffleAndDeal();
    }

    /// <summary>
    /// In a match, each rule is read with -1 as the value when it is missing and handed to the
    /// session. The round time is applied in every case. Instructions are shown only if the help
    /// has never been viewed.
    /// </summary>
    void getGameParameters()
    {
        if (MultiplayerModel.IsMatchInProgress())
        {
            Dictionary<string, string> rules = MultiplayerModel.GetMatchRules();
            if (rules != null)
            {
                int redraws = Tools.getInt("DrawCards", rules, -1);
                float round = Tools.getFloat("RoundTime", rules, -1f);
                float scoreFoundation = Tools.getFloat("ScoreFoundationPerValue", rules, -1f);
                float scoreFoundationFace = Tools.getFloat("ScoreFoundationPerFace", rules, -1f);
                float scoreTableToFoundation = Tools.getFloat("ScoreTableToFoundation", rules, -1f);
                float scoreWasteToFoundation = Tools.getFloat("ScoreWasteToFoundation", rules, -1f);
                float scoreWasteToTable = Tools.getFloat("ScoreWasteToTable", rules, -1f);
                float scoreTableFlip = Tools.getFloat("ScoreTableFlip", rules, -1f);
                float scoreRedraw = Tools.getFloat("ScoreRedraw", rules, -1f);
                float scoreTime = Tools.getFloat("ScoreTimeRemain", rules, -1f);
                int freeRedraws = Tools.getInt("FreeRedraws", rules, -1);
                int minSolved = Tools.getInt("MinSolvedCards", rules, -1);
                int minMoves = Tools.getInt("MinMoves", rules, -1);

                game.addSolitaireParams(redraws, round, scoreFoundation, scoreFoundationFace, scoreTableToFoundation, scoreWasteToFoundation, scoreWasteToTable, scoreTableFlip, scoreRedraw, scoreTime, freeRedraws, minSolved, minMoves);
            }
        }

        setRoundTime(game.roundTime);
        int seen = PlayerPrefs.GetInt("FTUE_seen", 0);

        showInstructions = (seen <= 0 );
    }
}
