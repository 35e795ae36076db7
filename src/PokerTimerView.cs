/*
 * Extends the game timer view with poker score effects. A kicker score pops a marker and floats a
 * green "+delta" label up before the amount is added. A stack bonus shows a sprite that scales in,
 * drifts, and then reports its label position so the delta effect and collecting start there.
 * Stage methods toggle indicator sprites and spawn a floating stage label. All effects come from
 * the prefab pool, which warmup pre-fills.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class PokerTimerView : GameTimerView
{
    [Header("Bonus Displays")]
    public float bonusScaleTime = 0.9f; // value as 1/1.111 as time in settings
    public Anims.Modes bonusScaleMode = Anims.Modes.Spring;
    public float bonusMoveTime = 0.9f;
    public Anims.Modes bonusMoveMode = Anims.Modes.EaseOut;
    public float kickerScoreFloat = 100f;
    public Vector3 bonusMove = new Vector3(-175, -225, 100);
    public float minBonusTime = 1;
    public GameObject bonusPrefab;
    public GameObject kickerPrefab;
    public float nextBonusTime = 0;

    [Header("Stage Indicators Displays")]
    public GameObject stagePrefab;
    public GameObject[] stageParents; // one for each stage for the half-fade effect
    public GameObject[] stageChildren; // all children of stage parents
    public Transform stagePanel; // where to spawn the stage effect floating up
    public float stageTime = 1f; // floating up effect time
    public Anims.Modes stageMode = Anims.Modes.Spring;
    public Vector2 stageEffectDist = new Vector2(-50f, -100f);
	public Vector3 kickOffset = new Vector3(0, 30, 0);

    // interface method
    public override void warmup()
    {
        base.warmup();
        prefabPool.warmupPrefabPool(bonusPrefab, 2);
        prefabPool.warmupPrefabPool(stagePrefab);
        prefabPool.warmupPrefabPool(kickerPrefab);
	}

    // spaces bonus effects apart by at least minBonusTime
    private float getBonusDelayTime()
    {
        float delay = 0f;
        float now = Time.timeSinceLevelLoad;
        if (nextBonusTime < now)
        {
            delay = 0f;
            nextBonusTime = now + minBonusTime;
        }
        else
        {
            delay = nextBonusTime - now;
            nextBonusTime += minBonusTime;
        }
        return delay;
    }

    // handle being told to go to a new score by kickers and spawn a kicker score effect
    public void setScoreForKicker(float newScore, Vector3 startPos)
    {
        // The delta is taken before currentScore is updated at the end, so a second call made
        // before this animation finishes adds only its own increase.
        float delta = newScore - currentScore;
		startPos += kickOffset;
		{
			GameObject go = prefabPool.getInstance(kickerPrefab);
            Transform xform = go.transform;
            xform.SetParent(transform, false);
            xform.position = startPos;
            // The kicker marker fades in over 0.2 seconds, then fades out over 0.2 seconds after a
            // 0.3 second delay and is deactivated.
            StartCoroutine(Anims.fadeIn(go, 0.2f, 0f, Anims.Modes.EaseOut, () => {
                StartCoroutine(Anims.fadeOut(go, 0.2f, 0.3f, Anims.Modes.EaseIn, () => go.Deactivate()));
            }));
        }

        // Display score falling down
        {
            GameObject go = prefabPool.getInstance(scoreAddPrefab);
            Transform xform = go.transform;
            xform.SetParent(transform, true);
            xform.localScale = Vector3.one;
			xform.localPosition = kickOffset;
			Text label = go.GetComponent<Text>();
            if (label != null)
            {
                label.text = "+" + Formatter.commaSep(Mathf.RoundToInt(delta));
                label.color = Colors.green(1);
            }

			// startPos already includes kickOffset, so the label floats kickerScoreFloat upward
			// from that point over 0.6 seconds. The delta effect and collecting start only once it
			// arrives.
			Vector3 endPos = startPos + Vector3.up * kickerScoreFloat;
			StartCoroutine(Anims.fadeIn(label, .3f));
			StartCoroutine(Anims.move(go.transform, 
				startPos, endPos, .6f, 0, Anims.Modes.EaseOut,
				() => {
                    go.Deactivate();
                    spawnScoreDeltaEffect(delta, endPos);
                    startCollecting(delta);
            }));
        }
        currentScore = newScore;
    }

    // this will scedule the bonus that grows from sparks and then spawn the end effect
    // and then tell the chips accumulator to go to the new total
    public float setScoreWithStackBonus(float newScore, Vector3 startPos, int bonusIndex, int whichStack)
    {
        // A change smaller than Mathf.Epsilon spawns nothing, returns 0 and leaves currentScore as
        // it is.
        if (Mathf.Abs(currentScore - newScore) < Mathf.Epsilon)
        {
            return 0;
        }
        float delta = newScore - currentScore;
        float delayTime = getBonusDelayTime(); // when the result poofs into the response
        spawnStackBonusEffect(delayTime, delta, startPos, bonusIndex, whichStack, (Vector3 pos) =>
        {
            spawnScoreDeltaEffect(delta, pos);
            startCollecting(delta);
        });
        currentScore = newScore;

        // The returned value is the queued delay before the bonus starts to appear.
        return delayTime;
    }


    // spawn a combo or bonus effect.  summaryScreen handles scheduling start
    public void spawnStackBonusEffect(float delay, float delta, 
		Vector3 startPos, int bonusIndex, int whichStack, System.Action<Vector3> onDone)
    {
		DeviceMonitor.highFPS();

		GameObject go = prefabPool.getInstance(bonusPrefab);
        Transform xform = go.transform;
        xform.SetParent(fxParent, false);
        xform.localScale = Vector3.one;

        string text = "+" + Formatter.commaSep(delta, 0);
        // bonusIndex is clamped into comboSprites, so an out-of-range index shows the first or
        // last sprite.
        int index = Mathf.Clamp(bonusIndex, 0, comboSprites.Length - 1);
        PokerStreakBonusView bonusView = go.GetComponent<PokerStreakBonusView>();
        bonusView.show(text, comboSprites[index]);

        // bonusMove packs three values: x offsets the start along world up, y sets the drift
        // target, and z shifts the target sideways, right for stack 0 and left for stack 3.
        Vector3 initPos = startPos + Vector3.up * bonusMove.x; // move up immediately
        Vector3 movePos = startPos + Vector3.up * bonusMove.y; //float up slowly
        if (whichStack == 0) movePos.x += bonusMove.z;
        if (whichStack == 3) movePos.x -= bonusMove.z;
        float scaleMax = 1f;

        float fadeInTime = 0.25f;
        float fadeOutTime = 0.15f;
        float fadeOutDelay = 0.5f;

        bonusView.fadeInLabel(fadeInTime, delay);
        StartCoroutine(Anims.scale(xform, 0, scaleMax, bonusScaleTime, delay, bonusScaleMode));
        // After the drift, the label fades out, and onDone receives the label position after
        // fadeOutDelay. From that same delay the bonus zooms to zero over 0.4 seconds and is then
        // deactivated.
        StartCoroutine(Anims.move(xform, initPos, movePos, bonusMoveTime, delay, bonusMoveMode, () =>
        {
            DeviceMonitor.highFPS();
            bonusView.fadeOutLabel(fadeOutTime, fadeOutDelay);
            if (onDone != null)
            {
                StartCoroutine(Anims.delay(fadeOutDelay, () =>
                {
                    onDone(bonusView.getLabelPosition());
                }));
            }
            float zoomOutTime = .4f;
            StartCoroutine(Anims.scale(xform, scaleMax, 0, zoomOutTime, fadeOutDelay,
                                       Anims.Modes.EaseIn, () =>
            {
                go.Deactivate();
            }));
        }));
    }

    // Sets the stage bonus accumulator
    public void setStage(int stage, float bonus, bool animated = true)
    {
        // Children below stage are shown, and one that is already active keeps its scale, so only
        // newly reached stages pop in. For stage 2, children 0 and 1 show and the rest hide.
        // stageChildren needs at least as many entries as stageParents.
        for (int i = 0; i < stageParents.Length; ++i)
        {
            if (i < stage)
            {
                if (!stageChildren[i].activeInHierarchy)
                {
                    stageChildren[i].Activate();
                    StartCoroutine(Anims.scale(stageChildren[i].transform, 0, 1, stageTime, 0, stageMode));
                }
            }
            else
            {
                stageChildren[i].Deactivate();
            }
        }

        if (animated)
        {
            // Only an animated call spawns the floating stage label under stagePanel with the
            // stage and bonus.
            GameObject go = prefabPool.getInstance(stagePrefab);
            go.transform.SetParent(stagePanel, false);
            PokerStageView txt = go.GetComponent<PokerStageView>();
            if (txt != null)
            {
                txt.show(stage, bonus);
            }
        }
    }

    // how many stages we have
    public void setMaxStages(int maxStages)
    {
        // Parents at index maxStages and above are hidden, so with 3 of 5 stages only parents 0 to
        // 2 stay active.
        for (int i = 0; i < stageParents.Length; ++i)
        {
            if (i < maxStages)
            {
                stageParents[i].gameObject.Activate();
            }
            else
            {
                stageParents[i].gameObject.Deactivate();
            }
        }
    }
}
