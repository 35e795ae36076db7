/*
 * Displays one card stack's blackjack total and a delayed hint arrow. updateScore reads
 * stack.blackjackSum and shows either one total or a low and a high split total, each with an
 * optional scale bump. updateHint either sets the arrow directly or starts a countdown in
 * showHintTime. Update counts it down and then fades and slides the arrow in. showFlare moves the
 * flare once.
 */
using UnityEngine;
using UnityEngine.UI;


public class Blitz21StackView : MonoBehaviour {

	public Transform flare;
    public Text scoreLabel;
    public Text scoreSplitLow;
    public Text scoreSplitHi;
    public GameObject scoreSplitParent;
	public CardStack stack;
	public Image hintArrow;
	public float hintMoveDelay = 0f;

	/// <summary>
	/// Seconds left before the hint arrow appears. Zero means no reveal is pending.
	/// </summary>
	float showHintTime = 0f;

	public float hintArrowMaxAlpha = 0.2f;
	public float hintArrowFadeTime = 0.5f;
	public float hintMoveDist = 50f;
	public float hintMoveTime = 0.5f;
	public Anims.Modes hintMoveMode = Anims.Modes.EaseOut;

	public Vector2 flareDist = new Vector2(-300, 400);
	public float flareTime = 0.5f;
	public Anims.Modes flareMode = Anims.Modes.Linear;

	public float scoreBumpScale = 2f;
	public float scoreBumpScaleSplit = 1.5f;
	public float scoreBumpTime = 0.3f;
	public float scoreBumpDelay = 0.2f;
	public Anims.Modes scoreBumpMode = Anims.Modes.EaseOut;

	public float showHintDelay = 3f;

    /// <summary>
    /// Starts in single-total mode with empty texts.
    /// </summary>
    void Awake() {
        scoreSplitParent.Deactivate();
        scoreLabel.gameObject.Activate();

        scoreLabel.text = string.Empty;
        scoreSplitHi.text = string.Empty;
        scoreSplitLow.text = string.Empty;
    }

    public void showFlare() {
    	// Both flareDist components are used as heights on the local y axis: by default the flare
    	// travels from -300 to 400.
    	StartCoroutine(Anims.localMove(flare, Vector3.up * flareDist.x, Vector3.up * flareDist.y,
    		flareTime, 0f, flareMode));
    }

	public void updateScore(bool animated = false) {
		bool hasSplit = false;
		// On a split the two shown totals differ by 10: a sum of 17 displays as 7 and 17.
		int sum = stack.blackjackSum(out hasSplit);

        if (hasSplit) {
            scoreSplitParent.Activate();
            scoreLabel.gameObject.Deactivate();

            scoreSplitLow.text = Formatter.commaSep(sum - 10);
            scoreSplitHi.text = Formatter.commaSep(sum);

            if (animated) {
                StartCoroutine(Anims.scale(scoreSplitLow.transform, scoreBumpScaleSplit, 1f,
                	scoreBumpTime, 0f, scoreBumpMode));

                // The high value bumps scoreBumpDelay after the low value, so the two pulse one
                // after the other.
                StartCoroutine(Anims.scale(scoreSplitHi.transform, scoreBumpScaleSplit, 1f,
                	scoreBumpTime, scoreBumpDelay, scoreBumpMode));
            }
        } else {
            scoreSplitParent.Deactivate();
            scoreLabel.gameObject.Activate();

            scoreLabel.text = Formatter.commaSep(sum);

            if (animated) {
                StartCoroutine(Anims.scale(scoreLabel.transform, scoreBumpScale, 1f,
                	scoreBumpTime, 0f, scoreBumpMode));
            }
        }
	}

	/// <summary>
	/// An animated enable while the arrow is off only starts the showHintDelay countdown (3 s by
	/// default) and does not show the arrow. An animated disable while it is on fades the arrow to
	/// transparent and disables it when the fade ends.
	/// </summary>
	public void updateHint(bool enabled, bool animated = true) {

		if (animated) {
			if (enabled && !hintArrow.enabled) {
				showHintTime = showHintDelay;

				hintArrow.enabled = false;
			} else if (!enabled && hintArrow.enabled) {
				// Clearing the countdown stops Update from showing the arrow again after this
				// fade.
				showHintTime = 0f;

	            StartCoroutine(Anims.color(hintArrow, Colors.white(0f), hintArrowFadeTime,
	                0f, Anims.Modes.EaseInOut, () => {
	                    hintArrow.enabled = false;
	                }));
			} else {
				// A disable cancels a countdown that may still be pending.
				if (!enabled) {
					showHintTime = 0f;
				}
				hintArrow.enabled = enabled;
			}
		} else {
			// Without animation the state applies at once, and any pending reveal is cancelled.
			hintArrow.enabled = enabled;
			showHintTime = 0f;
		}
	}

	void Update() {
		// When the countdown crosses zero, the arrow is enabled at alpha 0 and fades up to
		// hintArrowMaxAlpha.
		if (showHintTime > 0f) {
			showHintTime -= Time.deltaTime;

			if (showHintTime <= 0f) {
				hintArrow.enabled = true;
				hintArrow.color = Colors.white(0f);

	            StartCoroutine(Anims.color(hintArrow, Colors.white(hintArrowMaxAlpha), 
	            	hintArrowFadeTime, 0f, Anims.Modes.EaseInOut));

	            var hintParentRect = (RectTransform)hintArrow.transform.parent;
	            var hintRect = (RectTransform)hintArrow.transform;
	            var startPoint = Vector3.zero;
	            var endPoint = Vector3.up * hintMoveDist;

	            // The end point is passed first, so the arrow drops from hintMoveDist above back
	            // to its resting position after hintMoveDelay.
	            StartCoroutine(Anims.localMove(hintArrow.transform, endPoint, startPoint, 
	            	hintMoveTime, hintMoveDelay, hintMoveMode));
        	}
    	}
	}
}
