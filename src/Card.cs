/*
 * Represents a playing card as a value and a suit, with scoring views, short text codes and
 * comparers for the games built on it. Value starts at Ace = 1, so its integer form is the rank
 * with ace low, while PokerValue and GetPokerValue raise the ace to 14. BlackjackValue and
 * CribbageValue both count the ace as 1 and ten through king as 10. The text helpers map values
 * and suits to short codes and back, and the parsers fall back to Ace or Spades for unknown
 * characters.
 */
using UnityEngine;

public class Card
{
    public enum Value
    {
        /// <summary>
        /// Because Ace is 1, casting a Value to int gives its ace-low rank, from Two = 2 up to King
        /// = 13.
        /// </summary>
        Ace = 1, Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten, Jack, Queen, King
    }

    public enum Suit
    {
        Clubs, Diamonds, Hearts, Spades
    }

    public enum SuitColor
    {
        Red, Black
    }

    public Value val;
    public Suit suit;

    public Card()
    {
    }

    public Card(Value newVal, Suit newSuit)
    {
        val = newVal;
        suit = newSuit;
    }

    /// <summary>
    /// Clubs and spades are black; the default branch makes diamonds and hearts red.
    /// </summary>
    public SuitColor suitColor
    {
        get
        {
            switch(suit)
            {
                case Suit.Clubs:
                case Suit.Spades:
                    return SuitColor.Black;
                default:
                    return SuitColor.Red;
            }
        }
    }

    /// <summary>
    /// Ace counts 1, ten and the face cards count 10, and the rest count their rank; for example,
    /// Seven gives 7 and Queen gives 10.
    /// </summary>
    public int BlackjackValue
    {
        get
        {
            switch (val)
            {
                case Value.Ace:
                    return 1;
                case Value.Ten:
                case Value.Jack:
                case Value.Queen:
                case Value.King:
                    return 10;
                default:
                    return (int)val;
            }
        }
    }

    /// <summary>
    /// Ace high: Ace gives 14, King 13 and Two 2.
    /// </summary>
    public int PokerValue
    {
        get
        {
            if (val == Value.Ace)
            {
                return 14;
            }
            else
            {
                return (int)val;
            }
        }
    }

    public int CribbageValue
    {
        get
        {
            switch (val)
            {
                case Value.Ace:
                    return 1;
                case Value.Ten:
                case Value.Jack:
                case Value.Queen:
                case Value.King:
                    return 10;
                default:
                    return (int)val;
            }
        }
    }

    public static int GetPokerValue(Card.Value val)
    {
        if (val == Value.Ace)
        {
            return 14;
        }
        else
        {
            return (int)val;
        }
    }

    /// <summary>
    /// Matches on value and suit, not on reference; other must not be null, since its fields are
    /// read.
    /// </summary>
    public bool Equals(Card other)
    {
        return ((val == other.val) && (suit == other.suit));
    }

    /// <summary>
    /// True for the same rank in any suit; for example, the seven of hearts pairs with the seven of
    /// clubs.
    /// </summary>
    public bool PairsWith(Card other)
    {
        return (val == other.val);
    }

    /// <summary>
    /// The text is the value code only; SuitString gives the suit letter separately.
    /// </summary>
    public override string ToString()
    {
        return Card.ToString(val);
    }

    public static string ToString(Value val)
    {
        switch (val)
        {
            case Value.Ace: return "A";
            case Value.Two: return "2";
            case Value.Three: return "3";
            case Value.Four: return "4";
            case Value.Five: return "5";
            case Value.Six: return "6";
            case Value.Seven: return "7";
            case Value.Eight: return "8";
            case Value.Nine: return "9";
            // Ten renders as the two characters "10", while StringToVal reads ten from 'T' or 't'.
            case Value.Ten: return "10";
            case Value.Jack: return "J";
            case Value.Queen: return "Q";
            case Value.King: return "K";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Parses one character, with letters accepted in either case; any other character, including
    /// '1' or '0', yields Ace.
    /// </summary>
    public static Value StringToVal(char c)
    {
        switch (c)
        {
            case '2': return Value.Two;
            case '3': return Value.Three;
            case '4': return Value.Four;
            case '5': return Value.Five;
            case '6': return Value.Six;
            case '7': return Value.Seven;
            case '8': return Value.Eight;
            case '9': return Value.Nine;
            case 'A':
            case 'a':
                return Value.Ace;
            case 'T':
            case 't':
                return Value.Ten;
            case 'J':
            case 'j':
                return Value.Jack;
            case 'Q':
            case 'q':
                return Value.Queen;
            case 'K':
            case 'k':
                return Value.King;
            default: return Value.Ace;
        }
    }

    public string SuitString()
    {
        switch (suit)
        {
            case Suit.Hearts: return "H";
            case Suit.Diamonds: return "D";
            case Suit.Clubs: return "C";
            case Suit.Spades: return "S";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Accepts the suit letter in either case; any other character yields Spades.
    /// </summary>
    public static Suit StringToSuit(char c)
    {
        switch (c)
        {
            case 'H':
            case 'h':
                return Suit.Hearts;
            case 'D':
            case 'd':
                return Suit.Diamonds;
            case 'C':
            case 'c':
                return Suit.Clubs;
            case 'S':
            case 's':
                return Suit.Spades;
            default: return Suit.Spades;
        }
    }

    public static int CompareByValue(Card a, Card b)
    {
        int pokerValueA = a.PokerValue;
        int pokerValueB = b.PokerValue;

        if (a == b)
        {
            return 0;
        }

        if (pokerValueA == pokerValueB)
        {
            return 1;
        }

        if (pokerValueA > pokerValueB)
        {
            return 1;
        }

        if (pokerValueA < pokerValueB)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Compare by value with ace high.
    /// </summary>
    public static int CompareValue(Value a, Value b)
    {
        // Compares the ace-high numbers; for example, Ace against King compares 14 with 13 and
        // returns 1.
        int pokerValueA = GetPokerValue(a);
        int pokerValueB = GetPokerValue(b);

        if(pokerValueA > pokerValueB)
        {
            return 1;
        }

        if(pokerValueA < pokerValueB)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Compare by value with ace low.
    /// </summary>
    public static int CompareValueStrict(Card a, Card b)
    {
        int valA = (int)a.val;
        int valB = (int)b.val;

        if (a == b)
        {
            return 0;
        }

        if (valA == valB)
        {
            return 1;
        }

        if (valA > valB)
        {
            return 1;
        }

        if (valA < valB)
        {
            return -1;
        }

        return 0;
    }
}
