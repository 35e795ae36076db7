/*
 * Drives a game timer view's score popups and round markers. Each stack or streak bonus takes a
 * pooled streakPrefab instance, spring-scales it in and slides it along a vertical path, then
 * fades its label and shrinks it away. Its callback then spawns the score-delta effect at the
 * label and starts collecting the delta. getBonusDelayTime staggers overlapping bonuses through
 * the shared nextBonusTime, and a higher speed shortens fades by a factor of 0.9 per step. The
 * view also toggles the wild indicator, drops bust effects and shows strike markers.
 */
using System;
using System.Collections;
using UnityEngine;

public class Blitz21TimerView : GameTimerView {
	public float bonusDelayMin;
	public float bonusScaleTime = 1.0f;
	public Anims.Modes bonusScaleMode = Anims.Modes.Spring;
	public Sprite[] streakSpriteSubtext;
	public GameObject streakPrefab;
	public float bonusMoveTime = 1.0f;
	public Anims.Modes bonusMoveMode = Anims.Modes.EaseOut;
	public GameObject bustPrefab;
	public float bonusCenterRange = 0.3f;
	public Vector2 bonusMove = new Vector2(0, 100);
	public Vector2 streakMove = new Vector2(0, -200);
	public Vector2 bustMove = new Vector2(0, -200);
	/// <summary>
	/// Earliest time the next bonus popup may begin. Stack and streak bonuses share it, so they
	/// queue behind each other.
	/// </summary>
	public float nextBonusTime;
	public float minBonusTime = 1.0f;

	public float strikeTime = 1.0f;
	public GameObject[] strikeParents;
	public GameObject[] strikeChildren;
	public Anims.Modes strikemode = Anims.Modes.Spring;

	public GameObject wildIndicator;

	/// <summary>
	/// Preloads three streakPrefab instances, which serve both stack and streak popups, and one
	/// bust instance.
	/// </summary>
	public override void warmup() {
		base.warmup();

		prefabPool.warmupPrefabPool(streakPrefab, 3);
		prefabPool.warmupPrefabPool(bustPrefab, 1);
	}

	/// <summary>
	/// Returns how long a new bonus must wait and reserves the following slot. With minBonusTime 1,
	/// a call at time 5 when nextBonusTime is 3 gives 0 and sets it to 6. A call at 5.2 then gives
	/// 0.8 and sets it to 7.
	/// </summary>
	private float getBonusDelayTime() {
		float timeNow = Time.timeSinceLevelLoad;

		float delayTime = 0.0f;
		if (nextBonusTime < timeNow) {
			delayTime = 0.0f;
			nextBonusTime = timeNow + minBonusTime;
		} else {
			delayTime = nextBonusTime-timeNow;
			nextBonusTime += minBonusTime;
		}

		return delayTime;
	}


	#region Stack Bonus
	/// <summary>
	/// An unchanged score, within Mathf.Epsilon, spawns nothing and returns 0. Otherwise it returns
	/// the popup's start delay.
	/// </summary>
	public float setScoreWithStackBonus(float newScore, Vector3 startPos, int bonusIndex, int speed) {
		if (Mathf.Abs(currentScore-newScore) < Mathf.Epsilon) {
			return 0;
		}

		float delta = newScore-currentScore;

		float delayTime = getBonusDelayTime();

		// The score-delta effect and collection run only when the popup's callback fires, so
		// currentScore is updated below before the visible count catches up.
		spawnStackBonusEffect(delayTime, delta, startPos, bonusIndex, speed, (Vector3 pos) => {
			spawnScoreDeltaEffect(delta, pos, string.Empty);
			startCollecting(delta);
		});

		currentScore = newScore;

		return delayTime;
	}

