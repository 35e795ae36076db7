/*
 * Hands out suit icons by picking a prefab array by requested size and cloning the entry for the
 * suit. Other code reaches it through the instance set in Awake.
 */
using UnityEngine;

public class FX : MonoBehaviour
{
    public static FX instance;

    public GameObject[] suits150, suits80, suits40, suits20;

    void Awake()
    {
        instance = this;
    }

    public GameObject getSuit(Card.Suit suit, int size)
    {
        int s = (int)suit;
        GameObject ret = null;

        // Above 80 uses suits150, 40 to 80 uses suits80, 20 to 39 uses suits40 and below 20 uses
        // suits20. For example, size 50 clones suits80.
        if (size > 80)
        {
            if (suits150.Length > s)
                ret = suits150[s];
        }
        else if (size >= 40)
        {
            if (suits80.Length > s)
                ret = suits80[s];
        }
        else if (size >= 20)
        {
            if (suits40.Length > s)
                ret = suits40[s];
        }
        else
        {
            if (suits20.Length > s)
                ret = suits20[s];
        }

        // Null when the chosen array has no entry for this suit.
        if (ret != null)
            return Instantiate(ret);
        else
            return null;
    }
}
