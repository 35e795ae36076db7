/*
 * Shows and hides an instructions overlay made of paged InstructionPages. showInstructions resets
 * the overlay, hides hideObjs, prepares every page and jumps the PagedScrollView to page 0. It
 * registers itself as the scroll view's delegate, so pageUpdated animates each page as it is
 * reached. hideInstructions fades the overlay out while fading hideObjs back in, then deactivates
 * it and notifies the delegate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InstructionsView: MonoBehaviour, IPagedScrollDelegate {
	public IInstructionViewDelegate viewDelegate;
	public PagedScrollView scrollView;
	public InstructionPage[] pages;
	public GameObject[] hideObjs;
	private CanvasGroup[] hideGroups;
	public FTUEAudioModel audioModel;

	// PUBLIC

	public void showInstructions(IInstructionViewDelegate del = null) {
		viewDelegate = del;
		// Halts a running fade-out, so its end cannot deactivate the view just shown.
		StopAllCoroutines();
		gameObject.SetActive(true);
		gameObject.GetComponent<CanvasGroup>().alpha = 1;

		var len = hideObjs.Length;
		if (len > 0) {
			// CanvasGroups are looked up once, on the first show, and reused on later calls;
			// hideInstructions reads this cache, so it relies on an earlier show.
			if (hideGroups == null) {
				hideGroups = new CanvasGroup[len];
				for (var i = 0; i < len; i++) {
					hideGroups[i] = hideObjs[i].GetComponent<CanvasGroup>();
				}
			}
			for (var i = 0; i < len; i++) {
				if (hideGroups[i] != null) {
					hideGroups[i].alpha = 0;
				}
			}
		}

		for (var i = 0; i < pages.Length; i++) {
			pages[i].setupPage();
		}

		scrollView.pageDelegate = this;
		scrollView.setPage(0, false);
		pages[0].showPage(true);
		audioModel.Play(audioModel.helpShown);
	}

	public void hideInstructions() {
		// An inactive object cannot start the fade coroutine, so an already hidden view returns at
		// once.
		if (!gameObject.activeInHierarchy) {
			return;
		}
		audioModel.Play(audioModel.helpHide);
		int hideLen = hideObjs.Length;
		CanvasGroup mainGroup = gameObject.GetComponent<CanvasGroup>();
		StartCoroutine(Anims.interp(0.3f, 0, Anims.Modes.EaseInOut, (pct) => {
			for (int i = 0; i < hideLen; i++) {
				if (hideGroups[i] != null) {
					// Math.Max keeps a group that is already more visible from being dimmed.
					hideGroups[i].alpha = Math.Max(hideGroups[i].alpha, pct);
				}
			}
			mainGroup.alpha = 1 - pct;
		}, null, () => {
			gameObject.Deactivate();
			if (viewDelegate != null) {
				viewDelegate.instructionsDone();
			}
		}));
	}

	// PAGED SCROLL VIEW DELEGATE

	public void pageUpdated(int page) {
		// Ignores page indexes past the end of pages and empty slots.
		if (pages.Length > page && pages[page] != null) {
			pages[page].showPage(true);
			audioModel.Play(audioModel.pageChanged);
		}
	}
}
