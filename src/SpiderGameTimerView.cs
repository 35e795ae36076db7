/*
 * Extends the game timer display with a count of completed spider stacks, shown as "done / max".
 * When a change is animated, it spawns a floating "+n" effect that travels toward the stack label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiderGameTimerView : GameTimerView
{
    // refs
    public Text stackLabel;
    public Image stackIcon;

    // spider stacks
    public int stacksDone = 0;
    public int stacksMax = 0;

    //--------------------------------------------
    #region Init
    void Start()
    {
        displayScore = 0.0f;
        currentScore = 0.0f;
        score.text = "0";
        // The label stays "-" until setMaxStacks or setStacks gives it a value.
        stackLabel.text = "-";
    }

    void Update()
    {
        if (collecting) updateScoreCollection();
    }
    #endregion

    //--------------------------------------------
    #region Update
    public void setStacks(int newStacks, bool animated, Vector3 atPos)
    {
        // For example, if stacksDone is 3 and newStacks is 4 with stacksMax 8, the label reads "4
        // / 8" and the effect shows "+1".
        var delta = newStacks - stacksDone;
        stacksDone = newStacks;
        stackLabel.text = newStacks + " / " + stacksMax;

        // animate
        if (animated) spawnStackDeltaEffect(delta, atPos);
    }

    public void setMaxStacks(int stacks)
    {
        stacksMax = stacks;
        // Changing the maximum also resets the count to zero without an effect.
        setStacks(0, false, Vector3.zero);
    }
    #endregion

    //--------------------------------------------
    #region Animate
    void spawnStackDeltaEffect(float delta, Vector3 fromPos)
    {
        var sText = "+" + Mathf.RoundToInt(delta);
        var color = Colors.green();
        spawnDeltaEffect(sText, color, fromPos, stackLabel.transform.worldRect());
    }
    #endregion
}
