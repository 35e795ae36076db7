/*
 * Plays the home screen intro once on start. All pieces are hidden first. A coroutine chain then
 * brings in two cards, a chip and flame, sliding banners, staggered title letters and the byline,
 * and finally starts an endless bullet-flipping loop. Many child coroutines are started without
 * being awaited, so the serialized delays decide how they overlap. Whether the cross-promo panel
 * shows depends on a launch counter kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine.UI;

public class PokerHomeAnimator : MonoBehaviour {
    public PromoSelector crossPromoPanel;
    public GameObject[] letterTexas;
	public GameObject[] letterSolitaire;
	public GameObject[] pokerCards;
    public GameObject[] parentCards;
	public GameObject parentTexasBG;
    public GameObject parentSolitaireBG;
	public GameObject parentChip;
	public GameObject parentFlame;
    public GameObject parentByline;
    public GameObject parentStudios;
	public GameObject parentFX;
	public Image bulletR;
	public Image bulletL;
	public Sprite[] bulletImages;
	public Color[] bulletColors;
	public Tether.AnimAutoBase flameScale;

	public AnimationCurve scaleCurveTexas;
	public AnimationCurve scaleCurveHoldem;
	public int bulletOffset;
	public AnimationCurve bulletAngCurve;
	public float startDelay = 2;

	// Card Animations
	[Header("Card Animations")]
	public float angStartCards = 1080;
	public Vector2 angEndCards = new Vector2(0,0);
	public Vector2 posStartCards = new Vector2(-800, 800);
	public Vector2 posEndCards = new Vector2(0, 0);
	public float animTimeCards = 0.5f;
	public Anims.Modes moveModeCards = Anims.Modes.Linear;

	// Chip and Flame
	[Header("Chip and Flame")]
	public Vector2 scaleChip = new Vector2(0.5f, 1);
	public Vector2 scaleFlame = new Vector2(0.5f, 1);
	public Anims.Modes scaleModeFlame = Anims.Modes.SpringTight;
	public Anims.Modes scaleModeChip = Anims.Modes.SpringTight;
	public float scaleTimeFlame = 0.6f;
	public float scaleTimeChip = 0.6f;
	public float scaleDelayFlame = 0.6f;

	// Cards
	[Header("Post-card delay")]
	public float postCardDelay = 0.25f;
	public float fxSplashDelay = 0.1f;
	public float postFlameDelay = 0.25f;

	// Banner BG
	[Header("Banner animations")]
	public float bannerBGWidth = 1500;
	public float bannerBGDelay = 0.2f;
	public float bannerMoveTime = 0.2f;
	public Anims.Modes bannerMoveMode = Anims.Modes.EaseOut;

	// header text
	public float bannerLetterDelay = 0.5f;
	[Header("Main Title")]
	public float texasLetterWait = 0.2f;
	public float fadeTimeTexas = 0.2f;
	public float scaleTimeTexas = 0.7f;
	public Anims.Modes scaleModeTexas = Anims.Modes.Spring;

	[Header("Holdem Subtitle")]
	public float holdemDelay = 0.25f;
	public float holdemLetterDelay = 0.05f;
	public float fadeTimeHoldem = 0.2f;
	public float scaleTimeHoldem = 0.2f;
	public Anims.Modes scaleModeHoldem = Anims.Modes.EaseOut;

	[Header("Byline animation")]
	public float byLineDelay = 1;

	// Bullets
	[Header("Bullet Animations")]
	public float bulletScaleTime = 0.2f;
    public Anims.Modes bulletScaleMode = Anims.Modes.Spring;
    public float bulletCycleTime = 1f;
    public float bulletDelayTime = 0.3f;
	public float bulletAngTime = 0.3f;
	public Anims.Modes bulletAngMode = Anims.Modes.EaseInOut;

    void Start () {
        prepareView();
        StartCoroutine(animateIntro());
    }

    void prepareView() {
        // show promo panel 
        crossPromoPanel.gameObject.Deactivate();
        // Counts launches: the first three bump the stored count and leave the panel hidden. From
        // the fourth launch on, the panel is shown and the count is no longer written.
        int numSeen = PlayerPrefs.GetInt("crossPromo_seen_Poker", 0);
        if (numSeen < 3) {
            PlayerPrefs.SetInt("crossPromo_seen_Poker", numSeen + 1);
        } else {
            crossPromoPanel.gameObject.Activate();
        }

		// hide everything initially
		foreach (GameObject letter in letterTexas) {
            Tools.Hide(letter);
		}

		foreach (GameObject letter in letterSolitaire) {
            Tools.Hide(letter);
		}

		// Every card is deactivated here, but animateCards activates only the first two.
		foreach (GameObject card in pokerCards) {
			card.Deactivate();
		}

		parentChip.Deactivate();
		parentFlame.Deactivate();
        parentTexasBG.Deactivate();
        parentSolitaireBG.Deactivate();

        Tools.Hide(parentByline);
        Tools.Hide(parentStudios);
        parentFX.Deactivate();

        bulletR.gameObject.Deactivate();
        bulletL.gameObject.Deactivate();
    }

    IEnumerator animateIntro() {
        yield return new WaitForSeconds(startDelay);

        yield return animateCards();

        parentTexasBG.Activate();
        parentSolitaireBG.Activate();
        // The two banners slide in from opposite sides: Texas from the right, and Solitaire from
        // the left after bannerBGDelay.
        StartCoroutine(Anims.localMove(parentTexasBG.transform, Vector3.right * bannerBGWidth, Vector3.zero, bannerMoveTime, 0, bannerMoveMode));
        StartCoroutine(Anims.localMove(parentSolitaireBG.transform, Vector3.right * -bannerBGWidth, Vector3.zero, bannerMoveTime, bannerBGDelay, bannerMoveMode));

        yield return new WaitForSeconds(bannerLetterDelay);

        // One wait object is reused for every letter. Each letter starts texasLetterWait after the
        // previous one while earlier fades and scales keep running.
        WaitForSeconds letterWait = new WaitForSeconds(texasLetterWait);
		foreach (GameObject letter in letterTexas) {

			StartCoroutine(Anims.fadeIn(letter, fadeTimeTexas, 0, Anims.Modes.EaseOut));
			StartCoroutine(scaleInTile(letter.transform, scaleTimeTexas, scaleModeTexas, scaleCurveTexas));
            yield return letterWait;
		}

	    yield return new WaitForSeconds(holdemDelay);

        // Byline and studio text fade in with their own delays, so they run alongside the subtitle
        // letters.
        if (parentByline != null) {
            StartCoroutine(Anims.fadeIn(parentByline, 0.3f, byLineDelay, Anims.Modes.EaseInOut));
        }
        StartCoroutine(Anims.fadeIn(parentStudios, 0.3f, byLineDelay + 0.2f, Anims.Modes.EaseInOut));
        
        WaitForSeconds subtitleWait = new WaitForSeconds(holdemLetterDelay);
		foreach (GameObject letter in letterSolitaire) {
			
			StartCoroutine(Anims.fadeIn(letter, fadeTimeHoldem, 0, Anims.Modes.EaseInOut));
			StartCoroutine(scaleInTile(letter.transform, scaleTimeHoldem, scaleModeHoldem, scaleCurveHoldem));
			yield return subtitleWait;
		}

        // bullets 
		StartCoroutine(animateBullets());
        parentFX.Activate();
	}

	IEnumerator animateCards()
	{
		pokerCards[0].Activate();
		pokerCards[1].Activate();
		// The auto flame animation stays off until the flame has been activated and its scale-in
		// started.
		flameScale.enabled = false;

		// cards
		StartCoroutine(Anims.interp(animTimeCards, 0, Anims.Modes.Linear, (pct) => {
			// Position follows the eased percent while rotation uses the raw linear one. Card 0
			// turns from -angStartCards and card 1 from +angStartCards, so they spin in opposite
			// directions. The X of posStartCards and posEndCards belongs to card 0 and the Y to
			// card 1.
			float adjpct = Anims.getPct(pct, 1, moveModeCards);

			pokerCards[0].transform.localPosition = new Vector3(Mathf.Lerp(posStartCards.x, posEndCards.x, adjpct), 0, 0);
			pokerCards[0].transform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(-angStartCards, angEndCards.x, pct));
			pokerCards[1].transform.localPosition = new Vector3(Mathf.Lerp(posStartCards.y, posEndCards.y, adjpct), 0, 0);
			pokerCards[1].transform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(angStartCards, angEndCards.y, pct));
		}));

		yield return new WaitForSeconds(postCardDelay);

        // Made invisible before activation, so the fades below start from hidden.
        Tools.Hide(parentChip);
        Tools.Hide(parentFlame);

		// chips and flame
		float fadeTimeChip = 0.2f;
		parentChip.Activate();
		parentFlame.Activate();
		StartCoroutine(Anims.fadeIn(parentChip, fadeTimeChip, 0, Anims.Modes.EaseInOut));
		StartCoroutine(Anims.fadeIn(parentFlame, fadeTimeChip, 0, Anims.Modes.EaseInOut));
		StartCoroutine(Anims.scale(parentChip.transform, scaleChip.x, scaleChip.y, scaleTimeChip, 0, scaleModeChip)); 
		// The flame's scale waits scaleDelayFlame, so the chip grows first.
		StartCoroutine(Anims.scale(parentFlame.transform, scaleFlame.x, scaleFlame.y, scaleTimeFlame, scaleDelayFlame, scaleModeFlame)); 

        yield return new WaitForSeconds(fxSplashDelay);
        parentFX.Activate();

		flameScale.enabled = true;
		yield return new WaitForSeconds(postFlameDelay);
	}

    IEnumerator scaleInTile(Transform trans, float time, Anims.Modes mode, AnimationCurve curve) {
        yield return Anims.interp(time, 0, Anims.Modes.Linear, (float pct) =>
        {
            // Uniform scale equals the eased percent, so a percent of 1 gives full size.
            float adjpct = Anims.getPct(pct, 1, mode, curve);
            trans.localScale = Vector3.one * adjpct;
        });
	}

	IEnumerator animateBullets()
    {
        bulletR.gameObject.Activate();
        bulletL.gameObject.Activate();

        StartCoroutine(Anims.scale(bulletR.transform, 0, 1, bulletScaleTime, 0, bulletScaleMode));
        StartCoroutine(Anims.scale(bulletL.transform, 0, 1, bulletScaleTime, 0, bulletScaleMode));

        // The left bullet starts one image ahead, so the two bullets show different images.
        int imgIndexR = 0;
        int imgIndexL = 1;

		while(true)
		{
            StartCoroutine(spinBullet(bulletR, imgIndexR, 0));
            // Each cycle steps the starting image by bulletOffset, wrapping at the image count.
            // With four images and an offset of 1, the right bullet flips 0 to 1, then 1 to 2, and
            // so on.
            imgIndexR = (imgIndexR + bulletOffset) % bulletImages.Length;

            // The left bullet flips bulletDelayTime after the right one.
            StartCoroutine(spinBullet(bulletL, imgIndexL, bulletDelayTime));
            imgIndexL = (imgIndexL + bulletOffset) % bulletImages.Length;

            yield return new WaitForSeconds(bulletCycleTime);
		}
	}

    IEnumerator spinBullet(Image parent, int imgIndex, float delay) {
        // Flips the bullet 180 degrees around Y. It shows imgIndex for the first half and switches
        // to the next image once the bullet is edge-on at 90 degrees, where the swap can't be
        // seen. bulletColors must be at least as long as bulletImages.
        int nextIndex = (imgIndex + 1) % bulletImages.Length;
        yield return Anims.interp(bulletAngTime, delay, Anims.Modes.Linear, (float pct) =>
        {
            float adjpct = Anims.getPct(pct, 1, bulletAngMode, bulletAngCurve);
            float angle = Mathf.Lerp(0, 180, adjpct);

            if (angle >= 90f)
            {
                // Comparing first means the sprite and color are set only at the change, not on
                // every frame.
                if (parent.sprite != bulletImages[nextIndex])
                {
                    parent.sprite = bulletImages[nextIndex];
                    parent.color = bulletColors[nextIndex];
                }
            }
            else
            {
                if (parent.sprite != bulletImages[imgIndex])
                {
                    parent.sprite = bulletImages[imgIndex];
                    parent.color = bulletColors[imgIndex];
                }
            }

            parent.transform.localEulerAngles = new Vector3(0, angle, 0);
        });
    }
}
