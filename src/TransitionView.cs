/*
 * Full-screen cover used between scenes and as a temporary input blocker, reached through the
 * static Instance set in Awake. Showing it slides the tinted images in from one screen width to
 * the right and blocks raycasts. LoadScene loads the scene when the slide ends, while ShowBlocker
 * calls onDone instead. Hiding slides it back out, then clears alpha, raycast blocking and the
 * active state. PrepareForGame stops any running slide, hides at once and moves the object last
 * among its siblings, so it draws above them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TransitionView: MonoBehaviour {
	public static TransitionView Instance;
	public CanvasGroup canvasGroup;
	public Image[] images;
	public float animTime = 0.4f;
	public float blockTime = 0.1f;

	void Awake() {
		Instance = this;
		// Starts hidden, without animation.
		_hideBlocker(false);
	}

	void setColor(Color color) {
		foreach (Image image in images) {
			image.color = color;
		}
	}

	void _loadScene(string sceneName, Color color) {
		DeviceMonitor.highFPS();
	    gameObject.SetActive(true);
		canvasGroup.alpha = 1;
		canvasGroup.blocksRaycasts = true;
		setColor(color);
		// On a 1080-pixel-wide screen, the cover slides from x 1080 to 0 over animTime.
		Vector3 farPos = new Vector3(Screen.width, 0, 0);
		Vector3 closePos = new Vector3(0, 0, 0);
		StartCoroutine(Anims.localMove(transform, farPos, closePos, animTime, 0, Anims.Modes.EaseInOut, () => {
			SceneManager.LoadScene(sceneName);
		}));
	}

	public static void LoadScene(bool animated, string sceneName, Color? color = null) {
	    // Without an Instance, or when not animated, the scene loads immediately; the color
	    // defaults to black.
	    if (animated && Instance != null) {
			DeviceMonitor.highFPS();
			Instance._loadScene(sceneName, color ?? Colors.black());
		}
	    else {
	        SceneManager.LoadScene(sceneName);
	    }
	}

	void _showBlocker(Color color, System.Action onDone, bool animated = true) {
		DeviceMonitor.highFPS();
	    gameObject.SetActive(true);
		canvasGroup.alpha = 1;
		canvasGroup.blocksRaycasts = true;
		setColor(color);
		Vector3 farPos = new Vector3(Screen.width, 0, 0);
		Vector3 closePos = new Vector3(0, 0, 0);
		transform.position = farPos;
		if (animated) {
			StartCoroutine(Anims.localMove(transform, farPos, closePos, blockTime, 0, Anims.Modes.EaseInOut, () => {
				onDone?.Invoke();
			}));
		}
		else {
			// Without animation, the cover jumps into place and onDone runs before this method
			// returns.
			transform.localPosition = closePos;
			onDone?.Invoke();
		}
	}

	public static void ShowBlocker(Color color, System.Action onDone, bool animated = true) {
		// Unlike HideBlocker, this needs Instance to be set.
		Instance._showBlocker(color, onDone, animated);
	}

	void _hideBlocker(bool animated = true) {
		if (animated) {
			DeviceMonitor.highFPS();
			gameObject.SetActive(true);
			canvasGroup.alpha = 1;
			canvasGroup.blocksRaycasts = true;
			setColor(Colors.black());
			Vector3 farPos = new Vector3(Screen.width, 0, 0);
			Vector3 closePos = new Vector3(0, 0, 0);
			transform.position = farPos;
			// Hiding runs the slide in reverse, close to far, over blockTime (0.1 s by default).
			StartCoroutine(Anims.localMove(transform, closePos, farPos, blockTime, 0, Anims.Modes.EaseInOut, () => {
				canvasGroup.alpha = 0;
				canvasGroup.blocksRaycasts = false;
				gameObject.SetActive(false);
			}));
		}
		else {
			canvasGroup.alpha = 0;
			canvasGroup.blocksRaycasts = false;
			gameObject.SetActive(false);
		}
	}

	public static void HideBlocker(bool animated = true) {
		if (Instance != null) {
			Instance._hideBlocker(animated);
		}
	}

	public static void PrepareForGame() {
		if (Instance == null) {
			return;
		}
		// Stops running slides, so no pending completion loads a scene or changes the cover
		// afterwards.
		Instance.StopAllCoroutines();
		Instance._hideBlocker(false);
		Instance.transform.SetAsLastSibling();
	}
}
