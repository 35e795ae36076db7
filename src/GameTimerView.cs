/*
 * Drives an on-screen countdown clock and score readout, plus pooled floating-text effects around
 * them. setTimer turns seconds into "m:ss" or ":ss" text and tints the clock by the fraction of
 * time left. It caches the last minutes and seconds so the string is only rebuilt when they
 * change. When animated, it also fires minute and 30/10-second warnings with a sound, a spring
 * pulse and a sliding text. setScore either snaps the readout or starts a collection that Update
 * advances each frame, counting displayScore toward collectTarget. Effects come from the
 * PrefabPool built in Awake, and two timestamps space bursts of effects apart in time.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

/// <summary>
/// This represents the view script
/// for the Game Timer. It contains functions
/// we can use to control the prefab object.
/// </summary>
public class GameTimerView : MonoBehaviour
{
    #region Export Vars

    /// <summary>
    /// setTimer plays its warning clips through this model, reading it without a null check
    /// whenever an animated warning fires.
    /// </summary>
    [FoldoutGroup("Refs")] public TimerAudioModel audioModel = null;
    /// <summary>
    /// Each readout has a TextMeshPro and a legacy Text reference; every method writes the
    /// TextMeshPro one when it is set and falls back to the legacy Text only when it is null.
    /// </summary>
    [FoldoutGroup("Refs")] public Text timer = null;
    [FoldoutGroup("Refs")] public TMPro.TMP_Text tm_timer = null;
    /// <summary>
    /// setTimer and setColors write this image's color without a null check, so it has to be
    /// assigned.
    /// </summary>
    [FoldoutGroup("Refs")] public Image timeIcon = null;
    [FoldoutGroup("Refs")] public Image timeBG = null;
    [FoldoutGroup("Refs")] public Text score = null;
    [FoldoutGroup("Refs")] public TMPro.TMP_Text tm_score = null;
    [FoldoutGroup("Refs")] public Image scoreIcon = null;
    [FoldoutGroup("Refs")] public Image scoreBG = null;

    // prefabs used for instatiating pooled objects
    [FoldoutGroup("Prefabs")] public GameObject infoPrefab = null;
    /// <summary>
    /// Used for score deltas and also for the clock warnings in spawnTimeEffect; infoPrefab is used
    /// only by spawnInfoEffect.
    /// </summary>
    [FoldoutGroup("Prefabs")] public GameObject scoreAddPrefab = null;
    [FoldoutGroup("Prefabs")] public GameObject bonusAddPrefab = null;
    /// <summary>
    /// These four prefabs are optional: warmup skips any that are null, and spawnCelebrationPrefab
    /// returns early without one.
    /// </summary>
    [FoldoutGroup("Prefabs")] public GameObject timesUpPrefab = null;
    [FoldoutGroup("Prefabs")] public GameObject outOfMovesPrefab = null;
    [FoldoutGroup("Prefabs")] public GameObject gameCompletePrefab = null;
    [FoldoutGroup("Prefabs")] public GameObject cardCelebrationPrefab = null;

    /// <summary>
    /// Parent for every spawned effect; when it is left empty, Start falls back to this object's
    /// grandparent transform.
    /// </summary>
    [FoldoutGroup("Refs")] public Transform fxParent = null;
    #endregion

    #region Member Vars

        // track track last displayed time for nice animation
        private float lastTime = 0f;
    
    // track final score and last incremental while collecting score
    protected float displayScore = 0f;
        /// <summary>
        /// currentScore is the real score and changes at once; displayScore is the number on screen
        /// and lags behind it while a collection runs.
        /// </summary>
        protected float currentScore = 0f;

        // track if we are collecting
        protected bool collecting = false;
        /// <summary>
        /// The value displayScore counts toward. startCollecting adds each delta to it, so several
        /// animated changes in quick succession stack into one running target.
        /// </summary>
        private float collectTarget = 0f;

        // track last time we played an animation which can only play at a cadence
        [HideInInspector] public float lastInfoEffectTime = 0f;
        /// <summary>
        /// Both hold Time.timeSinceLevelLoad of the last spawn. lastEffectTime spaces score-delta
        /// texts and lastInfoEffectTime spaces clock and info texts.
        /// </summary>
        [HideInInspector] public float lastEffectTime = 0f;
    
    [FoldoutGroup("Refs")] public Sprite[] comboSprites = null;
    [FoldoutGroup("Refs")] public Sprite[] streakSprites = null;

    // cache pattern
        protected PrefabPool prefabPool = null;
        [FoldoutGroup("Refs")] public Camera cameraUI = null;
        [FoldoutGroup("Refs")] public Camera camera3D = null;

        // cache last timer values and pre-allocate string builder
        private int timerMins = -1;
        /// <summary>
        /// The -1 sentinels never equal a real min/sec pair, so the first setTimer after startup or
        /// clearTimer always rewrites the text.
        /// </summary>
        private int timerSecs = -1;
        /// <summary>
        /// Reused across setTimer calls and cleared before each use, so formatting does not
        /// allocate a new builder every frame.
        /// </summary>
        private StringBuilder sb = null;

#endregion

#region Inspector Vars

        /// <summary>
        /// setTimer picks colorTimeMin below 20% of timeMax remaining, colorTimeMid below 50%, and
        /// colorTimeMax otherwise.
        /// </summary>
        [FoldoutGroup("Colors")] public Color colorTimeMin = Colors.redLt();
        [FoldoutGroup("Colors")] public Color colorTimeMid = Colors.orange();
        [FoldoutGroup("Colors")] public Color colorTimeMax = Colors.white();
        /// <summary>
        /// Tint the floating delta text by sign, and tint the score readout while a collection is
        /// counting up or down.
        /// </summary>
        [FoldoutGroup("Colors")] public Color colorScoreAdd = Colors.green();
        [FoldoutGroup("Colors")] public Color colorScoreRemove = Colors.red();

        /// <summary>
        /// scoreMoveMode drives the slide in spawnDeltaEffect. The scale, fade and float-up values
        /// below are read only by setScoreAndFloatUpEffect.
        /// </summary>
        [FoldoutGroup("Animation")] public Anims.Modes scoreMoveMode = Anims.Modes.EaseOut;
    [FoldoutGroup("Animation"), Title("Score Animation")] public Anims.Modes scoreScaleMode = Anims.Modes.EaseOut;
        [FoldoutGroup("Animation")] public float scoreScaleMin = 1f;
        [FoldoutGroup("Animation")] public float scoreScaleTime = 1f;
        [FoldoutGroup("Animation")] public float scoreFadeTime = 0.3f;
        [FoldoutGroup("Animation")] public float floatUpDistance = 50f;
        [FoldoutGroup("Animation")] public float floatUpScaleMax = 2f;

        /// <summary>
        /// Vertical placement of the sliding clock and info texts, as a fraction of the effects
        /// parent's world-rect height (clock uses the first, info the second).
        /// </summary>
        [FoldoutGroup("Settings")] public float clockAnimOffsetY = -0.25f;
    [FoldoutGroup("Settings")] public float infoAnimOffsetY = -0.333f;

        /// <summary>
        /// Instance counts passed to warmup for the prefabs that are warmed unconditionally.
        /// </summary>
        [FoldoutGroup("Prefabs")] public int poolSizeInfo = 8;
        [FoldoutGroup("Prefabs")] public int poolSizeBonusAdd = 8;
        [FoldoutGroup("Prefabs")] public int poolSizeScoreAdd = 32;

        /// <summary>
        /// Points per second for the running collection; startCollecting recomputes it for every
        /// new delta.
        /// </summary>
        private float collectionRate = 50f;
    /// <summary>
    /// A delta under 50 counts at 50 per second, one over 250 at 250 per second, and anything
    /// between maps linearly. For example, a delta of 150 gives pct 0.5 and a rate of 150 per
    /// second, about one second of counting. A delta of 1000 takes four seconds at 250 per second.
    /// </summary>
    private static float collectionRateMin = 50f;
    private static float collectionRateMax = 250f;

    /// <summary>
    /// Minimum seconds between consecutive info/clock texts and between consecutive score-delta
    /// texts; earlier spawns are delayed to keep this gap.
    /// </summary>
    private static float minInfoEffectTime = 1.333f;
    private static float minEffectTime = 0.5f;
    /// <summary>
    /// A delta text starts at three times its size and shrinks to 1 over scoreAnimTime. When it has
    /// an origin, it lands 75 to 120 units right of the score, then slides on for
    /// scoreAnimSlideTime.
    /// </summary>
    private static float scoreScaleMax = 3f;
    private static float scoreAnimTime = 1f;
    private static float scoreAnimSlideTime = 0.5f;
    private static float scoreSideOffsetMin = 75f;
    private static float scoreSideOffsetMax = 120f;
    /// <summary>
    /// On a warning, the clock text springs from this scale back to 1 over one second.
    /// </summary>
    private static float timeScaleMax = 1.5f;
    /// <summary>
    /// Clock warning timing: slide in over clockAnimTimeIn, hold for clockAnimDelay, then leave
    /// over clockAnimTimeOut. clockAnimDist sets the start and end x in multiples of the text's
    /// screen width, and the text scales between the min and max values.
    /// </summary>
    private static float clockAnimTimeIn = 1f;
    private static float clockAnimTimeOut = 0.5f;
    private static float clockAnimDelay = 0.5f;
    private static float clockAnimDist = 1.5f;
        private static float clockAnimScaleMin = 0.75f;
        private static float clockAnimScaleMax = 1.5f;
        /// <summary>
        /// Same roles as the clock values above, used by spawnInfoEffect.
        /// </summary>
        private static float infoAnimTimeIn = 1f;
        private static float infoAnimTimeOut = 0.5f;
        private static float infoAnimDelay = 0.667f;
        private static float infoAnimDist = 1f;
        private static float infoAnimScaleMin = 0.75f;
        private static float infoAnimScaleMax = 1.5f;
    #endregion

    public static Vector3 lastTouchPos = Vector3.zero;
    public static Vector3 lastOffsetPos = Vector3.zero;
    public static Vector3 lastDragPos = Vector3.zero;

#region Unity Methods

    /// <summary>
    /// Called when the object wakes up.
    /// </summary>
    private void Awake()
    {
            // The pool is rooted on this transform and exists only after Awake, so warmup and
            // every spawn method depend on Awake having run.
            prefabPool = new PrefabPool(transform);
            sb = new StringBuilder();
        }

        /// <summary>
        /// Instantly clears the timer until it is set again
        /// allows for no delay in hiding timer on level done.
        /// </summary>
        public void clearTimer()
        {
            // Shows a placeholder in whichever clock text is in use; the icon tint is left as it
            // was.
            if (tm_timer != null)
            {
                tm_timer.text = "-";
            }
            else if (timer != null)
            {
                timer.text = "-";
            }

            // Resetting the cache makes the next setTimer rebuild the text even if the min/sec
            // values are unchanged.
            timerMins = -1;
            timerSecs = -1;
        }

        /// <summary>
        /// Pre-instantiates pooled effects. Info, score-add and bonus-add are always warmed with
        /// their inspector counts; the end-of-game prefabs are warmed once each and the celebration
        /// four times when assigned.
        /// </summary>
        public virtual void warmup()
        {
            prefabPool.warmupPrefabPool(infoPrefab, poolSizeInfo);
            prefabPool.warmupPrefabPool(scoreAddPrefab, poolSizeScoreAdd);
            prefabPool.warmupPrefabPool(bonusAddPrefab, poolSizeBonusAdd);
            if (timesUpPrefab != null)
            {
                prefabPool.warmupPrefabPool(timesUpPrefab, 1);
            }
            if (outOfMovesPrefab != null)
            {
                prefabPool.warmupPrefabPool(outOfMovesPrefab, 1);
            }
            if (gameCompletePrefab != null)
            {
                prefabPool.warmupPrefabPool(gameCompletePrefab, 1);
            }
            if (cardCelebrationPrefab != null)
            {
                prefabPool.warmupPrefabPool(cardCelebrationPrefab, 4);
            }
        }

        /// <summary>
        /// Updates the timer display with the given time left and the max time.
        /// NOTE: If animated is true and we are at x 'cut-off' then we animate
        /// an elastic scaling to help drive home the remaining time
        /// </summary>
        public void setTimer(float time, float timeMax, bool animated = false)
        {
            // split timer value into min/sec components
            int min = (int) Mathf.FloorToInt(time / 60f);
            // Example: time 125.7 gives min 2 and sec 5, shown as "2:05"; time 59.9 gives min 0
            // and sec 59, shown as ":59".
            int sec = (int) Mathf.FloorToInt(time - (min * 60f));

            // animate timer effect?
            if (animated)
            {
                // do we need a timer effect?
                bool timerEffect = false;
                string effectText = string.Empty;

            // check change in minutes
            int lastMin = (int)Mathf.FloorToInt(lastTime / 60f);
                int thisMin = (int)Mathf.FloorToInt(time / 60f);
                // Starts at 60 and is overwritten only in the under-a-minute branch, so the sound
                // choice below reads a real second count only there.
                int sec60 = 60;

                // Fires when the whole-minute count drops since the previous call. For example,
                // lastTime 120.2 to time 119.9 gives lastMin 2 and thisMin 1, so the text reads "2
                // minutes left". The text always reports lastMin. On the first call lastTime is 0,
                // so nothing fires.
                if (lastMin > thisMin)
                {
                    timerEffect = true;
                    if (lastMin == 1)
                    {
                        effectText = Formatter.commaSep(lastMin) + " minute left";
                    }
                    else
                    {
                        effectText = Formatter.commaSep(lastMin) + " minutes left";
                    }
                }
                else if (thisMin < 1)
                {
                    // check change in seconds
                    int lastSec = (int)Mathf.FloorToInt(lastTime);
                    sec60 = (int)Mathf.FloorToInt(time);
                    if (sec60 != lastSec)
                    {
                        // for SEC60: remind at 30, 10
                        if (sec60 == 30 || sec60 == 10)
                        {
                            timerEffect = true;
                            effectText = Formatter.commaSep((float)sec60, 0) + " seconds left";
                        }
                    }
                }

                // play sfx and timer-effect?
                if (timerEffect)
                {
                    // The clip is chosen by minutes for a minute crossing. Otherwise lastMin is 0
                    // and sec60 is 30 or 10, which picks the 30-second or the 10-second clip.
                    if (lastMin > 1)
                    {
                        audioModel.Play(audioModel.timeWarnMinutes);
                    }
                    else if (lastMin == 1)
                    {
                        audioModel.Play(audioModel.timeWarnMinute1);
                    }
                    else if (sec60 >= 30)
                    {
                        audioModel.Play(audioModel.timeWarn30s);
                    }
                    else if (sec60 <= 10)
                    {
                        audioModel.Play(audioModel.timeWarn10s);
                    }

                    if (tm_timer != null)
                    {
                        // Spring pulse from timeScaleMax down to 1 over one second with no delay.
                        StartCoroutine(Anims.scale(tm_timer.transform, timeScaleMax, 1f, 1f, 0f, Anims.Modes.Spring));
                    }
                    else if (timer != null)
                    {
                        StartCoroutine(Anims.scale(timer.transform, timeScaleMax, 1f, 1f, 0f, Anims.Modes.Spring));
                    }

                    spawnTimeEffect(effectText);
                }
            }
            // Stored on every call, animated or not, so the next animated call compares against
            // the most recent time.
            lastTime = time;

        // cut down calls to string
        if (min != timerMins || sec != timerSecs)
        {
            // Awake creates the builder; this covers a call that arrives before Awake has run.
            if (sb == null)
            {
                sb = new StringBuilder();
            }
            // Empties the reused builder before writing the new text.
            sb.Remove(0, sb.Length);

            timerMins = min;
            timerSecs = sec;
            // Minutes mode pads seconds below 10 with a zero, e.g. min 3, sec 7 gives "3:07"; with
            // min 0 only seconds show, e.g. ":07".
            if (min > 0f)        // minutes display mode
            {
                if (sec >= 10)
                {
                    sb.AppendFormat("{0}:{1}", min, sec);
                }
                else
                {
                    sb.AppendFormat("{0}:0{1}", min, sec);
                }
            }
            else            // seconds display mode
            {
                if (sec >= 10)
                {
                    sb.AppendFormat(":{0}", sec);
                }
                else
                {
                    sb.AppendFormat(":0{0}", sec);
                }
            }
        
            if (tm_timer != null)
            {
                tm_timer.text = sb.ToString();
            }
            else if (timer != null)
            {
                timer.text = sb.ToString();
            }
        }

            // tint by percentage remaining
            var pct = time/timeMax;
        // The tint is applied on every call, even when the text was not rebuilt. Example: time 25
        // of timeMax 100 gives 0.25, which picks colorTimeMid.
        Color tint;
        if (pct < 0.2f)
        {
            tint = colorTimeMin;
        }
        else if (pct < 0.5f)
        {
            tint = colorTimeMid;
        }
        else
        {
            tint = colorTimeMax;
        }
            
        if (tm_timer != null)
        {
            tm_timer.color = tint;
        }
        else if (timer != null)
        {
            timer.color = tint;
        }
        // The icon always follows the clock tint.
        timeIcon.color = tint;
    }

    /// <summary>
    /// Called before the first frame update.
    /// </summary>
    void Start()
    {
        // Resets all three score values so the first setScore measures its delta from zero.
        displayScore = 0f;
        currentScore = 0f;
        collectTarget = 0f;

        if (tm_score != null)
        {
            tm_score.text = "0";
        }
        else if (score != null)
        {
            score.text = "0";
        }
        
        if (fxParent == null)
        {
            // Needs this object to have both a parent and a grandparent when no effects parent is
            // assigned.
            fxParent = transform.parent.parent;
        }
    }

    /// <summary>
    /// Called once per frame.
    /// </summary>
    void Update()
    {
        // check for incremental score collection
        if (collecting)
        {
            // Only counts while a collection is active; stopCollecting clears the flag.
            updateScoreCollection();
        }
    }

    /// <summary>
    /// Returns the world position of the TextMeshPro clock, or of the legacy Text clock when that
    /// is the only one set.
    /// </summary>
    public Vector3 getTimerPosition()
    {
        if (tm_timer != null)
        {
            return tm_timer.transform.position;
        }
        return timer.transform.position;
    }

    /// <summary>
    /// Sets the score to the given value and optionally
    /// touches point specified.
    /// </summary>
        public float setScore(float newScore, bool animated = false, string reason = "")
        {
            // Passes Vector3.zero, which spawnDeltaEffect treats as "no origin", so the delta text
            // appears beside the score instead of sliding in.
            return setScore(newScore, animated, Vector3.zero, reason);
        }
    /// <summary>
    /// Returns the change applied so callers can react to it, or 0 when the score already equals
    /// newScore within Mathf.Epsilon; no effect is spawned in that case.
    /// </summary>
    public float setScore(float newScore, bool animated, Vector3 atPos, string reason = "")
    {
            // skip if already there
            if (Mathf.Abs(currentScore - newScore) < Mathf.Epsilon)
        {
            return 0f;
        }

            // determine delta score
        float delta = (newScore - currentScore);

            // check inc/dec & animated or immediate
        if (animated)
        {
                // start score animation / appearance
                startCollecting(delta);
                // startCollecting runs first so collectTarget includes this delta. currentScore
                // then jumps straight to newScore while displayScore catches up in Update.
                spawnScoreDeltaEffect(delta, atPos, reason);

            currentScore = newScore;
        }
        else
        {
            // instantly set score
            currentScore = newScore;
            // The immediate path sets all three values, so any running collection ends exactly at
            // newScore. stopCollecting then copies collectTarget (already newScore) into
            // displayScore and restores the white tint.
            displayScore = newScore;
            collectTarget = newScore;

            if (tm_score != null)
            {
                tm_score.text = Formatter.commaSep(Mathf.RoundToInt(displayScore));
            }
            else if (score != null)
            {
                score.text = Formatter.commaSep(Mathf.RoundToInt(displayScore));
            }

            stopCollecting();
        }

        // return the diff to caller so they can compute bonuses 
        return delta;
    }

    /// <summary>
    /// Sets the score and floats the delta text up
    /// from the given rect.
    /// </summary>
    public void setScoreAndFloatUpEffect(float newScore, Rect fromRect)
    {
        // Unlike setScore, this compares the delta with exactly zero and returns nothing.
        string deltaText = string.Empty;

        // determine delta score
        float delta = (newScore - currentScore);
        if (delta == 0f)
        {
            return;
        }

        // update final score
        currentScore = newScore;

        // show pre/post score text
        Color deltaColor;
        // Rounds for display: delta 12.6 shows "+13"; delta -4.2 shows "-4", with the sign coming
        // from ToString.
        if (delta > 0)
        {
            deltaText = "+" + Mathf.RoundToInt(delta).ToString();
            deltaColor = colorScoreAdd;
        }
        else
        {
            deltaText = Mathf.RoundToInt(delta).ToString();
            deltaColor = colorScoreRemove;
        }

        DeviceMonitor.highFPS();

        // start score animation / appearance
        startCollecting(delta);

        // The pooled instance is reparented keeping its world position, and its scale is reset to
        // 1 before animating.
        GameObject instance = prefabPool.getInstance(scoreAddPrefab);
        instance.transform.SetParent(fxParent, true);
        instance.transform.localScale = Vector3.one;

        Graphic graphic = null;
        // The prefab may carry either a legacy Text or a TextMeshPro text; graphic stays null if
        // it has neither.
        Text textfield = instance.GetComponent<Text>();
        if (textfield != null)
        {
            textfield.text = deltaText;
            textfield.color = deltaColor;
            graphic = textfield;
        }
        else
        {
            TMPro.TMP_Text tmtf = instance.GetComponent<TMPro.TMP_Text>();
            if (tmtf != null)
            {
                tmtf.text = deltaText;
                tmtf.color = deltaColor;
                graphic = tmtf;
            }
        }

        // delay the spawning if its still a few frames off
        float delay = 0f;
        // lastEffectTime is set to this call's time, not the delayed start. Example: a call 0.2 s
        // after the previous one gets delay 0.3. Two calls in the same frame both measure diff 0,
        // so both get delay 0.5 and overlap.
        float diff = Time.timeSinceLevelLoad - lastEffectTime;
        lastEffectTime = Time.timeSinceLevelLoad;
        if (minEffectTime > diff)
        {
            delay = minEffectTime - diff;
        }

        Vector3 offsetToScore = Vector3.up * floatUpDistance;
        // Starts a quarter of the way from the rect's left edge toward its center, on its top
        // edge, then rises floatUpDistance.
        Vector3 startPos = new Vector3(Mathf.Lerp(fromRect.xMin, fromRect.center.x, 0.25f), fromRect.yMax, 0f);
        Vector3 endPos = startPos + offsetToScore;

        Anims.Modes scorePositionMode = Anims.Modes.EaseOut;
        StartCoroutine(Anims.scale(instance.transform, scoreScaleMin, floatUpScaleMax, scoreScaleTime, delay, scoreScaleMode, null, null));
        StartCoroutine(Anims.move(instance.transform, startPos, endPos, scoreAnimTime, delay, scorePositionMode));
        // After the fade-in completes, the fade-out waits scoreAnimTime minus scoreFadeTime (0.7 s
        // with defaults) and then deactivates the instance.
        StartCoroutine(Anims.fadeIn(graphic, scoreFadeTime, delay, Anims.Modes.EaseInOut, () => {
            float t = (scoreAnimTime - scoreFadeTime);
            StartCoroutine(Anims.fadeOut(graphic, scoreFadeTime, t, Anims.Modes.EaseIn, () => {
                instance.SetActive(false);
            }));
        }));
    }

    /// <summary>
    /// Given a ref screen point will animate up deltaScore
    /// starting there and going towards the score display
    /// which will bounce itself and animate a score...
    /// if the ref screenpoint is too close in time
    /// then the GUI text next to star will just update also
    /// </summary>
    protected void spawnScoreDeltaEffect(float delta, Vector3 fromPos, string reason = "")
    {
        string deltaText = string.Empty;

        // show pre/post score text
        Color deltaColor;
        if (delta > 0)
        {
            deltaText = "+" + Mathf.RoundToInt(delta).ToString();
            deltaColor = colorScoreAdd;
        }
        else
        {
            deltaText = Mathf.RoundToInt(delta).ToString();
            deltaColor = colorScoreRemove;
        }

        // Any reason is appended after a space, e.g. delta 50 with reason "x2" shows "+50 x2".
        if (reason != string.Empty)
        {
            deltaText += " " + reason;
        }
        
        // The score text's world rect is the destination; with neither score text set, no effect
        // spawns.
        if (tm_score != null)
        {
             spawnDeltaEffect(deltaText, deltaColor, fromPos, tm_score.transform.worldRect());
        }
        else if (score != null)
        {
            spawnDeltaEffect(deltaText, deltaColor, fromPos, score.transform.worldRect());
        }
    }

    /// <summary>
    /// Places a pooled delta text and animates it toward or beside toRect, delayed by the same
    /// spacing rule as setScoreAndFloatUpEffect.
    /// </summary>
    protected void spawnDeltaEffect(string content, Color color, Vector3 fromPos, Rect toRect)
    {
        DeviceMonitor.highFPS();
        
        // spawn object from pool
        GameObject instance = prefabPool.getInstance(scoreAddPrefab);
        instance.transform.SetParent(fxParent, true);
        instance.transform.localScale = Vector3.one;

        Graphic graphic = null;
        Text textfield = instance.GetComponent<Text>();
        if (textfield != null)
        {
            textfield.text = content;
            textfield.color = color;
            graphic = textfield;
        }
        else
        {
            TMPro.TMP_Text tmtf = instance.GetComponent<TMPro.TMP_Text>();
            if (tmtf != null)
            {
                tmtf.text = content;
                tmtf.color = color;
                graphic = tmtf;
            }
        }

        // delay the spawning if its still a few frames off
        float delay = 0f;
        float diff = Time.timeSinceLevelLoad - lastEffectTime;
        lastEffectTime = Time.timeSinceLevelLoad;
        if (minEffectTime > diff)
        {
            delay = minEffectTime - diff;
        }

        // par in delta object s.t. we slide the addScore from the item given
        Vector3 startPos;
        Vector3 endPos;
        // A nonzero fromPos slides the text in from that point; a position exactly at the world
        // origin counts as no origin.
        if (fromPos.sqrMagnitude > Mathf.Epsilon)
        {
            startPos = fromPos;
            // Lands three quarters of the way from the rect's left edge toward its center,
            // jittered ±10 vertically and pushed 75 to 120 units right.
            endPos = new Vector3(Mathf.Lerp(toRect.xMin, toRect.center.x, 0.75f), toRect.center.y, 0f);
            endPos += Vector3.up * Mathf.Lerp(-10f, 10f, Random.value);
            endPos += Vector3.right * Mathf.Lerp(scoreSideOffsetMin, scoreSideOffsetMax, Random.value);

            // we also slide it a bit more from where it ends up after a pause
            Vector3 endPos2 = endPos - Vector3.right * 30f;

            // Scale, fade-in and move start together after the delay. When the move ends, the text
            // slides 30 units further left over scoreAnimSlideTime while fading out from 0.05 s
            // in, and is then deactivated.
            StartCoroutine(Anims.scale(instance.transform, scoreScaleMax, 1f, scoreAnimTime, delay, Anims.Modes.EaseOut, null, null));
            StartCoroutine(Anims.fadeIn(graphic, 0.2f, delay, Anims.Modes.EaseInOut));
            StartCoroutine(Anims.move(instance.transform, startPos, endPos, scoreAnimTime, delay, scoreMoveMode, () => {
                StartCoroutine(Anims.move(instance.transform, endPos, endPos2, scoreAnimSlideTime, 0f, Anims.Modes.Linear, null));
                StartCoroutine(Anims.fadeOut(graphic, scoreAnimSlideTime, 0.05f, Anims.Modes.EaseIn, () => {
                    instance.Deactivate();
                }));
            }));
        }
        else
        {
            // Without an origin, the text starts at the score rect's center (jittered ±10
            // vertically) and drifts right by 60 to 80% of the rect width, fading over 0.3 s once
            // the move ends.
            startPos = toRect.center;
            startPos += Vector3.up * Mathf.Lerp(-10f, 10f, Random.value);
            endPos = startPos;
            endPos += Vector3.right * Mathf.Lerp(toRect.width * 0.6f, toRect.width * 0.8f, Random.value);

            StartCoroutine(Anims.scale(instance.transform, scoreScaleMax, 1f, scoreAnimTime, delay, Anims.Modes.EaseOut, null, null));
            StartCoroutine(Anims.fadeIn(graphic, 0.2f, delay, Anims.Modes.EaseInOut));
            StartCoroutine(Anims.move(instance.transform, startPos, endPos, scoreAnimTime, delay, scoreMoveMode, () => {
                StartCoroutine(Anims.fadeOut(graphic, 0.3f, 0f, Anims.Modes.EaseIn, () => {
                    instance.Deactivate();
                }));
            }));
        }
    }
    
    /// <summary>
    /// Spawns a text item that animates in, moving over
    /// the clock and then going off-stage to the right
    /// </summary>
    private void spawnTimeEffect(string text)
    {
        // Shares lastInfoEffectTime with spawnInfoEffect, so clock warnings and info messages keep
        // at least 1.333 s between their starts.
        DeviceMonitor.highFPS();

        // delay the spawning if its still a few frames off
        float delay = 0f;
        float diff = Time.timeSinceLevelLoad - lastInfoEffectTime;
        lastInfoEffectTime = Time.timeSinceLevelLoad;
        if (minInfoEffectTime > diff)
        {
            delay = minInfoEffectTime - diff;
        }
        
        GameObject instance = prefabPool.getInstance(scoreAddPrefab);
            instance.transform.SetParent(fxParent, true);

            Graphic graphic = null;
            Text textfield = instance.GetComponent<Text>();
            if (textfield != null)
            {
                textfield.text = text;
                textfield.color = Colors.white();
                graphic = textfield;
            }
            else
            {
                TMPro.TMP_Text tmtf = instance.GetComponent<TMPro.TMP_Text>();
                if (tmtf != null)
                {
                    tmtf.text = text;
                    tmtf.color = Colors.white();
                    graphic = tmtf;
                }
            }

        Rect parentRect = instance.transform.parent.worldRect();
            Rect screenRect = instance.transform.screenRect(Camera.main);
            // Starts clockAnimDist times the text's screen-rect width left of x 0, pauses at x 0
            // and exits the same distance right, all at the same y.
            Vector3 startPos = new Vector3(-clockAnimDist * screenRect.width, parentRect.height * clockAnimOffsetY, 0f);
            Vector3 midPos = new Vector3(0f, startPos.y, 0f);
            Vector3 endPos = new Vector3(-startPos.x, startPos.y, 0f);
            StartCoroutine(Anims.fadeIn(graphic, 0.25f, delay, Anims.Modes.EaseInOut));
            StartCoroutine(Anims.scale(instance.transform, clockAnimScaleMin, clockAnimScaleMax, 0.25f, delay, Anims.Modes.EaseOut, null, null));
            StartCoroutine(Anims.move(instance.transform, startPos, midPos, clockAnimTimeIn, delay, Anims.Modes.SpringTight, () =>
            {
                DeviceMonitor.highFPS();

                // With defaults the exit move runs from 0.5 to 1.0 s after arrival; fade and
                // shrink start at 0.75 and last 0.25, so all three end together.
                float stepDelay = clockAnimDelay + (clockAnimTimeOut * 0.5f);
                StartCoroutine(Anims.fadeOut(graphic, clockAnimTimeOut * 0.5f, stepDelay, Anims.Modes.EaseIn));
                StartCoroutine(Anims.scale(instance.transform, clockAnimScaleMax, clockAnimScaleMin, clockAnimTimeOut * 0.5f, stepDelay, Anims.Modes.EaseIn, null, null));
                StartCoroutine(Anims.move(instance.transform, midPos, endPos, clockAnimTimeOut, clockAnimDelay, Anims.Modes.EaseIn, () =>
                {
                    instance.Deactivate();
                }));
            }));
    }

    /// <summary>
    /// Spawns a text item that animates in, moving over
    /// the clock and then going off-stage to the right
    /// </summary>
    public void spawnInfoEffect(string text, int color = 0)
    {
        DeviceMonitor.highFPS();

        // delay the spawning if its still a few frames off
        float delay = 0f;
        float diff = Time.timeSinceLevelLoad - lastInfoEffectTime;
        lastInfoEffectTime = Time.timeSinceLevelLoad;
        if (minInfoEffectTime > diff)
        {
            delay = minInfoEffectTime - diff;
        }

        GameObject instance = prefabPool.getInstance(infoPrefab);
        instance.transform.SetParent(fxParent, true);
        // The info prefab is read for a legacy Text with no null check and no TextMeshPro
        // fallback.
        Text textfield = instance.GetComponent<Text>();
        textfield.text = text;
        // Color code 1 uses hue 0 with Colors.randomSat and Colors.randomVal, 0 gives white, and
        // any other value gives green.
        switch (color)
            {
                case 1:
                    textfield.color = Color.HSVToRGB(0f, Colors.randomSat, Colors.randomVal);
                    break;

                case 0:
                    textfield.color = Colors.white();
                    break;

                default:
                    textfield.color = Colors.green();
                    break;
            }

        Rect parentRect = instance.transform.parent.worldRect();
        Rect screenRect = instance.transform.screenRect(Camera.main);
        Vector3 startPos = new Vector3(-infoAnimDist * screenRect.width, parentRect.height * infoAnimOffsetY, 0f);
        Vector3 midPos = new Vector3(0f, startPos.y, 0f);
        Vector3 endPos = new Vector3(-startPos.x, startPos.y, 0f);
        StartCoroutine(Anims.fadeIn(textfield, 0.25f, delay, Anims.Modes.EaseInOut));
        StartCoroutine(Anims.scale(instance.transform, infoAnimScaleMin, infoAnimScaleMax, 0.25f, delay, Anims.Modes.EaseOut, null, null));
        StartCoroutine(Anims.move(instance.transform, startPos, midPos, infoAnimTimeIn, delay, Anims.Modes.SpringTight, () =>
        {
            DeviceMonitor.highFPS();
            // With defaults the exit move ends 0.667 + 0.5 = 1.167 s after arrival, and the fade
            // and shrink (from 0.917 s, lasting 0.25) end at the same moment.
            float stepDelay = infoAnimDelay + (infoAnimTimeOut * 0.5f);
                StartCoroutine(Anims.fadeOut(textfield, infoAnimTimeOut * 0.5f, stepDelay, Anims.Modes.EaseIn));
                StartCoroutine(Anims.scale(instance.transform, infoAnimScaleMax, infoAnimScaleMin, infoAnimTimeOut * 0.5f, stepDelay, Anims.Modes.EaseIn, null, null));
                StartCoroutine(Anims.move(instance.transform, midPos, endPos, infoAnimTimeOut, infoAnimDelay, Anims.Modes.EaseIn, () =>
            {
            instance.Deactivate();
            }));
        }));
    }

    public void spawnTimesUp(System.Action<Vector3> onDone = null)
    {
        DeviceMonitor.highFPS();

        GameObject instance = prefabPool.getInstance(timesUpPrefab);
        // Reparenting with worldPositionStays false keeps the prefab's local layout under the
        // effects parent. Moving it last makes it draw above earlier effects, and the outOfMoves
        // and gameComplete spawns below do the same.
        instance.transform.SetParent(fxParent, false);
        instance.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Spawns an 'Out of Moves' prefab on top of the effects layer.
    /// </summary>
    public void spawnOutOfMoves(System.Action<Vector3> onDone = null)
    {
        DeviceMonitor.highFPS();

        GameObject instance = prefabPool.getInstance(outOfMovesPrefab);
        instance.transform.SetParent(fxParent, false);
        instance.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Spawns a 'Game Complete' prefab on top of the effects layer.
    /// </summary>
    public void spawnGameComplete(System.Action<Vector3> onDone = null)
    {
        DeviceMonitor.highFPS();
        
        GameObject instance = prefabPool.getInstance(gameCompletePrefab);
        instance.transform.SetParent(fxParent, false);
        instance.transform.SetAsLastSibling();
    }

    public void spawnCelebrationPrefab(Vector3 pos)
    {
        if (cardCelebrationPrefab == null)
        {
            return;
        }

        GameObject instance = prefabPool.getInstance(cardCelebrationPrefab);
        Transform tx = instance.transform;
        tx.SetParent(fxParent, false);
        tx.SetAsLastSibling();
        // Position is set after reparenting, so the celebration lands at the given world position.
        tx.position = pos;
    }


#endregion


#region Private/Protected Methods

        /// <summary>
        /// Starts the incremental score collection
        /// </summary>
        protected void startCollecting(float delta)
        {
            // determine rate of collection & score target
            var pct = 0f;
            // Example: a delta of -300 has abs 300, above collectionRateMax, so pct 1 and the rate
            // is 250 per second.
            var abs = Mathf.Abs(delta);
            if (abs < collectionRateMin)
            {
                pct = 0f;
            }
            else if (abs > collectionRateMax)
            {
                pct = 1f;
            }
            else
            {
                pct = (abs - collectionRateMin) / (collectionRateMax - collectionRateMin);
            }

            collectionRate = Mathf.Lerp(collectionRateMin, collectionRateMax, pct);
            // Adds rather than assigns, so a second delta arriving mid-count extends the target
            // instead of restarting it.
            collectTarget += delta;
            collecting = true;

            // colorize
            if (tm_score != null)
            {
                // Tints the readout by the sign of this delta; a zero delta counts as a removal.
                tm_score.color = (delta > 0) ? colorScoreAdd : colorScoreRemove;
            }
            else if (score != null)
            {
                score.color = (delta > 0) ? colorScoreAdd : colorScoreRemove;
            }
        }

        /// <summary>
        /// Ends the incremental score collection
        /// </summary>
        private void stopCollecting()
        {
            // colorize
            if (tm_score != null)
            {
                tm_score.color = Colors.white();
            }
            else if (score != null)
            {
                score.color = Colors.white();
            }
            
            // Snapping to the target undoes any overshoot from the last frame's step.
            displayScore = collectTarget;
            collecting = false;
        }

    /// <summary>
    /// Incrementally updates the displayed score to match
    /// the actual score which should represent the collected
    /// achievement from cards matching, etc.
    /// </summary>
    protected void updateScoreCollection()
        {
            // Steps by rate × frame time. For example, 150 per second at 60 fps moves about 2.5
            // per frame; the step that passes the target ends the collection there.
            float delta = collectionRate * Time.deltaTime;
            float remain = (collectTarget - displayScore);
            if (remain < 0f)
            {
                displayScore -= delta;
                if (displayScore < collectTarget)
                {
                    stopCollecting();
                }
                else
                {
                    // Re-tints on every frame of counting, since stopCollecting resets the readout
                    // to white.
                    if (tm_score != null)
                    {
                        tm_score.color = colorScoreRemove;
                    }
                    else if (score != null)
                    {
                        score.color = colorScoreRemove;
                    }
                }
            }
            else if (remain > 0f)
            {
                displayScore += delta;
                if (displayScore > collectTarget)
                {
                    stopCollecting();
                }
                else
                {
                    if (tm_score != null)
                    {
                        tm_score.color = colorScoreAdd;
                    }
                    else if (score != null)
                    {
                        score.color = colorScoreAdd;
                    }
                }
            }
            else
            {
                // Already at the target, so the collection ends without stepping.
                stopCollecting();
            }

            // The text is refreshed every frame, including the final one, showing the rounded
            // value with comma separators.
            if (tm_score != null)
            {
                tm_score.text = Formatter.commaSep(Mathf.RoundToInt(displayScore));
            }
            else if (score != null)
            {
                score.text = Formatter.commaSep(Mathf.RoundToInt(displayScore));
            }
        }
#endregion

        /// <summary>
        /// Applies one text color to both readouts and icons and one background color to both
        /// backgrounds. setTimer's next call retints the clock and icon, and a score collection
        /// retints the score text.
        /// </summary>
        public virtual void setColors(Color colorText, Color colorBackground)
        {
            if (tm_timer != null)
            {
                tm_timer.color = colorText;
            }
            else if (timer != null)
            {
                timer.color = colorText;
            }
            timeIcon.color = colorText;
            timeBG.color = colorBackground;

            if (tm_score != null)
            {
                tm_score.color = colorText;
            }
            else if (score != null)
            {
                score.color = colorText;
            }
            scoreIcon.color = colorText;
            scoreBG.color = colorBackground;
        }
    }
