/*
 * Drives a cribbage scoreboard. It moves two leapfrogging pegs along a board of holes as the score
 * rises, shows floating bonus and "go" popups, and shows strike markers. Score changes come in
 * through setScoreAndUpdatePegs, setScoreWithPlayBonus and setScoreWithEndGameBonus. The bonus
 * variants space their popups through getBonusDelayTime, and each popup's completion callback
 * hands the delta to the base-class effects. Peg motion runs as coroutines: animatePegs swaps
 * leadPeg, records the target hole in pegScores and runs moveAlongPath. The maxPegs field picks
 * which hole array (121, 101 or 71) every position lookup uses, and the configure buttons set it
 * together with the board layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class CribbageTimerView : GameTimerView {
	public override void warmup() {
		base.warmup();
		// Pre-creates pool instances of each effect so the first popups and peg landings come from
		// the pool.
		prefabPool.warmupPrefabPool(bonusPrefab, 2);
		prefabPool.warmupPrefabPool(goPrefab, 2);
		prefabPool.warmupPrefabPool(pegLandEffect, 1);
		if (outOfCardsPrefab != null) {
			prefabPool.warmupPrefabPool(outOfCardsPrefab, 1);
		}
		// When no trail is assigned, it is taken from the children of the first two pegs, so pegs
		// needs at least two entries here.
		if (pegTrail1 == null) {
			pegTrail1 = pegs[0].GetComponentInChildren<TrailRenderer>();
		}
		if (pegTrail2 == null) {
			pegTrail2 = pegs[1].GetComponentInChildren<TrailRenderer>();
		}
		// resetPegs waits one frame before it reads hole positions, so the pegs are placed a frame
		// after warmup returns.
		StartCoroutine(resetPegs());
	}

	public void spawnOutOfCards(Action<Vector3> onDone = null) {
		DeviceMonitor.highFPS();
		GameObject obj = prefabPool.getInstance(outOfCardsPrefab);
		// Becoming the last sibling under fxParent draws it above the other effects there.
		obj.transform.SetParent(fxParent, false);
		obj.transform.SetAsLastSibling();
	}

	/// <summary>
	/// Spaces bonus popups at least minBonusTime apart. With minBonusTime 1 and no pending bonus at
	/// time 5, the delay is 0 and nextBonusTime becomes 6. A call at 5.2 gets delay 0.8 and pushes
	/// it to 7. A call at 5.3 then gets 1.7 and pushes it to 8.
	/// </summary>
	private float getBonusDelayTime() {
		float delayTime = 0;
		float currTime = Time.timeSinceLevelLoad;
		if (nextBonusTime < currTime) {
			delayTime = 0;
			nextBonusTime = currTime + minBonusTime;
		}
		else {
			delayTime = nextBonusTime - currTime;
			nextBonusTime += minBonusTime;
		}

		return delayTime;
	}

	public void showPreviewScore(float newScore) {
		// newScore is added to currentScore here, not used as the new total, and the sum is capped
		// at the last hole. For example, 10 + 5 gives 15, which is hole index 14, and any total
		// above maxPegs lands on index maxPegs - 1.
		int score = Mathf.Min(maxPegs, Mathf.RoundToInt(currentScore + newScore)) - 1;
		Vector3 pos;
		// Board choice by threshold: maxPegs of 121 or more uses the 121 holes, 101 to 120 the 101
		// holes, and anything lower the 71 holes. resetPegs and moveAlongPath repeat the same
		// cascade.
		if (maxPegs >= 121) {
			pos = parentHoles121[score].position;
		}
		else if (maxPegs >= 101) {
			pos = parentHoles101[score].position;
		}
		else {
			pos = parentHoles71[score].position;
		}

		pegTarget.transform.position = pos;
		pegTarget.Activate();
	}

	public void setScoreAndUpdatePegs(float newScore, bool animated, Vector3 pos) {
		// Compared against the score as it stood before this call. A score at or below zero resets
		// the pegs, an increase moves the next peg, and a decrease above zero leaves the pegs
		// where they are.
		bool isBonus = newScore > currentScore;
		this.setScore(newScore, animated, pos, string.Empty);
		if (newScore <= 0) {
			StartCoroutine(resetPegs());
		}
		else if (isBonus) {
			StartCoroutine(animatePegs());
		}
	}

	public float setScoreWithPlayBonus(float newScore, Vector3 startPos, CribbageGameSession.PlayResult playResult) {
		// Float scores count as unchanged within Mathf.Epsilon. Returning 0 tells the caller there
		// is no popup delay to wait for.
		if (Mathf.Abs(currentScore - newScore) < Mathf.Epsilon) {
			//main score did not change, don't do an animation
			return 0f;
		}

		float delta = newScore - currentScore;
		float delayTime = this.getBonusDelayTime();
		this.spawnBonusEffect(delayTime, delta, startPos, playResult, (p) => {
			spawnScoreDeltaEffect(delta, p);
			startCollecting(delta);
		});
		// currentScore is set directly and before the popup appears, so animatePegs below moves
		// the peg at once while the popup may still be waiting out its delay.
		currentScore = newScore;
		StartCoroutine(animatePegs());
		return delayTime;
	}

	/// <summary>
	/// Same flow as the play bonus but with a streak sprite, and the pegs are not moved.
	/// </summary>
	public float setScoreWithEndGameBonus(float newScore, Vector3 startPos, bool isPerfect) {
		if (Mathf.Abs(currentScore - newScore) < Mathf.Epsilon) {
			//main score did not change, don't do an animation
			return 0f;
		}

		float delta = newScore - currentScore;
		float delayTime = this.getBonusDelayTime();
		this.spawnStreakEffect(delayTime, delta, startPos, isPerfect, (p) => {
			spawnScoreDeltaEffect(delta, p);
			startCollecting(delta);
		});
		currentScore = newScore;
		return delayTime;
	}

	/// <summary>
	/// Slots in comboSprites: 0 is fifteen, 1 is thirty-one, 2 is last card, 3 to 5 are pairs of 2
	/// to 4 cards, and 6 to 10 are runs of 3 to 7. A run of five gives 6 + (5 - 3) = 8. Any other
	/// type falls back to slot 0.
	/// </summary>
	private int getIndexForResult(CribbageGameSession.PlayResult playResult) {
		switch (playResult.type) {
			case CribbageGameSession.PlayScoreType.Play15:
				return 0;
			case CribbageGameSession.PlayScoreType.Play31:
				return 1;
			case CribbageGameSession.PlayScoreType.PlayLastCard:
				return 2;
			case CribbageGameSession.PlayScoreType.PlayPair:
				return 3 + (playResult.count - 2);
			case CribbageGameSession.PlayScoreType.PlayRun:
				return 6 + (playResult.count - 3);
		}

		return 0;
	}

	/// <summary>
	/// Labels follow the same cases as getIndexForResult. Pair counts outside 2 to 4 return a
	/// placeholder string, and run counts outside 3 to 7 fall through to an empty string.
	/// </summary>
	private string getLabelForResult(CribbageGameSession.PlayResult playResult) {
		switch (playResult.type) {
			case CribbageGameSession.PlayScoreType.Play15:
				return "15";
			case CribbageGameSession.PlayScoreType.Play31:
				return "31";
			case CribbageGameSession.PlayScoreType.PlayLastCard:
				return "Last Card";
			case CribbageGameSession.PlayScoreType.PlayPair:
				if (playResult.count == 2) {
					return "Pair";
				}
				else if (playResult.count == 3) {
					return "Three of a Kind";
				}
				else if (playResult.count == 4) {
					return "Four of a Kind";
				}
				return "wut??";
			case CribbageGameSession.PlayScoreType.PlayRun:
				switch (playResult.count) {
					case 3:
						return "Run of Three";
					case 4:
						return "Run of Four";
					case 5:
						return "Run of Five";
					case 6:
						return "Run of Six";
					case 7:
						return "Run of Seven";
				}

				break;
		}
		return string.Empty;
	}

	public void spawnBonusEffect(float delay, float delta, Vector3 startPos, CribbageGameSession.PlayResult playResult, Action<Vector3> onDone) {
		GameObject go = prefabPool.getInstance(bonusPrefab);

		string labelString = "+" + Formatter.commaSep(delta, 0);
		int index = getIndexForResult(playResult);

		var sbv = go.GetComponent<PokerStreakBonusView>();
		sbv.show(labelString, comboSprites[index]);

		animateEffect(sbv, go, delay, startPos, onDone);
	}

	public void spawnStreakEffect(float delay, float delta, Vector3 startPos, bool isPerfect, Action<Vector3> onDone) {
		GameObject go = prefabPool.getInstance(bonusPrefab);

		string labelString = "+" + Formatter.commaSep(delta, 0);
		// A perfect end game uses streakSprites[1], and any other uses streakSprites[0].
		int index = isPerfect ? 1 : 0;

		var sbv = go.GetComponent<PokerStreakBonusView>();
		sbv.show(labelString, streakSprites[index]);
		sbv.customize(Colors.white(), 1f);

		animateEffect(sbv, go, delay, startPos, onDone);
	}

	private void animateEffect(PokerStreakBonusView bonusView, GameObject go, float delay, Vector3 startPos, Action<Vector3> onDone) {
		Transform tf = go.transform;
		tf.SetParent(fxParent, false);
		tf.localScale = Vector3.one;

		// bonusMove holds the start vertical offset in x, the end vertical offset in y and a
		// horizontal offset in z. With the defaults (-175, -225, 100) the popup travels from 175
		// to 225 units below startPos, shifted 100 units right.
		Vector3 pos1 = startPos + Vector3.up * bonusMove.x + Vector3.right * bonusMove.z;
		Vector3 pos2 = startPos + Vector3.up * bonusMove.y + Vector3.right * bonusMove.z;

		float fadeInTime = 0.25f;
		float fadeOutTime = 0.15f;
		float fadeOutDelay = 0.5f;

		// The label fade, the scale from zero and the move all wait the same delay, so a queued
		// popup stays invisible until its slot comes up.
		bonusView.fadeInLabel(fadeInTime, delay);

		StartCoroutine(Anims.scale(tf, 0, bonusScaleMax, bonusScaleTime, delay, bonusScaleMode));
		// When the move ends, the label fade-out, the onDone callback and the scale down to zero
		// all wait fadeOutDelay. The object is deactivated once the 0.4 second shrink finishes.
		StartCoroutine(Anims.move(tf, pos1, pos2, bonusMoveTime, delay, bonusMoveMode, () => {
			DeviceMonitor.highFPS();
			bonusView.fadeOutLabel(fadeOutTime, fadeOutDelay);
			if (onDone != null) {
				//give a bit of time for fadeout to finish before notifying
				StartCoroutine(Anims.delay(fadeOutDelay, () => {
					onDone(bonusView.getLabelPosition());
				}));
			}
			
			float scaleTime = 0.4f;

			StartCoroutine(Anims.scale(tf, bonusScaleMax, 0, scaleTime, fadeOutDelay, Anims.Modes.EaseIn, () => {
				go.Deactivate();
			}));
		}));
	}

	public void spawnGo(Vector3 pos, bool moveUp) {
		DeviceMonitor.highFPS();
		GameObject go = prefabPool.getInstance(goPrefab);
		Transform xform = go.transform;
		xform.SetParent(fxParent, false);
		xform.localScale = Vector3.one;

		// For goMove, x and y are the start and end vertical offsets, negated when moveUp is set,
		// and z shifts both points horizontally. With the defaults, a non-upward go travels from
		// 175 to 225 units below pos.
		Vector3 pos1 = pos + Vector3.up * (moveUp ? -goMove.x : goMove.x);
		Vector3 pos2 = pos + Vector3.up * (moveUp ? -goMove.y : goMove.y);

		pos1.x += goMove.z;
		pos2.x += goMove.z;

		// Unlike bonuses, a go popup has no queue, so it starts fading in and scaling from zero at
		// once.
		StartCoroutine(Anims.fadeIn(go, 0.3f, 0f));
		StartCoroutine(Anims.scale(xform, 0, goScaleMax, goScaleTime, 0, goScaleMode));
		StartCoroutine(Anims.move(xform, pos1, pos2, goMoveTime, 0, goMoveMode, () => {
			DeviceMonitor.highFPS();
			var fadeDelay = goFadeOutDelay;
			StartCoroutine(Anims.fadeOut(go, 0.3f, fadeDelay));
			// After the move, the 0.3 second fade-out and the goScaleOutTime shrink both wait
			// goFadeOutDelay before the object is deactivated.
			StartCoroutine(Anims.scale(xform, goScaleMax, 0, goScaleOutTime, goFadeOutDelay, Anims.Modes.EaseIn, () => {
				go.Deactivate();
			}));
		}));
	}

	[FoldoutGroup("Prefabs")]
	public GameObject outOfCardsPrefab;
	[FoldoutGroup("Refs")]
	public GameObject animationParent;
	[FoldoutGroup("Refs")]
	public GameObject bonusPrefab;
	[FoldoutGroup("Refs")]
	public GameObject goPrefab;
	/// <summary>
	/// Each hole array is indexed by zero-based score hole, so the active board needs maxPegs
	/// entries. Every lookup clamps or caps the index to maxPegs - 1.
	/// </summary>
	[FoldoutGroup("Board")]
	public Transform[] parentHoles121;
	[FoldoutGroup("Board")]
	public Transform[] parentHoles101;
	[FoldoutGroup("Board")]
	public Transform[] parentHoles71;
	[FoldoutGroup("Board")]
	public GameObject[] pegs;
	[FoldoutGroup("Board")]
	public Image[] pegImages;
	/// <summary>
	/// Filled from the peg children in warmup when left unassigned, and cleared on reset.
	/// </summary>
	TrailRenderer pegTrail1;
	TrailRenderer pegTrail2;

	[FoldoutGroup("Board")]
	public Color pegColorLead;
	[FoldoutGroup("Board")]
	public Color pegColorTrail;
	/// <summary>
	/// Index, 0 or 1, of the peg that moved most recently. animatePegs toggles it.
	/// </summary>
	int leadPeg;
	/// <summary>
	/// The timeSinceLevelLoad value before which the next bonus popup may not start.
	/// </summary>
	float nextBonusTime;
	[FoldoutGroup("Peg Movement")]
	public GameObject pegTarget;
	[FoldoutGroup("Peg Movement")]
	public GameObject pegLandEffect;

	[TitleAttribute("Alt Sizes")]
	[FoldoutGroup("Board")]
	public GameObject corner121;
	[FoldoutGroup("Board")]
	public GameObject corner101;
	[FoldoutGroup("Board")]
	public GameObject corner71;

	[FoldoutGroup("Board")]
	public RectTransform parentRow1;
	[FoldoutGroup("Board")]
	public RectTransform parentRow2;
	[FoldoutGroup("Board")]
	public RectTransform parentRow3;

	[FoldoutGroup("Board")]
	public Vector3 finalPos121 = new Vector3(0f, 0f, 0f);
	[FoldoutGroup("Board")]
	public Vector3 finalPos101 = new Vector3(0f, -30f, 0f);
	[FoldoutGroup("Board")]
	public Vector3 finalPos71 = new Vector3(0f, 0f, 0f);

	[FoldoutGroup("Board")]
	public float pegSize121 = 12f;
	[FoldoutGroup("Board")]
	public float pegSize101 = 12f;
	[FoldoutGroup("Board")]
	public float pegSize71 = 12f;

	[FoldoutGroup("Board")]
	public Transform[] allSeparators;
	[FoldoutGroup("Board")]
	public float separatorScale121 = 1f;
	[FoldoutGroup("Board")]
	public float separatorScale101 = 0.5f;
	[FoldoutGroup("Board")]
	public float separatorScale71 = 0.2f;

	[FoldoutGroup("Board")]
	public Vector2 boardOffset101 = new Vector2(20f, 20f);
	[FoldoutGroup("Board")]
	public Vector2 boardOffset71 = new Vector2(40f, 50f);

	[FoldoutGroup("Board")]
	public GameObject[] separators121;
	[FoldoutGroup("Board")]
	public GameObject[] separators101;
	[FoldoutGroup("Board")]
	public GameObject[] separators71;

	/// <summary>
	/// Inspector button that switches to the 121-hole board. It shows the corner for that size,
	/// pins the final hole, sets the row insets and row positions, scales the separators, and
	/// activates only the 121 holes and separators.
	/// </summary>
	[Button(ButtonSizes.Large), HorizontalGroup("Buttons")]
	void configure121() {
		maxPegs = 121;

		corner101.Deactivate();
		corner121.Activate();

		// The final hole is anchored to the vertical middle of its parent's right edge, then
		// offset by finalPos121.
		RectTransform rt = (RectTransform)parentHoles121[parentHoles121.Length - 1];
		rt.anchorMin = new Vector2(1, 0.5f);
		rt.anchorMax = new Vector2(1, 0.5f);
		rt.anchoredPosition = finalPos121;

		// Only the horizontal parts of each row's offsets change, and the vertical parts are kept.
		// The offset's x sets the left inset and its y sets offsetMax.x.
		parentRow1.offsetMin = new Vector2(boardOffset101.x, parentRow1.offsetMin.y);
		parentRow1.offsetMax = new Vector2(boardOffset101.y, parentRow1.offsetMax.y);
		parentRow2.offsetMin = new Vector2(boardOffset101.x, parentRow2.offsetMin.y);
		parentRow2.offsetMax = new Vector2(boardOffset101.y, parentRow2.offsetMax.y);
		parentRow3.offsetMin = new Vector2(boardOffset101.x, parentRow3.offsetMin.y);
		parentRow3.offsetMax = new Vector2(boardOffset101.y, parentRow3.offsetMax.y);

		parentRow3.anchoredPosition = Vector2.zero;
		parentRow2.anchoredPosition = finalPos101;
		parentRow3.gameObject.Activate();

		// Separators are scaled horizontally only.
		foreach (Transform tf in allSeparators) {
			tf.localScale = new Vector3(separatorScale121, 1f, 1f);
		}

		foreach (Transform tf in parentHoles101) {
			tf.gameObject.Deactivate();
		}
		foreach (var sep in separators101) {
			sep.Deactivate();
		}
		foreach (Transform tf in parentHoles71) {
			tf.gameObject.Deactivate();
		}
		foreach (var sep in separators71) {
			sep.Deactivate();
		}
		// The chosen board's holes and separators are activated after the other two boards are
		// hidden.
		foreach (Transform tf in parentHoles121) {
			tf.gameObject.Activate();
		}
		foreach (var sep in separators121) {
			sep.Activate();
		}
		foreach (Transform tf in parentHoles121) {
			((RectTransform)tf).sizeDelta = Vector2.one * pegSize121;
		}
		((RectTransform)parentHoles71[parentHoles71.Length - 1]).sizeDelta = Vector2.one * 30f;
	}

	/// <summary>
	/// Inspector button for the 101-hole board. It uses the same steps as configure121, but row2
	/// sits at zero and row3 takes finalPos101.
	/// </summary>
	[Button(ButtonSizes.Large), HorizontalGroup("Buttons")]
	void configure101() {
		maxPegs = 101;

		corner101.Activate();
		corner121.Deactivate();
		RectTransform rt = (RectTransform)parentHoles101[parentHoles101.Length - 1];
		rt.anchorMin = new Vector2(1, 0.5f);
		rt.anchorMax = new Vector2(1, 0.5f);
		rt.anchoredPosition = finalPos101;

		parentRow1.offsetMin = new Vector2(boardOffset101.x, parentRow1.offsetMin.y);
		parentRow1.offsetMax = new Vector2(boardOffset101.y, parentRow1.offsetMax.y);
		parentRow2.offsetMin = new Vector2(boardOffset101.x, parentRow2.offsetMin.y);
		parentRow2.offsetMax = new Vector2(boardOffset101.y, parentRow2.offsetMax.y);
		parentRow3.offsetMin = new Vector2(boardOffset101.x, parentRow3.offsetMin.y);
		parentRow3.offsetMax = new Vector2(boardOffset101.y, parentRow3.offsetMax.y);

		parentRow2.anchoredPosition = Vector2.zero;
		parentRow3.anchoredPosition = finalPos101;
		parentRow3.gameObject.Activate();
		foreach (Transform tf in allSeparators) {
			tf.localScale = new Vector3(separatorScale101, 1f, 1f);
		}

		foreach (Transform tf in parentHoles121) {
			tf.gameObject.Deactivate();
		}
		foreach (var sep in separators121) {
			sep.Deactivate();
		}
		foreach (Transform tf in parentHoles71) {
			tf.gameObject.Deactivate();
		}
		foreach (var sep in separators71) {
			sep.Deactivate();
		}
		foreach (Transform tf in parentHoles101) {
			tf.gameObject.Activate();
		}
		foreach (var sep in separators101) {
			sep.Activate();
		}
		foreach (Transform tf in parentHoles101) {
			((RectTransform)tf).sizeDelta = Vector2.one * pegSize101;
		}
		((RectTransform)parentHoles71[parentHoles71.Length - 1]).sizeDelta = Vector2.one * 30f;
	}

	/// <summary>
	/// Inspector button for the 71-hole board. It hides both other corners and uses the
	/// boardOffset71 insets and the separatorScale71 scale.
	/// </summary>
	[Button(ButtonSizes.Large), HorizontalGroup("Buttons")]
	void configure71() {
		maxPegs = 71;

		corner101.Deactivate();
		corner121.Deactivate();
		corner71.Activate();
		RectTransform rt = (RectTransform)parentHoles71[parentHoles71.Length - 1];
		rt.anchorMin = new Vector2(1, 0.5f);
		rt.anchorMax = new Vector2(1, 0.5f);
		rt.anchoredPosition = finalPos101;

		parentRow1.offsetMin = new Vector2(boardOffset71.x, parentRow1.offsetMin.y);
		parentRow1.offsetMax = new Vector2(boardOffset71.y, parentRow1.offsetMax.y);
		parentRow2.offsetMin = new Vector2(boardOffset71.x, parentRow2.offsetMin.y);
		parentRow2.offsetMax = new Vector2(boardOffset71.y, parentRow2.offsetMax.y);
		parentRow3.offsetMin = new Vector2(boardOffset71.x, parentRow3.offsetMin.y);
		parentRow3.offsetMax = new Vector2(boardOffset71.y, parentRow3.offsetMax.y);

		parentRow2.anchoredPosition = Vector2.zero;
		parentRow3.anchoredPosition = finalPos101;
		parentRow3.gameObject.Activate();

		foreach (Transform tf in allSeparators) {
			tf.localScale = new Vector3(separatorScale71, 1f, 1f);
		}
		foreach (Transform tf in parentHoles121) {
			tf.gameObject.Deactivate();
		}
		foreach (var sep in separators121) {
			sep.Deactivate();
		}
		foreach (Transform tf in parentHoles101) {
			tf.gameObject.Deactivate();
		}
		foreach (var sep in separators101) {
			sep.Deactivate();
		}
		foreach (Transform tf in parentHoles71) {
			tf.gameObject.Activate();
		}
		foreach (var sep in separators71) {
			sep.Activate();
		}
		foreach (Transform tf in parentHoles71) {
			((RectTransform)tf).sizeDelta = Vector2.one * pegSize71;
		}
		((RectTransform)parentHoles71[parentHoles71.Length - 1]).sizeDelta = Vector2.one * 30f;
	}

	/// <summary>
	/// Orders transforms by the integer parsed from each name after its first four characters, so
	/// suffixes "12" and "9" compare as 12 &gt; 9 rather than as text. If either suffix is not an
	/// integer they compare equal, and a name shorter than four characters makes Substring throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	int CompareByPegName(Transform a, Transform b) {
		string numberA = a.name.Substring(4, a.name.Length - 4);
		string numberB = b.name.Substring(4, b.name.Length - 4);
		int valueA, valueB;
		if (int.TryParse(numberA, out valueA) && int.TryParse(numberB, out valueB)) {
			if (valueA > valueB) {
				return 1;
			}
			if (valueA < valueB) {
				return -1;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Both recorded holes go back to 0, so the first later move interpolates from hole 0 even
	/// though the pegs rest before it.
	/// </summary>
	private IEnumerator resetPegs() {
		pegScores[0] = 0;
		pegScores[1] = 0;
		yield return null;

		Vector3 pos1;
		Vector3 pos2;
		if (maxPegs >= 121) {
			pos1 = parentHoles121[0].position;
			pos2 = parentHoles121[1].position;
		}
		else if (maxPegs >= 101) {
			pos1 = parentHoles101[0].position;
			pos2 = parentHoles101[1].position;
		}
		else {
			pos1 = parentHoles71[0].position;
			pos2 = parentHoles71[1].position;
		}
		// Pegs are placed on the line through holes 0 and 1, extended backwards. With hole 0 at
		// x=0 and hole 1 at x=10, the pegs land at -15 and -30.
		Vector3 delta = pos2 - pos1;

		pegs[0].transform.position = pos1 - (1.5f * delta);
		pegs[1].transform.position = pos1 - (3f * delta);
		pegImages[0].color = pegColorTrail;
		pegImages[1].color = pegColorTrail;

		pegTarget.Deactivate();

		// Clearing the trails keeps the jump back to the start from drawing a streak.
		if (pegTrail1 != null) {
			pegTrail1.Clear();
		}
		if (pegTrail2 != null) {
			pegTrail2.Clear();
		}
	}

	/// <summary>
	/// Zero-based hole index each peg last moved to.
	/// </summary>
	int[] pegScores = new int[2];

	[FoldoutGroup("Board")]
	public int maxPegs = 121;
	[FoldoutGroup("Peg Movement")]
	public Vector2 pegMoveSpeedRange = new Vector2(0.5f, 2f);
	[FoldoutGroup("Peg Movement")]
	public Vector2Int pegMoveDistRange = new Vector2Int(3, 10);
	[FoldoutGroup("Peg Movement")]
	public float pegScaleRest = 1f;
	[FoldoutGroup("Peg Movement")]
	public float pegScaleMove = 1.333f;
	[FoldoutGroup("Peg Movement")]
	public float pegScaleUpPct = 0.1f;
	[FoldoutGroup("Peg Movement")]
	public float pegScaleDownPct = 0.9f;
	[FoldoutGroup("Peg Movement")]
	public Anims.Modes pegscaleUpMode = Anims.Modes.EaseIn;
	[FoldoutGroup("Peg Movement")]
	public Anims.Modes pegScaleDownMode = Anims.Modes.EaseOut;
	/// <summary>
	/// The old lead peg fades to the trail color, and leadPeg flips with &amp; 1 (0 becomes 1, 1
	/// becomes 0). The other peg then takes the lead color and moves to the last sibling so it
	/// draws on top. It then jumps from its own previous hole past the other peg to the current
	/// score's hole, for example a score of 121 on the 121 board gives hole 120.
	/// </summary>
	private IEnumerator animatePegs() {
		StartCoroutine(Anims.color(pegImages[leadPeg], pegColorLead, pegColorTrail, 0.2f, 0f, Anims.Modes.EaseInOut));
		leadPeg = (leadPeg + 1) & 1;
		StartCoroutine(Anims.color(pegImages[leadPeg], pegColorTrail, pegColorLead, 0.2f, 0f, Anims.Modes.EaseInOut));
		pegs[leadPeg].transform.SetAsLastSibling();

		int scorePeg = Mathf.Min(maxPegs, Mathf.RoundToInt(currentScore)) - 1;

		Transform tf = pegs[leadPeg].transform;
		int startPeg = pegScores[leadPeg];
		pegScores[leadPeg] = scorePeg;

		yield return moveAlongPath(tf, startPeg, scorePeg);
	}

	private IEnumerator moveAlongPath(Transform tf, int fromHole, int toHole) {
		float dist = toHole - fromHole;
		// InverseLerp clamps to 0..1. With the defaults, a move of 3 holes or fewer gives 0.5, 10
		// or more gives 2, and 6.5 gives 1.25.
		float distPct = Mathf.InverseLerp(pegMoveDistRange.x, pegMoveDistRange.y, dist);
		float speed = Mathf.Lerp(pegMoveSpeedRange.x, pegMoveSpeedRange.y, distPct);

		Vector3 finalPos;
		if (maxPegs >= 121) {
			finalPos = parentHoles121[toHole].position;
		}
		else if (maxPegs >= 101) {
			finalPos = parentHoles101[toHole].position;
		}
		else {
			finalPos = parentHoles71[toHole].position;
		}
		pegTarget.transform.position = finalPos;
		pegTarget.Activate();

		yield return Anims.interp(speed, 0f, Anims.Modes.EaseInOut, (pct) => {
			// The peg grows over the first pegScaleUpPct of the move, holds at pegScaleMove, and
			// shrinks over the part after pegScaleDownPct. With the defaults, each of those phases
			// is the first or last tenth.
			float scalePct = 1;
			if (pct < pegScaleUpPct) {
				scalePct = Anims.getPct(pct, pegScaleUpPct, pegscaleUpMode);
			}
			else if (pct > pegScaleDownPct) {
				scalePct = Anims.getPct(1f - pct, 1 - pegScaleDownPct, pegScaleDownMode);
			}
			tf.localScale = Vector3.one * Mathf.Lerp(pegScaleRest, pegScaleMove, scalePct);

			float idxF = dist * pct;		//pct projected along path
			float flr = Mathf.Floor(idxF);	//floor of projection

			// From hole 4 to hole 9 at pct 0.5, idxF is 2.5, so the peg sits halfway between holes
			// 6 and 7. At a whole idxF the ceiling equals the floor, so idx2 steps to the next
			// hole and resPct is 0, leaving the peg exactly on idx1.
			int idx1 = fromHole + (int)flr;							//lower index of holes
			int idx2 = fromHole + Mathf.CeilToInt(idxF);			//high index of holes

			if (idx2 == idx1) {
				idx2++;	//prevent index overlap
			}

			float resPct = idxF - flr;	//remaining pct between holes
			idx1 = Mathf.Clamp(idx1, 0, maxPegs - 1);
			idx2 = Mathf.Clamp(idx2, 0, maxPegs - 1);

			if (maxPegs >= 121) {
				tf.position = Vector3.Lerp(parentHoles121[idx1].position, parentHoles121[idx2].position, resPct);
			}
			else if (maxPegs >= 101) {
				tf.position = Vector3.Lerp(parentHoles101[idx1].position, parentHoles101[idx2].position, resPct);
			}
			else {
				tf.position = Vector3.Lerp(parentHoles71[idx1].position, parentHoles71[idx2].position, resPct);
			}
		});

		// After the path finishes, the peg is snapped to the exact final hole at rest scale, and
		// the landing effect appears there.
		AudioModel.TriggerImpact(AudioModel.Impact.Light, 0);
		pegTarget.Deactivate();

		var go = prefabPool.getInstance(pegLandEffect);
		go.transform.position = finalPos;

		tf.position = finalPos;
		tf.localScale = Vector3.one * pegScaleRest;
	}

	[FoldoutGroup("Strikes")]
	public GameObject[] strikeParents;
	[FoldoutGroup("Strikes")]
	public GameObject[] strikeChildren;
	[FoldoutGroup("Strikes")]
	public float strikeTime = 1f;
	[FoldoutGroup("Strikes")]
	public Anims.Modes strikemode = Anims.Modes.Spring;
	/// <summary>
	/// The first strikes children are shown and the rest hidden. Only a child that is not active in
	/// the hierarchy replays the scale-in, and a child whose parent is hidden reports inactive, so
	/// it replays on every call.
	/// </summary>
	public void setStrikes(int strikes) {
		for (int i = 0; i < strikeParents.Length; i++) {
			if (i < strikes) {
				if (!strikeChildren[i].activeInHierarchy) {
					strikeChildren[i].Activate();
					StartCoroutine(Anims.scale(strikeChildren[i].transform, 0, 1f, strikeTime, 0, strikemode));
				}
			}
			else {
				strikeChildren[i].Deactivate();
			}
		}
	}

	/// <summary>
	/// Shows the first maxStrikes strike slots and hides the others.
	/// </summary>
	public void setMaxStrikes(int maxStrikes) {
		for (int i = 0; i < strikeParents.Length; i++) {
			if (i < maxStrikes) {
				strikeParents[i].gameObject.Activate();
			}
			else {
				strikeParents[i].gameObject.Deactivate();
			}
		}
	}

	[TitleAttribute("Go")]
	[FoldoutGroup("Animation")]
	public float goScaleMax = (3f / 4f);
	[FoldoutGroup("Animation")]
	public float goScaleTime = 0.9f;
	[FoldoutGroup("Animation")]
	public Anims.Modes goScaleMode = Anims.Modes.Spring;

	[FoldoutGroup("Animation")]
	public float goMoveTime = 0.9f;
	[FoldoutGroup("Animation")]
	public Anims.Modes goMoveMode = Anims.Modes.EaseOut;
	[FoldoutGroup("Animation")]
	public Vector3 goMove = new Vector3(-175f, -225f, 0.3f);
	[FoldoutGroup("Animation")]
	public float goFadeOutDelay = 0.5f;
	[FoldoutGroup("Animation")]
	public float goScaleOutTime = 0.4f;

	[TitleAttribute("Scoring Bonuses")]
	[FoldoutGroup("Animation")]
	public float bonusScaleMax = (3f / 4f);
	[FoldoutGroup("Animation")]
	public float bonusScaleTime = 0.9f;
	[FoldoutGroup("Animation")]
	public Anims.Modes bonusScaleMode = Anims.Modes.Spring;

	[FoldoutGroup("Animation")]
	public float bonusMoveTime = 0.9f;
	[FoldoutGroup("Animation")]
	public Anims.Modes bonusMoveMode = Anims.Modes.EaseOut;
	[FoldoutGroup("Animation")]
	public Vector3 bonusMove = new Vector3(-175f, -225f, 100f);
	/// <summary>
	/// Minimum spacing in seconds between bonus popup starts, used by getBonusDelayTime.
	/// </summary>
	[FoldoutGroup("Animation")]
	public float minBonusTime = 1f;
}
