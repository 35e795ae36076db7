/*
 * Shows the current streak count as comma-separated text, with a dash for zero or any negative
 * value; reset gives the same result as setting zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class PokerStreakView : MonoBehaviour {

    //	============================================================
    //	EDITOR PROPS
    public Text streakLabel;
    private int streak;

    //	============================================================
    //	FUNCTIONS
    public void reset() {
        this.streak = 0;
        this.streakLabel.text = "-";
    }
    public void setStreak(int newStreak) {
        this.streak = newStreak;
        if (this.streak <= 0) {
            this.streakLabel.text = "-";
        } else {
            this.streakLabel.text = Formatter.commaSep(this.streak);
        }
    }
}
