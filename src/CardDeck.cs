/*
 * Builds one or more standard 52-card decks in memory and deals them in order after a shuffle.
 * shuffle rebuilds the card list only when the requested deck count changes, then resets the deal
 * position and shuffles, with a seed or without one. deal walks the list by index and returns null
 * once every card has been dealt.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Convenience class for keeping track of card decks. The cards are generated locally.
/// </summary>
public class CardDeck
{
    List<Card> cards = new List<Card>();
    /// <summary>
    /// Starts at 0, so the first shuffle with a positive count always builds the list.
    /// </summary>
    int decks = 0;
    int dealt = 0;

    public CardDeck()
    {
    }

    public void addSuit(Card.Suit suit)
    {
        System.Array values = System.Enum.GetValues(typeof(Card.Value));
        foreach(Card.Value val in values)
        {
            Card c = new Card();
            c.suit = suit;
            c.val = val;

            cards.Add(c);
        }
    }

    void addDeck()
    {
        //For each suit, add 13 cards
        System.Array suits = System.Enum.GetValues(typeof(Card.Suit));
        foreach(Card.Suit suit in suits)
        {
            addSuit(suit);
        }
    }

    public void shuffle(int decks = 1, int forcedSeed=-1)
    {
        //Rebuild deck if needed
        if (decks > 0 && this.decks != decks)
        {
            this.decks = decks;
            cards.Clear();
            for(int i = 0; i < decks; ++i)
            {
                addDeck();
            }
        }

        dealt = 0;

        // A negative seed, such as the default -1, uses the unseeded shuffle; otherwise the
        // multiplayer random source is reseeded before the seeded shuffle.
        if (forcedSeed >= 0)
        {
            MultiplayerModel.Random.SetSeed(forcedSeed);
            Tools.ShuffleListSeeded(cards);
        }
        else 
            Tools.ShuffleList(cards);
    }

    public Card deal()
    {
        if (dealt >= cards.Count)
        {
            return null;
        }

        Card card = cards[dealt];
        ++dealt;
        return card;
    }

    public int numCards()
    {
        return cards.Count;
    }

    /// <summary>
    /// Indexes into the full list, regardless of how many cards have been dealt.
    /// </summary>
    public Card cardAt(int index)
    {
        if (index < cards.Count)
        {
            return cards[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Indexes at or past the card count are silently ignored.
    /// </summary>
    public void swapCards(int a, int b)
    {
        if (a >= cards.Count || b >= cards.Count)
            return;

        Tools.Swap(cards, a, b);
    }

    public void exchange(int indexA, int indexB)
    {

    }

    public void forcePerfect()
    {
    }

    public void forceStreakWildFive()
    {
    }

    public void forceStreak()
    {
    }

}
