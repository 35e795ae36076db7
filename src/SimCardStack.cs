/*
 * Holds a list of SimCards under one stacking rule, with the list's last entry as the top.
 * copyStack fills it with new SimCard objects copied from a CardStack, so later changes here do
 * not alter that stack's cards. canAdd checks a card against the rule and the top card. addCard,
 * addStack, split and the remove methods then move the same SimCard references between stacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SimCardStack {
    public CardStack.Rule		rule;
    public List<SimCard>		cards;
    public bool					allowAnyRoot	= true;

    public SimCardStack() {
        cards = new List<SimCard>();
    }

    public void
    copyStack(CardStack stack) {
        this.rule = stack.rule;
        this.allowAnyRoot = stack.allowAnyRoot;
        // cards is public, so a null list is rebuilt with room for at least four cards; otherwise
        // it is cleared so the copy replaces the old contents instead of appending.
        if(cards == null) {
            cards = new List<SimCard>(Mathf.Max(4, stack.numCards()));
        } else {
            cards.Clear();
        }
        foreach(PlayingCard card in stack.cards) {
            SimCard sim = new SimCard();
            sim.copy(card);
            cards.Add(sim);
        }
    }

    public int
    numCards() {
        return cards.Count;
    }

    public int
    numCardsDown() {
        int count = 0;
        for(int i=0; i<cards.Count; i++) {
            if(!cards[i].faceUp) {
                count++;
            }
        }
        return count;
    }

    public bool
    canAdd(SimCard card) {
        SimCard	top = topCard();
        switch(rule) {
            case CardStack.Rule.SuitInOrderAK:
                if(top == null) {
                    if(allowAnyRoot || card.val == Card.Value.Ace) {
                        return true;
                    }
                } else {
                    if(top.suit != card.suit) {
                        return false;
                    }
                    // Values compare as enum integers: if the top card's value is 4, only a card
                    // of that suit with value 5 fits.
                    int dv = (int)top.val;
                    int cv = (int)card.val;
                    if(cv == dv+1) {
                        return true;
                    }
                }
                break;

            // Same as the ascending rule, but each card must be one lower, and an empty stack
            // without allowAnyRoot takes only a King.
            case CardStack.Rule.SuitInOrderKA:
                if(top == null) {
                    if(allowAnyRoot || card.val == Card.Value.King) {
                        return true;
                    }
                } else {
                    if(top.suit != card.suit) {
                        return false;
                    }
                    int dv = (int)top.val;
                    int cv = (int)card.val;
                    if(cv == dv-1) {
                        return true;
                    }
                }
                break;

            // The two colors must differ rather than the suits; otherwise it works like the
            // King-to-Ace rule.
            case CardStack.Rule.AlternatingColors:
                if(top == null) {
                    if(allowAnyRoot || card.val == Card.Value.King) {
                        return true;
                    }
                } else {
                    if(top.suitColor == card.suitColor) {
                        return false;
                    }
                    int dv = (int)top.val;
                    int cv = (int)card.val;
                    if(cv == dv-1) {
                        return true;
                    }
                }
                break;

            // OnlyOne ignores allowAnyRoot, and Random accepts anything; any other rule value
            // falls through to false.
            case CardStack.Rule.OnlyOne:
                if(top == null) {
                    return true;
                }
                break;

            case CardStack.Rule.Random:
                return true;
        }

        return false;
    }

    public SimCard
    topCard(bool removeCard=false) {
        if(cards.Count <= 0) return null;
        SimCard	r = cards[cards.Count-1];
        if(removeCard) {
            cards.RemoveAt(cards.Count-1);
        }
        return r;
    }
    
    public SimCard
    getCard(int index) {
        if(index >= cards.Count) return null;
        return cards[index];
    }
    
    /// <summary>
    /// Offset counts down from the top: with 3 cards, offset 2 gives the bottom card and offset 3
    /// gives null.
    /// </summary>
    public SimCard
    peekCard(int offset) {
        int i = cards.Count - (offset + 1);
        if(i < 0) return null;
        return cards[i];
    }

    public bool
    isBot(SimCard card) {
        return (cards.Count > 0 && card == cards[0]);
    }

    public bool
    isTop(SimCard card) {
        return (cards.Count > 0 && card == cards[cards.Count-1]);
    }

    public int
    getIndex(SimCard card) {
        return cards.IndexOf(card);
    }

    /// <summary>
    /// forced skips canAdd; a card already present is not added twice but still reports true.
    /// </summary>
    public bool
    addCard(SimCard card, bool forced=false) {
        if(!forced && !canAdd(card)) {
            return false;
        }
        if(!cards.Contains(card)) {
            cards.Add(card);
        }
        return true;
    }

    /// <summary>
    /// Appends the other stack's cards by reference, without canAdd and without removing them from
    /// it. Only its bottom card is checked for duplicates. An empty stack returns false.
    /// </summary>
    public bool
    addStack(SimCardStack stack) {
        int count = stack.numCards();
        if(count <= 0) {
            return false;
        }
        if(!cards.Contains(stack.cards[0])) {
            for(int i=0; i<stack.numCards(); i++) {
                cards.Add(stack.cards[i]);
            }
        }
        return true;
    }

    public bool
    removeCard(SimCard card) {
        int i = cards.IndexOf(card);
        if(i >= 0) {
            cards.RemoveAt(i);
            return true;
        }
        return false;
    }

    public void
    removeAll() {
        cards.Clear();
    }

    public bool
    removeStack(SimCardStack stack) {
        int count = 0;
        for(int i=0; i<stack.cards.Count; i++) {
            int j = cards.IndexOf(stack.cards[i]);
            if(j >= 0) {
                cards.RemoveAt(j);
                count++;
            }
        }

        return count > 0;
    }

    /// <summary>
    /// Force-adds the cards from index to the top onto stack, in order, then cuts them from here
    /// unless removeCards is false. With 5 cards and index 3, cards 3 and 4 move.
    /// </summary>
    public bool
    split(int index, SimCardStack stack, bool removeCards=true) {
        if(index < 0) return false;
        if(stack != null) {
            for(int i=index; i<cards.Count; i++) {
                stack.addCard(cards[i], true);
            }
        }
        if(removeCards) {
            cards.RemoveRange(index, cards.Count-index);
        }
        return true;
    }

    public void
    flipTop() {
        SimCard	top = topCard();
        if(top != null && !top.faceUp) {
            top.faceUp = true;
        }
    }
}
