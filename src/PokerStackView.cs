/*
 * Drives the effects around a card stack each frame: a spotlight that eases in and out, and a hint
 * arrow with two modes. When holdHintActive is set, the arrow follows a timer that rises while
 * enableActiveArrow has switched it on and falls otherwise, and that time sets the arrow's fade
 * and slide. Otherwise, updateHint arms a delay countdown that Update turns into a one-time fade
 * and slide-in. showFlare moves the flare vertically as a separate effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class PokerStackView : MonoBehaviour {

	//	============================================================
    //	EDITOR PROPS:

    public Transform flare;
    public CardStack stack;
    public Image hintArrow;
    public Image spotlight;
    public float hintArrowMaxAlpha = 0.2f;
    public float hintArrowFadeTime = 0.5f;
    public float hintMoveDist = -75f;
    public float hintMoveTime = 0.666f;
    public Anims.Modes hintMoveMode = Anims.Modes.EaseOut;
    public Vector3 hintArrowHoldMin;
    public Vector3 hintArrowHoldMax;
    public float hintMoveDelay;
    public Vector2 flareDist = new Vector2(-400,400);
    public float flareTime = 0.5f;
    public Anims.Modes flareMode = Anims.Modes.Linear;
    public float showHintDelay = 0.8f;
    private Transform hintArrowTransform;
    private float showHintTime;
    public bool spotlightActive;
    public float spotlightAlphaMax = 0.25f;
    public float spotlightTimeMax = 1f;
    private float spotlightTime;

    public bool holdHintActive;
    bool isHoldActive;
    float holdActiveTime;

	//  ================================
	//  LIFECYCLE

    void Awake() {
        if (this.hintArrow != null) {
            // The cached transform stays null when there is no arrow, and the hint update paths
            // return early in that case.
            this.hintArrowTransform = this.hintArrow.transform;
        }
    }

    //  ================================
    //  ACTIONS

    public void showFlare() {
        // With the default values the flare travels from local y -400 to 400 over half a second.
        this.StartCoroutine(Anims.localMove(this.flare, Vector3.up * this.flareDist.x, Vector3.up * this.flareDist.y, this.flareTime, 0, this.flareMode));
    }
    public void enableActiveArrow(bool enabled, bool animated) {
        this.isHoldActive = enabled;
        if (animated == false) {
            // An unanimated call restarts the hold timer at zero, so the arrow snaps to its start
            // instead of easing from where it is.
            this.holdActiveTime = 0;
        }
    }
    public void updateHint(bool enabled, bool animated) {
        if (this.hintArrow == null) {
            this.showHintTime = 0;
            return;
        }
        if (animated) {
            if (enabled && !this.hintArrow.enabled) {
                // An animated enable does not show the arrow at once. It arms a countdown of
                // showHintDelay, 0.8 seconds by default, which updateHintArrow completes.
                this.showHintTime = this.showHintDelay;
                this.hintArrow.enabled = false;
            } else if (!enabled && this.hintArrow.enabled) {
                this.showHintTime = 0;
                // An animated disable fades the arrow to transparent white and disables it only
                // when the fade completes.
                this.StartCoroutine(Anims.color(this.hintArrow, Colors.white(0), this.hintArrowFadeTime, 0, Anims.Modes.EaseInOut, delegate{
                    this.hintArrow.enabled = false;
                }));
            } else {
                // A disable cancels a countdown that may still be pending.
                if (!enabled) {
                    this.showHintTime = 0;
                }
                this.hintArrow.enabled = enabled;
            }
        } else {
            this.hintArrow.enabled = enabled;
            this.showHintTime = 0;
        }
    }
    void updateHintHolding() {
        if (this.isHoldActive) {
            // The timer may have run below zero while the arrow was released; restarting from zero
            // keeps the arrow from lagging before it reappears.
            if (this.holdActiveTime < 0) {
                this.holdActiveTime = 0;
            }        
            this.holdActiveTime += Time.deltaTime;
        } else {
            // Capping the timer at hintMoveTime makes a long hold start retreating at once. After
            // a 2 second hold with a 0.666 move time, the timer falls from 0.666 rather than from
            // 2.
            if (this.holdActiveTime > this.hintMoveTime) {
                this.holdActiveTime = this.hintMoveTime;
            }        
            this.holdActiveTime -= Time.deltaTime;
        }

        float fadePct = Mathf.Clamp01(Anims.getPct(this.holdActiveTime, this.hintArrowFadeTime, Anims.Modes.EaseIn));
        float movePct = Mathf.Clamp01(Anims.getPct(this.holdActiveTime, this.hintMoveTime, this.hintMoveMode));
        this.hintArrow.color = Colors.white(this.hintArrowMaxAlpha * fadePct);
        this.hintArrowTransform.localPosition = Vector3.LerpUnclamped(this.hintArrowHoldMin, this.hintArrowHoldMax, movePct);
    }
    void updateHintArrow() {
        if (this.hintArrow == null) {
            this.showHintTime = 0;
            return;
        }
        if (this.holdHintActive) {
            this.updateHintHolding();
        } else if (this.showHintTime > 0) {
            this.showHintTime -= Time.deltaTime;
            if (this.showHintTime <= 0) {
                this.hintArrow.enabled = true;
                this.hintArrow.color = Colors.white(0);
                // When the countdown expires, the arrow starts transparent, fades to
                // hintArrowMaxAlpha, and slides from a local y offset of hintMoveDist (-75 by
                // default) back to zero after hintMoveDelay.
                this.StartCoroutine(Anims.color(this.hintArrow, Colors.white(this.hintArrowMaxAlpha), this.hintArrowFadeTime, 0, Anims.Modes.EaseInOut));
                RectTransform p = (RectTransform)this.hintArrow.transform.parent;
                RectTransform t = (RectTransform)this.hintArrow.transform;
                Vector3 pos1 = Vector3.zero;
                Vector3 pos2 = Vector3.up * this.hintMoveDist;
                this.StartCoroutine(Anims.localMove(this.hintArrow.transform, pos2, pos1, this.hintMoveTime, this.hintMoveDelay, this.hintMoveMode));
            }
        }
    }
    public void enableSpot(bool enable) {
        this.spotlightActive = enable;
        if (enable) {
            // Enabling jumps straight to full time, so the spotlight appears at once; disabling
            // lets it ease out over spotlightTimeMax.
            this.spotlightTime = this.spotlightTimeMax;
        }
    }
    void updateSpot() {
        if (this.spotlight == null) {
            return;
        }
        if (this.spotlightActive) {
            this.spotlightTime = Mathf.Min(this.spotlightTimeMax, this.spotlightTime + Time.deltaTime);
        } else {
            this.spotlightTime = Mathf.Max(0, this.spotlightTime - Time.deltaTime);
        }
        // Opacity is the eased fraction of spotlightTimeMax, scaled by spotlightAlphaMax, so with
        // the defaults a fully lit spotlight has alpha 0.25.
        float opacity = Anims.getPct(this.spotlightTime, this.spotlightTimeMax, Anims.Modes.EaseInOut);
        this.spotlight.color = Colors.alpha(this.spotlight.color, opacity * this.spotlightAlphaMax);
        this.spotlight.enabled = opacity > 0;
    }
    void Update() {
        this.updateSpot();
        this.updateHintArrow();
    }
}
