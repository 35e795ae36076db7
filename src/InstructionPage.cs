/*
 * Sets up one page of an instructions view. preparePage gives the title, subtitle, body, separator
 * and button a shared alpha. showPage fades or snaps the hideObjs out and the showObjs in through
 * their CanvasGroups. Subclasses override both methods to add their own elements.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionPage: MonoBehaviour {
	public Text title;
	public Text subtitle;
	public Text body;
	public Image separator;
	public Button button;
	public GameObject[] hideObjs;
	public GameObject[] showObjs;

    public bool hasAnimated;

	public virtual void setupPage() {
		preparePage(1);
	}

	protected virtual void preparePage(float alpha) {
		Color textColor = Colors.white(alpha);
		if (title != null) title.color = textColor;
		// Subtitle and separator take a fixed share of the text alpha: at alpha 1 they get 0.667
		// and 0.4, at alpha 0 both get 0.
		if (subtitle != null) subtitle.color = Colors.white(alpha * 0.667f);
		if (body != null) body.color = textColor;
		// Unlike the text fields, separator and button are used without a null check, so both must
		// be assigned.
		separator.color = Colors.white(alpha * 0.4f);
		button.GetComponent<CanvasGroup>().alpha = alpha;
	}

	public virtual void showPage(bool animated) {
		if (animated) {
			if (hideObjs.Length > 0) {
				foreach (GameObject go in hideObjs) {
					var group = go.GetComponent<CanvasGroup>();
					// Only objects not already hidden get a fade, so repeated shows start no extra
					// fades.
					if (group != null && group.alpha > 0) {
						StartCoroutine(Anims.fadeOut(go, 0.1f, 0, Anims.Modes.EaseInOut));
					}
				}
			}
			if (showObjs.Length > 0) {
				foreach (GameObject go in showObjs) {
					var group = go.GetComponent<CanvasGroup>();
					if (group != null && group.alpha < 1) {
						StartCoroutine(Anims.fadeIn(go, 0.1f, 0, Anims.Modes.EaseInOut));
					}
				}
			}
		}
		else {
			if (hideObjs.Length > 0) {
				foreach (GameObject go in hideObjs) {
					var group = go.GetComponent<CanvasGroup>();
					// Objects without a CanvasGroup are left unchanged.
					if (group != null) {
						group.alpha = 0;
					}
				}
			}
			if (showObjs.Length > 0) {
				foreach (GameObject go in showObjs) {
					var group = go.GetComponent<CanvasGroup>();
					if (group != null) {
						group.alpha = 1;
					}
				}
			}
		}
	}
}
