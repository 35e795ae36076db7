/*
 * Runs a timed pyramid solitaire round in Unity. It spawns every deck card face down into the draw
 * pile, deals one onto each table stack (walked as seven rows of one to seven stacks), and lets
 * the player clear pairs whose values sum to 13 by dragging or tapping, or clear a lone top King
 * by tapping. Every move ends in updateCardsMoved, which recomputes which cards are free, asks the
 * solver whether the board is complete and drops stale selections. A single-step undo records the
 * last draw, recycle, stack move or cleared pair along with the score before it. A timeout, a
 * confirmed end or a solved board leads to showGameSummary, which scores the finish and stores
 * high scores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serves as the delegate for card, instruction and game-flow callbacks; the static instance is set
/// in Awake to the live controller.
/// </summary>
public class PyramidGameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate, IGameControllerDelegate {
    public static PyramidGameController instance = null;

    public InstructionsView helpView = null;
    public ScoreSummaryView scoreSummaryView = null;

    public AlertDialog endGameDialog = null;
    public AlertDialog pauseGameDialog = null;

    /// <summary>
    /// Kinds of move the single-step undo can reverse; None means the undo button has nothing to do
    /// and stays disabled.
    /// </summary>
    private enum UndoAction {
        None = 0,
        MoveStack,
        MoveCardDone,
        RedrawWaste,
        DrawCards
    }

#region Params

    /// <summary>
    /// Session holding score, draw count, round time and the cleared-stack counter; Awake takes it
    /// from PyramidGameSession.ActiveGame, so a session already stored there is reused.
    /// </summary>
    public PyramidGameSession solGame = null;

    // Compute solutions of subset deals when Dealing a deck
    private PyramidSolitaireSolver solver;

    // The audio manager and control panel for this view
    public SolitaireAudioModel audioModel;
    public AudioPanel        audioPanel;

    // Track the last completed action for quick undo
    private UndoAction lastAction = UndoAction.None;
    /// <summary>
    /// Session score captured when the last undoable action was tracked; undoLastAction hands it
    /// back to solGame.undoScore.
    /// </summary>
    private float undoScore = 0;
    /// <summary>
    /// Holds the cards of the last stack move or cleared pair so undo knows what to put back;
    /// computeCardSize sizes its rect to exactly one card.
    /// </summary>
    public  CardStack undoStack = null;
    /// <summary>
    /// Stack the tracked cards came from; for a cleared pair, the first card's stack, while
    /// undoMoveTo holds the second card's stack.
    /// </summary>
    private CardStack undoMoveFrom = null;
    private CardStack undoMoveTo = null;
    /// <summary>
    /// How many cards the last draw actually moved, which can be fewer than the draw count when the
    /// pile is nearly empty.
    /// </summary>
    private int undoDrawCardCount = 0;

    // The UI buttons in this game
    public Button undoBtn = null;
    public Button drawBtn = null;
    public Button endBtn = null;

    // Card draw delay
    public float drawCardDelay = 0.05f;

    // Card drop delay
    public float dropCardDelay = 0.025f;

    // Solved card delay
    public float solveCardDelay = 0.1f;

    // Thrown card delay
    public float throwCardDelay = 0.1f;

    // The card that has been selected for matching
    private PlayingCard selectedCard = null;

    // Gets setup during delayed deal
    private Vector2 touchPos;

    // The playing panel where we will fit all the cards in view
    public GameObject inPlayPanel = null;

    // The specific sizes we need for these cards (Cached for quick use)
    public float cardW = 100f;
    /// <summary>
    /// Defaults only; computeCardSize replaces both before any card is spawned, and dealCard and
    /// rescaleCardStack scale cards to these values.
    /// </summary>
    public float cardH = 140f;

    // card size parameters
    public float stackWidthPct = 95f;
    public float stackHeightPct = 95f;
    public float stackWidthPctWide = 95f;
    public float stackHeightPctWide = 22f;
    /// <summary>
    /// Number of card widths that must fit across the layout; the horizontal gap count used for
    /// spacing is one more than this.
    /// </summary>
    public float fitCardStackCount = 7f;

    // The set of card stacks and grids we deal cards to
    public GridLayoutGroup[] tableStackGrids = null;
    /// <summary>
    /// Gets the same cell size and spacing as the table grids in computeCardSize.
    /// </summary>
    public GridLayoutGroup drawStackGridV    = null;

    public CardDeck deck = null;
    /// <summary>
    /// Where cleared cards are thrown; only undoMoveCardsDone and resetAllCards take cards back out
    /// of it.
    /// </summary>
    public CardStack doneStack = null;
    /// <summary>
    /// Temporary holder for the dragged card, also used to stage cards while a pair is thrown; it
    /// is emptied with removeAll after each move.
    /// </summary>
    public CardStack dragStack = null;
    public CardStack drawStack = null;
    public CardStack wasteStack = null;
    /// <summary>
    /// Pyramid positions stored row by row: row r holds r+1 stacks, so the seven rows walked by
    /// bestHoverStack and updateCardsMoveable need 28 entries. The two stacks covering index i in
    /// row r are i+r+1 and i+r+2; for example, stack 1 in row 1 is covered by stacks 3 and 4.
    /// </summary>
    public CardStack[] tableStacks = null;
    public CardStack[] foundationStacks = null;

    public GameObject drawStackVSpacer = null;

    // Score panel variations for varying screen asp
    public RectTransform scorePanel = null;
    public RectTransform scorePanelTall = null;
    public RectTransform scorePanelWide = null;

    // Draw stack tapping availability
    public Image    drawStackGlow     = null;
    public Text     drawStackCost     = null;
    public Text     drawStackCostLabel = null;

    // Animation parameters
    public Anims.Modes cardFlipMode = Anims.Modes.EaseInOut;
    public float cardFlipSpeed = 0.25f;

    // Drag card highlighting
    public bool showHighlight = false;

    // Instructions for this game
    public bool showInstructions = true;
    /// <summary>
    /// Colour of the blocker saveGame shows while reporting a match score.
    /// </summary>
    public Color transitionColor = Colors.green();

    // Game play results
    public bool cardsDealt = false;
    /// <summary>
    /// Set once the round ends by completion, timeout or request; it keeps confirmEndGame from
    /// showing a second summary and makes appPaused ignore backgrounding.
    /// </summary>
    public bool gameDone = false;
    /// <summary>
    /// Seconds between the times-up banner and the summary.
    /// </summary>
    public float gameEndDelay = 2f;
    /// <summary>
    /// Written by recordHiScore and then passed to the summary, so recordHiScore has to run first.
    /// </summary>
    private int  topScoreToday = 0;
    /// <summary>
    /// False until the player picks up or taps a card; until then Update keeps refreshing
    /// timeBuffer.
    /// </summary>
    private bool firstInput = false;

#endregion

#region Engine

    private void Awake() {
        instance = this;
        Input.multiTouchEnabled = false;

        Ads.Instance.reset();

        // Reuses a session left in the static slot or creates one, then applies setDefaultParams
        // in either case; match rules read in Start can override these defaults later.
        if (PyramidGameSession.ActiveGame == null) {
            PyramidGameSession.ActiveGame = new PyramidGameSession();
        }
        solGame = PyramidGameSession.ActiveGame;

        solGame.setDefaultParams();

        AudioModel.loadSettings();
        audioPanel.init();

        // Solution engine
        solver = new PyramidSolitaireSolver();
        // The solver gets the same stack objects the UI moves cards between, so checkGameComplete
        // sees the live layout.
        solver.setupStacks(tableStacks, foundationStacks, drawStack, wasteStack);

        Analytics.track("game Start", "mode", "pyramid");

        // prepareView creates and shuffles the deck, so the deck exists before Start spawns cards
        // from it.
        prepareView();
    }

    void Start() {
        timerView.warmup();

        // Match rules can replace the round time set in prepareView, so parameters are read before
        // anything is dealt.
        getGameParameters();

        // Card size has to be known before spawnCards, because dealCard scales each new card to
        // cardW by cardH.
        computeCardSize();

        spawnCards();

        undoTrackClear();

        gameDone = false;

        // On a first run the instructions open and the deal waits for instructionsDone; later runs
        // block input and deal after one second.
        if (showInstructions) {
            viewHelp(true);
        }
        else {
            hideHelp(false);
            inputPause();
            StartCoroutine(delayedDeal(1f));
        }
    }

    /// <summary>
    /// Clears the highlight on the top card of each table and foundation stack, sparing the
    /// selected card and except, so a tapped selection and the current drop target keep theirs.
    /// </summary>
    private void clearAllHighlights(PlayingCard except = null) {
        foreach (CardStack stack in tableStacks) {
            PlayingCard card = stack.topCard();
            if (card != null && card != selectedCard && card != except) {
                card.clearHighlight();
            }
        }

        foreach (CardStack stack in foundationStacks) {
            PlayingCard card = stack.topCard();
            if (card != null && card != selectedCard && card != except) {
                card.clearHighlight();
            }
        }
    }

    /// <summary>
    /// While a card is dragged, lights the top card of the stack the drag would land on and clears
    /// the others; once dragStack is empty it switches tracking off and clears every highlight.
    /// </summary>
    private void updateHighlights() {
        if (dragStack.numCards() <= 0) {
            showHighlight = false;
            clearAllHighlights();
            return;
        }

        PlayingCard card = dragStack.cards[0];
        // An open foundation slot for this card also enables the covered-card target rule in
        // bestHoverStack.
        bool featureCard = foundationStackOpen(card);
        CardStack stack = bestHoverStack(card, true, featureCard);

        PlayingCard onTopCard = null;
        if (stack != null) {
            onTopCard = stack.topCard();
            if (onTopCard != null) {
                // The highlight call runs every frame during a drag; the sound is gated on its
                // return value.
                if (onTopCard.setHighlight()) {
                    audioModel.Play(audioModel.highlightCard);
                }
            }
        }

        clearAllHighlights(onTopCard);
    }


	// Update is called once per frame
	void Update () {

        // Restart timer logic when first input is received
        if (!firstInput) {
            // Until the first pickup or tap, timeBuffer is set to two frames of elapsed time each
            // frame.
            timeBuffer = Time.deltaTime * 2f;
        }

        // Run game timer when not timed out yet
        if (timeFlowing) {
            updateTimer();
        }

        if (showHighlight) {
            updateHighlights();
        }

        // Debug.Break pauses the player when running inside the Unity editor.
        if (Input.GetKeyDown("space")) {
            Debug.Break();
        }
    }

#endregion

#region Card Stacks

    // Force update all card stack elements when dealt
    private void updateCardStacks() {
        // Shift waste cards over left
        drawStack.updateCards(0, false);

        foreach (CardStack stack in tableStacks) {
            stack.updateCards(0, false);
        }

        foreach (CardStack stack in foundationStacks) {
            stack.updateCards(0, false);
        }
    }

    /// <summary>
    /// Resizes every card in the stack to the cached cardW by cardH; rescaleAllCards applies it to
    /// the draw, table and foundation stacks but not to the waste or done stacks.
    /// </summary>
    private void rescaleCardStack(CardStack stack) {
        Vector2 cardSize = new Vector2(cardW, cardH);
        foreach (PlayingCard card in stack.cards) {
            card.scaleToSize(cardSize);
        }
    }

    // Calc new card size and apply to all cards
    private void rescaleAllCards() {
        rescaleCardStack(drawStack);
        foreach (CardStack stack in tableStacks) rescaleCardStack(stack);
        foreach (CardStack stack in foundationStacks) rescaleCardStack(stack);
    }

#endregion

#region Game State

    /// <summary>
    /// Called when the round clock runs out: shows the times-up banner, then after gameEndDelay
    /// seconds ends the game with reason 0, which showGameSummary maps to Timeout.
    /// </summary>
    protected override void timeout() {
        timerView.spawnTimesUp();
        StartCoroutine(Anims.delay(gameEndDelay, ()=> {
            confirmEndGame(0);
        }));
    }

    // Pause game when hiding app to background
    protected override void appPaused() {
        // Backgrounding after the round has ended, or while an ad is showing, leaves the state
        // alone.
        if (gameDone || Ads.Instance.adVisible) return;

        base.appPaused();

        // When the AppModel flag checked here is set, the pause dialog opens unless the summary or
        // the instructions already cover the board.
        if (AppModel.SkillzEnabled && !scoreSummaryView.gameObject.activeInHierarchy && !helpView.gameObject.activeInHierarchy) {
            pauseGameDialog.gameObject.SetActive(true);
            pauseGameDialog.show(false);
        }

        audioModel.PauseMusic(false);
    }

    // Resume game when app resumes
    protected override void appResumed() {
        // While the instructions are open, resuming is left to instructionsDone.
        if (helpView.gameObject.activeInHierarchy) {
            return;
        }

        // With the same flag set, the base class is told not to restart time and input on return,
        // leaving play to resume through the pause dialog's unpauseGame.
        if (AppModel.SkillzEnabled) {
            timeResumeOnForeground   = false;
            inputResumeOnForeground  = false;
        }

        base.appResumed();

        audioModel.ResumeMusic();
    }

    public void pauseGame() {
        // Ignored when input is already paused, such as while another dialog or the instructions
        // are up.
        if (isInputActive() == false) return;

        inputPause();
        timerPause();

        audioModel.PauseMusic(false);

        pauseGameDialog.gameObject.SetActive(true);
        pauseGameDialog.show(true);
    }

    public void unpauseGame() {
        inputStart();
        timerStart();

        audioModel.ResumeMusic();

        // Both dialogs can be up at once; unpausing dismisses the end-game one as well.
        if (endGameDialog.gameObject.activeInHierarchy) {
            endGameDialog.hide(false);
        }

        pauseGameDialog.hide();
    }

#endregion

#region Deck Deal

    // Wait to deal after rendering of frame
    // Otherwise, disappears
    IEnumerator delayedDeal(float time) {
        audioModel.PlayMusic(audioModel.music);

        // cardsDealt is set before the wait, and instructionsDone checks it to decide between
        // dealing and only fading the cards back in.
        cardsDealt = true;
        firstInput = false;

        // A time of zero skips the wait; shuffleAndDeal and instructionsDone pass 0, while Start
        // passes 1.
        if (time > 0f) {
            yield return new WaitForSeconds(time);
        }

        // The round restarts from scratch: no undo record, a reset clock and a zero score shown
        // without animation.
        undoTrackClear();

        gameDone = false;

        timerReset();

        solGame.resetScore();
        timerView.setScore(solGame.score, animated: false);

        // Input and the timer start only after every table stack has received its card.
        yield return dealFromDrawStack();

        inputStart();

        timerStart();
    }

    /// <summary>
    /// Creates the deck on first use and shuffles it; spawnCards later pulls every card from it.
    /// </summary>
    public void prepareDeck() {
        if (deck == null) deck = new CardDeck();

        if (deck != null) {
            // Shuffle once
            deck.shuffle(1, -1);
        }
    }

    // Try to pull a card from the pool
    private PlayingCard dealCard(Card card) {
        // Returns null for a null card, or when the pooled object is missing or lacks a
        // PlayingCard component; spawnCards treats null as the end of the deck.
        if (card == null) {
            return null;
        }

        Vector2 cardSize = new Vector2(cardW, cardH);

        // Add to deck
        GameObject cardObj = VisibleCards.instance.getCard(this, card);
        // The card object comes from the shared VisibleCards pool and is moved into the play panel
        // before it is sized.
        if (cardObj != null) {
            cardObj.transform.SetParent(inPlayPanel.transform);
            PlayingCard playCard = cardObj.GetComponent<PlayingCard>();

            if (playCard != null) {
                playCard.setBaseSize();
                playCard.scaleToSize(cardSize);
                return playCard;
            }
        }

        // Failed to spawn card
        return null;
    }

    /// <summary>
    /// Restarts with the same card objects: shuffle, pull every card back to the draw pile, then
    /// deal without delay.
    /// </summary>
    public void shuffleAndDeal() {
        deck.shuffle(1, -1);
        resetAllCards();
        StartCoroutine(delayedDeal(0));
    }

    /// <summary>
    /// Spawns one face-down card per deck card into the draw stack, with the draw stack as its
    /// origin, and stops at the first null from dealCard.
    /// </summary>
    public void spawnCards() {
        bool allCardsFound = false;
        while (!allCardsFound) {
            Card dCard = deck.deal();
            PlayingCard card = dealCard(dCard);
            if (card == null) {
                allCardsFound = true;
                break;
            }

            card.hideFace(false, false);
            card.setOrigin(drawStack);
            drawStack.addCard(card, true, false);

            card.pickup(inPlayPanel.transform);
            card.drop(drawStack);
        }
    }

    /// <summary>
    /// Locks the whole draw pile, then deals its top card onto each table stack in index order,
    /// starting with the one-stack row, waiting drawCardDelay between cards.
    /// </summary>
    public IEnumerator dealFromDrawStack() {
        audioModel.Play(audioModel.deckDealt);

        foreach (PlayingCard card in drawStack.cards) {
            card.setMoveable(false, true);
        }

        WaitForSeconds drawWait = new WaitForSeconds(drawCardDelay);
        for (int i=0; i < tableStacks.Length; i++) {
            PlayingCard card = drawStack.topCard(true);
            // If the draw pile runs out, later stacks stay empty and no wait is spent on them.
            if (card != null) {
                tableStacks[i].addCard(card, true, false);
                card.setOrigin(tableStacks[i]);
                card.allowRaycasts(true);

                card.pickup(inPlayPanel.transform);
                card.dropAndFlip(tableStacks[i], 0f, true, true, true);

                yield return drawWait;
            }
        }

        // Recomputes which dealt cards are free, and in doing so unlocks the remaining draw pile.
        updateCardsMoved();
    }

    /// <summary>
    /// Handles a tap on the draw pile. With cards left, it draws up to num onto the waste. When the
    /// pile is empty, it recycles the whole waste and applies the session's waste-to-hand score.
    /// When both are empty, it only refreshes state.
    /// </summary>
    public void requestDrawCards(int num) {
        // Fall back to the session's draw count
        if (num <= 0) {
            num = solGame.drawCards;
        }

        if (drawStack.numCards() <= 0) {
            if (wasteStack.numCards() > 0) {
                // The undo snapshot is taken before scoreWasteToHand, so undo restores the score
                // from before the recycle.
                undoTrackRedraw();
                solGame.scoreWasteToHand();
                timerView.setScore(solGame.score, animated: true);
                redrawWasteCards(true);
            }
        }
        else {
            // Draw 3 cards
            int cards = drawCards(num);
            // Stores the count actually drawn, not num, so undoDrawCards returns exactly those
            // cards.
            undoTrackDraw(cards);
        }

        // Any selection is dropped because the waste top has changed.
        selectCard();

        updateCardsMoved();
    }

    /// <summary>
    /// Moves cards one by one from the draw top onto the waste and returns how many moved; for
    /// example, 2 when num is 3 but only 2 remain.
    /// </summary>
    private int drawCards(int num) {
        // Pull top 3 cards (or so) off draw stack and add to waste stack
        int cards = 0;
        for (int i=0; i < num; i++) {
            PlayingCard card = drawStack.topCard(true);
            if (card == null) break;

            wasteStack.addCard(card, true, false);
            cards++;
        }

        if (cards > 0) {
            audioModel.PlayRandomPitch(audioModel.draw3);
        }

        int pileSize = wasteStack.cards.Count;
        // Older waste cards still flying in from an earlier draw are snapped into place, so only
        // the new cards animate; with 7 waste cards and 3 new ones, indices 0 to 3 are finished.
        if (cards < pileSize) {
            for (int i=0; i < pileSize - cards; i++) {
                if (wasteStack.cards[i].state == PlayingCard.CardState.DroppingToStack) {
                    wasteStack.cards[i].finishDrop();
                }
            }
        }

        // Animation delays
        float delay = 0f;

        // Animate the new top deck to waste
        for (int i=pileSize - cards; i < pileSize; i++) {
            PlayingCard card = wasteStack.cards[i];

            // trigger face animation and move to waste stack position
            // Pickup from wherever left it to make sure axis aligns correctly
            card.pickup(inPlayPanel.transform);
            card.dropAndFlip(wasteStack, delay, endFaceUp: true);
            card.allowRaycasts(true);

            // Add next card delay
            delay += drawCardDelay;
        }

        // Shuffle last card to front to ensure proper axis alignment
        for (int j=pileSize - 1; j >= pileSize - cards; j--) {
            PlayingCard card = wasteStack.cards[j];
            card.mTransform.SetAsLastSibling();
        }

        // Input stays blocked for the summed stagger, 0.15 s in that example.
        inputDelay(delay);

        // Shift waste cards over left
        wasteStack.requestPositionUpdate();

        return cards;
    }

    /// <summary>
    /// Reverses drawCards by popping num cards off the waste top back onto the draw pile face down,
    /// clearing any selection on them, with the same stagger.
    /// </summary>
    private void undoDrawCards(int num) {
        // Pull top cards back off waste stack and return them to draw stack
        int cards = 0;
        for (int i=0; i < num; i++) {
            PlayingCard card = wasteStack.topCard(true);
            if (card == null) break;

            if (card.selected) { card.clearSelected(); }
            drawStack.addCard(card, false, false);
            cards++;
        }

        if (cards > 0) {
            audioModel.PlayRandomPitch(audioModel.draw3Undo);
        }

        // Animation delays
        float delay = 0f;

        // Animate the new bottom deck to draw
        int deckSize = drawStack.cards.Count;
        // The returned cards are the last entries of the draw stack.
        for (int i=deckSize - cards; i < deckSize; i++) {
            PlayingCard card = drawStack.cards[i];

            card.pickup(inPlayPanel.transform);
            card.dropAndFlip(drawStack, delay, false, false, false, true);

            // Add next card delay
            delay += drawCardDelay;
        }

        inputDelay(delay);

        wasteStack.updateCards();
    }

    /// <summary>
    /// Pops every waste card onto the draw pile, so the pile order is reversed relative to the
    /// waste; animated cards drop face down with a dropCardDelay stagger, while the others simply
    /// drop.
    /// </summary>
    public void redrawWasteCards(bool animated = false) {
        audioModel.Play(audioModel.redrawWaste);

        int numCards = 0;

        PlayingCard card;
        bool allCardsWaste = false;
        while (!allCardsWaste) {
            card = wasteStack.topCard(true);
            if (card == null) {
                allCardsWaste = true;
                break;
            }

            drawStack.addCard(card, true, false);
            card.allowRaycasts(false);

            // Since the draw order is reverse of the flip order
            numCards++;
        }

        int totalCards = drawStack.cards.Count;
        // startCard marks where the recycled cards begin; with 4 cards already in the draw stack
        // and 10 recycled, they occupy indices 4 to 13.
        int startCard = totalCards - numCards;
        if (!animated) {
            for (int i=startCard; i < totalCards; i++) {
                card = drawStack.cards[i];
                card.pickup(inPlayPanel.transform);
                card.drop(drawStack);
            }
        }
        else {
            float delay = 0f;
            float incDelay = (animated) ? dropCardDelay: 0f;
            for (int i=startCard; i < totalCards; i++) {
                card = drawStack.cards[i];
                card.pickup(inPlayPanel.transform);
                card.dropAndFlip(drawStack, delay, false, false, false, true);

                delay += incDelay;
            }
        }
    }

    /// <summary>
    /// Reverses a recycle by popping every draw card back onto the waste face up. A recycle only
    /// runs on an empty draw pile, and any later action replaces the undo record, so the pile holds
    /// exactly the recycled cards, which return in their earlier order.
    /// </summary>
    private void undoRedraw() {
        audioModel.Play(audioModel.redrawWaste);

        PlayingCard card;
        bool allCardsDraw = false;
        while (!allCardsDraw) {
            card = drawStack.topCard(true);
            if (card == null) {
                allCardsDraw = true;
                break;
            }

            card.showFace(false, false);
            wasteStack.addCard(card, false, false);
            card.pickup(inPlayPanel.transform);
            card.drop(wasteStack);
            card.allowRaycasts(true);
        }
    }

    /// <summary>
    /// Empties a stack onto the draw pile, turning each card face down, moveable and
    /// raycast-enabled, with the draw stack as its origin.
    /// </summary>
    private void resetStackCards(CardStack stack) {
        bool stackReset = false;
        while (!stackReset) {
            PlayingCard card = stack.topCard(true);
            if (card == null) {
                stackReset = true;
                break;
            }
                card.setMoveable(true);
                card.setOrigin(drawStack);
                card.hideFace(false, false);
            card.allowRaycasts(true);

            drawStack.addCard(card, true, false);

            card.pickup(inPlayPanel.transform);
            card.drop(drawStack);
        }
    }

    // Reset all cards back to the draw pile
    public void resetAllCards() {
        // Clears the selection before any card leaves its stack.
        selectCard();
        foreach (CardStack stack in tableStacks) {
            resetStackCards(stack);
        }
        foreach (CardStack stack in foundationStacks) {
            resetStackCards(stack);
        }
        resetStackCards(doneStack);
        resetStackCards(wasteStack);
        // With every card back on the draw pile, sortToDeck arranges it against the deck.
        drawStack.sortToDeck(deck);
    }

#endregion

#region Card Size

    /// <summary>
    /// Sizes cards from the controller's rect width: stackWidthPct of it is split into
    /// fitCardStackCount card widths, and height follows from VisibleCards.DefaultAspect. For
    /// example, a width of 1000 at 95% gives stackW 950, cardW about 135.7 and remW 50.
    /// </summary>
    private void computeCardSize() {
        RectTransform t = (RectTransform) this.transform;
        var root = t.rect;

        // Standard (portrait) card layout
        float w = Screen.width;
        float h = Screen.height;

        // Find the biggest stack height to size all cards by
        RectTransform gr = (RectTransform) tableStackGrids[0].transform;
        Rect gridRect = gr.rect;

        // w and h are the caps taken from the first table grid, both scaled by stackWidthPct.
        h = Mathf.Clamp01(stackWidthPct / 100f) * gridRect.height;
        w = Mathf.Clamp01(stackWidthPct / 100f) * gridRect.width;

        // Card w/h. 150/218 (Lock constant ratio)
        float cardAR = VisibleCards.DefaultAspect;

        // Calculate spacing for <fitCardStackCount> over standard (portrat) card layout width
        float stackW = Mathf.Clamp01(stackWidthPct / 100f) * root.width;
        float remW = root.width - stackW;

        // Calculate card size from width (7 cards) to 1AR
        cardW = stackW / fitCardStackCount;
        cardH = cardW / cardAR;

        // Ensure we are never larger than the usable grid w or h
        if (cardW > w) {
            cardW = w;
            cardH = cardW / cardAR;
            stackW = cardW * fitCardStackCount;
        }

        if (cardH > h) {
            cardH = h;
            cardW = cardH * cardAR;
            stackW = cardW * fitCardStackCount;
        }

        // Apply new size to grids
        Vector2 newSize = new Vector2(cardW, cardH);
        // The leftover width is shared among fitCardStackCount + 1 gaps, 50 / 8 = 6.25 in the
        // example, with a fixed vertical spacing of 5.
        Vector2 newSpace = new Vector2(remW / (fitCardStackCount + 1f), 5f);

        foreach (GridLayoutGroup grid in tableStackGrids) {
            grid.cellSize = newSize;
            grid.spacing = newSpace;
        }

        drawStackGridV.cellSize = newSize;
        drawStackGridV.spacing = newSpace;

        // Set all stack grid rect bounds
        Rect containerRect = Extensions.worldRect(tableStackGrids[0].transform);
        foreach (CardStack child in tableStacks) {
            child.updateCardSize(newSize, containerRect);
        }
        foreach (CardStack child in foundationStacks) {
            child.updateCardSize(newSize, containerRect);
        }

        drawStack.updateCardSize(newSize);
        wasteStack.updateCardSize(newSize);
        doneStack.updateCardSize(newSize, containerRect);

        // The drag and undo stacks become centred rects exactly one card in size.
        RectTransform dst = (RectTransform) dragStack.mTransform;
        dst.offsetMax = newSize * 0.5f;
        dst.offsetMin = -dst.offsetMax;

        RectTransform ust = (RectTransform) undoStack.mTransform;
        ust.offsetMax = newSize * 0.5f;
        ust.offsetMin = -ust.offsetMax;
    }

#endregion

#region Card Interactions

    // Card dragging logic
    private void prepareView() {
        // Prepare new deck
        prepareDeck();

        // The help view starts hidden, and the score reads 0 until a deal resets it.
        if (helpView != null)
            helpView.gameObject.SetActive(false);

        timerView.setScore(0);

        // The round time here comes from the session defaults; Start may replace it from match
        // rules.
        setRoundTime(solGame.roundTime);
        timerReset();
    }

    public bool dragAllowed() {
        return true;
    }

    public bool isDraggingCard() {
        bool hasCard = dragStack.numCards() > 0;
        return hasCard;
    }

    /// <summary>
    /// The card under the finger is the first entry of dragStack; null when nothing is being
    /// dragged.
    /// </summary>
    public PlayingCard getDragCard() {
        if (dragStack.numCards() > 0) return dragStack.cards[0];

        return null;
    }

    public Transform pickupStack(CardStack stack) {
        return inPlayPanel.transform;
    }

    public Transform dropStack(CardStack stack) {
        audioModel.PlayRandomPitch(audioModel.dropStack);
        return inPlayPanel.transform;
    }

    /// <summary>
    /// Starts a drag. forced skips the input and moveable checks, which solveCardToFoundation
    /// relies on while input is paused after completion.
    /// </summary>
    public bool pickupCard(PlayingCard card, bool forced = false) {
        if (forced == false) {
            if (isInputActive() == false || card.moveable == false) return false;
        }

        firstInput = true;

        // Drop current card so there's no overlap
        if (dragStack.numCards() > 0) {
            PlayingCard currentCard = dragStack.cards[0];
            Debug.Log("Dropping drag stack to pickup a new one");
            dropCard(currentCard, true);
        }

        // Prevent tapping to work on non-top cards
        if (!card.parentStack.isTop(card)) return false;

        // Trigger pickup event logic
        audioModel.PlayRandomPitch(audioModel.pickupCard);

        // Pickup the card
        if (card.mTransform.parent != dragStack.mTransform) {
            // Replace drag stack offsets
            dragStack.copyStackOffsets(card.parentStack);
            // The drag stack takes the card's stack offsets and its x and y with z 0, so the card
            // stays in place when it is reparented.
            dragStack.mTransform.position = new Vector3(card.mTransform.position.x, card.mTransform.position.y, 0f);
        }

        // split hands the card over to dragStack, and childStack links the card to the stack it
        // now travels in.
        card.parentStack.split(card, dragStack);
        card.childStack = dragStack;

        foreach (PlayingCard cardObj in dragStack.cards) {
            cardObj.pickup(dragStack.mTransform);
        }

        dragStack.requestReorder();
        dragStack.updateCards(0, false);

        // Turns on per-frame target highlighting in Update until the drop.
        showHighlight = true;

        return true;
    }

    public void dragCard(PlayingCard card) {
        // Control border lighting state
        card.drag();
    }

    // Find the stack that overlaps the given card the most
    CardStack bestHoverStack(PlayingCard card, bool checkFoundation = false, bool allowAdjacentDrop = false) {
        // When the card travels in a child stack, that stack's rect is used for overlap instead of
        // the card's own.
        Rect cardRect = Extensions.worldRect(card.mTransform);
        if (card.childStack != null) {
            cardRect = card.childStack.worldRect();
        }

        // A bestDist of -1 means no candidate yet; among overlapping candidates, the one whose
        // centre is nearest by squared distance wins.
        float bestDist = -1;
        CardStack bestStack = null;

        int index = 0;
        // Walks the 28 table stacks as seven rows; index has already moved past the current stack
        // when the covering stacks are looked up.
        for (int row=0; row < 7; row++) {
            for (int col=0; col <= row; col++) {
                CardStack stack = tableStacks[index++];
                if (stack == card.parentStack) {
                    continue;
                }

                PlayingCard onTopCard = stack.topCard();

                // Skip empty stacks
                if (onTopCard == null) {
                    continue;
                }

                // Valid card?
                int paired = (int) onTopCard.model.val + (int) card.model.val;
                // Only a top card whose value plus the dragged card's value is 13 is a target; for
                // example, 5 and 8.
                if (paired != 13) {
                    continue;
                }

                // Verify card allow moveable
                if (onTopCard.moveable == false) {
                    // A covered target is still allowed when the only thing covering it is the
                    // dragged card: the card comes from one of the two covering stacks and the
                    // other is empty. For example, stack 1 is covered by stacks 3 and 4, so
                    // dragging from 3 with 4 empty qualifies.
                    bool moveableHover = false;

                    // Maybe the cards are adjacent
                    if (allowAdjacentDrop && row < 6) {
                        CardStack nextLeft = tableStacks[index + row];
                        CardStack nextRight = tableStacks[index + row + 1];
                        PlayingCard topRL = nextLeft.topCard();
                        PlayingCard topRR = nextRight.topCard();
                        if ((nextLeft == card.parentStack && topRR == null) ||
                            (nextRight == card.parentStack && topRL == null)) {
                            moveableHover = true;
                        }
                    }

                    // Not a valid target
                    if (!moveableHover) continue;
                }

                // Check bounds hit
                Rect pileRect = stack.worldRect();
                float overlap = Tools.RectOverlap(cardRect, pileRect);
                // A negative overlap from Tools.RectOverlap means the rects do not meet.
                if (overlap < 0) {
                    continue;
                }

                float newDist = (cardRect.center - pileRect.center).sqrMagnitude;

                if (bestDist < 0 || bestDist > newDist) {
                    bestDist = newDist;
                    bestStack = stack;
                }
            }
        }

        // Foundations qualify when they accept the card outright or when their moveable top card
        // pairs with it; they compete on the same distance as the table stacks.
        if (checkFoundation) {
            foreach (CardStack foundation in foundationStacks) {
                if (foundation == card.parentStack) {
                    continue;
                }

                PlayingCard onTopCard = foundation.topCard();
                if (!foundation.canAdd(card) &&
                    (onTopCard == null || !onTopCard.moveable || !canPairCards(card, onTopCard))) {
                    continue;
                }

                Rect stackRect = foundation.worldRect();
                float overlap = Tools.RectOverlap(cardRect, stackRect);
                if (overlap >= 0) {
                    float newDist = (cardRect.center - stackRect.center).sqrMagnitude;
                    if (bestDist < 0 || bestDist > newDist) {
                        bestDist = newDist;
                        bestStack = foundation;
                    }
                }
            }
        }

        return bestStack;
    }

    /// <summary>
    /// Null on either side never pairs; otherwise the integer values must sum to 13.
    /// </summary>
    private bool canPairCards(PlayingCard c1, PlayingCard c2) {
        if (c1 == null || c2 == null) return false;

        int paired = (int) c1.model.val + (int) c2.model.val;
        return paired == 13;
    }

    // Attempt to pair 2 card to clear the column
    // Capture the first two cards from the drawStack to use undo
    // Add them to the undo for easy undo(dragStack);
    private void pairCards(PlayingCard c1, PlayingCard c2, bool collide = false) {
        dragStack.addCard(c2, true, true); // Fake card pickup to clear return animations

        // Tracking runs first because it reads each card's parentStack before the throw methods
        // remove the cards from their stacks.
        undoTrackMoveCardDone(c1, c2);
        // There are three throw styles. Tapped pairs collide head on; a free c2, or no c2, is
        // thrown straight away; a covered c2 is cleared while c1 bounces off an open foundation.
        if (collide) {
            moveCardsDoneCollide(c1, c2);
        }
        else if (c2 == null || c2.moveable) {
            // clearStack is indexed by the running cleared count, so each clear plays the next
            // clip; undoMoveCardsDone steps the count back.
            audioModel.Play(audioModel.clearStack[solGame.clearedStacks++]);
            audioModel.PlayRandomPitch(audioModel.throwCard);
            AudioModel.TriggerImpact(AudioModel.Impact.Light);

            moveCardsDone(c1, c2);
        }
        else {
            moveCardsDoneAdjacent(c1, c2);
        }

        dragStack.removeAll();

        c1.childStack = null;

        // Score the pair of cards
        solGame.scorePair(c1, c2);
        timerView.setScore(solGame.score, animated: true, atPos: c1.mTransform.position);
    }

    /// <summary>
    /// True when any foundation stack would accept the card; callers use it to allow the
    /// covered-card target rule.
    /// </summary>
    private bool foundationStackOpen(PlayingCard card) {
        foreach (CardStack stack in foundationStacks) {
            if (stack.canAdd(card)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ends a drag in one of three ways: pair with the best target's top card, hop onto a target
    /// that accepts the card, or return everything to the parent stack. onlyToParent skips the
    /// target search, as pickupCard does for a leftover drag.
    /// </summary>
    public void dropCard(PlayingCard card, bool onlyToParent = false) {
        // Attempt to check for a pair drop
        CardStack hoverStack = null;

        if (!onlyToParent) {
            bool featureCard = foundationStackOpen(card);
            hoverStack = bestHoverStack(card, true, featureCard);
        }

        if (hoverStack != null && hoverStack != card.parentStack) {
            // topCard(true) pops, so the target card leaves its stack before pairing.
            PlayingCard hoverCard = hoverStack.topCard(true);
            if (canPairCards(card, hoverCard)) {
                dragStack.addCard(hoverCard, true, true); // Fake card add
                pairCards(card, hoverCard);
            }
            else {
                // Allow card to hop to another stack if space is available
                if (hoverStack.canAdd(card)) {
                    // Tracked before moveStack, so undo records the original parent and the new
                    // stack.
                    undoTrackMoveStack(dragStack, card.parentStack, hoverStack);
                    moveStack(dragStack, card.parentStack, hoverStack);
                    if (dragStack.numCards() > 1) {
                        audioModel.Play(audioModel.placeStack);
                    }
                    else {
                        audioModel.Play(audioModel.placeCard);
                    }
                    dragStack.removeAll();
                    card.childStack = null;
                }
            }
        }
        else {
            // With no target, each card in dragStack drops back to the parent with dropCardDelay
            // between them.
            if (dragStack.numCards() > 1) {
                audioModel.Play(audioModel.dropStack);
            }
            else {
                audioModel.Play(audioModel.dropCard);
            }

            card.parentStack.addStack(dragStack);

            PlayingCard nextCard;
            float delay = 0f;
            // Unity's object-to-bool conversion ends the loop once topCard(true) has popped the
            // last card and returns null.
            while ((nextCard = dragStack.topCard(true))) {
                nextCard.drop(null, true, delay, inPlayPanel.transform);
                delay += dropCardDelay;
            }

            card.childStack = null;
        }

        // Every drop clears the tap selection and stops highlight tracking, then refreshes free
        // cards and the solver.
        selectCard();

        showHighlight = false;

        updateCardsMoved();
    }

    /// <summary>
    /// Passing null clears the selection. Passing a card highlights it and removes the highlight
    /// from the previous selection, unless it is the same card.
    /// </summary>
    private void selectCard(PlayingCard card = null) {
        if (selectedCard != null && selectedCard != card) {
            selectedCard.clearHighlight();
        }

        selectedCard = card;

        if (card != null) {
            card.selected = true;
            card.setHighlight();
            audioModel.PlayRandomPitch(audioModel.selectCard);
        }
    }

    /// <summary>
    /// A tap does one of three things: a face-down draw pile card draws, a free King on top clears
    /// alone, and other free cards select, pair with the selection or shake. Returns true only when
    /// a card was cleared.
    /// </summary>
    public bool tapCard(PlayingCard card) {
        if (isInputActive() == false) return false;

        firstInput = true;

        if (card.faceUp == false) {
            if (card.parentStack == drawStack && card.parentStack.numCards() > 0) {
                requestDrawCards(solGame.drawCards);
            }
        }
        else if (card.moveable) {
            // Remove card from table if show
            if (card.model.val == Card.Value.King && card.parentStack.isTop(card)) {
                // A King clears by itself: it is tracked as a cleared pair with no second card and
                // scored with scorePair(card, null).
                audioModel.Play(audioModel.clearStack[solGame.clearedStacks++]);
                audioModel.PlayRandomPitch(audioModel.throwCard);
                AudioModel.TriggerImpact(AudioModel.Impact.Light);

                card.pickup(inPlayPanel.transform);

                undoTrackMoveCardDone(card, null);

                moveCardsDone(card, null);

                dragStack.removeAll();

                // Trigger undo for return animations
                card.childStack = null;

                solGame.scorePair(card, null);

                timerView.setScore(solGame.score, animated: true, atPos: card.mTransform.position);

                selectCard();

                updateCardsMoved();

                return true;
            }

            // Toggle highlight
            if (selectedCard == null && card.parentStack.isTop(card)) {
                // With nothing selected, a top card becomes the selection.
                selectCard(card);
            }
            else {
                // A second top card that sums to 13 with the selection is staged in dragStack with
                // it and thrown with the collide animation.
                if (canPairCards(card, selectedCard) && card.parentStack.isTop(card)) {
                    card.pickup(inPlayPanel.transform);
                    selectedCard.pickup(inPlayPanel.transform);

                    dragStack.addCard(card, true, true);
                    dragStack.addCard(selectedCard, true, true);

                    // Pair cards
                    pairCards(selectedCard, card, true);
                    updateCardsMoved();
                    return true;
                }
                else {
                    // A mismatch shakes the cards and drops the selection. Tapping the selected
                    // card again does the same, since twice a value is even and never 13, and a
                    // non-top tap with nothing selected shakes only that card.
                    audioModel.PlayRandomPitch(audioModel.shakeCard);
                    card.shake();
                    if (selectedCard != null) {
                        selectedCard.shake();
                        selectCard();
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the staged cards from one stack to another, dropping each with a stagger; a cardDelay
    /// of zero or less falls back to dropCardDelay.
    /// </summary>
    private void moveStack(CardStack moveStack, CardStack fromStack, CardStack toStack, float cardDelay = -1f) {
        // Save state
        fromStack.removeStack(moveStack);
        toStack.addStack(moveStack);

        float incDelayTime = (cardDelay > 0) ? cardDelay: dropCardDelay;
        float delayAnim = 0f;
        foreach (PlayingCard child in moveStack.cards) {
            child.drop(toStack, true, delayAnim, inPlayPanel.transform);
            delayAnim += incDelayTime;
        }
    }

    // Move <c1> and <c2> cards off to ground off screen to simulate clearing the cards from the table
    // Used when the other card is <moveable>
    private void moveCardsDone(PlayingCard c1, PlayingCard c2, float cardDelay = -1f) {
        // Bundle up defaults
        float delayTime = (cardDelay > 0) ? cardDelay: throwCardDelay;
        // c1 is thrown at once and c2 one step later; a selected card is deselected before it
        // leaves.
        float delayAnim = 0f;

        AudioModel.TriggerImpact(AudioModel.Impact.Light);

        if (c1 != null) {
            if (c1 == selectedCard) {
                selectCard();
            }

            // Each card leaves its stack for doneStack before its throw animation starts.
            c1.parentStack.removeCard(c1);
            doneStack.addCard(c1, true, true);
            c1.dropThrow(doneStack, true, delayAnim, inPlayPanel.transform, false, 1f);

            delayAnim += delayTime;
        }

        if (c2 != null) {
            if (c2 == selectedCard) {
                selectCard();
            }

            c2.parentStack.removeCard(c2);
            doneStack.addCard(c2, true, true);
            c2.dropThrow(doneStack, true, delayAnim, inPlayPanel.transform, false, 1f);

            delayAnim += delayTime;
        }
    }

    // Move <c1> and <c2> collide head on and return to their stacks
    private void moveCardsDoneCollide(PlayingCard c1, PlayingCard c2) {
        // Collide
        if (c1 == null || c2 == null) {
            // Without both cards there is nothing to collide, so it falls back to a plain throw.
            moveCardsDone(c1, c2);
        }
        else {
            if (c1 == selectedCard) {
                selectCard();
            }
            if (c2 == selectedCard) {
                selectCard();
            }

            c1.setMoveable(true);
            c2.setMoveable(true);

            audioModel.PlayRandomPitch(audioModel.moveCollideReturn);

            c1.parentStack.removeCard(c1);
            doneStack.addCard(c1, true, true);
            // c1 bounces into c2; c1's throw, the clear sound and the count step happen in the
            // callback, and c2 is thrown after the delay bounceToCard returns.
            float delayToFirstReturn = c1.bounceToCard(c2, delegate {
                c1.dropThrow(doneStack, true, 0, inPlayPanel.transform, false, 1f);
                audioModel.Play(audioModel.clearStack[solGame.clearedStacks++]);
                AudioModel.TriggerImpact(AudioModel.Impact.Light);
            });
            c2.parentStack.removeCard(c2);
            doneStack.addCard(c2, true, true);
            c2.dropThrow(doneStack, true, delayToFirstReturn, inPlayPanel.transform, false, 1f);

            // c1 is moved to the end of the sibling list so it draws above c2 during the bounce.
            c1.mTransform.SetAsLastSibling();
        }
    }

    // Move c1 to a Foundation stack, then to a c2 if c2 can receive
    private void moveCardsDoneAdjacent(PlayingCard c1, PlayingCard c2) {
        // Reached when c2 is locked: c1 bounces off the first foundation that accepts it and c2 is
        // thrown after the returned delay; with no accepting foundation, both are thrown directly.
        CardStack foundationStack = null;
        float delayToReturn = 0f;
        foreach (CardStack stack in foundationStacks) {
            if (stack.canAdd(c1)) {
                foundationStack = stack;
                break;
            }
        }

        if (foundationStack == null) {
            moveCardsDone(c1, c2);
        }
        else {
            // Move foundation first
            if (c1 != null) {
                if (c1 == selectedCard) {
                    selectCard();
                }

                c1.parentStack.removeCard(c1);
                doneStack.addCard(c1, true, true);

                audioModel.PlayRandomPitch(audioModel.moveCollideStart);

                // The first callback throws c1 and steps the cleared count; the arrival callback
                // plays the return sound.
                delayToReturn = c1.bounceOffStack(foundationStack, delegate {
                    audioModel.Play(audioModel.clearStack[solGame.clearedStacks++]);
                    c1.dropThrow(doneStack, true, 0, inPlayPanel.transform, false, 1f);
                    AudioModel.TriggerImpact(AudioModel.Impact.Light);
                }, delegate { // On arrive
                    audioModel.PlayRandomPitch(audioModel.moveCollideReturn);
                    AudioModel.TriggerImpact(AudioModel.Impact.Light);
                });
            }

            // Move second card
            if (c2 != null) {
                if (c2 == selectedCard) {
                    selectCard();
                }

                c2.parentStack.removeCard(c2);
                doneStack.addCard(c2, true, true);
                c2.dropThrow(doneStack, true, delayToReturn, inPlayPanel.transform, false, 1f);
            }

            if (c1 != null) {
                c1.mTransform.SetAsLastSibling();
            }
        }
    }

    // move back 2 cards from undo to 2 stacks
    private void undoMoveCardsDone(CardStack undoStack, CardStack stack1, CardStack stack2) {
        audioModel.PlayRandomPitch(audioModel.moveCard);
        // Steps back the cleared count used to pick the clear sound.
        solGame.clearedStacks--;

        // Clears the selected flag on whatever tops stack1 before the returned card covers it.
        PlayingCard deselectCard = stack1.topCard();
        if (deselectCard != null) {
            deselectCard.clearSelected();
        }

        PlayingCard returnCard = null;
        // undoStack holds c1 at index 0 and c2, if any, at index 1, so a lone King returns only to
        // stack1.
        int returnCards = undoStack.numCards();
        if (returnCards > 0 && stack1 != null) {
            returnCard = undoStack.cards[0];
            stack1.addCard(returnCard, true, true);

            returnCard.pickup(inPlayPanel.transform);
            returnCard.drop(stack1, true);
        }
        if (returnCards > 1 && stack2 != null) {
            PlayingCard card = undoStack.cards[1];
            stack2.addCard(card, true, true);

            card.pickup(inPlayPanel.transform);
            card.drop(stack2, true, throwCardDelay);
        }

        // Fix z-sorting if change in card stack order is necessary
        if (stack1 != null && stack2 != null) {
            if (stack1.mTransform.position.y > stack2.mTransform.position.y) {
                returnCard.mTransform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Reverses moveStack with the cards saved in undoStack, dropping them back to fromStack with
    /// the drop stagger.
    /// </summary>
    private void undoMoveStack(CardStack moveStack, CardStack fromStack, CardStack toStack) {
        audioModel.PlayRandomPitch(audioModel.moveStack);

        PlayingCard deselectCard = fromStack.topCard();
        if (deselectCard != null) {
            deselectCard.clearSelected();
        }

        // Save state
        toStack.removeStack(moveStack);
        fromStack.addStack(moveStack);

        float incDelayTime = dropCardDelay;
        float delayAnim = 0f;
        foreach (PlayingCard child in moveStack.cards) {
            child.pickup(inPlayPanel.transform);
            child.drop(fromStack, true, delayAnim);
            delayAnim += incDelayTime;
        }

        fromStack.updateCards();
    }

    /// <summary>
    /// Each tracker overwrites the previous record, so only the latest action can be undone.
    /// </summary>
    private void undoTrackDraw(int cards) {
        lastAction = UndoAction.DrawCards;
        undoBtn.interactable = true;
        undoScore = solGame.score;
        undoDrawCardCount = cards;
    }

    private void undoTrackRedraw() {
        lastAction = UndoAction.RedrawWaste;
        undoBtn.interactable = true;
        undoScore = solGame.score;
    }

    // Track last move for fast undoes (also move to a special stack)
    private void undoTrackMoveCardDone(PlayingCard c1, PlayingCard c2) {
        // Records which stacks the cards came from; for a King alone, only undoMoveFrom changes.
        lastAction = UndoAction.MoveCardDone;
        undoBtn.interactable = true;
        undoScore = solGame.score;
        undoStack.cards.Clear();
        if (c1 != null) {
            undoStack.addCard(c1);
            undoMoveFrom = c1.parentStack;
        }
        if (c2 != null) {
            undoStack.addCard(c2);
            undoMoveTo = c2.parentStack;
        }
    }

    // Track last move for fast undoes
    private void undoTrackMoveStack(CardStack moveStack, CardStack fromStack, CardStack toStack) {
        lastAction = UndoAction.MoveStack;
        undoBtn.interactable = true;
        undoScore = solGame.score;
        undoStack.cards.Clear();
        foreach (PlayingCard card in moveStack.cards) {
            undoStack.addCard(card);
        }
        undoMoveFrom = fromStack;
        undoMoveTo = toStack;
    }

    /// <summary>
    /// Records a single-card move as a MoveStack action, so undoMoveStack reverses it.
    /// </summary>
    private void undoTrackMoveCard(PlayingCard moveCard, CardStack fromStack, CardStack toStack) {
        lastAction = UndoAction.MoveStack;
        undoScore = solGame.score;
        undoBtn.interactable = true;
        undoStack.cards.Clear();
        undoStack.addCard(moveCard);
        undoMoveFrom = fromStack;
        undoMoveTo = toStack;
    }

    private void undoTrackClear() {
        lastAction = UndoAction.None;
        undoBtn.interactable = false;
    }

    /// <summary>
    /// Each case restores the tracked score first and then reverses the cards; afterwards the
    /// record is cleared and the button disabled in every case.
    /// </summary>
    public void undoLastAction() {
        if (isInputActive() == false) return;

        switch (lastAction) {
        case UndoAction.DrawCards:
            solGame.undoScore(undoScore);
            undoDrawCards(undoDrawCardCount);
        break;
        case UndoAction.RedrawWaste:
            solGame.undoScore(undoScore);
            // A recycle is also reversed on the session through solGame.undoRedraw, alongside the
            // card move.
            solGame.undoRedraw();
            undoRedraw();
        break;
        case UndoAction.MoveStack:
            solGame.undoScore(undoScore);
            undoMoveStack(undoStack, undoMoveFrom, undoMoveTo);
        break;
        case UndoAction.MoveCardDone:
            solGame.undoScore(undoScore);
            undoMoveCardsDone(undoStack, undoMoveFrom, undoMoveTo);
        break;
        default:
        break;
        }

        updateCardsMoved();
        selectCard();

        timerView.setScore(solGame.score, animated: true);

        lastAction = UndoAction.None;
        undoBtn.interactable = false;
    }

    // Instructions for first time play through
    public void hideHelp(bool animated) {
        if (helpView == null) return;

        helpView.hideInstructions();
    }

    /// <summary>
    /// Fades the foundation, table and waste cards, but not the draw pile, through their
    /// CanvasGroup over 0.1 s, and blocks input for 0.2 s.
    /// </summary>
    private void toggleActiveCards(bool visible) {
        inputDelay(0.2f);

        float alphaEnd = (visible) ? 1f: 0f;
        // The start alpha is the opposite of the end, so hiding runs from 1 to 0 and showing from
        // 0 to 1.
        float alphaStart = 1f - alphaEnd;

        StartCoroutine(Anims.interp(0.1f, 0f, Anims.Modes.EaseIn, delegate(float pct) {
                float newAlpha = Mathf.Lerp(alphaStart, alphaEnd, pct);

                // Foundation stacks
                foreach (CardStack stack in foundationStacks) {
                    foreach (PlayingCard card in stack.cards) {
                        CanvasGroup cg = card.gameObject.GetComponent<CanvasGroup>();
                        if (cg != null) {
                            cg.alpha = newAlpha;
                        }
                    }
                }

                // Table stacks
                foreach (CardStack stack in tableStacks) {
                    foreach (PlayingCard card in stack.cards) {
                        CanvasGroup cg = card.gameObject.GetComponent<CanvasGroup>();
                        if (cg != null) {
                            cg.alpha = newAlpha;
                        }
                    }
                }

                // Waste stack
                foreach (PlayingCard card in wasteStack.cards) {
                    CanvasGroup cg = card.gameObject.GetComponent<CanvasGroup>();
                    if (cg != null) {
                        cg.alpha = newAlpha;
                    }
                }
            }));
    }

    public void viewHelp(bool forced = false) {
        // forced bypasses the input check, so Start can open the help before input has started.
        if (helpView == null || (!isInputActive() && !forced)) return;

        inputPause();
        timerPause();

        // Hide game stacks until ready for them
        if (cardsDealt) {
            toggleActiveCards(false);
        }

        LoadingScreenView.Hide();

        // Counts how often the instructions were opened; getGameParameters opens them
        // automatically only while the count is 0.
        int instructionsSeen = PlayerPrefs.GetInt("FTUE_seen_pyramid", 0);
        PlayerPrefs.SetInt("FTUE_seen_pyramid", instructionsSeen + 1);

        showInstructions = false;

        helpView.showInstructions(this);
    }

    /// <summary>
    /// Closing the help either deals the first round, when nothing has been dealt yet, or fades the
    /// cards back in and restarts input and the timer.
    /// </summary>
    public void instructionsDone() {
        // On instructions close, we re-enable game stacks
        if (!cardsDealt) {
            resetAllCards();
            StartCoroutine(delayedDeal(0f));
        }
        else {
            if (cardsDealt) {
                toggleActiveCards(true);
            }

            inputStart();
            timerStart();
        }
    }

#endregion

#region Game Play

    public void goBack() {

        TransitionView.LoadScene(false, AppModel.HomeScene);
    }

    /// <summary>
    /// Runs after every move; updateSelectedCard reads the moveable flags set first.
    /// </summary>
    private void updateCardsMoved() {
        // Assign everyone that can be moved
        updateCardsMoveable();

        // Validate if we have a solution yet
        updateSolver();

        updateSelectedCard();
    }

    /// <summary>
    /// Drops a selection that has become locked or face down, for example a card covered again by
    /// an undo.
    /// </summary>
    private void updateSelectedCard() {
        if (selectedCard != null) {
            if (selectedCard.moveable == false || selectedCard.faceUp == false) {
                selectCard();
            }
        }
    }

    /// <summary>
    /// The whole draw pile and each foundation top are set free. A table top card is free in the
    /// last row, or when both stacks covering it are empty; stack 0, for example, frees only when
    /// stacks 1 and 2 are empty.
    /// </summary>
    private void updateCardsMoveable() {
        // All drawn cards are moveable
        foreach (PlayingCard card in drawStack.cards) {
            card.setMoveable(true, true);
        }

        // All top foundation cards are moveable
        foreach (CardStack stack in foundationStacks) {
            PlayingCard card = stack.topCard();
            if (card != null) {
                card.setMoveable(true);
            }
        }

        // Last row are also safe
        int index = 0;
        for (int row=0; row < 7; row++) {
            for (int col=0; col <= row; col++) {
                CardStack stack = tableStacks[index];
                index++;

                PlayingCard card = stack.topCard();
                if (card != null) {
                    // Row 6 is the bottom row, so nothing covers it.
                    if (row == 6) {
                        card.setMoveable(true);
                    }
                    else {
                        CardStack nextLeft = tableStacks[index + row];
                        CardStack nextRight = tableStacks[index + row + 1];
                        if (nextLeft.topCard() != null || nextRight.topCard() != null) {
                            card.setMoveable(false);
                        }
                        else {
                            card.setMoveable(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts empty table stacks into solvedCards for scoring.
    /// </summary>
    private void updateSolvedCards() {
        int size = 0;
        foreach (CardStack stack in tableStacks) {
            if (stack.numCards() <= 0) {
                size++;
            }
        }
        solGame.solvedCards = size;
    }

    private void updateSolver() {
        // On completion, guarded by gameDone so it happens once, this scores the finish, freezes
        // input and clock, clears undo and starts clearing the remaining cards.
        if (solver.checkGameComplete() && !gameDone) {
            gameDone = true;
            updateSolvedCards();
            solGame.scoreGameDone();

            timerView.setScore(solGame.score, animated: true, atPos: tableStacks[0].mTransform.position);
            inputPause();
            timerPause();

            timerView.spawnGameComplete();

            undoTrackClear();
            StartCoroutine(solveToFoundation());
        }
    }

    // Confirm end game
    public void requestEndGame() {
        // Opens the confirmation only when input is live, pausing input and the clock until cancel
        // or confirm.
        if (isInputActive() == false) return;

        inputPause();
        timerPause();

        // Show confirmation window
        audioModel.Play(audioModel.endgameShow);
        endGameDialog.gameObject.SetActive(true);
        endGameDialog.show(true);
    }

    // Confirm end game
    public void cancelEndGame() {
        inputStart();
        timerStart();

        audioModel.Play(audioModel.endgameHide);

        endGameDialog.hide(true);
    }

    // Confirm end game, and tally score
    public void confirmEndGame(int reasonCode) {
        if (endGameDialog.gameObject.activeSelf) {
            endGameDialog.hide(true);
        }

        inputPause();
        timerPause();

        // gameDone makes repeat calls only pause, so this path shows the summary once.
        if (!gameDone) {
            gameDone = true;
            showGameSummary(reasonCode);
        }
    }

    /// <summary>
    /// Updates the all-time and daily best from the rounded score and returns the all-time best;
    /// the daily best is also left in topScoreToday. For example, 1234.6 rounds to 1235; if the
    /// stored day or year differs from today, the daily best restarts at 0 and 1235 is saved with
    /// the new date.
    /// </summary>
    int recordHiScore() {
        // High score record
        int hiScore  = PlayerPrefs.GetInt("HIGHSCORE_pyramid",  0);

        int finalScore = Mathf.RoundToInt(solGame.score);
        if (hiScore < finalScore) {
            hiScore = finalScore;

            PlayerPrefs.SetInt("HIGHSCORE_pyramid", finalScore);
        }

        // High score for the day
        DateTime date = DateTime.Now;
        int oldDay    = PlayerPrefs.GetInt("PYRAMID_TopScoreTodayDay",  -1);
        int oldYear   = PlayerPrefs.GetInt("PYRAMID_TopScoreTodayYear", -1);
        if (date.DayOfYear != oldDay || date.Year != oldYear) {
            topScoreToday = 0;
        }
        else {
            topScoreToday = PlayerPrefs.GetInt("PYRAMID_TopScoreToday");
        }

        if (topScoreToday < finalScore) {
            topScoreToday = finalScore;

            PlayerPrefs.SetInt("PYRAMID_TopScoreToday", topScoreToday);

            PlayerPrefs.SetInt("PYRAMID_TopScoreTodayDay",  date.DayOfYear);
            PlayerPrefs.SetInt("PYRAMID_TopScoreTodayYear", date.Year);
        }

        return hiScore;
    }

    /// <summary>
    /// Adds the remaining-time bonus, maps reasonCode to a sound and a summary reason (0 timeout, 1
    /// no moves, 2 manual, 3 complete, anything else unknown), shows the summary and reports
    /// analytics.
    /// </summary>
    private void showGameSummary(int reasonCode) {
        // Update score
        updateSolvedCards();
        solGame.scoreBonusTime(timeNow, timeMax);
        timerView.setScore(solGame.score, animated: true, atPos: timerView.getTimerPosition());

        // Game is officially done
        gameDone = true;

        // Play summary sound
        ScoreSummaryView.EndGameReason endReason;
        switch (reasonCode) {
        case 0:
            audioModel.Play(audioModel.gameDoneTimeout);
            endReason = ScoreSummaryView.EndGameReason.Timeout;
        break;
        case 1:
            audioModel.Play(audioModel.gameDoneNoMoves);
            endReason = ScoreSummaryView.EndGameReason.NoMoves;
        break;
        case 2:
            audioModel.Play(audioModel.gameDoneManual);
            endReason = ScoreSummaryView.EndGameReason.Manual;
        break;
        case 3:
            audioModel.Play(audioModel.gameDoneComplete);
            endReason = ScoreSummaryView.EndGameReason.Complete;
        break;
        default:
            audioModel.Play(audioModel.gameDoneManual);
            endReason = ScoreSummaryView.EndGameReason.Unknown;
        break;
        }

        audioModel.PauseMusic(true);

        // Show game score
        scoreSummaryView.gameObject.SetActive(true);
        // Arguments are evaluated left to right, so recordHiScore runs before topScoreToday is
        // read and the summary gets the updated daily best.
        scoreSummaryView.show(this, endReason,
            Mathf.RoundToInt(solGame.score),
            Mathf.RoundToInt(solGame.scoreFromTime),
            Mathf.RoundToInt(solGame.scoreFromCards),
            recordHiScore(), topScoreToday);

        bool isCash = false;

        float fee = 0f;

        // The entry fee comes from the last match info, cash or points depending on IsCash,
        // multiplied by 100 and truncated; for example, 1.5 becomes 150. With no match info it
        // stays 0.
        if (TetherSkillzDelegateCommon.lastMatchInfo != null)
        {
            // Get Match Type
            if (TetherSkillzDelegateCommon.lastMatchInfo.IsCash.HasValue)
            {
                isCash = TetherSkillzDelegateCommon.lastMatchInfo.IsCash.Value;
            }

            if (isCash)
            {
                // Cash fee
                if (TetherSkillzDelegateCommon.lastMatchInfo.EntryCash.HasValue)
                {
                    fee = 100f * TetherSkillzDelegateCommon.lastMatchInfo.EntryCash.Value;
                }

            }
            else
            {
                // Point fee
                if (TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints.HasValue)
                {
                    fee = 100f * TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints.Value;
                }
            }

        }

        Analytics.track("game Done", "score", Mathf.RoundToInt(solGame.score), "isCash", isCash, "entryFee", ((int)fee).ToString());
    }

    // Draws from all piles into the foundation stack to solve the game
    private void solveCardToFoundation(PlayingCard card) {
        // Throws one leftover card to doneStack and adds scoreCardRemain; pickupCard is forced
        // because input is paused and the card may be locked.
        audioModel.Play(audioModel.clearStack[solGame.clearedStacks++]);
        audioModel.PlayRandomPitch(audioModel.throwCard);
        AudioModel.TriggerImpact(AudioModel.Impact.Light);

        pickupCard(card, true);
        drawStack.removeCard(card);
        doneStack.addCard(card, true, true);
        card.dropThrow(doneStack, true, 0, inPlayPanel.transform, false, 1f);

        dragStack.removeAll();

        // Trigger undo for return animations
        card.childStack = null;

        // Score the remaining card
        solGame.scoreCardRemain();
        timerView.setScore(solGame.score, animated: true, atPos: card.mTransform.position);
    }

    /// <summary>
    /// Clears the draw pile, then the waste, then each active foundation, one card per
    /// solveCardDelay, then waits half a second and shows the Complete summary.
    /// </summary>
    IEnumerator solveToFoundation() {
        float delayStep = solveCardDelay;

        PlayingCard pc = null;
        // topCard(true) pops, so each loop ends when its stack is empty.
        while (pc = drawStack.topCard(true)) {
            solveCardToFoundation(pc);
            yield return new WaitForSeconds(delayStep);
        }

        while (pc = wasteStack.topCard(true)) {
            solveCardToFoundation(pc);
            yield return new WaitForSeconds(delayStep);
        }

        foreach (CardStack stack in foundationStacks) {
            if (!stack.gameObject.activeInHierarchy) continue;

            while (pc = stack.topCard(true)) {
                solveCardToFoundation(pc);
                yield return new WaitForSeconds(delayStep);
            }
        }

        // Show game summary again
        yield return new WaitForSeconds(0.5f);

        showGameSummary(3);
    }

    // Keep a reference to this session
    public void saveGame() {

        // Stopping coroutines halts a pending deal or solve before the session is stored in both
        // static slots.
        StopAllCoroutines();

        // Stop audio
        audioModel.StopMusic(false);

        GameSession.ActiveGame = PyramidGameSession.ActiveGame = solGame;

        // In a match, the score is reported behind a blocker; otherwise the home scene loads.
        if (MultiplayerModel.IsMatchInProgress()) {
            TransitionView.ShowBlocker(transitionColor, delegate {
                MultiplayerModel.ReportScore(Mathf.RoundToInt(solGame.score));
            });
        }
        else {
            TransitionView.LoadScene(true, AppModel.HomeScene, Colors.black());
        }
    }

    public void startNewGame() {
        // Stopping coroutines first halts any deal or solve in progress before the cards are
        // gathered and redealt.
        StopAllCoroutines();
        shuffleAndDeal();
    }

#endregion

#region Parameters
    private void getGameParameters() {
        // In a match, each rule missing from the match rules comes back as -1 before reaching
        // addSolitaireParams, and the three pair scores are passed in waste, mixed, table order.
        if (MultiplayerModel.IsMatchInProgress()) {
            var parameters = MultiplayerModel.GetMatchRules();

            if (parameters != null) {
                // Configuration
                int   drawCards       = Tools.getInt  ("DrawCards",       parameters, -1);
                float roundTime       = Tools.getFloat("RoundTime",       parameters, -1);
                float scoreGameDone   = Tools.getFloat("ScoreGameDone",   parameters, -1);
                float scorePairTable  = Tools.getFloat("ScorePairTable",  parameters, -1);
                float scorePairMixed  = Tools.getFloat("ScorePairMixed",  parameters, -1);
                float scorePairWaste  = Tools.getFloat("ScorePairWaste",  parameters, -1);
                float scoreTimeRemain = Tools.getFloat("ScoreTimeRemain", parameters, -1);
                float scoreCardsRemain= Tools.getFloat("ScoreCardsRemain",parameters, -1);
                float scoreWasteToHand= Tools.getFloat("ScoreWasteToHand",parameters, -1);
                int   freeRedraws     = Tools.getInt  ("FreeRedraws",     parameters, -1);

                // Apply settings
                solGame.addSolitaireParams(drawCards, roundTime, scoreGameDone, scorePairWaste, scorePairMixed, scorePairTable, scoreTimeRemain, scoreCardsRemain, scoreWasteToHand, freeRedraws);
            }
        }

        // Update timer for newstting
        setRoundTime(solGame.roundTime);

        int instructionsSeen = PlayerPrefs.GetInt("FTUE_seen_pyramid", 0);
        // The instructions open automatically only when they have never been opened.
        showInstructions = (instructionsSeen <= 0);
    }

#endregion

}
