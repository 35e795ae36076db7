/*
 * Shows a row of chip pips for a hand result. setLabels writes the score and count text, decides
 * how many pips to show, creates any extra pips from the prefab, and leaves the first N active but
 * hidden. show then reveals the active pips one at a time. Pips are kept and reused across calls,
 * so the list only grows. Awake must run before setLabels, since it creates both lists.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PokerSummaryHandView : MonoBehaviour
{
	#region Inspector

	public float pointsPerChip = 150;
	public float delayTimeMax = 0.6f;
	public float delayTimeMin = 0.0333f;
	public float animTime = 0.666f;
	public Anims.Modes animMode = Anims.Modes.Spring;

	public Text title;
	public Text valueCount;
	public Text valueScore;

	public GameObject cardPipPrefab;
	public Transform cardPipParent;

	public bool showChipsByCount = true;

	#endregion
	private int numActiveChips = 0;

	private List<PokerSummaryChipView> pipChips;
    private List<GameObject> cardPips;

    private bool animatePips = false;

	void Awake()
	{
		cardPips = new List<GameObject>();
		pipChips = new List<PokerSummaryChipView>();
	}

	public bool shouldShow()
	{
		return animatePips;
	}

	public void setLabels(float scoreValue, int countValue)
	{
		valueScore.text = Formatter.commaSep(scoreValue, 0);
		valueCount.text = Formatter.commaSep(countValue);

        if(showChipsByCount)
        {
            numActiveChips = countValue;
        }
        else
        {
            // When counting by score, the pip count rounds up: 400 points at 150 per chip gives
            // ceil(2.67) = 3.
            numActiveChips = Mathf.CeilToInt(scoreValue / pointsPerChip);
        }
        //dynamically expand pip count
        int currentCount = cardPips.Count;
        // Runs numActiveChips minus the current count times. pipChips gets a null entry for a pip
        // without a chip view, which keeps both lists aligned by index.
        for (int i = numActiveChips; i > currentCount; --i)
        {
            GameObject go = Object.Instantiate<GameObject>(cardPipPrefab);
            Transform xform = go.transform;
            xform.SetParent(cardPipParent, false);
            xform.SetAsLastSibling();
            cardPips.Add(go);
            pipChips.Add(go.GetComponentInChildren<PokerSummaryChipView>());
        }
        if (numActiveChips > 0)
        {
            this.gameObject.Activate();
            animatePips = true;
            for (int i = 0; i < numActiveChips; ++i)
            {
                cardPips[i].Activate();
                if (pipChips[i] != null)
                {
                    pipChips[i].hide();
                }
                else
                {
					// Pips without a chip view are shrunk to zero scale so that show can grow
					// them.
					cardPips[i].transform.localScale = new Vector3();
				}
           }
            for (int i = numActiveChips; i < cardPips.Count; i++)
            {
                cardPips[i].Deactivate();
            }
        }
        else
        {
            this.gameObject.Deactivate();
            animatePips = false;
            for (int i = 0; i < cardPips.Count; ++i)
            {
                cardPips[i].Deactivate();
            }
        }
	}

	public IEnumerator show()
	{
		if (!animatePips || cardPips.Count <= 0)
		{
			yield break;
		}

        float delayTime = delayTimeMax / cardPips.Count;
		// The step is the smaller of delayTimeMin and delayTimeMax divided over all pips. With 10
		// pips that is min(0.0333, 0.06) = 0.0333 seconds.
		var delay = new WaitForSeconds(Mathf.Min(delayTimeMin, delayTime));

        for (int i = 0; i < cardPips.Count; i++)
        {
            if (cardPips[i].activeSelf)
            {
                if (pipChips[i] != null)
                {
                    pipChips[i].show(true);
                }
                else
                {
                    StartCoroutine(Anims.scale(cardPips[i].transform, 0, 1, animTime, 0, animMode));
                    AudioModel.TriggerImpact(AudioModel.Impact.Light);
                }
				yield return delay;
            }
            else
            {
                // setLabels makes the active pips a prefix of the list, so the first inactive one
                // ends the reveal.
                break;
            }
        }
	}

	public int numChips()
	{
		return numActiveChips;
	}
}
