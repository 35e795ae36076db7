/*
 * Shows the best poker hand of the day and the best of all time, as stored in PlayerPrefs, in two
 * debug text fields once at Start. prepareView reads each record's type, score, size and cards,
 * rebuilds the card lists, and formats both records with a shared StringBuilder.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PokerHandDebugger : MonoBehaviour
{
    public Text debugTextToday;
    public Text debugTextAlltime;
    int bestHandScoreToday;
    int bestHandSizeToday;
    int bestHandScoreAlltime;
    int bestHandSizeAlltime;
    List<Card> bestHandToday = new List<Card>(5);
    List<Card> bestHandAlltime = new List<Card>(5);
    PokerGameSession.HandType bestHandTypeToday;
    PokerGameSession.HandType bestHandTypeAlltime;

    private void prepareView()
    {
        var now = System.DateTime.Now;
        var dateToday = PlayerPrefs.GetInt("Poker_TopHandScoreTodayDay", -1);
        var yearToday = PlayerPrefs.GetInt("Poker_TopHandScoreTodayYear", -1);
        // Missing keys fall back to the fields' current values, which on the first call are 0 and
        // the enum's zero value. The stored day and year default to -1 and are only displayed.
        bestHandScoreToday = PlayerPrefs.GetInt("Poker_TopHandScoreToday", bestHandScoreToday);
        bestHandTypeToday = (PokerGameSession.HandType)PlayerPrefs.GetInt("Poker_TopHandTypeToday", (int)bestHandTypeToday);
        bestHandSizeToday = PlayerPrefs.GetInt("Poker_TopHandSizeToday", bestHandSizeToday);
        bestHandToday.Clear();
        // The stored size sets how many cards are read, and a size of 0 leaves the list empty. A
        // missing card key yields suit 0 with value 2.
        for (int ii = 0; ii < bestHandSizeToday; ii++)
        {
            int suit = PlayerPrefs.GetInt("Poker_TopHandToday_S" + ii, 0);
            int val = PlayerPrefs.GetInt("Poker_TopHandToday_V" + ii, 2);
            bestHandToday.Add(new Card((Card.Value)val, (Card.Suit)suit));
        }
        bestHandScoreAlltime = PlayerPrefs.GetInt("Poker_TopHandScoreAlltime", bestHandScoreAlltime);
        bestHandTypeAlltime = (PokerGameSession.HandType)PlayerPrefs.GetInt("Poker_TopHandTypeAlltime", (int)bestHandTypeAlltime);
        bestHandSizeAlltime = PlayerPrefs.GetInt("Poker_TopHandSizeAlltime", bestHandSizeAlltime);
        bestHandAlltime.Clear();
        for (int ii = 0; ii < bestHandSizeAlltime; ii++)
        {
            int suit = PlayerPrefs.GetInt("Poker_TopHandAlltime_S" + ii, 0);
            int val = PlayerPrefs.GetInt("Poker_TopHandAlltime_V" + ii, 2);
            bestHandAlltime.Add(new Card((Card.Value)val, (Card.Suit)suit));
        }

        StringBuilder sb = new StringBuilder();
        // The header lists the day/year, hand type, score and size, and each card follows with its
        // index counted from 1, its value and its suit string.
        sb.AppendFormat("Today[{0}/{1}] T[{2}] S[{3}] Z[{4}]:\n", dateToday, yearToday, bestHandTypeToday, bestHandScoreToday, bestHandSizeToday);
        for (int ii = 0; ii < bestHandToday.Count; ii++)
        {
            sb.AppendFormat(" C{0}[{1}{2}] ", ii + 1, bestHandToday[ii].ToString(), bestHandToday[ii].SuitString());
        }
        debugTextToday.text = sb.ToString();

        // Emptying the builder lets the all-time text reuse it without carrying over today's
        // lines.
        sb.Remove(0, sb.Length);
        sb.AppendFormat("Alltime T[{0}] S[{1}] Z[{2}]:\n", bestHandTypeAlltime, bestHandScoreAlltime, bestHandSizeAlltime);
        for (int ii = 0; ii < bestHandAlltime.Count; ii++)
        {
            sb.AppendFormat(" C{0}[{1}{2}] ", ii + 1, bestHandAlltime[ii].ToString(), bestHandAlltime[ii].SuitString());
        }
        debugTextAlltime.text = sb.ToString();

    }

    // Use this for initialization
    void Start()
    {
        prepareView();
    }
}
