using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
//
//=============================================================| INCLUDES|=====
//
//======================================================| PUBLIC INTERFACE |=====
public partial class CardStack : MonoBehaviour {
	//----------------------------------| TYPEDEFS |----
	public enum StackStyle { Flat, Horizontal, Vertical, Fan };
	public enum Rule { SuitInOrderAK, SuitInOrderKA, AlternatingColors, OnlyOne, Random, Blackjack, Poker, CribbageHand };
	public enum StackType { Unknown, Hand, Waste, Foundation, Table, Free };
	// REFS
	[FoldoutGroup("Settings")] public CardStack.Rule rule;
	[FoldoutGroup("Settings")] public bool allowAnyRoot;
	[FoldoutGroup("Settings")] public StackStyle style;
	[FoldoutGroup("Settings")] public bool stackReverse;
	[FoldoutGroup("Settings")] public bool reverseIndices;
	[FoldoutGroup("Refs")] public Transform mTransform;
	[FoldoutGroup("Refs")] public Transform cardTransform;
	[FoldoutGroup("Settings")] public CardStack.StackType type = CardStack.StackType.Unknown;
	[FoldoutGroup("Refs")] public Image backgroundH;
	[FoldoutGroup("Refs")] public Image backgroundV;
	public List<PlayingCard> cards;
	private List <int> gaps = null;
	[FoldoutGroup("Settings")] public bool hasGaps;
	[FoldoutGroup("Settings")] public bool moveable;
	// LAYOUT PARAMS - for iPhoneX adjustments, this can be called BEFORE the cards are actually updated with new size
	[Header("iPhoneX adjustments")]
	[FoldoutGroup("Settings")] public float offsetUpHX = 0f;
	[FoldoutGroup("Settings")] public float offsetDownHX = 0f;
	[FoldoutGroup("Settings")] public float offsetUpVX = 0f;
	[FoldoutGroup("Settings")] public float offsetDownVX = 0f;
	[FoldoutGroup("Settings")] public float cardSpace = 0f;
	[FoldoutGroup("Settings")] public int maxVisibleCards;
	[FoldoutGroup("Settings")] public float stackAngle;
	// DEFAULT OFFSETS ARE AS PERCENTAGE (0..100)
	[FoldoutGroup("Settings")] public float gapSize = 0.5f;
	[FoldoutGroup("Settings")] public Vector3 baseOffsetH = Vector3.zero;
	[FoldoutGroup("Settings")] public Vector3 baseOffsetV = Vector3.zero;
	[FoldoutGroup("Settings")] public Vector3 baseOffset = Vector3.zero;
	[Title("Layout params")]
	[FoldoutGroup("Settings")] public float offsetUpH = 30f;
	[FoldoutGroup("Settings")] public float offsetDownH = 10f;
	[FoldoutGroup("Settings")] public float offsetUpV = 40f;
	[FoldoutGroup("Settings")] public float offsetDownV = 10f;
	protected float cardOffsetUpH = 10f;
	protected float cardOffsetUpV = 30f;
	protected float cardOffsetUpHCur = 10f;
	protected float cardOffsetUpVCur = 30f;
	protected float stackSizeMax = 500f;
	protected float cardOffsetDownH = 5f;
	protected float cardOffsetDownV = 5f;
	[FoldoutGroup("Settings")] public float stackRadius = 20f;
	[FoldoutGroup("Settings")] public int freeStackCards = 6;
	[FoldoutGroup("Settings")] public int maxStackCards = 20;
	// SHADOWS
	[Title("Shadows")]
	[FoldoutGroup("Settings")] public bool showShadowFaceUp = true;
	[FoldoutGroup("Settings")] public bool showShadowFaceDown = false;
	[FoldoutGroup("Settings")] public bool showShadowOnTopmost = false;
	[FoldoutGroup("Settings")] public int topmostCount = 1;
	[FoldoutGroup("Settings")] public Vector2 stackShadowFixedOffset = new Vector2(-15f, 0f);
	[FoldoutGroup("Settings")] public Vector2 stackShadowRelativeOffset = new Vector2(0.01f, 0.02f);
	[FoldoutGroup("Settings")] public RectTransform stackShadow = null;
	private Vector2 stackShadowBaseSize;
	// DEFAULT STACK METHODS
	private bool needsReorder;
	private bool needsReposition;
	//----------------------------------| UNITY |----
	//--------------------------------------------------------------| Awake() |-----
	private void Awake() {
		mTransform = transform;
		// always keep a reference to the card transform: for 'generic' stacks
		// this is just the root itself, but with moveable stacks (with a frame) we use the child
		if(cardTransform == null) {
			cardTransform = mTransform;
		}
		// stack to hold gaps, keep instead of null to not break any checks
		if(hasGaps) {
			gaps = new List<int>();
		}
		// do not show shadows for default stacks
		// and initialize the shadow size
		if(stackShadow) {
			stackShadow.gameObject.SetActive(false);
			// The size is captured while the shadow is still unstretched, because later heights
			// are built on it.
			setStackShadowBaseSize();
		}
	}
	//-----------------------------------------------------| METHODS |-----
	//-----------------------------------------------------| updateCardSize() |-----
	// this can be called BEFORE the cards were actually updated with new size
	public void updateCardSize(Vector2 cardSize) {
	    if(SmartCanvas.useSafeArea()) {
	        // Offsets are percentages of card size, clamped to the whole card. On safe-area
	        // layouts the X adjustments are added first. For example, 30 on a 120-wide card gives
	        // 36.
	        cardOffsetUpH = cardSize.x * Mathf.Clamp01((offsetUpH + offsetUpHX) / 100f);
	        cardOffsetDownH = cardSize.x * Mathf.Clamp01((offsetDownH + offsetDownHX) / 100f);
	        cardOffsetUpV = cardSize.y * Mathf.Clamp01((offsetUpV + offsetUpVX) / 100f);
	        cardOffsetDownV = cardSize.y * Mathf.Clamp01((offsetDownV + offsetDownVX) / 100f);
	    }
	    else {
	        cardOffsetUpH = cardSize.x * Mathf.Clamp01(offsetUpH / 100f);
	        cardOffsetDownH = cardSize.x * Mathf.Clamp01(offsetDownH / 100f);
	        cardOffsetUpV = cardSize.y * Mathf.Clamp01(offsetUpV / 100f);
	        cardOffsetDownV = cardSize.y * Mathf.Clamp01(offsetDownV / 100f);
	    }
		// The current offsets are reset to the uncompressed values. The next offset update may
		// shrink them again.
		cardOffsetUpHCur = cardOffsetUpH;
		cardOffsetUpVCur = cardOffsetUpV;
		baseOffset = baseOffsetV;
	}
	public void setStackShadowBaseSize() {
		if(stackShadow == null) {
			return;
		}
		stackShadowBaseSize = stackShadow.rect.size;
	}
	//-----------------------------------------------------| updateCardSize() |-----
	// this can be just called AFTER the cards were updated
	public void updateCardSize(Vector2 cardSize, Rect tableRect) {
		updateCardSize(cardSize);
		// One card height is kept free, so the last card fits fully inside the table.
		stackSizeMax = tableRect.height - cardSize.y;
	}
	//-----------------------------------------------------| numCards() |-----
	public int numCards() {
		return cards.Count;
	}
	//-----------------------------------------------------| numCardsUp() |-----
	public int numCardsUp() {
		int n = 0;
		foreach(PlayingCard pc in cards) {
			if(pc.faceUp) {
				n++;
			}
		}
		return n;
	}
	//-----------------------------------------------------| numCardsDown() |-----
	public int numCardsDown() {
		int n = 0;
		foreach(PlayingCard pc in cards) {
			if(!pc.faceUp) {
				n++;
			}
		}
		return n;
	}
	//-----------------------------------------------------| getPosition() |-----
	public Vector3 getPosition() {
		return(cardTransform.position);
	}
	//-----------------------------------------------------| getSize() |-----
	public Vector2 getSize() {
		// Requires this stack's transform to be a RectTransform.
		Vector2 retVal = ((RectTransform) mTransform).rect.size;
		return retVal;
	}
	//-----------------------------------------------------| getCardSize() |-----
	public Vector2 getCardSize() {
		// Uses the first card's size scaled to world size. An empty stack gives zero.
		if(cards.Count > 0) {
			PlayingCard somecard = cards[0];
			Vector2 baseSiz = somecard.getSize();
			Vector3 s = somecard.mTransform.lossyScale;
			baseSiz.x *= s.x;
			baseSiz.y *= s.y;
			return baseSiz;
		}
		return Vector2.zero;
	}
	//-----------------------------------------------------| lowestSum() |-----
	// returns the blackjack sum of all cards, taking an Ace for a 1, not for 11
	public int lowestSum() {
		int sum = 0;
		for(int i = 0; i < cards.Count; i++) {
			sum += cards[i].model.BlackjackValue;
		}
		return sum;
	}
	//-----------------------------------------------------| blackjackSum() |-----
	public int blackjackSum() {
		bool promotedAce;
		return blackjackSum(out promotedAce);
	}
	//-----------------------------------------------------| blackjackSum() |-----
	public int blackjackSum(out bool hasPromotedAce) {
		int numAces = 0;
		int sum = 0;
		for(int i = 0; i < cards.Count; i++) {
			if(cards[i].model.val == Card.Value.Ace) {
				numAces++;
				sum++;
			}
			else  {
				sum += cards[i].model.BlackjackValue;
			}
		}
		// Aces are counted as 1 first, and at most one is then raised to 11 (+10), only while that
		// keeps the total at or under 21. For example, Ace + Ace gives 2 and then 12, never 22.
		// Ace + a card worth 9 gives 10 and then 20.
		if(numAces > 0 && sum <= 11) {
			hasPromotedAce = true;
			sum += 10;
		}
		else  {
			hasPromotedAce = false;
		}
		return sum;
	}
	//-----------------------------------------------------| canAdd() |-----
	public bool canAdd(PlayingCard card) {
		// get the card that is on the top of this stack
		// (which is the last in the cards list anyway)
		PlayingCard topCard = this.topCard(false, false);
		switch(rule) {
			//--------| rule 1: any card on any card of same suit +/-1 |-----
			case CardStack.Rule.SuitInOrderAK:
				if(topCard == null) {	// it's empty
					// founds start with an ace
					if(allowAnyRoot || card.model.val == Card.Value.Ace) {
						return true;
					}
				}
				else {
					if(topCard.model.suit != card.model.suit) {
						return false;
					}
	
					// The value order relies on consecutive Card.Value numbering. An ace-up pile
					// accepts exactly one higher of the same suit.
					int thisOrder = (int) topCard.model.val;
					int cardOrder = (int) card.model.val;
					if(cardOrder == thisOrder + 1) {
						return true;
					}
				}
				break;
			case CardStack.Rule.SuitInOrderKA:
				if(topCard == null) {	// it's empty
					if(allowAnyRoot || card.model.val == Card.Value.King) {
						return true;
					}
				}
				else {
					if(topCard.model.suit != card.model.suit) {
						return false;
					}
	
					int thisOrder = (int) topCard.model.val;
					int cardOrder = (int) card.model.val;
					if(cardOrder == thisOrder - 1) {
						return true;
					}
				}
				break;
			//--------| rule 2: any card on trump on opposite color +/-1 |-----
			case CardStack.Rule.AlternatingColors:
				if(topCard == null) {	// it's empty
					if(allowAnyRoot || card.model.val == Card.Value.King) {
						return true;
					}
				}
				else {
					// A face-down top card blocks every add under this rule.
					if(topCard.faceUp == false) {
					    Debug.Log("BADBAD FACEDOWN!!! " );
						return false;
					}
					if(topCard.model.suitColor == card.model.suitColor) {
						return false;
					}
	
					int thisOrder = (int) topCard.model.val;
					int cardOrder = (int) card.model.val;
					if(cardOrder == thisOrder - 1) {
						return true;
					}
				}
				break;
			//--------| rule 3: one card only |-----
			case CardStack.Rule.OnlyOne:
				// Accepts a card only into an empty stack.
				return(topCard == null);
			case CardStack.Rule.Random:
				return(true);
			case CardStack.Rule.Blackjack:
				int sum = lowestSum();
				int val = card.model.BlackjackValue;
				// Uses the lowest sum, so every ace counts as 1 here. A card is accepted while
				// that total stays at or under 21. For example, a lowest sum of 15 accepts a card
				// worth 6 (21) but rejects one worth 7 (22).
				return sum + val <= 21;
			case CardStack.Rule.Poker:
				return true;
		}
		// Rules without a case here, such as CribbageHand, reject every add.
		return false;
	}
	//-----------------------------------------------------| canPickup() |-----
	public bool canPickup(PlayingCard card) {
	    // A non-moveable stack refuses every pickup, whatever its rule.
	    if(moveable == false) {
	        return false;
	    }
	    if(!card.faceUp) {
			return false;
		}
		switch(rule) {
			//--------| rule 1: allow pickup of entire cards of same suit +/-1 |-----
			case CardStack.Rule.SuitInOrderKA:
				if(isTop(card)) {
					return true;
				}
				// Every card above the dragged one must be the same suit and exactly one value
				// lower than the card below it. For example, a dragged 9 needs an 8 and then a 7
				// above it.
				int i = cards.IndexOf(card);
				if(i >= 0) {
					// get the order of the dragged card
					int draggedCardOrder = (int) card.model.val;
					// and its suit
					Card.Suit suit = card.model.suit;
					for(int j = i + 1; j < cards.Count; j++) {
						Card subCard = cards[j].model;
						int subCardOrder = (int) subCard.val;
						if(subCard.suit != suit || subCardOrder != draggedCardOrder - 1) {
							return false;
						}
						draggedCardOrder = (int) subCard.val;
					}
					return true;
				}
				break;
			//--------| rule 2: allow pickup of entire card sequences of opposite color and -1 |-----
			case CardStack.Rule.AlternatingColors:
				if(isTop(card)) {
					return true;
				}
				if(!card.faceUp) {
					return false;
				}
				i = cards.IndexOf(card);
				if(i >= 0) {
					// get the order of the dragged card
					int draggedCardOrder = (int) card.model.val;
					// and its color
					Card.SuitColor color = card.model.suitColor;
					for(int j = i + 1; j < cards.Count; j++) {
						Card subCard = cards[j].model;
						int subCardOrder = (int) subCard.val;
						if(subCard.suitColor == color || subCardOrder != draggedCardOrder - 1) {
							return false;
						}
						// not same color and Order -1
						draggedCardOrder = (int) subCard.val;
						// The colour is updated at each step, so colours must alternate along the
						// whole run, not just differ from the dragged card.
						color = subCard.suitColor;
					}
					return true;
				}
				break;
			//--------| rule 3: we can always pickup the cards from a cribbage hand |-----
			case CardStack.Rule.CribbageHand:
				return true;
			//--------| all others: only the topmost card |-----
			case CardStack.Rule.SuitInOrderAK:
			default:
				return isTop(card);
		}
		return false;
	}
	//-----------------------------------------------------| clearGaps() |-----
	public void clearGaps() {
		if (gaps != null) {
			gaps.Clear ();
		}
	}
	//-----------------------------------------------------| addGap() |-----
	public void addGap(int atIndex = -1) {
		if (gaps == null) {
			return;
		}
		if (atIndex < 0) {
			// By default the gap goes after the current last card.
			atIndex = cards.Count;
		}
		gaps.Add (atIndex);
		// Gaps are kept in ascending order.
		gaps.Sort ();
	}
	//-----------------------------------------------------| removeGap() |-----
	private void removeGap(int cardIndex) {
		if (gaps == null) {
			return;
		}
		// reverse loop needed to not mess up the coming indices
		int nGaps = gaps.Count;
		// Going backwards removes every duplicate entry without skipping the element that moves
		// into a removed slot.
		for (int i = nGaps - 1; i >= 0; i--) {
			if (gaps [i] == cardIndex) {
				gaps.RemoveAt (i);
			}
		}
	}
	//-----------------------------------------------------| addCardAndSort() |-----
	public bool addCardAndSort(PlayingCard newCard, bool forced = false) {
		if(!forced && !canAdd(newCard)) {
			return false;
		}
		// An already present card is not added again, but the call still reports success.
		if(cards.Contains(newCard) == false) {
			// add new card
			cards.Add(newCard);
			// sort, so the first is the lowest in cards value
			// this way we will not have to check the entire stack for
			// each addCard() call but just the first card found
			cards.Sort(PlayingCard.CompareByValueInverted);
			updateStackOffsets();
			updateCards();
		}
		return true;
	}
	//-----------------------------------------------------| addCard() |-----
	public virtual bool addCard(PlayingCard newCard, bool forced = false, bool ignoreUpdate = false, bool fadeOutShadows = false) {
		if(!forced && !canAdd(newCard)) {
			return false;
		}
		if(cards.Contains(newCard) == false) {
			cards.Add(newCard);
			if(ignoreUpdate == false) {
				updateStackOffsets();
				// scaleFix is always true, so the update runs whatever maxVisibleCards is.
				bool scaleFix = true;
				if(scaleFix || maxVisibleCards > 0) {
					// ignoreEnd 1 leaves the newly added card, which is now last, where it is.
					// Only the cards beneath it are laid out again.
					updateCards(1, true, null, fadeOutShadows);
				}
			}
		}
		return true;
	}
	//-----------------------------------------------------| addStack() |-----
	public virtual bool addStack(CardStack stack, bool forceUpdate = false) {
		int nCards = stack.numCards();
		if(nCards <= 0) {
			return false;
		}
		// use first card
		if(cards.Contains(stack.cards[0]) == false) {
			for(int i = 0; i < stack.numCards(); i++) {
				cards.Add(stack.cards[i]);
			}
			// Only the first card is checked for duplicates. If it is already here, the whole
			// stack is skipped. Cards are only laid out again if the offsets changed or
			// forceUpdate is set.
			bool needsUpdate = updateStackOffsets();
			if(needsUpdate || forceUpdate) {
				updateCards();
			}
		}
		return true;
	}
	//-----------------------------------------------------| removeCard() |-----
	public virtual bool removeCard(PlayingCard card, bool ignoreUpdate = false) {
		int index = cards.IndexOf(card);
		if(index >= 0) {
			cards.RemoveAt(index);
			if(ignoreUpdate == false) {
				updateStackOffsets();
				updateCards();
			}
			// Only a gap recorded at exactly the removed index is dropped. Gaps at higher indices
			// keep their numbers.
			removeGap (index);
			return true;
		}
		return false;
	}
	//-----------------------------------------------------| removeAll() |-----
	public virtual void removeAll() {
		cards.Clear();
		clearGaps ();
		updateStackOffsets();
		if(stackShadow) {
			stackShadow.gameObject.SetActive(false);
		}
	}
	//-----------------------------------------------------| removeStack() |-----
	public virtual bool removeStack(CardStack stack) {
		int removed = 0;
		for(int i = 0; i < stack.cards.Count; i++) {
			int index = cards.IndexOf(stack.cards[i]);
			if(index >= 0) {
				cards.RemoveAt(index);
				removed++;
				removeGap (index);
			}
		}
		if(removed > 0) {
			updateStackOffsets();
			updateCards();
			return true;
		}
		return false;
	}
	//-----------------------------------------------------| findCard() |-----
	public PlayingCard findCard(Card.Suit suit, Card.Value val) {
		foreach(PlayingCard card in cards) {
			if(card.model.val == val && card.model.suit == suit) {
				return card;
			}
		}
		return null;
	}
	//-----------------------------------------------------| updateCards() |-----
	public void updateCards(int ignoreEnd = 0, bool animated = true, PlayingCard skipCard = null, bool fadeOutShadows = false) {
		for(int i = 0; i < cards.Count - ignoreEnd; i++) {
			if(cards[i] == skipCard) {
				continue;
			}
			Vector3 nthPos, nOrientation;
			nthPosition(i, out nthPos, out nOrientation);
			cards[i].updateStackPosition(this, nthPos, nOrientation, animated);
			cards [i].updateShadow (fadeOutShadows);
		}
		if(stackShadow == null) {
			return;
		}
		if(cards.Count > 0) {
			stackShadow.gameObject.Activate();
			stackShadow.localScale = cards[0].mTransform.localScale;
			Vector2 baseSize = stackShadowBaseSize;
			PlayingCard topCard = cards[cards.Count - 1];
			// The shadow grows downward by the top card's distance below the origin, divided by
			// the scale to keep it in unscaled units. For example, base height 100, top card at y
			// -60 and scale 0.5 give 100 + 120 = 220.
			float height = baseSize.y + (topCard.mTransform.localPosition.y * -1f) / stackShadow.localScale.y;
			stackShadow.sizeDelta = new Vector2(baseSize.x, height);
		}
		else {
			stackShadow.gameObject.Deactivate();
		}
	}
	//-----------------------------------------------------| updateShadow() |-----
	public void updateShadow() {
		Vector3 basePos = mTransform.localPosition;
		Vector2 shadowOffsetRel = stackShadowRelativeOffset;
		Vector2 shadowOffsetFix = stackShadowFixedOffset;
		Vector2 newPos = stackShadow.anchoredPosition;
		// Shadow position is the fixed offset plus the stack position times the relative factor.
		// With the defaults, a stack at x 300 gives -15 + 3 = -12.
		newPos.x = shadowOffsetFix.x + basePos.x * shadowOffsetRel.x;
		newPos.y = shadowOffsetFix.y + basePos.y * shadowOffsetRel.y;
		stackShadow.anchoredPosition = newPos;
	}
	//-----------------------------------------------------| updateCardLayering() |-----
	// this is important to give cards their correct hierarchy in foreground/background
	public void updateCardLayering() {
		foreach(PlayingCard card in cards) {
			// A dropped card only finishes once no card below it is still dropping from outside
			// this stack's card transform, so the layering order stays intact.
			if(card.state == PlayingCard.CardState.DroppingToStack && card.dropDone && canTransition(card)) {
				card.finishDrop();
			}

			// highlight topmost cards set
			if (showShadowOnTopmost) {
				card.updateShadow (false);
			}
		}
		// bringing cards to front breaks 'gapable' stacks because the cards 'swap' sides and we access the children
		// at a certain sibling index!
		if(hasGaps) {
			return;
		}
		foreach(PlayingCard card in cards) {
            // Only cards already parented here are reordered. Cards still under another parent are
            // left alone.
            if(card.mTransform.parent == cardTransform) {
				card.mTransform.SetAsLastSibling();			
			}
		}
	}
	//-----------------------------------------------------| split() |-----
	// splits the cards at the given index.
	// if a valid CardStack is passed, the cards on the index and above are added to that
	// stack and optionally removed from this one (if removeCards == true).
	public bool split(int index, CardStack stack, bool removeCards = true, bool ignoreUpdate = false) {
		// return if index is invalid
		if(index < 0) {
			return false;
		}
		if(stack != null) {
			// Cards are forced in without a layout pass each. The target's offsets are updated
			// once after the loop.
			for(int i = index; i < cards.Count; i++) {
				stack.addCard(cards[i], true, true);     // should be enough
			}
			if(ignoreUpdate == false) {
				stack.updateStackOffsets();
			}
		}
		if(removeCards) {
			int oldCount = cards.Count;
			// Removal must come after the copy, since the loop above reads these entries. An index
			// equal to the count removes nothing.
			cards.RemoveRange(index, cards.Count - index);
			// remove the gaps, too
			if (gaps != null) {
				int nCards = oldCount;
				// Uses the count from before removal, so every gap from index upward is dropped.
				for (int i = index; i < nCards; i++) {
					removeGap (i);
				}
			}
			// NOTE: add last, cause re-calculation of position might skip invalid card
			if (ignoreUpdate == false && updateStackOffsets()) {
				// NOTE: this is much faster without a call to this updateCards(), but needs to be called externally
				updateCards();
			}
		}
		return true;
	}
	//-----------------------------------------------------| split() |-----
	public bool split(PlayingCard onCard, CardStack stack, bool removeCards = true) {
		// A card not in this stack gives -1, and split then returns false.
		int index = cards.IndexOf(onCard);
		return split(index, stack, removeCards);
	}
	//-----------------------------------------------------| topCard() |-----
	public virtual PlayingCard topCard(bool rem = false, bool ignoreUpdate = false) {
		// we return the LAST card, BECAUSE it's 'on the topmost'
		int index = cards.Count - 1;
		if(index < 0) {
			return null;
		}
		PlayingCard card = cards[index];
		if(rem) {
			cards.RemoveAt(index);
			removeGap (index);
			// Cards are laid out again only when removing the top card changed the offsets.
			if (ignoreUpdate == false && updateStackOffsets()) {
				updateCards(0, true);
			}
		}
		return card;
	}
	//-----------------------------------------------------| peekCard() |-----
	public PlayingCard peekCard(int offset) {
		// Offset 0 is the top card, offset 1 the card below it, and so on.
		int index = cards.Count - (offset + 1);
		if(index < 0) {
			return null;
		}
		return cards[index];
	}
	//-----------------------------------------------------| isBot() |-----
	public bool isBot(PlayingCard card) {
		return(cards.Count > 0 && card == cards[0]);
	}
	//-----------------------------------------------------| isTop() |-----
	public bool isTop(PlayingCard card) {
		return(cards.Count > 0 && card == cards[cards.Count - 1]);
	}
	//-----------------------------------------------------| getIndex() |-----
	public int getIndex(PlayingCard card) {
		return cards.IndexOf(card);
	}
	//-----------------------------------------------------| flipTop() |-----
	public bool flipTop() {
		PlayingCard topCard = this.topCard(false, false);
		// display top card now
		if(topCard != null && !topCard.faceUp) {
			// vertical adds a delay here now
			topCard.showFace(
				    true,
				    style == StackStyle.Vertical,
				    false,
				    0f);
			return true;
		}
		return false;
	}
	//-----------------------------------------------------| undoFlipTop() |-----
	public bool undoFlipTop() {
		PlayingCard topCard = this.topCard(false, false);
		// display top card now
		if(topCard != null && topCard.faceUp) {
			// vertical adds a delay here now
			topCard.hideFace(
				    true,
				    style == StackStyle.Vertical,
				    true,
				    0f);
			return true;
		}
		return false;
	}
	//-----------------------------------------------------| willFlipAfter() |-----
	// we show the next card down if we move this card
	public bool willFlipAfter(PlayingCard card) {
		PlayingCard cardBelow = null;
		int index = cards.IndexOf(card);
		if(index < 0) {
			// A card not in the stack is treated as being placed on top, so the current top card
			// is checked. A bottom card has nothing below it and gives false.
			cardBelow = topCard();
		}
		else if(index > 0) {
			cardBelow = cards[index - 1];
		}
		if(cardBelow != null) {
			return !cardBelow.faceUp;
		}
		return false;
	}
	//-----------------------------------------------------| canTransition() |-----
	public bool canTransition(PlayingCard card) {
		int index = cards.IndexOf(card);
		// The bottom card, or a card not in this stack, can always transition.
		if(index <= 0) {
			return true;
		}
		for(int i = index - 1; i >= 0; i--) {
			PlayingCard checkCard = cards[i];
			if(checkCard.state == PlayingCard.CardState.DroppingToStack && checkCard.mTransform.parent != cardTransform) {
				return false;
			}
		}
		return true;
	}
	//-----------------------------------------------------| cardPosition() |-----
	public bool cardPosition(PlayingCard card, out Vector3 pos, out Vector3 rot) {
		int index = cards.IndexOf(card);
		if(index >= 0) {
			return nthPosition(index, out pos, out rot);
		}
		pos = card.mTransform.position;
		rot = card.mTransform.eulerAngles;
		return false;
	}
	//-----------------------------------------------------| topPosition() |-----
	public bool topPosition(out Vector3 pos, out Vector3 rot) {
		return nthPosition(cards.Count - 1, out pos, out rot);
	}
	//-----------------------------------------------------| nthPosition() |-----
	// world position and angles of the n-th card, from baseOffset in the card transform: Flat piles
	// every card there; Horizontal steps right, Vertical down, by the face-up or face-down offset of
	// each card below (only the top maxVisibleCards step, the others lie under the first of them;
	// each gap at or below the card adds gapSize of a step; stackReverse turns the direction);
	// Fan spreads the cards centred on the stack, each turned by stackAngle from the middle.
	// An index that is no card of the stack gets the base and returns false.
	public bool nthPosition(int index, out Vector3 pos, out Vector3 rot) {
		int count = cards.Count;
		bool placed = (index >= 0 && index < count);
		Vector3 local = baseOffset;
		float angle = 0f;
		if(placed && style == StackStyle.Fan) {
			float fromMiddle = index - (count - 1) * 0.5f;
			local.x += fromMiddle * cardOffsetUpHCur;
			angle = -fromMiddle * stackAngle;
		}
		else if(placed && style != StackStyle.Flat) {
			bool vertical = (style == StackStyle.Vertical);
			float up = vertical ? cardOffsetUpVCur : cardOffsetUpHCur;
			float down = vertical ? cardOffsetDownV : cardOffsetDownH;
			int first = (maxVisibleCards > 0) ? Mathf.Max(0, count - maxVisibleCards) : 0;
			float dist = 0f;
			for(int i = first; i < index; i++) {
				dist += cards[i].faceUp ? up : down;
			}
			if(gaps != null) {
				foreach(int gap in gaps) {
					if(gap <= index) {
						dist += gapSize * up;
					}
				}
			}
			if(stackReverse) {
				dist = -dist;
			}
			if(vertical) {
				local.y -= dist;
			}
			else {
				local.x += dist;
			}
		}
		pos = cardTransform.TransformPoint(local);
		rot = cardTransform.eulerAngles + new Vector3(0f, 0f, angle);
		return placed;
	}
	//-----------------------------------------------------| updateStackOffsetsFan() |-----
	private bool updateStackOffsetsFan() {
		int sz = cards.Count;
		if(sz <= 0) {
			return(false);
		}
		// FAN style stacks don't grow in visible size when cards
		// are added
		float prev = cardOffsetUpHCur;
		Vector2 stackSiz = getSize();
		Vector2 cardSize = getCardSize();
		float sum = cardSize.x * sz;
		// If all cards fit side by side, each step is a full card width. Otherwise the stack width
		// is split evenly. For example, a 600-wide stack with 100-wide cards holds 6 cards at 100;
		// 8 cards get 75 each. cardSpace is added after either case.
		if(sum < stackSiz.x) {
			cardOffsetUpHCur = cardSize.x;
		}
		else {
			cardOffsetUpHCur = stackSiz.x / sz;
		}
		cardOffsetUpHCur += cardSpace;
		return !Mathf.Approximately(cardOffsetUpHCur, prev);
	}
	//-----------------------------------------------------| forceStackOffsets() |-----
	public bool forceStackOffsets(int fitCards) {
		float prev = cardOffsetUpHCur;
		Vector2 stackSiz = getSize();
		Vector2 cardSize = getCardSize();
		float sum = cardSize.x * fitCards;
		// Unlike the fan layout, this falls back to the configured cardOffsetUpH when fitCards
		// cards would fit.
		if(sum < stackSiz.x) {
			cardOffsetUpHCur = cardOffsetUpH;
		}
		else {
			cardOffsetUpHCur = stackSiz.x / fitCards;
		}
		cardOffsetUpHCur += cardSpace;
		return !Mathf.Approximately(cardOffsetUpHCur, prev);
	}
	//-----------------------------------------------------| updateStackOffsets() |-----
	protected bool updateStackOffsets() {
		if(style == StackStyle.Fan) {
			return updateStackOffsetsFan();
		}
		else if(style == StackStyle.Vertical) {
			int numFreeCards = freeStackCards;
			float prev = cardOffsetUpVCur;
			int numFaceUpCards = numCardsUp();
			// Face-up spacing only shrinks once more than freeStackCards cards are face up.
			// Face-down cards keep their fixed offset, and the face-up ones share what is left of
			// stackSizeMax, never spaced wider than cardOffsetUpV. For example, 500 max with 4
			// face-down cards at 5 leaves 480, and 12 face-up cards then get 40 each.
			if(numFaceUpCards > 0 && numFaceUpCards > numFreeCards) {
				int numFaceDownCards = cards.Count - numFaceUpCards;
				float sub = cardOffsetDownV * numFaceDownCards;
				float space1 = stackSizeMax - sub;
				float newOffset = space1 / numFaceUpCards;
				cardOffsetUpVCur = Mathf.Min(cardOffsetUpV, newOffset);
			}
			else  {
				cardOffsetUpVCur = cardOffsetUpV;
			}
			return Mathf.Abs(cardOffsetUpVCur - prev) > Mathf.Epsilon;
		}
		return false;
	}
	//-----------------------------------------------------| copyStackOffsets() |-----
	public void copyStackOffsets(CardStack other) {
		cardOffsetUpVCur = other.cardOffsetUpVCur;
		cardOffsetUpH = other.cardOffsetUpH;
		cardOffsetUpV = other.cardOffsetUpV;
		cardOffsetUpHCur = other.cardOffsetUpHCur;
		cardOffsetUpVCur = other.cardOffsetUpVCur;
		stackSizeMax = other.stackSizeMax;
		cardOffsetDownH = other.cardOffsetDownH;
		cardOffsetDownV = other.cardOffsetDownV;
		freeStackCards = other.freeStackCards;
		style = other.style;
		stackAngle = other.stackAngle;
		maxVisibleCards = other.maxVisibleCards;
	}
	//-----------------------------------------------------| sortToDeck() |-----
	public void sortToDeck(CardDeck deck) {
		int n = deck.numCards();
		for(int i = 0; i < n; i++) {
			Card card = deck.cardAt(i);
			if(card != null) {
				// find this card in our stack and swap positions to make them match
				for(int j = i; j < cards.Count; j++) {
					// The search starts at i so cards already placed in deck order stay put. A
					// deck card not found here leaves that slot as it is.
					if(card.Equals(cards[j].model)) {
						Tools.Swap(cards, i, j);
						break;
					}
				}
			}
		}
	}
	//-----------------------------------------------------| worldRect() |-----
	public Rect worldRect() {
		if(cards.Count > 0) {
			PlayingCard pc = cards[0];
			Vector3[] corners = new Vector3[4];
			RectTransform rt = (RectTransform) pc.mTransform;
			rt.GetWorldCorners(corners);
			float xMin = float.MaxValue;
			float yMin = float.MaxValue;
			float xMax = float.MinValue;
			float yMax = float.MinValue;
			foreach(Vector3 c in corners) {
				xMin = Mathf.Min(xMin, c.x);
				xMax = Mathf.Max(xMax, c.x);
				yMin = Mathf.Min(yMin, c.y);
				yMax = Mathf.Max(yMax, c.y);
			}
			// Only the bottom and top cards are measured. Cards in between are assumed to lie
			// within their bounds.
			if(cards.Count > 1) {
				pc = cards[cards.Count - 1];
				corners = new Vector3[4];
				rt = (RectTransform) pc.mTransform;
				rt.GetWorldCorners(corners);
				foreach(Vector3 c in corners) {
					xMin = Mathf.Min(xMin, c.x);
					xMax = Mathf.Max(xMax, c.x);
					yMin = Mathf.Min(yMin, c.y);
					yMax = Mathf.Max(yMax, c.y);
				}
			}
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}
		// An empty stack reports the area of its card transform.
		return cardTransform.worldRect();
	}
	//-----------------------------------------------------| requestPositionUpdate() |-----
	// useful if the stack needs a fix, but it's more over complex to call/manage this from several stack- or cardstate-scripts..
	public void requestPositionUpdate() {
		needsReposition = true;
	}
	//-----------------------------------------------------| requestReorder() |-----
	// sometimes it's more over complex to call this from each stack- or cardstate-script; it's easier to just ask once per frame
	public void requestReorder(int source = 0) {
		needsReorder = true;
	}
	//-----------------------------------------------------| LateUpdate() |-----
	void LateUpdate() {
		// Requests made during the frame collapse into one pass here. Layering runs before
		// repositioning.
		if(needsReorder) {
			needsReorder = false;
			updateCardLayering();
		}
		if(needsReposition) {
			needsReposition = false;
			updateStackOffsets();
			updateCards();
		}
	}
	//-----------------------------------------------------| getShadowSprite() |-----
	public Sprite getShadowSprite() {
		switch(style) {
		case StackStyle.Vertical:
			return VisibleCards.instance.topCardShadow;
		case StackStyle.Horizontal:
			return VisibleCards.instance.leftCardShadow;
		default:
			return VisibleCards.instance.defaultCardShadow;
		}
	}
	//-----------------------------------------------------| shouldShowShadow() |-----
	public bool shouldShowShadow(PlayingCard card) {
		bool should = card.faceUp && showShadowFaceUp;
		should = should || (!card.faceUp && showShadowFaceDown);
		if(showShadowOnTopmost) {
			int myIndex = cards.IndexOf(card);
			int nCards = cards.Count;
			// When on, this overrides the face-up and face-down flags. For example, 5 cards with
			// topmostCount 2 shade only indices 3 and 4.
			if(nCards - myIndex <= topmostCount) {
				should = true;
			}
			else {
				should = false;
			}
		}
		return should;
	}
}
//=============================================================| EOF |=====
