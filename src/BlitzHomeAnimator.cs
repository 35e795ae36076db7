/*
 * Plays a home-screen intro. startAnim hides the background, cards, numbers, letters, effects and
 * logo, then starts animateAll, which runs the stages in order: flame and mask slide, background
 * grows, two cards spin in, numbers and letters pop in one at a time, and the logo appears last.
 * Each tween runs as its own coroutine, so the stage delays, not the tween lengths, decide when
 * the next stage begins.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class BlitzHomeAnimator : MonoBehaviour
{
	public Transform background;
	public Transform flameMask;
	public Transform flameImage;

	public Transform[] cards;

	public GameObject fxParent;

	public Transform[] numbers;
	public Transform[] letters;
	public UnityEngine.UI.Image tetherLogo;

	public Vector3 flamePosStart = Vector3.zero;
	public Vector3 flamePosEnd = Vector3.zero;
	public Vector3 flameMaskPosStart = Vector3.zero;
	public Vector3 flameMaskPosEnd = Vector3.zero;
	public float flameMoveTime = 1f;
	public float flameMaskMoveTime = 1f;
	public Anims.Modes flameMoveMode = Anims.Modes.EaseInOut;
	public Anims.Modes flameMaskMoveMode = Anims.Modes.EaseInOut;

	public float startDelay;

	[TitleAttribute("Background")]
	public Tether.AnimAutoBase flameAnimator;
	public float animTimeBackground;
	public Anims.Modes animModeBackground;
	public AnimationCurve animCurveBackground;
	public float delayBackgroundToCards;

	[TitleAttribute("Cards")]
	public float fxSplashDelay;
	/// <summary>
	/// Card 0 starts at -angStartCards and card 1 at +angStartCards, so with the default 1080 they
	/// spin three full turns in opposite directions.
	/// </summary>
	public float angStartCards = 1080f;
	public Vector2 angEndCards = new Vector2(0f, 0f);
	/// <summary>
	/// x is card 0's starting x position and y is card 1's; the defaults -800 and 800 bring them in
	/// from opposite sides.
	/// </summary>
	public Vector2 posStartCards = new Vector2(-800f, 800f);
	public Vector2 posEndCards = new Vector2(0f, 0f);
	public Anims.Modes moveModeCards = Anims.Modes.Linear;
	public float delayPerCard;
	public float animTimeCards;
	public Anims.Modes animModeCards;
	public AnimationCurve animCurveCards;
	public float delayCardsToNumbers;

	[TitleAttribute("Numbers")]
	public float delayPerNumber;
	public float animTimeNumbers;
	public Anims.Modes animModeNumbers;
	public AnimationCurve animCurveNumbers;
	public float delayNumbersToLetters;

	[TitleAttribute("Letters")]
	public Vector2 letterScaleRange = new Vector2(3f, 1f);
	public float delayPerLetter;
	public float animTimeLetters;
	public Anims.Modes animModeLetters;
	public AnimationCurve animCurveLetters;

	[TitleAttribute("Tether")]
	public float delayLettersToLogo;
	public float logoFadeInTime;
	public Anims.Modes logoFadeInMode = Anims.Modes.EaseInOut;
	public Vector2 logoScaleRange = Vector2.one;
	public float logoScaleTime = 1f;
	public Anims.Modes logoScaleMode = Anims.Modes.EaseInOut;

	void Start()
	{
		startAnim();
	}

	/// <summary>
	/// The Odin button lets the sequence be rerun from the inspector, and the resets below return
	/// every element to its hidden state first.
	/// </summary>
	[ButtonAttribute(ButtonSizes.Large)]
	void startAnim()
	{
		background.localScale = Vector3.zero;

		int ii;
		int len;

		len = cards.Length;
		for (ii = 0; ii < len; ++ii)
			cards[ii].localScale = Vector3.zero;

		len = numbers.Length;
		for (ii = 0; ii < len; ++ii)
			numbers[ii].localScale = Vector3.zero;

		len = letters.Length;
		for (ii = 0; ii < len; ++ii)
			letters[ii].localScale = Vector3.zero;

		fxParent.Deactivate();
		// The logo starts fully transparent and is shown only in the final stage.
		tetherLogo.color = Colors.white(0f);

		StartCoroutine(animateAll());
	}

	System.Collections.IEnumerator animateCards()
	{
		// cards[0] and cards[1] are indexed directly, so cards needs at least two entries; any
		// extra cards keep the zero scale set in startAnim.
		cards[0].gameObject.Activate();
		cards[1].gameObject.Activate();

		cards[0].localScale = Vector3.one;
		cards[1].localScale = Vector3.one;
		// The interpolation runs linearly, so rotation follows pct directly, while position uses
		// pct2 eased by moveModeCards. Only x moves; y and z stay at 0.
		StartCoroutine(Anims.interp(animTimeCards, 0f, Anims.Modes.Linear,
			(pct) =>
			{
				float pct2 = Anims.getPct(pct, 1f, moveModeCards);
				cards[0].transform.localPosition = new Vector3(Mathf.Lerp(posStartCards.x, posEndCards.x, pct2), 0f, 0f);
				cards[0].transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(-angStartCards , angEndCards.x, pct));
				cards[1].transform.localPosition = new Vector3(Mathf.Lerp(posStartCards.y, posEndCards.y, pct2), 0f, 0f);
				cards[1].transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(angStartCards, angEndCards.y, pct));
			}
		));

		// The splash effects and impact sound wait fxSplashDelay from the start of the card tween,
		// not from its end.
		yield return new WaitForSeconds(fxSplashDelay);
		AudioModel.TriggerImpact();
		fxParent.Activate();
	}

	System.Collections.IEnumerator animateAll()
	{
		yield return new WaitForSeconds(startDelay);

		// animate the flame/mask
		StartCoroutine(Anims.localMove(flameImage, flamePosStart, flamePosEnd, flameMoveTime, 0f, flameMoveMode));
		StartCoroutine(Anims.localMove(flameMask, flameMaskPosStart, flameMaskPosEnd, flameMaskMoveTime, 0f, flameMaskMoveMode));

		// While the background grows from 0 to 1, this coroutine waits only
		// delayBackgroundToCards, so the cards can start before the background finishes.
		StartCoroutine(Anims.scale(background, 0f, 1f, animTimeBackground, 0f, animModeBackground, () => { }, animCurveBackground));
		yield return new WaitForSeconds(delayBackgroundToCards);

		StartCoroutine(animateCards());

		yield return new WaitForSeconds(delayCardsToNumbers);

		int len = numbers.Length;
		for (int ii = 0; ii < len; ++ii)
		{
			// The first item skips the wait. For example, three numbers with delayPerNumber 0.2
			// start at 0, 0.2 and 0.4 seconds.
			if (ii > 0)
				yield return new WaitForSeconds(delayPerNumber);

			StartCoroutine(
				Anims.scale(numbers[ii],
					0f,
					1f,
					animTimeNumbers,
					0f,
					animModeNumbers,
					null,
					animCurveNumbers));

			AudioModel.TriggerImpact();
		}

		// This delay is measured from the start of the last number, not from when its scale tween
		// ends.
		yield return new WaitForSeconds(delayNumbersToLetters);

		len = letters.Length;
		for (int ii = 0; ii < len; ++ii)
		{
			if (ii > 0)
				yield return new WaitForSeconds(delayPerLetter);

			StartCoroutine(
				Anims.scale(letters[ii],
					letterScaleRange.x,
					letterScaleRange.y,
					animTimeLetters,
					0f,
					animModeLetters,
					null,
					animCurveLetters));

			AudioModel.TriggerImpact();
		}

		yield return new WaitForSeconds(delayLettersToLogo);

		StartCoroutine(Anims.fadeIn(tetherLogo, logoFadeInTime, 0f, Anims.Modes.EaseInOut));
		// The fade and the scale start together. The default logoScaleRange of (1, 1) leaves the
		// logo's size unchanged.
		StartCoroutine(Anims.scale(tetherLogo.transform, logoScaleRange.x, logoScaleRange.y, logoScaleTime, 0f, logoScaleMode));
	}

}