	public void spawnStackBonusEffect(float delay, float delta, Vector3 startPos, int bonusIndex, int speed, Action<Vector3> onDone) {
		DeviceMonitor.highFPS();

		GameObject go = prefabPool.getInstance(streakPrefab); 
		Transform xform = go.transform;              
		xform.SetParent(fxParent, false);            
		xform.localScale = Vector3.one;              

		string text = string.Format("+{0}", delta.commaSep(0));
		// The clamp keeps out-of-range indices on the first or last combo sprite, so a negative
		// index uses sprite 0.
		int spriteIndex= Mathf.Clamp(bonusIndex, 0, comboSprites.Length-1);

		Blitz21StreakBonusView bonusView = go.GetComponent<Blitz21StreakBonusView>();
		bonusView.show(text, comboSprites[spriteIndex]);

		// bonusMove.x and bonusMove.y are used as start and end offsets along the up axis. The
		// default (0, 100) starts at startPos and rises 100 units.
		Vector3 startPoint = startPos + (Vector3.up * bonusMove.x);
		Vector3 endPoint = startPos + (Vector3.up * bonusMove.y);

		float timeScale = getTimeScaleForSpeed(speed);

		float scaleMax = 1.0f;
		// These durations shrink with speed. At speed 2 the scale is 0.81, so the fade-in takes
		// 0.2025 seconds.
		float bonusLabelFadeIn = 0.25f*timeScale;
		float bonusLabelFadeoutTime = 0.15f*timeScale;
		float bonusLabelFadeOutDelay = 0.5f*timeScale;

		bonusView.fadeInLabel(bonusLabelFadeIn, delay);
		StartCoroutine(Anims.scale(xform, 0.0f, scaleMax, bonusScaleTime, delay, bonusScaleMode, null, null));
		StartCoroutine(Anims.move(xform, startPoint, endPoint, bonusMoveTime, delay, bonusMoveMode, () => {

			DeviceMonitor.highFPS();
			bonusView.fadeOutLabel(bonusLabelFadeoutTime, bonusLabelFadeOutDelay);

			if (onDone != null) {
				// onDone receives the label position after the fade-out delay, at the moment the
				// shrink below begins.
				StartCoroutine(Anims.delay(bonusLabelFadeOutDelay, () => {
					onDone(bonusView.getLabelPosition());
				}));
			}

			float scaleTime = .4f*timeScale;
			// The scale-down waits for the same delay, then deactivates the instance once it
			// reaches zero.
			StartCoroutine(Anims.scale(xform, scaleMax, 0.0f, scaleTime, bonusLabelFadeOutDelay, Anims.Modes.EaseIn, () => {
				go.Deactivate();
			}, null));
		}));
	}
	#endregion

	#region Streak Bonus
	/// <summary>
	/// Same flow as the stack bonus, but it uses streakSprites and streakMove. The default
	/// streakMove sends the popup 200 units downward.
	/// </summary>
	public float setScoreWithStreakBonus(float newScore, Vector3 startPos, int bonusIndex, int speed) {
		if (Mathf.Abs(currentScore-newScore) < Mathf.Epsilon) {
			return 0;
		}

		float delta = newScore-currentScore;

		float delayTime = getBonusDelayTime();

		spawnStreakBonusEffect(delayTime, delta, startPos, bonusIndex, speed, (Vector3 pos) => {
			spawnScoreDeltaEffect(delta, pos, string.Empty);
			startCollecting(delta);
		});           

		currentScore = newScore;

		return delayTime;
	}              

