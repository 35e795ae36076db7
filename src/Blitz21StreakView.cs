/*
 * Shows the current streak count, using "-" when there is no streak.
 */
using UnityEngine;
using UnityEngine.UI;


public class Blitz21StreakView : MonoBehaviour {

	public Text streakLabel;

	int streak = 0;
	
    public void reset() {
    	streak = 0;
        streakLabel.text = "-";
    }

    public void setStreak(int newStreak) {
    	streak = newStreak;

    	// Zero or negative values display "-", the same as reset.
    	if (streak <= 0) {
    		streakLabel.text = "-";
    	} else {
	        streakLabel.text = Formatter.commaSep(streak);
	    }
    }
}
