/*
 * Intro page that starts fully transparent and plays a staged reveal the first time it is shown
 * animated. The cube icon drops, spins and scales in. Each entry of animateObjs then fades in, one
 * after another, with a sound, and the separator and button appear last. hasAnimated, cleared by
 * setupPage, keeps the reveal from replaying on later animated shows. A non-animated show snaps
 * everything to full alpha instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InstructionPageIntro: InstructionPage {
	public Image cubeIcon;
	public Graphic[] animateObjs;
	public float animSpeed = 0.3f;
	public FTUEAudioModel audioModel;

	public override void setupPage() {
	    hasAnimated = false;
		preparePage(0);
	}

	protected override void preparePage(float alpha) {
		base.preparePage(alpha);
		Color textColor = Colors.white(alpha);
		if (cubeIcon != null) cubeIcon.color = textColor;
		separator.color = Colors.white(alpha * 0.4f);
		if (animateObjs.Length > 0) {
			foreach (Graphic graphic in animateObjs) {
				if (graphic == null) {
					continue;
				}
				// Text and Image take the alpha through their color; any other Graphic takes it
				// through a CanvasGroup on its object, if it has one.
				if (graphic is Text) {
					Text text = (Text)graphic;
					text.color = textColor;
				}
				else if (graphic is Image) {
					Image image = (Image)graphic;
					image.color = textColor;
				}
				else {
					var group = graphic.GetComponent<CanvasGroup>();
					if (group != null) {
						group.alpha = alpha;
					}
				}
			}
		}
	}

	public override void showPage(bool animated) {
		base.showPage(animated);
		if (animated) {
			if (!hasAnimated) {
			    hasAnimated = true;
				// Resets everything to alpha 0 first, so the reveal always fades in from hidden.
				preparePage(0);
				StartCoroutine(animatePage());
			}
		}
		else {
			preparePage(1);
		}
	}

	IEnumerator animatePage() {
		if (cubeIcon != null) {
			Vector3 endPos = cubeIcon.transform.localPosition;
			// The icon starts 50 units above its resting spot and one full turn (-360 degrees)
			// around z, then lerps to rest.
			Vector3 startPos = endPos + new Vector3(0, 50, 0);
			Vector3 endRot = Vector3.zero;
			Vector3 startRot = new Vector3(0, 0, -360);
			CanvasGroup iconGroup = cubeIcon.gameObject.GetComponent<CanvasGroup>();
			StartCoroutine(Anims.interp(animSpeed * 2, 0, Anims.Modes.EaseInOut, (pct) => {
				// Opacity reaches full halfway through: pct 0.25 gives 0.5, and pct 0.5 and above
				// gives 1.
				iconGroup.alpha = Mathf.Clamp01(pct * 2);
				cubeIcon.transform.localPosition = Vector3.Lerp(startPos, endPos, pct);
				cubeIcon.transform.eulerAngles = Vector3.Lerp(startRot, endRot, pct);
			}));
			StartCoroutine(Anims.scale(cubeIcon.transform, 0, 1, 1, 0, Anims.Modes.Spring));
			audioModel.PlayDelayed(audioModel.revealIcon);
			StartCoroutine(Anims.fadeIn(cubeIcon, animSpeed, 0, Anims.Modes.EaseInOut));
			// Waits three times animSpeed (0.9 s at the default 0.3) before the text reveal; the
			// icon motion itself runs for twice animSpeed.
			yield return new WaitForSeconds(animSpeed * 3f);
		}
		if (animateObjs.Length > 0) {
			foreach (Graphic graphic in animateObjs) {
				audioModel.PlayDelayed(audioModel.revealText);
				StartCoroutine(Anims.fadeIn(graphic, animSpeed, 0, Anims.Modes.EaseInOut));
				// Staggers the reveals by animSpeed each, so three graphics at the default speed
				// take 0.9 s.
				yield return new WaitForSeconds(animSpeed);
			}
		}
		audioModel.Play(audioModel.revealButton);
		// Fades the separator from its current color to the same color at alpha 0.4, the value the
		// base page uses.
		StartCoroutine(Anims.color(separator, Colors.alpha(separator.color, 0.4f), animSpeed, 0, Anims.Modes.EaseInOut));
		StartCoroutine(Anims.fadeIn(button.gameObject, animSpeed, 0, Anims.Modes.EaseInOut));
	}
}
