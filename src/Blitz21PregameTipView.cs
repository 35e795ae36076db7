/*
 * Plays a pregame tutorial in which a hand pointer taps four horizontal positions in turn while a
 * tap caption and then a score caption fade in and out, repeating tipRepeats times before the view
 * hides itself. show activates the object and starts beginAnim. Each round resets the stage with
 * initStage, starts animateHand alongside the text, and waits only on animateText. hide stops
 * every coroutine on this component, so calling it mid-round cancels the hand and text sequences
 * together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Blitz21PregameTipView : MonoBehaviour {

	public static Blitz21PregameTipView instance;

	public Text 			tapText;
	public Text 			scoreText;
	public Transform 		pointerMover;
	public Transform		pointerSpinner;
	public Transform 		pointerPos1;
	public Transform 		pointerPos2;
	public Transform 		pointerPos3;
	public Transform 		pointerPos4;
	public Image			pointerPressed;
	public Image			pointer;

	public int tipRepeats = 5;
	public float animStartDelay = 2f;
	public float handTapTime = 0.4f; // longer = slower
	public Vector3 handRotateStart = new Vector3(0f, 0f, 20f);
	public Anims.Modes handRotateMode = Anims.Modes.EaseOut;
	public float tapHoldDelay = 0.5f; // longer = slower
	public float handMoveTime = 0.5f; // longer = slower

	public float fadeTime = 0.5f;

	public float tapTextShowDelay = 3f;
	public float scoreTextShowDelay = 4f;

	void Awake() {
		instance = this;
		// Starts inactive until show is called.
		gameObject.Deactivate();
	}

	public void hide() {
		StopAllCoroutines();
		gameObject.Deactivate();
	}

	public void show() {
		gameObject.Activate();
		StartCoroutine(beginAnim());
	}

	private void initStage() {
		pointer.gameObject.Activate();
		pointerMover.transform.localPosition = Vector3.zero;
		pointerSpinner.transform.eulerAngles = handRotateStart;
		pointer.Hide();
		pointerPressed.Hide();
		tapText.Hide();
		scoreText.Hide();
	}

	private IEnumerator beginAnim() {
		initStage();
		yield return new WaitForSeconds(animStartDelay);
		// With tipRepeats at 5 the loop runs five rounds; zero or a negative count skips straight
		// to hide.
		int remain = tipRepeats;
		while (remain > 0) {
			initStage();
			// Not waited on, so only animateText's length sets the round: 3s + 4s + the final
			// score fade with defaults.
			StartCoroutine(animateHand());
			yield return animateText();
			remain--;
		}
		hide();
	}

	private IEnumerator animateText() {
		StartCoroutine(Anims.fadeIn(tapText, fadeTime, 0f, Anims.Modes.EaseInOut));
		yield return new WaitForSeconds(tapTextShowDelay);
		StartCoroutine(Anims.fadeOut(tapText, fadeTime, 0f, Anims.Modes.EaseInOut));
		StartCoroutine(Anims.fadeIn(scoreText, fadeTime, 0f, Anims.Modes.EaseInOut));
		yield return new WaitForSeconds(scoreTextShowDelay);
		yield return Anims.fadeOut(scoreText, fadeTime, 0f, Anims.Modes.EaseInOut);
	}

	private IEnumerator animateHand() {
		// Only x is taken from each marker; y and z stay at the mover's current position, so the
		// hand slides horizontally.
		Vector3 pos1 = pointerMover.position;
		Vector3 pos2 = pos1;
		Vector3 pos3 = pos1;
		Vector3 pos4 = pos1;
		pos1.x = pointerPos1.position.x;
		pos2.x = pointerPos2.position.x;
		pos3.x = pointerPos3.position.x;
		pos4.x = pointerPos4.position.x;
		pointerMover.position = pos1;
		StartCoroutine(Anims.fadeIn(pointer, 0.3f, 0f, Anims.Modes.EaseInOut));
		yield return animateTap();
		yield return animateMove(pos1, pos2);
		yield return animateTap();
		yield return animateMove(pos2, pos3);
		yield return animateTap();
		yield return animateMove(pos3, pos4);
		yield return animateTap();
		yield return Anims.fadeOut(pointer, 0.3f, 0f, Anims.Modes.EaseInOut);
	}

	private IEnumerator animateTap() {
		StartCoroutine(Anims.rotate(pointerSpinner, handRotateStart, Vector3.zero, handTapTime, 0f, handRotateMode));
		// The pressed image starts fading in at three quarters of the tap rotation, e.g. 0.3s with
		// handTapTime 0.4.
		StartCoroutine(Anims.fadeIn(pointerPressed, 0.2f, handTapTime * 0.75f, Anims.Modes.EaseInOut));
		yield return new WaitForSeconds(tapHoldDelay);
		StartCoroutine(Anims.rotate(pointerSpinner, Vector3.zero, handRotateStart, handTapTime, 0f, handRotateMode));
		StartCoroutine(Anims.fadeOut(pointerPressed, 0.2f, 0f, Anims.Modes.EaseInOut));
		// Waits only half the return swing (0.2s by default), so the next move overlaps its end.
		yield return new WaitForSeconds(handTapTime * 0.5f);
	}

	private IEnumerator animateMove(Vector3 pos1, Vector3 pos2) {
		// The move easing is fixed here, not set from a field.
		Anims.Modes handMoveMode = Anims.Modes.EaseInOut;
		yield return Anims.move(pointerMover, pos1, pos2, handMoveTime, 0f, handMoveMode);
	}

}