	public void spawnStreakBonusEffect(float delay, float delta, Vector3 startPos, int bonusIndex, int speed, Action<Vector3> onDone) {
		DeviceMonitor.highFPS();
		GameObject go = prefabPool.getInstance(streakPrefab); 
		Transform xform = go.transform;              
		xform.SetParent(fxParent, false);            
		xform.localScale = Vector3.one;              

		string text = string.Format("+{0}", delta.commaSep(0));
		int spriteIndex= Mathf.Clamp(bonusIndex, 0, streakSprites.Length-1);

		Blitz21StreakBonusView bonusView = go.GetComponent<Blitz21StreakBonusView>();
		bonusView.show(text, streakSprites[spriteIndex]);

		Vector3 startPoint = startPos + (Vector3.up * streakMove.x);
		Vector3 endPoint = startPos + (Vector3.up * streakMove.y);

		float timeScale = getTimeScaleForSpeed(speed);

		float scaleMax = 1.0f;
		float bonusLabelFadeIn = 0.25f*timeScale;
		float bonusLabelFadeoutTime = 0.15f*timeScale;
		float bonusLabelFadeOutDelay = 0.5f*timeScale;

		bonusView.fadeInLabel(bonusLabelFadeIn, delay);
		StartCoroutine(Anims.scale(xform, 0.0f, scaleMax, bonusScaleTime, delay, bonusScaleMode, null, null));
		StartCoroutine(Anims.move(xform, startPoint, endPoint, bonusMoveTime, delay, bonusMoveMode, () => {

			DeviceMonitor.highFPS();
			bonusView.fadeOutLabel(bonusLabelFadeoutTime, bonusLabelFadeOutDelay);

			if (onDone != null) {
				StartCoroutine(Anims.delay(bonusLabelFadeOutDelay, () => {
					onDone(bonusView.getLabelPosition());
				}));
			}

			float scaleTime = .4f*timeScale;
			StartCoroutine(Anims.scale(xform, scaleMax, 0.0f, scaleTime, bonusLabelFadeOutDelay, Anims.Modes.EaseIn, () => {
				go.Deactivate();
			}, null));
		}));
	}          

	#endregion

	/// <summary>
	/// Speed 0 or below gives 1. Speed 3 gives 0.9³, which is 0.729.
	/// </summary>
	private float getTimeScaleForSpeed(int speed) {
		float speedScale = .9f;

		if (speed > 0) {
			return Mathf.Pow(speedScale, speed);
		}

		return 1.0f;
	}

	public void showWild(bool animated = true) {
		if (animated) {
			wildIndicator.Activate();
			StartCoroutine(Anims.fadeIn(wildIndicator, .3f, 0f, Anims.Modes.EaseInOut, null));
			StartCoroutine(Anims.scale(wildIndicator.transform, 0f, 1.0f, 1, 0, Anims.Modes.Spring, null, null));
		} else {
			wildIndicator.Activate();
			// A zero-length fade-in sets the indicator straight to full opacity without animating.
			StartCoroutine(Anims.fadeIn(wildIndicator, 0f, 0f, Anims.Modes.EaseInOut, null));
		}
	}
	public void hideWild(bool animated = true) {
		// Fades out only when the indicator is visible in the hierarchy. Otherwise it is
		// deactivated at once.
		if (animated && wildIndicator.activeInHierarchy) {
			StartCoroutine(Anims.fadeOut(wildIndicator, .3f, 0, Anims.Modes.EaseInOut, () => {
				wildIndicator.Deactivate();
			}));
		} else {
			wildIndicator.Deactivate();
		}
	}

	/// <summary>
	/// Places a pooled bust instance at the world position startPos with no animation of its own.
	/// </summary>
	public void spawnBustEffect(Vector3 startPos) {
		GameObject go = prefabPool.getInstance(bustPrefab);
		Transform xform = go.transform;
		xform.SetParent(fxParent, false);
		xform.localScale = Vector3.one;
		xform.position = startPos;
	}

	/// <summary>
	/// Shows a marker for each slot below strikes, and only newly shown ones play the scale-in.
	/// strikeChildren needs at least as many entries as strikeParents.
	/// </summary>
	public void setStrikes(int strikes) {
		for (int i = 0; i < strikeParents.Length; i++) {
			if (i < strikes) {
				if (!strikeChildren[i].activeInHierarchy) {
					strikeChildren[i].Activate();
					StartCoroutine(Anims.scale(strikeChildren[i].transform, 0, 1, strikeTime, 0, strikemode, null, null));
				}
			} else {
				strikeChildren[i].Deactivate();
			}
		}
	}

	/// <summary>
	/// Shows the first maxStrikes strike slots and hides the rest.
	/// </summary>
	public void setMaxStrikes(int maxStrikes) {
		for (int i = 0; i < strikeParents.Length; i++) {
			if (i < maxStrikes) {
				strikeParents[i].gameObject.Activate();
			} else {
				strikeParents[i].gameObject.Deactivate();
			}
		}
	}
}
