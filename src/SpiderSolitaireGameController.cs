/*
 * Runs a timed Spider Solitaire round in Unity: it builds and shuffles a deck, deals it into table
 * and draw stacks, and handles dragging, tapping, drawing, a single-level undo, scoring and the
 * end-of-game summary. Awake and Start prepare the shared session, solver and card sizes. The deal
 * then runs as a coroutine that only enables input and the timer once it finishes. Every player
 * move ends in updateCardsMoved, which recolours movable runs and asks the solver whether a
 * 13-card run is complete, whether the game is won, or whether the rest can be auto-solved. Input
 * and timer pausing from the inherited base class guard each entry point, so dialogs, the help
 * view and the animations block play while they are up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpiderSolitaireGameController : TimedGameController, ICardGameDelegate, IInstructionViewDelegate, IGameControllerDelegate {
  /// <summary>
  /// Set in Awake so other scripts can reach the live controller.
  /// </summary>
  public static SpiderSolitaireGameController instance = null;
  public InstructionsView helpView;
  public ScoreSummaryView scoreSummaryView;
  public AlertDialog endGameDialog;
  public AlertDialog pauseGameDialog;
  public SpiderSolitaireGameSession solGame = null;
  private SpiderSolitaireSolver solver;
  public SpiderGameTimerView spiderTimerView;

  public SolitaireAudioModel audioModel;
  public AudioPanel audioPanel;

  /// <summary>
  /// Single-level undo record: what the last undoable action was, the score before it, the cards
  /// moved (copied into undoStack), their source and destination, and whether the source's new top
  /// card was flipped as a result.
  /// </summary>
  UndoAction lastAction = UndoAction.None;
  float undoScore;
  public CardStack undoStack;
  CardStack undoMoveFrom;
  CardStack undoMoveTo;
  bool undoMoveFlippedCard;
  public Button undoBtn;
  public Button drawBtn;
  public Button endBtn;

  /// <summary>
  /// Only MoveStack is ever recorded or handled by undoLastAction; the other values are never
  /// assigned.
  /// </summary>
  private enum UndoAction {
    None,
    MoveStack,
    RedrawWaste,
    DrawCards,
  }

  Vector2 touchPos;

  /// <summary>
  /// Animation stagger timings in seconds, added per card so multi-card moves cascade instead of
  /// landing together.
  /// </summary>
  public float drawCardDelay = 0.05f; // wait time between each card dealt
  public float dropCardDelay = 0.025f; // wait time between each card dropped
  public float solveCardDelay = 0.1f; // wait time between each card dropped when solving
  public float throwCardDelay = 0.1f; // wait time between each card dropped when solving

  /// <summary>
  /// Layout fractions are percentages, clamped to 0..1 after dividing by 100, so values above 100
  /// act as 100.
  /// </summary>
  public float stackWidthPct   = 95f; // percent of screen width to use
  public float stackHeightPct  = 95f; // percent of screen height to use
  public float stackWidthPctWide   = 95f; // percent of screen width to use
  public float stackHeightPctWide  = 22f; // percent of screen height to use
  public float fitCardStackCount = 8f; // number of cards to show across at the same time

  public float gameEndDelay = 2f; // number of seconds to wait after time out before showin end game dialog

  public Anims.Modes cardFlipMode = Anims.Modes.EaseInOut;
  public float cardFlipSpeed = 0.25f;

  public bool layoutTall = true;
  public bool showInstructions = true; // if true, instructions will be displayed on start, else instructions will start hidden

  // in play panel
  public GameObject inPlayPanel;
  public float cardW = 0;  // computed width for cards
  public float cardH = 0;  // computed height for cards

  // grid layout objects
  public GridLayoutGroup tableStackGrid;
  public GridLayoutGroup drawStackGridH;
  public GridLayoutGroup drawStackGridV;

  public CardDeck deck;
  public CardStack dealStack;
  public CardStack doneStack;
  public CardStack dragStack;
  public CardStack[] drawStacks;
  public CardStack[] tableStacks;

  public GameObject drawStackVSpacer;
  public RectTransform scorePanel;
  public RectTransform scorePanelTall;
  public RectTransform scorePanelWide;

  public Image drawStackGlow;
  public Text drawStackCost;
  public Text drawStackCostLabel;
  public Text drawsRemainLabel;
  public Text drawsRemainValue;

  /// <summary>
  /// cardsDealt is set at the start of delayedDeal and decides whether the help view should fade
  /// cards out and back in or trigger the first deal.
  /// </summary>
  public bool cardsDealt;
  public bool gameDone;
  public Color transitionColor = Colors.green();

  int topScoreToday;
  /// <summary>
  /// Stays false from each deal until the first pickup or tap; Update uses it to keep granting
  /// extra time.
  /// </summary>
  bool firstInput;

  /// <summary>
  /// Runs before Start: reuses an existing session across scene loads and only creates one when
  /// none exists. The solver is given the same stack arrays the controller mutates, so its checks
  /// always see the live layout.
  /// </summary>
  void Awake () {
    instance = this;

    Input.multiTouchEnabled = false;

    // make sure no ads are showing
    Ads.Instance.reset();

    // The session is static, so its score and parameters survive between scenes; setDefaultParams
    // resets the parameters before match rules are layered on in Start.
    if (SpiderSolitaireGameSession.ActiveGame == null) {
      SpiderSolitaireGameSession.ActiveGame = new SpiderSolitaireGameSession();
    }
    solGame = SpiderSolitaireGameSession.ActiveGame;
    solGame.setDefaultParams();

    AudioModel.loadSettings();
    audioPanel.init(null, true);

    solver = new SpiderSolitaireSolver();
    solver.setupStacks(tableStacks, drawStacks);

    Analytics.track("game Start", "mode", "spider");

    prepareView();
  }

  // Use this for initialization
  void Start ()
  {
    // Order matters: match rules must be read before sizing and spawning, and cards must exist
    // before either the help view or the deal runs.
    timerView.warmup();
    getGameParameters();

    computeCardSize();
    spawnCards();

    undoTrackClear();

    gameDone = false;

    // When instructions are shown, the deal is postponed until instructionsDone; otherwise input
    // is paused so nothing can be touched during the one-second wait before the deal.
    if (showInstructions) {
      viewHelp (true);
    } else {
      hideHelp (false);

      inputPause();
      StartCoroutine(delayedDeal(1f));
    }
  }

  // Update is called once per frame
  void Update () {

    // Written every frame until the first input, so the inherited timer keeps receiving a buffer
    // of twice the frame time while the player has not acted yet.
    if (!firstInput) {
      // give the player extra time until their first input
      timeBuffer = Time.deltaTime * 2f;

    }

    // update timeline w/time passing
    if (timeFlowing) {
      updateTimer();
    }

    // Debug.Break pauses play only in the Unity editor.
    if (Input.GetKeyDown ("space")) {
      Debug.Break();
    }

  }

  /// <summary>
  /// Passes default arguments to each draw and table stack so their cards re-lay out; the done
  /// stack is not included.
  /// </summary>
  void updateCardStacks () {
    foreach (CardStack stack in drawStacks) {
      stack.updateCards(0, false, null, false);
    }
    foreach (CardStack stack in tableStacks) {
      stack.updateCards(0, false, null, false);
    }
  }

  void rescaleCardStack (CardStack stack) {
    Vector2 scale = new Vector2(cardW, cardH);
    foreach (PlayingCard card in stack.cards) {
      card.scaleToSize(scale);
    }
  }

  void rescaleAllCards () {
    foreach (CardStack stack in drawStacks) {
      rescaleCardStack (stack);
    }
    foreach (CardStack stack in tableStacks) {
      rescaleCardStack (stack);
    }
  }

  /// <summary>
  /// Called by the base timer when time runs out: shows the times-up effect and, after gameEndDelay
  /// seconds, ends the game with reason code 0 (time out).
  /// </summary>
  protected override void timeout () {
    timerView.spawnTimesUp();
    StartCoroutine(Anims.delay(gameEndDelay, () => {
      confirmEndGame(0);
    }));
  }

  /// <summary>
  /// Ignored once the game is over or while an ad covers the screen. In Skillz builds the pause
  /// dialog is opened only if neither the score summary nor the help view is already showing.
  /// </summary>
  protected override void appPaused () {
    if (gameDone || Ads.Instance.adVisible) {
      return;
    }

    base.appPaused ();
    audioModel.PauseMusic ();

    if (AppModel.SkillzEnabled) {
      if (!scoreSummaryView.gameObject.activeInHierarchy && !helpView.gameObject.activeInHierarchy ) {
        pauseGameDialog.gameObject.SetActive (true);
        pauseGameDialog.show(false);
      }
    }
  }

  /// <summary>
  /// If the help view is open, nothing resumes, because instructionsDone restarts input and timer
  /// when it closes.
  /// </summary>
  protected override void appResumed () {

    if (helpView.gameObject.activeInHierarchy) {
      return;
    }

    // Clearing these flags stops the base class from restarting time and input, so in Skillz
    // builds play continues only through the pause dialog's unpauseGame.
    if (AppModel.SkillzEnabled) {
      // for better control of game UX, we do not unpause on app resume for skillz builds
      timeResumeOnForeground = false;
      inputResumeOnForeground = false;
    }

    base.appResumed ();
    audioModel.ResumeMusic ();
  }

  /// <summary>
  /// Ignored when input is already paused, which keeps a second pause request from stacking over a
  /// dialog or animation.
  /// </summary>
  public void pauseGame () {
    if (!isInputActive()) {
      return;
    }
    inputPause();
    timerPause ();
    audioModel.PauseMusic ();

    pauseGameDialog.gameObject.SetActive (true);
    pauseGameDialog.show(true);
	}

  /// <summary>
  /// Also dismisses the end-game dialog if it was open under the pause dialog, so resuming never
  /// leaves it blocking play.
  /// </summary>
  public void unpauseGame () {
    inputStart();
    timerStart ();
    audioModel.ResumeMusic ();

    if (endGameDialog.gameObject.activeInHierarchy) {
      endGameDialog.hide(false);
    }
    pauseGameDialog.hide(true);
  }

  // performs the operations necessary to prepare the play area and start a new game
  IEnumerator delayedDeal(float time) {
    firstInput = false;

    audioModel.PlayMusic(audioModel.music, true, true);

    // show cards after the delay
    cardsDealt = true;
    if (time > 0) {
      yield return new WaitForSeconds(time);
    }

    undoTrackClear();

    gameDone = false;

    timerReset();

    // Score, stack counter, undo and timer are all reset here rather than in shuffleAndDeal, so
    // every deal path, including the first, starts from zero.
    solGame.resetScore();
    spiderTimerView.setScore (solGame.score, false, string.Empty);
    spiderTimerView.setStacks(0, false, Vector3.zero);

    // Input and the timer start only after the whole deal animation has yielded through, so the
    // player cannot touch cards mid-deal.
    yield return dealFromDrawStack();
    updateDrawsRemaining ();

    inputStart();
    timerStart ();
  }

  /// <summary>
  /// Builds the deck by adding the Spades suit six times, so every card is a spade, then shuffles
  /// it.
  /// </summary>
  public void prepareDeck () {
    // make sure there is a deck to work with
    if (deck == null) {
      deck = new CardDeck ();
    }
    if (deck != null) {
      for (int i = 0; i < 6; i++) {
        deck.addSuit (Card.Suit.Spades);
      }
      deck.shuffle (0);
    }
  }

  /// <summary>
  /// Returns null when there is no card or when VisibleCards supplies no object carrying a
  /// PlayingCard; spawnCards treats that null as the end of the deck.
  /// </summary>
  PlayingCard dealCard (Card card) {
    if (card == null) {
      return null;
    }
    Vector2 scale = new Vector2(cardW, cardH);
    GameObject cardObj = VisibleCards.instance.getCard(this, card);
    if (cardObj != null) {
      PlayingCard playCard = cardObj.GetComponent<PlayingCard>();
      if (playCard != null) {
        // Reparenting to the play panel before scaling means the card is sized in the same space
        // as the stacks.
        playCard.mTransform.SetParent (inPlayPanel.transform);
        playCard.setBaseSize();
        playCard.scaleToSize (scale);
        return playCard;
      }
    }
    return null;
  }

  /// <summary>
  /// The deck is shuffled before resetAllCards, whose final sortToDeck then arranges the gathered
  /// cards in the newly shuffled order before delayedDeal runs.
  /// </summary>
  public void shuffleAndDeal() {
    deck.shuffle (0, -1);

    resetAllCards ();
    StartCoroutine(delayedDeal(0f));
  }

  /// <summary>
  /// Deals the deck until it or dealCard returns null, placing every card face down on dealStack
  /// without animation.
  /// </summary>
  public void spawnCards () {
    bool done = false;
    do {
      Card card = deck.deal();
      PlayingCard pc = dealCard(card);
      if (pc == null) {
        done = true;
        continue;
      }
      pc.hideFace (false);

      dealStack.addCard (pc);
      pc.pickup(inPlayPanel.transform);
      pc.drop (dealStack, false);

    } while (! done);

  }

  /// <summary>
  /// Deals from dealStack in four phases: three face-down rounds across every table stack, one more
  /// face-down card to each of the first six table stacks, one face-up card per table stack, then
  /// everything left face down onto drawStacks[0]. Each card waits drawCardDelay, so the deal plays
  /// as a sequence.
  /// </summary>
  public IEnumerator dealFromDrawStack () {
    audioModel.Play (audioModel.deckDealt);
    for (int i = 0; i < dealStack.cards.Count; i++) {
      dealStack.cards[i].setMoveable (true, false);
    }

    // move 1 card to each table stack (same as a draw)
    WaitForSeconds drawWait = new WaitForSeconds (drawCardDelay);
    for (int i = 0; i < 3; i++) {
      foreach (CardStack stack in tableStacks) {
        PlayingCard pc = dealStack.topCard(true);
        if (pc != null) {
          pc.hideFace (false);
          stack.addCard(pc, true);
          pc.pickup(inPlayPanel.transform);
          pc.drop(stack);
          yield return drawWait;
        }
      }

    }

    // Indexes tableStacks 0..5 directly, so at least six table stacks must exist.
    for (int stackIndex = 0; stackIndex < 6; stackIndex ++) {
      PlayingCard pc = dealStack.topCard(true);
      if (pc != null) {
        pc.hideFace (false);
        tableStacks[stackIndex].addCard(pc, true);
        pc.pickup(inPlayPanel.transform);
        pc.drop(tableStacks[stackIndex]);
        yield return drawWait;
      }
    }

    // reveal the card at the top of each stack
    for (int stackIndex = 0; stackIndex < tableStacks.Length; stackIndex ++) {
      PlayingCard pc = dealStack.topCard(true);
      if (pc != null) {
        pc.showFace(true, true, true);
        tableStacks[stackIndex].addCard(pc, true);
        pc.pickup(inPlayPanel.transform);
        pc.drop(tableStacks[stackIndex]);
        yield return drawWait;
      }
    }

    // move the remaining cards to the draw pile
    PlayingCard pc2;
    // Loops until topCard reports dealStack empty; the remaining cards form the pile that
    // drawCards later pulls from.
    while ((pc2 = dealStack.topCard (true)) != null) {
      pc2.hideFace (false);
      drawStacks[0].addCard(pc2, true, true);
      pc2.pickup(inPlayPanel.transform);
      pc2.drop(drawStacks[0]);
      yield return drawWait;
    }

    // Runs the movability and solver checks once the deal is done, so the first colouring reflects
    // the dealt layout.
    updateCardsMoved ();
  }

  /// <summary>
  /// A draw cannot be undone, so the undo record is cleared after it.
  /// </summary>
  public void requestDrawStack (int stack) {
    if (! isInputActive()) {
      return;
    }

    drawCards (stack);
    undoTrackClear();
    updateCardsMoved ();
  }

  /// <summary>
  /// Takes one card from the chosen draw stack onto each table stack in order and stops early if
  /// the draw stack runs out. Each card's drop-and-flip starts drawCardDelay later than the
  /// previous one, and input is blocked for the total stagger. Returns how many cards were drawn;
  /// an out-of-range index draws nothing but still refreshes the remaining-draws label.
  /// </summary>
  private int drawCards (int stackIndex) {
    int drawn = 0;
    if (stackIndex >= 0 && drawStacks.Length > stackIndex) {
      CardStack drawStack = drawStacks [stackIndex];

      float cardDelay = 0f;
      foreach (CardStack stack in tableStacks) {
        PlayingCard pc = drawStack.topCard(true);
        if (pc == null) {
          break;
        }
        AudioModel.TriggerImpact (AudioModel.Impact.Light);
        stack.addCard(pc, true);
        pc.pickup(inPlayPanel.transform);
        pc.dropAndFlip (stack, cardDelay, true);
        cardDelay += drawCardDelay;

        // show face up if it's the top card of the stack
        stack.updateCards(0, true);
        drawn ++;
      }

      inputDelay (cardDelay);

      if (drawn > 0) {
        audioModel.Play(audioModel.draw3);
      }
    }

    updateDrawsRemaining ();
    return drawn;
  }

  /// <summary>
  /// Shows how many full draws remain from the first draw pile: for example 50 cards over 10 table
  /// stacks displays 5, and a result of zero or less clears both labels.
  /// </summary>
  void updateDrawsRemaining () {
    if (drawsRemainValue != null) {
      int cards = drawStacks[0].numCards ();
      int stacks = tableStacks.Length;
      int draws = Mathf.CeilToInt (cards / stacks);
      if (draws <= 0) {
        drawsRemainLabel.text = string.Empty;
        drawsRemainValue.text = string.Empty;
      } else {
        drawsRemainLabel.text = "Draws\nRemain";
        drawsRemainValue.text = draws.ToString();
      }
    }
  }

  /// <summary>
  /// Moves every card of the stack onto dealStack face down, top first, until the stack reports
  /// empty.
  /// </summary>
  void resetStackCards (CardStack stack) {
    bool done = false;
    do {
      PlayingCard pc = stack.topCard(true);
      if (pc == null) {
        done = true;
        continue;
      }
      pc.hideFace (false);

      dealStack.addCard (pc);
      pc.pickup(inPlayPanel.transform);
      pc.drop (dealStack, false);

    } while (! done);

  }

  /// <summary>
  /// Gathers the table, draw and done stacks back into dealStack before a redeal.
  /// </summary>
  public void resetAllCards () {
    foreach (CardStack stack in tableStacks) {
      resetStackCards (stack);
    }
    foreach (CardStack stack in drawStacks) {
      resetStackCards (stack);
    }

    resetStackCards (doneStack);

    // reset cards to playing deck so they combine in a predictable order
    dealStack.sortToDeck (deck);
  }

  /// <summary>
  /// Sizes cards so fitCardStackCount cards fit across the chosen share of the panel width, then
  /// shrinks them to fit the grid area while keeping the card aspect ratio. Example: a 1000-wide
  /// panel at 95 gives cardsAreaW 950, so 8 stacks make cardW 118.75 and cardH 118.75 divided by
  /// the aspect. The unused 50 units become horizontal spacing of 50 / 9, about 5.56, between the 9
  /// gaps around 8 cells.
  /// </summary>
  void computeCardSize () {

    // get panel sizes
    RectTransform panelRect = (RectTransform)transform;
    Rect panelSize = panelRect.rect;

    float areaW;
    float areaH;

    if (layoutTall) {
      RectTransform rt1 = (RectTransform)tableStackGrid.transform;
      Rect gridSize = rt1.rect;

      areaH = (Mathf.Clamp01(stackWidthPct / 100f) * gridSize.height);
      areaW = (Mathf.Clamp01(stackWidthPct / 100f) * gridSize.width);
    } else {
      RectTransform rt1 = (RectTransform)tableStackGrid.transform;
      Rect gridSize = rt1.rect;

      areaH = (Mathf.Clamp01(stackHeightPctWide / 100f) * gridSize.height);
      areaW = (Mathf.Clamp01(stackWidthPctWide / 100f) * gridSize.width);
    }

    float deckRatio = VisibleCards.DefaultAspect; // card width to height ratio

    // compute maximum size based on width
    float cardsAreaW = Mathf.Clamp01 (stackWidthPct / 100f) * panelSize.width;
    float cardsSpaceW = panelSize.width - cardsAreaW;

    cardW = (cardsAreaW / fitCardStackCount);
    cardH = (cardW / deckRatio);

    // Each constraint recomputes the other dimension from deckRatio, so the aspect is kept
    // whichever limit wins; the height check runs last and can shrink a width-limited card
    // further.
    if (cardW > areaW) {
      cardW = areaW;
      cardH = (cardW / deckRatio);

      cardsAreaW = cardW * fitCardStackCount;
    }

    // constrain size on height
    if (cardH > areaH) {
      cardH = areaH;
      cardW = (cardH * deckRatio);

      cardsAreaW = cardW * fitCardStackCount;
    }

    Vector2 cardSize = new Vector2(cardW, cardH);

    // Horizontal spacing comes from the width left over before clamping, so it is not shrunk when
    // the cards are.
    Vector2 stackSpacing = new Vector2(cardsSpaceW / ((float)fitCardStackCount + 1f), 5);

    tableStackGrid.cellSize = cardSize;
    drawStackGridH.cellSize = cardSize;
    drawStackGridV.cellSize = cardSize;
    tableStackGrid.spacing = stackSpacing;
    drawStackGridH.spacing = stackSpacing;
    drawStackGridV.spacing = stackSpacing;

    Rect bottomAncorRect = Extensions.worldRect(tableStackGrid.transform);

    // update cards in draw stack
    for (int i = 0; i < drawStacks.Length; i ++) {
      drawStacks[i].updateCardSize(cardSize);
    }
    // update cards in table stack
    for (int i = 0; i < tableStacks.Length; i ++) {
      tableStacks[i].updateCardSize(cardSize, bottomAncorRect);
    }
    dealStack.updateCardSize(cardSize, bottomAncorRect);
    doneStack.updateCardSize(cardSize, bottomAncorRect);

    // setup Drag stack rect size
    RectTransform dragRect = ((RectTransform)dragStack.mTransform);
    // Centres the drag and undo stack rects on their pivot and makes them exactly one card in
    // size.
    dragRect.offsetMax = cardSize * 0.5f;
    dragRect.offsetMin = -dragRect.offsetMax;

    RectTransform undoRect = ((RectTransform)undoStack.mTransform);
    undoRect.offsetMax = cardSize * 0.5f;
    undoRect.offsetMin = -undoRect.offsetMax;
  }

  /// <summary>
  /// Called from Awake, so the deck exists before Start spawns cards from it.
  /// </summary>
  void prepareView() {
    prepareDeck();

    // hide views
    if (helpView != null) {
      helpView.gameObject.SetActive (false);
    }

    spiderTimerView.setScore(0, false, string.Empty);
    spiderTimerView.setStacks(0, false, Vector3.zero);

    timerReset();
  }

  public bool dragAllowed() {
    return true;
  }

  /// <summary>
  /// A drag is in progress exactly when dragStack holds cards; getDragCard returns the card at
  /// index 0 of that stack.
  /// </summary>
  public bool isDraggingCard() {
    bool ret = dragStack.numCards () > 0;
    return ret;
  }

  public PlayingCard getDragCard () {
    if(dragStack.numCards () > 0) {
      return dragStack.cards[0];
    }
    return null;
  }

  /// <summary>
  /// Both callbacks hand back the play panel as the parent for moving cards; dropStack also plays
  /// the drop sound.
  /// </summary>
  public Transform pickupStack (CardStack stack) {
    return inPlayPanel.transform;
  }

  public Transform dropStack (CardStack stack) {
    audioModel.PlayRandomPitch(audioModel.dropStack);

    return inPlayPanel.transform;
  }

  /// <summary>
  /// Returns false while input is paused unless forced; the solver passes forced so it can move
  /// cards during its paused auto-solve. A drag still in progress is resolved through dropCard
  /// before the new pickup, so cards are never left in dragStack. For a card in a stack, split
  /// fills dragStack starting at the picked card and every card in it is reparented under
  /// dragStack.
  /// </summary>
  public bool pickupCard(PlayingCard card, bool forced = false) {
    if (! isInputActive() && ! forced) {
      return false;
    }
    firstInput = true;

    if (dragStack.numCards() > 0) {
      PlayingCard heldCard = dragStack.cards[0];
      Debug.Log ("Dropping drag stack to pickup a new one", card.gameObject);
      dropCard (heldCard, false);
    }

    audioModel.PlayRandomPitch (audioModel.pickupCard);

    if (card.parentStack != null) {
      // Offsets and position are copied only when the card is not already under dragStack, so
      // repeated pickups do not make the drag stack jump.
      if (card.mTransform.parent != dragStack.mTransform) {
        // copy offsets from parent
        dragStack.copyStackOffsets(card.parentStack);
        dragStack.mTransform.position = new Vector3(card.mTransform.position.x, card.mTransform.position.y, 0f);
      }
      card.parentStack.split(card, dragStack);
      card.childStack = dragStack;
      foreach (PlayingCard iCard in dragStack.cards) {
        iCard.pickup(dragStack.mTransform);
      }

      // raise stack above other stacks, but below dragStack
      dragStack.requestReorder(Depths.Dragging);

      dragStack.updateCards();
    } else {
      card.childStack = null;
      card.pickup(inPlayPanel.transform);
    }

    return true;
  }

  public void dragCard(PlayingCard card) {
    card.drag();

    if (dragStack.stackShadow != null) {
      dragStack.updateShadow ();
    }
  }

  /// <summary>
  /// Among table stacks that accept the card and whose overlap with the dragged rect is not
  /// negative, picks the one whose centre is nearest. The dragged rect is the whole child stack
  /// when one exists. bestOverlap holds a squared distance, with -1 meaning none found yet; returns
  /// null when no stack qualifies.
  /// </summary>
  CardStack bestDropStack (PlayingCard card) {
    Rect cardRect = card.mTransform.worldRect ();

    if (card.childStack != null) {
      cardRect = card.childStack.worldRect ();
    }

    CardStack bestStack = null;
    float bestOverlap = -1f;

    for (int i = 0; i < tableStacks.Length; i ++) {
      CardStack stack = tableStacks[i];

      if (! stack.canAdd(card)) {
        continue;
      }

      Rect stackRect = stack.worldRect ();

      float overlap = Tools.RectOverlap(cardRect, stackRect);
      if (overlap >= 0) {

        float distSqr = (cardRect.center - stackRect.center).sqrMagnitude;
        if (bestOverlap < 0 || bestOverlap > distSqr) {
          bestOverlap = distSqr;
          bestStack = stack;
        }
      }

    }

    return bestStack;
  }

  /// <summary>
  /// Either moves the dragged cards onto the best accepting table stack, recording undo, or sends
  /// them back to their own stack. onlyToParent skips the search and always returns them. A drop
  /// onto the source stack also counts as a return.
  /// </summary>
  public void dropCard(PlayingCard card, bool onlyToParent = false) {
    CardStack parentStack = card.parentStack;

    CardStack dropStack = null;

    if (!onlyToParent) {
      dropStack = bestDropStack (card);
    }

    // if dragged stack is over a pile, add it to the pile
    if (dropStack != null && dropStack != card.parentStack) {
      if (dragStack.numCards () > 1) {
        audioModel.Play(audioModel.placeStack);
        AudioModel.TriggerImpact (AudioModel.Impact.Medium);
      } else {
        audioModel.Play(audioModel.placeCard);
        AudioModel.TriggerImpact (AudioModel.Impact.Light);
      }

      // store undo state
      bool flipped = parentStack.willFlipAfter(card);

      undoTrackMoveStack (dragStack, parentStack, dropStack, flipped);

      moveStack (dragStack, parentStack, dropStack);
      // dragStack is emptied after the move so the next pickup starts clean; the cards now belong
      // to the destination.
      dragStack.removeAll();
      card.childStack = null;

      // flip over the new top card of the parent stack
      if (flipped) {
        flipTopOnStack(parentStack);
      }

    } else {

      if (dragStack.numCards() > 1) {
        audioModel.PlayRandomPitch(audioModel.dropStack);
      } else {
        audioModel.PlayRandomPitch(audioModel.dropCard);
      }

      // otherwise, return the stack to it's parent pile
      card.parentStack.addStack (dragStack);

      float cardDelay = 0f;
      foreach (PlayingCard iCard in dragStack.cards) {
        iCard.drop(null, true, cardDelay, inPlayPanel.transform);
        cardDelay += dropCardDelay;
      }

      dragStack.removeAll();
      card.childStack = null;
    }

    updateCardsMoved ();
  }

  void moveCard (PlayingCard card, CardStack fromStack, CardStack toStack, float delay = 0f) {
    fromStack.removeCard(card);
    toStack.addCard(card, false);
    card.drop (toStack, true, delay);
  }

  /// <summary>
  /// A positive cardDelay, as the auto-solver passes, spaces the cards by that delay and adds a
  /// sound and haptic per card. The default -1 uses dropCardDelay silently.
  /// </summary>
  void moveStack (CardStack moveStack, CardStack fromStack, CardStack toStack, float cardDelay = -1f) {
    fromStack.removeStack(moveStack);
    toStack.addStack(moveStack);

    float interval = cardDelay > 0 ? cardDelay : dropCardDelay;
    float delay = 0f;
    foreach (PlayingCard card in moveStack.cards) {

      if (cardDelay > 0f) {
        audioModel.PlayDelayed (audioModel.moveCard, delay);
        StartCoroutine (Anims.delay (delay, () => {
          AudioModel.TriggerImpact (AudioModel.Impact.Light);
        }));
      }
      card.drop(toStack, true, delay, inPlayPanel.transform);
      delay += interval;
    }
  }

  /// <summary>
  /// Sends a finished run to the done stack with delays that count down. With 13 cards at 0.1 s the
  /// first card in the list lands at 1.3 s and the last at 0.1 s, so the last card flies first.
  /// remain is passed with each sound, counting down from the card count.
  /// </summary>
  void moveStackDone (CardStack moveStack, CardStack fromStack, CardStack toStack, float cardDelay = -1f) {
    fromStack.removeStack(moveStack);
    toStack.addStack(moveStack);

    int remain = moveStack.numCards();

    float interval = cardDelay > 0f ? cardDelay : throwCardDelay;
    float delay = moveStack.numCards() * interval;
    foreach (PlayingCard card in moveStack.cards) {
      audioModel.PlayDelayed (audioModel.moveToFoundation, remain, delay);
      StartCoroutine (Anims.delay (delay, () => {
        AudioModel.TriggerImpact (AudioModel.Impact.Light);
      }));
      remain --;
      card.dropThrow(toStack, true, delay, inPlayPanel.transform, false, 1f);
      delay -= interval;
    }


  }

  /// <summary>
  /// Reverses a recorded move: if the move had flipped the source's top card, that flip is undone
  /// first, before the moved cards are placed back over it. The cards are then returned to
  /// fromStack with the usual drop stagger.
  /// </summary>
  void undoMoveStack (CardStack moveStack, CardStack fromStack, CardStack toStack, bool flipTop) {
    if (moveStack.numCards () > 1) {
      audioModel.Play(audioModel.moveStack);
      AudioModel.TriggerImpact (AudioModel.Impact.Medium);
    } else {
      audioModel.Play(audioModel.moveCard);
      AudioModel.TriggerImpact (AudioModel.Impact.Light);
    }

    if (flipTop) {
      fromStack.undoFlipTop();
    }

    toStack.removeStack(moveStack);
    fromStack.addStack(moveStack);

    float cardDelay = 0f;
    foreach (PlayingCard card in moveStack.cards) {
      card.pickup(inPlayPanel.transform);
      card.drop(fromStack, true, cardDelay);
      cardDelay += dropCardDelay;
    }

    fromStack.updateCards(0, true);
    updateCardsMoved ();
  }

  /// <summary>
  /// Scores a flip only when one actually happened and the stack is a table stack; the score popup
  /// appears at the flipped card.
  /// </summary>
  void flipTopOnStack (CardStack stack) {
    bool flip = stack.flipTop();
    if (flip) {
      audioModel.Play(audioModel.flipCard);
      AudioModel.TriggerImpact (AudioModel.Impact.Light);
    }

    if (flip && stack.type == CardStack.StackType.Table) {
      PlayingCard flippedCard = stack.topCard(false);
      if (flippedCard != null) {
        solGame.scoreCardTableFlip(flippedCard.model);
        spiderTimerView.setScore (solGame.score, true, flippedCard.mTransform.position);
      }
    }
  }

  /// <summary>
  /// Returns true only when a King is auto-moved. A face-down card in a non-empty draw pile
  /// triggers a draw instead. A face-down top card elsewhere is flipped, scored on table stacks and
  /// clears undo. A face-up top King that is not at the bottom of its stack, or sits on a waste
  /// stack, goes to the first empty table stack that accepts it. Any other face-up top card shakes.
  /// </summary>
  public bool tapCard(PlayingCard card) {
    if (! isInputActive()) {
      return false;
    }
    bool onTop = card.parentStack.isTop (card);

    firstInput = true;

    // if card is face down, flip it
    if (! card.faceUp) {
      // check if this card in the draw pile
      for (int i = 0; i < drawStacks.Length; i ++) {
        if (card.parentStack == drawStacks[i] && card.parentStack.numCards() > 0) {
          requestDrawStack (i);
          return false;
        }
      }

      // otherwise
      if (onTop) {
        audioModel.Play(audioModel.flipCard);
        AudioModel.TriggerImpact (AudioModel.Impact.Light);

        // flip card
        card.showFace(true, true, true);
        undoTrackClear();

        // score the flip on a table stack
        switch (card.parentStack.type) {
        case CardStack.StackType.Table:
          solGame.scoreCardTableFlip(card.model);
          spiderTimerView.setScore (solGame.score, true, card.mTransform.position);
          break;
        default:
          break;
        }

        updateCardsMoved ();
      }
    }
    else if (onTop) {
      // card is face up, check if it's a King and moveable to an empty stack

      if (card.model.val == Card.Value.King) {
        // A King already at the bottom of a non-waste stack is not moved, since moving it to an
        // empty column would change nothing.
        if (!card.parentStack.isBot(card) || card.parentStack.type == CardStack.StackType.Waste) {
          for (int i = 0; i < tableStacks.Length; i ++) {
            CardStack stack = tableStacks[i];

            if (stack.numCards () == 0 && stack.canAdd (card)) {
              CardStack fromStack = card.parentStack;
              bool flipped = fromStack.willFlipAfter(card);

              audioModel.Play (audioModel.moveCard);
              AudioModel.TriggerImpact (AudioModel.Impact.Light);
              card.pickup(inPlayPanel.transform);

              undoTrackMoveCard(card, fromStack, stack, flipped);
              moveCard(card, fromStack, stack);
              if (flipped) {
                flipTopOnStack (fromStack);
              }

              updateCardsMoved ();
              return true;

            }

          }
        }
      }

      // otherwise, shake the card to show they can't move
      audioModel.PlayRandomPitch(audioModel.shakeCard);
      card.shake();
    }
    return false;
  }

  /// <summary>
  /// Copies the moved cards into undoStack because dragStack is emptied right after the move.
  /// Stores the score before the move so undo can restore it.
  /// </summary>
  void undoTrackMoveStack (CardStack moveStack, CardStack fromStack, CardStack toStack, bool flippedCard) {
    lastAction = UndoAction.MoveStack;
    undoBtn.interactable = true;

    undoScore = solGame.score;

    undoStack.cards.Clear();
    foreach (PlayingCard card in moveStack.cards) {
      undoStack.addCard (card);
    }
    undoMoveFrom = fromStack;
    undoMoveTo = toStack;
    undoMoveFlippedCard = flippedCard;
  }

  /// <summary>
  /// Same record as undoTrackMoveStack for a single card moved without a drag, such as a tapped
  /// King.
  /// </summary>
  void undoTrackMoveCard (PlayingCard moveCard, CardStack fromStack, CardStack toStack, bool flippedCard) {
    lastAction = UndoAction.MoveStack;
    undoScore = solGame.score;
    undoBtn.interactable = true;

    undoStack.cards.Clear();
    undoStack.addCard (moveCard);
    undoMoveFrom = fromStack;
    undoMoveTo = toStack;
    undoMoveFlippedCard = flippedCard;
  }

  void undoTrackClear() {
    lastAction = UndoAction.None;
    undoBtn.interactable = false;
  }

  /// <summary>
  /// Only a recorded stack move can be undone; the score is restored through the session, passing
  /// whether a flip must also be reversed. The record is then cleared, so one step is the limit.
  /// </summary>
  public void undoLastAction () {
    if (! isInputActive()) {
      return;
    }

    switch (lastAction) {
    case UndoAction.MoveStack:
      solGame.undoScore(undoScore, undoMoveFlippedCard);
      undoMoveStack(undoStack, undoMoveFrom, undoMoveTo, undoMoveFlippedCard);
      break;
    }

    spiderTimerView.setScore (solGame.score, true, string.Empty);

    lastAction = UndoAction.None;
    undoBtn.interactable = false;
  }

  public void hideHelp (bool animated) {
    if (helpView == null) {
      return;
    }
    helpView.hideInstructions();
  }

  /// <summary>
  /// Fades the cards of the table and draw stacks over 0.1 s, touching only cards that carry a
  /// CanvasGroup, and blocks input for 0.2 s meanwhile.
  /// </summary>
  void toggleActiveCards (bool visible) {
    inputDelay(0.2f);

    float alphaEnd = visible ? 1f : 0f;
    float alphaStart = 1f - alphaEnd;

    StartCoroutine(Anims.interp(0.1f, 0f, Anims.Modes.EaseIn, (pct) => {
      float pct1 = Mathf.Lerp(alphaStart, alphaEnd, pct);

      foreach (CardStack stack in tableStacks) {
        foreach (PlayingCard iCard in stack.cards) {
          CanvasGroup cg = iCard.gameObject.GetComponent<CanvasGroup>();
          if (cg != null) {
            cg.alpha = pct1;
          }
        }
      }
      foreach (CardStack stack in drawStacks) {
        foreach (PlayingCard iCard in stack.cards) {
          CanvasGroup cg = iCard.gameObject.GetComponent<CanvasGroup>();
          if (cg != null) {
            cg.alpha = pct1;
          }
        }
      }
    }));
  }

  /// <summary>
  /// forced skips the input check, which Start needs because input has not started yet. Each
  /// opening increments the saved counter that getGameParameters reads, so instructions show
  /// automatically only until they have been seen once.
  /// </summary>
  public void viewHelp (bool forced = false) {
    if (helpView == null || (!isInputActive() && ! forced)) {
      return;
    }

    inputPause();
    timerPause();

    if (cardsDealt) {
      toggleActiveCards(false);
    }

    LoadingScreenView.Hide(true);
    int instCount = PlayerPrefs.GetInt ("FTUE_seen_spider", 0);
    PlayerPrefs.SetInt ("FTUE_seen_spider", instCount + 1);

    showInstructions = false;

    helpView.showInstructions(this);
  }

  // MARK: IInstructionViewDelegate
  public void instructionsDone () {
    if (! cardsDealt) {
      resetAllCards();
      StartCoroutine(delayedDeal(0f));
    } else {
      if (cardsDealt) {
        toggleActiveCards(true);
      }
      inputStart();
      timerStart ();
    }
  }
    
  public void goBack () {
    TransitionView.LoadScene(false, AppModel.HomeScene);
  }

  /// <summary>
  /// Takes the card 13 from the end of the list as the base of the completed run, picks it and
  /// everything after it up with a forced pickup and throws them to the done stack. The stack must
  /// hold at least 13 cards. Undo is cleared because this move is not reversible. Any revealed card
  /// is flipped and scored, and the remaining cards' movability is recomputed.
  /// </summary>
  void solveStack (CardStack stack) {
    inputDelay(1f);
    PlayingCard bottomCard = stack.cards[stack.numCards() - 13];
    pickupCard(bottomCard, true);

    bool flipped = stack.willFlipAfter(bottomCard);
    undoTrackClear ();

    moveStackDone (dragStack, stack, doneStack);
    dragStack.removeAll();
    bottomCard.childStack = null;

    // flip over the new top card of the parent stack
    if (flipped) {
      flipTopOnStack(stack);
    }

    if (stack.numCards () > 0) {
      udpateStackMoveable (stack);
    }

    solGame.scoreSolvedStack();

    spiderTimerView.setScore (solGame.score, true, stack.mTransform.position);
    spiderTimerView.setStacks(solGame.solvedStacks, true, stack.mTransform.position);
  }

  /// <summary>
  /// The colour update must run first so the solver sees current movability.
  /// </summary>
  void updateCardsMoved () {
    updateCardColors ();
    updateSolver (); // needs to know if game auto-solved to perform additional checks
  }

  /// <summary>
  /// Walks from the top card (last index) down. Each card stays movable while it has the suit of
  /// the top card and a value one higher than the card above it. Example, top to bottom 5, 6, 7, 3:
  /// the first three are movable. The 3 and everything beneath it are not, because once the
  /// sequence breaks every lower card stays locked.
  /// </summary>
  void udpateStackMoveable (CardStack stack) {

    // go from bottom to top, making all cards that are unsequenced by 1 unmoveable
    int numCards = stack.numCards();
    if (numCards <= 0) {
      return;
    }

    // first card (top one) is always moveable
    PlayingCard bottomCard = stack.cards[numCards - 1];
    bottomCard.setMoveable (true, false);

    bool noMoreMovable = false;
    Card.Suit prevSuit = bottomCard.model.suit;
    Card.Value prevVal = bottomCard.model.val;
    for (int i = numCards - 2; i >= 0; i --) {
      PlayingCard card = stack.cards[i];

      // check if card is sequenced one more than previous card
      if (! noMoreMovable) {
        if (card.model.suit != prevSuit || card.model.val != prevVal + 1) {
          noMoreMovable = true;
        }
      }
      card.setMoveable (! noMoreMovable, false);
      prevVal = card.model.val;
    }

  }

  void updateCardColors () {
    // check top of the draw table stack
    for (int i = 0; i < tableStacks.Length; i ++) {
      CardStack stack = tableStacks[i];
      udpateStackMoveable (stack);
    }
  }

  /// <summary>
  /// Repeatedly takes the table stack whose first-listed card has the lowest value. A King there is
  /// never chosen, since the search starts at King with a strict comparison. All of that stack is
  /// moved onto the first table stack whose top card is one value higher, waiting for the
  /// animation, and a completed run is solved. The loop ends when every table stack is empty or no
  /// lowest card is found; only then is the game scored and ended. If no target stack exists, it
  /// stops without ending the game.
  /// </summary>
  IEnumerator solveToFoundation () {
    undoTrackClear ();
    bool finished = false;
    do {
      finished = true;
      Card.Value minVal = Card.Value.King;
      PlayingCard minCard = null;
      CardStack minStack = null;

      for (int iStack = 0; iStack < tableStacks.Length; iStack ++) {
        if (tableStacks[iStack].numCards() > 0) {
          finished = false;
          PlayingCard topCard = tableStacks[iStack].cards[0];
          if (minVal > topCard.model.val) {
            minVal = topCard.model.val;
            minCard = topCard;
            minStack = tableStacks[iStack];
          }
        }
      }
      if (minStack != null) {
        CardStack targetStack = null;
        for (int iStack = 0; iStack < tableStacks.Length; iStack ++) {
          if (tableStacks[iStack].numCards() > 0) {
            PlayingCard topCard = tableStacks[iStack].topCard(false);
            if (topCard.model.val == minVal + 1) {
              targetStack = tableStacks[iStack];
              break;
            }
          }
        }
        if (targetStack != null) {
          int movingCards = minStack.numCards();
          pickupCard(minCard, true);
          moveStack (dragStack, minStack, targetStack, solveCardDelay);
          dragStack.removeAll();
          minCard.childStack = null;

          // Waits one solveCardDelay per moved card so the next move starts after this animation;
          // 14 throw delays cover a 13-card run being thrown.
          yield return new WaitForSeconds (solveCardDelay * movingCards);

          if (solver.isStackComplete (targetStack)) {
            solveStack (targetStack);
            yield return new WaitForSeconds (throwCardDelay * 14f);
          }
        } else {
          break; // no movable cards
        }
      } else {
        finished = true;
        break;
      }
    } while (! finished);

    if (finished) {
      // game done
      solGame.scoreGameDone();
      confirmEndGame (reasonCode: 3);
    }
  }
    
  /// <summary>
  /// Solves every complete run the solver reports, looping until it returns a negative index,
  /// because one move can complete more than one stack. A finished game after at least one solve
  /// ends with reason 3. Otherwise, if the solver says the rest can auto-solve, input and timer are
  /// paused and solveToFoundation takes over.
  /// </summary>
  void updateSolver (bool skipAutoSolve = false) {
    int stackIndex = -1;
    int solved = 0;

    do {
      stackIndex = solver.checkStackComplete ();
      if (stackIndex >= 0) {
        solved ++;
        CardStack stack = tableStacks[stackIndex];
        solveStack (stack);
      }
    } while (stackIndex >= 0);

    if (solved > 0 && solver.checkGameComplete()) {
      // all cards have been played to the foundation!
      solGame.scoreGameDone();

      inputPause();
      timerPause ();
      timerView.spawnGameComplete();
      confirmEndGame(3);
    } else if (solver.checkGameCanAutoSolve()) {
      inputPause();
      timerPause ();
      timerView.spawnGameComplete();

      StartCoroutine(solveToFoundation());
    }
  }

  /// <summary>
  /// Opens the end-game confirmation; cancelEndGame restarts input and the timer it pauses.
  /// </summary>
  public void requestEndGame () {
    if (! isInputActive()) {
      return;
    }

    inputPause();
    timerPause ();
    audioModel.Play (audioModel.endgameShow);

    endGameDialog.gameObject.SetActive(true);
    endGameDialog.show(true);
  }

  public void cancelEndGame() {
    inputStart();
    timerStart ();
    audioModel.Play (audioModel.endgameHide);

    endGameDialog.hide(true);
  }

  /// <summary>
  /// Returns the all-time high score after including this game. Also keeps today's best under keys
  /// for day of year and year, resetting it to 0 when either stored value differs from now.
  /// topScoreToday is left in the field for the summary view.
  /// </summary>
  int recordHiScore() {
    int prevHiScore = PlayerPrefs.GetInt("HIGHSCORE_spider", 0);
    int thisScore = Mathf.RoundToInt (solGame.score);
    if (prevHiScore < thisScore) {
      prevHiScore = thisScore;
      PlayerPrefs.SetInt("HIGHSCORE_spider", thisScore);
    }

    // check today's top score
    DateTime now = DateTime.Now;
    int yearDay = PlayerPrefs.GetInt ("SPIDER_TopScoreTodayDay", -1);
    int year = PlayerPrefs.GetInt ("SPIDER_TopScoreTodayYear", -1);

    if (now.DayOfYear != yearDay || now.Year != year) {
      topScoreToday = 0;	// reset score for new day
    } else {
      topScoreToday = PlayerPrefs.GetInt ("SPIDER_TopScoreToday");
    }

    if (topScoreToday < thisScore) {
      topScoreToday = thisScore;
      PlayerPrefs.SetInt ("SPIDER_TopScoreToday", topScoreToday);
      PlayerPrefs.SetInt ("SPIDER_TopScoreTodayDay", now.DayOfYear);
      PlayerPrefs.SetInt ("SPIDER_TopScoreTodayYear", now.Year);
    }
    return prevHiScore;
  }

  /// <summary>
  /// The gameDone guard makes this run once, since a timeout and an auto-solve finish could both
  /// call it. Reason codes: 0 time out, 1 no moves, 2 manual, 3 won, anything else unknown.
  /// </summary>
  public void confirmEndGame(int reasonCode) {
    if (gameDone) {
      return;
    }
    gameDone = true;

    inputPause();
    timerPause ();

    if (endGameDialog.gameObject.activeInHierarchy) {
      endGameDialog.hide (true);
    }

    // check for discovered stacks
    int unrevealed = 0;
    foreach (CardStack stack in tableStacks) {
      foreach (PlayingCard card in stack.cards) {
        if (!card.faceUp) {
          unrevealed ++;
        } else {
          break;
        }
      }
    }

    ScoreSummaryView.EndGameReason code;
    switch (reasonCode) {
    case 0: // time out
      audioModel.Play(audioModel.gameDoneTimeout);
      code = ScoreSummaryView.EndGameReason.Timeout;
      break;
    case 1: // no more moves
      audioModel.Play(audioModel.gameDoneNoMoves);
      code = ScoreSummaryView.EndGameReason.NoMoves;
      break;
    case 2: // manual end
      audioModel.Play(audioModel.gameDoneManual);
      code = ScoreSummaryView.EndGameReason.Manual;
      break;
    case 3: // complete (won)
      audioModel.Play(audioModel.gameDoneComplete);
      code = ScoreSummaryView.EndGameReason.Complete;
      break;
    default:
      audioModel.Play(audioModel.gameDoneManual);
      code = ScoreSummaryView.EndGameReason.Unknown;
      break;
    }

    audioModel.PauseMusic (true);

    solGame.scoreBonusTime (timeNow, timeMax, unrevealed);
    spiderTimerView.setScore (solGame.score, true, spiderTimerView.getTimerPosition());

    scoreSummaryView.gameObject.SetActive (true);
    // recordHiScore runs here as an argument, so the best-today field is updated before
    // topScoreToday is passed after it.
    scoreSummaryView.show(this, code, 
      Mathf.RoundToInt(solGame.score), 
      Mathf.RoundToInt(solGame.scoreFromTime),
      0,
      recordHiScore(), 
      topScoreToday);

    // report analytics for game done event
    bool isCashgame = false;
    float entryFee = 0f;

    // get cash/points based game information
    if (TetherSkillzDelegateCommon.lastMatchInfo != null) {
      if (TetherSkillzDelegateCommon.lastMatchInfo.IsCash != null) {
        isCashgame = (bool) TetherSkillzDelegateCommon.lastMatchInfo.IsCash;
      }
      if (isCashgame) {
        if (TetherSkillzDelegateCommon.lastMatchInfo.EntryCash != null) {
          // Entry values are scaled by 100 and truncated to an int for analytics, for example 1.5
          // becomes 150.
          entryFee = 100f * (float) TetherSkillzDelegateCommon.lastMatchInfo.EntryCash;
        }
      } else {
        if (TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints != null) {
          entryFee = 100f * (float) TetherSkillzDelegateCommon.lastMatchInfo.EntryPoints;
        }
      }
    }
    Analytics.track("game Done",
      "score", Mathf.RoundToInt(solGame.score),
      "isCash", isCashgame,
      "entryFee", ((int) entryFee).ToString());

  }

  /// <summary>
  /// Stops all coroutines and music so no deal or auto-solve keeps running. During a multiplayer
  /// match it reports the rounded score behind a blocker; otherwise it loads the home scene.
  /// </summary>
  public void saveGame () {
    StopAllCoroutines ();

    audioModel.StopMusic ();

    Ads.Instance.releaseBanner();

    GameSession.ActiveGame = solGame;

    if (MultiplayerModel.IsMatchInProgress ()) {
      TransitionView.ShowBlocker (transitionColor, () => {
        MultiplayerModel.ReportScore (Mathf.RoundToInt (solGame.score));
      }, true);
    } else {
      TransitionView.LoadScene (true, AppModel.HomeScene, Colors.black(1f));
    }
  }

  /// <summary>
  /// Stops any deal or auto-solve coroutine still running before reshuffling, so two deals never
  /// interleave.
  /// </summary>
  public void startNewGame () {
    StopAllCoroutines ();

    // start new game
    shuffleAndDeal();
  }

  /// <summary>
  /// Missing match-rule keys come through as -1 and are passed to addSolitaireParams as they are.
  /// The round time is applied whether or not a match is running.
  /// </summary>
  void getGameParameters () {
    if (MultiplayerModel.IsMatchInProgress ()) {
      Dictionary<string, string> paramDict = MultiplayerModel.GetMatchRules ();
      if (paramDict != null) {
        int suits = Tools.getInt ("Suits", paramDict, -1);
        float roundTime = Tools.getFloat ("RoundTime", paramDict, -1);

        float timeRemain = Tools.getFloat ("ScoreTimeRemain", paramDict, -1);
        float tableFlip = Tools.getFloat ("ScoreTableFlip", paramDict, -1);
        float solvedStack = Tools.getFloat ("ScoreSolvedStack", paramDict, -1);
        float gameDone = Tools.getFloat ("ScoreGameDone", paramDict, -1);
        float flipCost = Tools.getFloat ("ScoreUndoFlipCost", paramDict, -1);

        solGame.addSolitaireParams (suits, roundTime, solvedStack, gameDone, tableFlip, timeRemain, flipCost);
      }
    }

    setRoundTime (solGame.roundTime);

    int seen = PlayerPrefs.GetInt ("FTUE_seen_spider", 0);
    // Instructions open automatically only while the saved view counter is still zero or less.
    showInstructions = (seen <= 0);
  }
}
