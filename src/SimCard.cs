/*
 * Mirrors a card's value and suit without a view: copying a PlayingCard keeps its facing, while
 * copying a bare Card sets it face down.
 */
using UnityEngine;


public class SimCard : Card {
    public bool		faceUp;

    public SimCard() { }

    public void
    copy(PlayingCard card) {
        this.faceUp = card.faceUp;
        this.val = card.model.val;
        this.suit = card.model.suit;
    }

    public void
    copy(Card card) {
        this.faceUp = false;
        this.val = card.val;
        this.suit = card.suit;
    }

    public override string
    ToString() {
        return base.ToString() + SuitString();
    }
}
