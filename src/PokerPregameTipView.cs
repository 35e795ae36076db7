/*
 * Plays a looping tutorial on the pregame screen: a pointer hand presses, drags and releases
 * between preset positions while three text captions fade in and out in turn. Awake registers a
 * static instance and hides the object, so nothing runs until show is called. show starts
 * beginAnim, which repeats a cycle tipRepeats times and then hides the view. Each cycle resets the
 * stage, starts the hand coroutine without waiting for it, and waits for the caption sequence, so
 * the caption timings set the cycle length. hide stops every coroutine this component started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PokerPregameTipView : MonoBehaviour {

	//	----------------------------------------------------
	//	props

	public static PokerPregameTipView instance;
	public GameObject tapText;
	public GameObject scoreText;
	public GameObject sharedText;
	public Transform pointerMover;
	public Transform pointerSpinner;
	public Transform[] pointerPositions;
	public Transform pointerPos1;
	public Transform pointerPos2;
	public Transform pointerPos3;
	public Transform pointerPos4;
	public Image pointerPressed;
	public Image pointer;
	public int tipRepeats = 5;
	public float animStartDelay = 2.0f;
	public float handTapTime = 0.4f;
	public Vector3 handRotateStart = new Vector3(0,0,20);
	public Anims.Modes handRotateMode = Anims.Modes.EaseOut;
	public float tapHoldDelay = 0.5f;
	public float handMoveTime = 0.5f;
	public float fadeTime = 0.5f;
	public float tapTextShowDelay = 3.0f;
	public float scoreTextShowDelay = 4.0f;
	public float sharedTextShowDelay = 3.0f;
	public float textDelay = 0.3f;

	//	----------------------------------------------------
	//	lifecycle

	void Awake() {
		instance = this;
		this.gameObject.Deactivate();
	}

	//	----------------------------------------------------
	//	animations

	public void hide() {
		this.StopAllCoroutines();
		this.gameObject.Deactivate();
	}
	public void show() {
		this.gameObject.Activate();
		this.StartCoroutine(beginAnim());
	}
	/// <summary>
	/// Resets the pointer's offset and tilt and hides the pointer, the pressed image and the
	/// captions. It then activates the caption objects so they sit in the hierarchy, still hidden,
	/// ready for their fades.
	/// </summary>
	void initStage() {
		this.pointer.gameObject.Activate();
		pointerMover.transform.localPosition = Vector3.zero;
		pointerSpinner.transform.eulerAngles = handRotateStart;
		Tools.Hide(this.pointer);
		Tools.Hide(this.pointerPressed);
		Tools.Hide(tapText);
		Tools.Hide(scoreText);
		Tools.Hide(sharedText);
		tapText.Activate();
		scoreText.Activate();
		sharedText.Activate();
	}
	/// <summary>
	/// With the default values each cycle spends 3 + 4 + 3 + 0.5 = 10.5 seconds on captions, so
	/// five repeats plus the 2 second start delay run about 54.5 seconds before hide.
	/// </summary>
	IEnumerator beginAnim() {
		initStage();
		yield return new WaitForSeconds(animStartDelay);

		int remain = tipRepeats;
		while (remain > 0) {
			initStage();
            this.StartCoroutine(animateHand());
			yield return animateText();
			remain--;
        }
		hide();
	}
	IEnumerator animateText() {
		this.StartCoroutine(Anims.fadeIn(tapText, fadeTime));
		yield return new WaitForSeconds(tapTextShowDelay);
		this.StartCoroutine(Anims.fadeOut(tapText, fadeTime));
		this.StartCoroutine(Anims.fadeIn(scoreText, fadeTime, textDelay));
		yield return new WaitForSeconds(scoreTextShowDelay);
		this.StartCoroutine(Anims.fadeOut(scoreText, fadeTime));
		this.StartCoroutine(Anims.fadeIn(sharedText, fadeTime, textDelay));
		yield return new WaitForSeconds(sharedTextShowDelay);
		yield return Anims.fadeOut(sharedText, fadeTime);
	}
	IEnumerator animateHand() {
		this.pointerMover.position = this.pointerPositions[0].position;
		this.StartCoroutine(Anims.fadeIn(this.pointer, 0.3f));
		// Positions are used in pairs: press at i, drag to i+1, release, then glide to i+2 with
		// modulo wrapping. With four positions the hand goes 0 to 1, 1 to 2, 2 to 3, then 3 back
		// to 0.
		for (int i=0; i<pointerPositions.Length; ) {
			yield return animateTap(true);
			yield return animateMove(this.pointerPositions[i].position, this.pointerPositions[i+1].position);
			yield return animateTap(false);
			int lastIndex = (i + 2) % pointerPositions.Length;
			yield return animateMove(this.pointerPositions[i+1].position, this.pointerPositions[lastIndex].position);
			i += 2;
		}
		yield return Anims.fadeOut(this.pointer, 0.3f);
	}
	IEnumerator animateTap(bool tapDown) {
		if (tapDown) {
			this.StartCoroutine(Anims.rotate(this.pointerSpinner, this.handRotateStart, Vector3.zero, this.handTapTime, 0, handRotateMode));
			// The pressed image starts fading in three quarters of the way into the rotation,
			// which is 0.3 seconds with the default 0.4 tap time.
			this.StartCoroutine(Anims.fadeIn(pointerPressed, 0.2f, this.handTapTime * 0.75f));
			yield return new WaitForSeconds(tapHoldDelay);
		} else {
			this.StartCoroutine(Anims.rotate(this.pointerSpinner, Vector3.zero, this.handRotateStart, this.handTapTime, 0, handRotateMode));
			this.StartCoroutine(Anims.fadeOut(pointerPressed, 0.2f));
			// Only half the tap time is waited, so the next move starts while the hand is still
			// rotating back.
			yield return new WaitForSeconds(handTapTime * 0.5f);
		}
	}
	IEnumerator animateMove(Vector3 pos1, Vector3 pos2) {
		Anims.Modes handMoveMode = Anims.Modes.EaseInOut;
		yield return Anims.move(this.pointerMover, pos1, pos2, this.handMoveTime, 0f, handMoveMode);
	}

}
