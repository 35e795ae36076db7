/*
 * Shows a poker summary of three best hands (this game, today and all time), each as a score, a
 * hand-type label and a row of card images that fan from start to end poses. setBestHand fills the
 * labels and sprites, hides the three group parents and snaps every card to its start pose. The
 * show coroutine then fades the view in and spreads the groups one after another. setAudioModel
 * must be called before show, since animateCards plays the flop sound through that model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PokerSummaryBestHandView : MonoBehaviour
{

	#region Inspector

	public float handSpreadSpeed = 0.4f; // each cards spread
	public float handSpreadDelay = 0.1f; // each cards spread offset
	public float handSpreadDelayStart = 0.1f; // each hand start
	public Anims.Modes handSpreadMode = Anims.Modes.EaseOut;

	// graphic resources
	public Sprite spriteBack;
	public Sprite[] spriteC; // clubs sprites
	public Sprite[] spriteD; // diamonds sprites
	public Sprite[] spriteH; // hearts sprites
	public Sprite[] spriteS; // spades sprites

	// parents
	public GameObject bestGameParent;
	public GameObject bestTodayParent;
	public GameObject bestAlltimeParent;

	/// <summary>
	/// Start and end poses are indexed by card slot and shared by all three groups, so each array
	/// needs an entry for every slot of every card set.
	/// </summary>
	public float[] cardStartAng;
	public float[] cardEndAng;
	public Vector2[] cardStartPos;
	public Vector2[] cardEndPos;

	public Image[] bestCardsGame;
	public Image[] bestCardsToday;
	public Image[] bestCardsAlltime;

	// labels
	public Text bestScoreGame;
	public Text bestScoreToday;
	public Text bestScoreAlltime;
	public Text bestTypeGame;
	public Text bestTypeToday;
	public Text bestTypeAlltime;

	private SummaryAudioModel audioModel;

	#endregion

	// interface method
	public void setAudioModel(SummaryAudioModel newModel)
	{
		audioModel = newModel;
	}

	// interface method
	public void setBestHand(List<Card> handGame, List<Card> handToday, List<Card> handAlltime,
		int scoreGame, int scoreToday, int scoreAlltime, PokerGameSession.HandType handTypeGame,
		PokerGameSession.HandType handTypeToday, PokerGameSession.HandType handTypeAlltime)
	{
		if (bestScoreGame != null)
		{
			bestScoreGame.text = Formatter.commaSep(scoreGame);
			bestScoreToday.text = Formatter.commaSep(scoreToday);
			bestScoreAlltime.text = Formatter.commaSep(scoreAlltime);
		}
		bestTypeGame.text = PokerGameSession.ToString(handTypeGame);
		bestTypeToday.text = PokerGameSession.ToString(handTypeToday);
		bestTypeAlltime.text = PokerGameSession.ToString(handTypeAlltime);

		// For a three-card hand in five slots, hand[0..2] land in slots 4, 3 and 2, and the next
		// loop puts the card back into slots 1 and 0.
		for (int i = 0; i < bestCardsGame.Length && i < handGame.Count; ++i) // get cards out backwards
		{
			bestCardsGame[4 - i].sprite = getSprite(handGame[i]);
		}
		for (int i = handGame.Count; i < bestCardsGame.Length; ++i) // fill empty holes backwards
		{
			bestCardsGame[4 - i].sprite = spriteBack;
		}

		for (int i = 0; i < bestCardsToday.Length && i < handToday.Count; ++i) // get cards out backwards
		{
			bestCardsToday[4 - i].sprite = getSprite(handToday[i]);
		}
		for (int i = handToday.Count; i < bestCardsToday.Length; ++i) // fill empty holes backwards
		{
			bestCardsToday[4 - i].sprite = spriteBack;
		}

		for (int i = 0; i < bestCardsAlltime.Length && i < handAlltime.Count; ++i) // get cards out backwards
		{
			bestCardsAlltime[4 - i].sprite = getSprite(handAlltime[i]);
		}
		for (int i = handAlltime.Count; i < bestCardsAlltime.Length; ++i) // fill empty holes backwards
		{
			bestCardsAlltime[4 - i].sprite = spriteBack;
		}

		// Hiding the parents and resetting poses here means show always starts from a hidden,
		// stacked state, even after an earlier show left the cards fanned.
		Tools.Hide(bestGameParent);
		Tools.Hide(bestTodayParent);
		Tools.Hide(bestAlltimeParent);
		prepareCards(bestCardsGame);
		prepareCards(bestCardsToday);
		prepareCards(bestCardsAlltime);
	}

	// coroutine that sets up our hands to animate in the Hand Card Area
	public IEnumerator show()
	{
		float fadeSpeed = 0.0667f;
		var fanDelay = new WaitForSeconds(0.3f);

		// The whole view fades in over 0.3 seconds before any fan starts, and each later group
		// starts 0.3 seconds after the previous one.
		yield return Anims.fadeIn(this.gameObject, 0.3f, 0f, Anims.Modes.EaseInOut);
		animateCards(bestCardsGame, 0);
		StartCoroutine(Anims.fadeIn(bestGameParent, fadeSpeed));

		yield return fanDelay;
		animateCards(bestCardsToday, 1);
		StartCoroutine(Anims.fadeIn(bestTodayParent, fadeSpeed));

		yield return fanDelay;
		animateCards(bestCardsAlltime, 2);
		StartCoroutine(Anims.fadeIn(bestAlltimeParent, fadeSpeed));

		yield return fanDelay;
	}

	// ready function sets the cards to their starting positions and scales
	private void prepareCards(Image[] cardSet)
	{
		for (int card = 0; card < cardSet.Length; ++card)
		{
			cardSet[card].transform.localEulerAngles = new Vector3(0, 0, cardStartAng[card]);
			cardSet[card].transform.localPosition = cardStartPos[card];
		}
	}

	// animate function sends the cards the their respective animations.  also plays a sound.
	private void animateCards(Image[] cardSet, int which)
	{

		// which is the group number 0, 1 or 2 and is passed straight through to PlayDelayed.
		audioModel.PlayDelayed(audioModel.cardFlop, which, handSpreadDelayStart); // schedule sound effect

		float delayForSet = 0.0f;
		for (int i = 0; i < cardSet.Length; ++i)
		{
			StartCoroutine(animateCard(cardSet[i].transform, delayForSet, cardStartAng[i], cardEndAng[i], cardStartPos[i], cardEndPos[i]));
			delayForSet += handSpreadDelay;
		}
	}

	// coroutine to animate a single card
	private IEnumerator animateCard(Transform xf, float delay, 
		float angStart, float andEnd, Vector3 posStart, Vector3 posEnd)
	{
		// The per-card offset is added to handSpreadSpeed in the first argument, while
		// handSpreadDelayStart is passed unchanged. With defaults, card 0 passes 0.4 and card 4
		// passes 0.8. Each frame the callback lerps angle and position by pct.
		yield return Anims.interp(handSpreadSpeed + delay, handSpreadDelayStart, 
			handSpreadMode, pct =>
		{
			xf.transform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(angStart, andEnd, pct));
			xf.transform.localPosition = Vector3.Lerp(posStart, posEnd, pct);
		});
	}

	private Sprite getSprite(Card model)
	{
		// A card's sprite index is its value minus one, so value 1 uses element 0 and value 13
		// uses element 12. Out-of-range values are logged and clamped, so 14 shows element 12. A
		// suit not in the switch yields spriteBack.
		int index = ((int)model.val) - 1;
		if (index < 0 || index >= 13)
		{
			Debug.LogFormat("Broke something with index {0}", index);
			index = Mathf.Clamp(index, 0, 12);
		}
		switch (model.suit)
		{
			case Card.Suit.Clubs: return spriteC[index];
			case Card.Suit.Diamonds: return spriteD[index];
			case Card.Suit.Hearts: return spriteH[index];
			case Card.Suit.Spades: return spriteS[index];
		}
		return spriteBack;
	}
}
