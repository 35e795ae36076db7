/*
 * Plays the home screen intro once. A cube scales up while unwinding its spin, then the cards for
 * the active game drop in one after another, followed by the buttons, their label and the promo
 * panel. Start records the button positions, loads the audio settings and starts the music. Update
 * calls animateCards when cardsNeedAnimation is set and then clears the flag. All timing comes
 * from a running delay handed to Anims coroutines, and each item is paired with a sound that plays
 * at the same delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeCardMover : MonoBehaviour
{
    public Transform cube;
    public Tether.AnimAutoScale cubeAnimAfter;

    public Transform[] freecellCards;
    public Transform[] klondikeCards;
    public Transform[] pyramidCards;
    public Transform[] spiderCards;
    public Transform[] triPeaksCards;
    public Transform[] golfCards;

    public Transform[] buttons;
    Vector3[] buttonStarts;

    public HomeAudioModel audioModel;
    public AudioPanel audioPanel;
    public Text buttonLabel;
    public GameObject promoPanel;

    public float cubeAnimTime = 3;
    public float cubeAnimDelay = 1;
    public float cubeAudioDelay = -1;
    public Anims.Modes cubeAnimMode = Anims.Modes.EaseOut;
    public float cubeSpin = 3;

    public float animTime = 1;
    public float animDelay = 1;
    public float animDelayStep = 0.3f;
    public Anims.Modes animMode = Anims.Modes.Spring;

    public bool cardsNeedAnimation = true;

    public float buttonAnimTime = 2;
    public float buttonAnimDelay = 0.2f;
    public float buttonScaleMin = 3;
    public float buttonScaleMax = 1;
    public Anims.Modes buttonAnimMode = Anims.Modes.Spring;

    // Use this for initialization
    void Start()
    {
        if (buttons.Length > 0)
        {
            buttonStarts = new Vector3[buttons.Length];
            for (int ii = 0; ii < buttons.Length; ii++)
            {
                buttonStarts[ii] = buttons[ii].localPosition;
            }
        }
        AudioModel.loadSettings();
        audioPanel.init(null, true);
        audioModel.PlayMusic(audioModel.music, true, true, 0);
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is cleared before animating, so the sequence runs once each time the flag is
        // set rather than every frame.
        if (cardsNeedAnimation)
        {
            cardsNeedAnimation = false;
            if (AppModel.ActiveConfig == AppModel.GameConfig.Freecell)
            {
                animateCards(freecellCards);
            }
            else if (AppModel.ActiveConfig == AppModel.GameConfig.TriPeaks)
            {
                animateCards(triPeaksCards);
            }
            else if (AppModel.ActiveConfig == AppModel.GameConfig.GolfSolitaire)
            {
                animateCards(golfCards);
            }
            else if (AppModel.ActiveConfig == AppModel.GameConfig.Pyramid)
            {
                animateCards(pyramidCards);
            }
            else if (AppModel.ActiveConfig == AppModel.GameConfig.Spider)
            {
                animateCards(spiderCards);
            }
            else
            {
                // Any config not listed above, Klondike included, falls back to the Klondike
                // cards.
                animateCards(klondikeCards);
            }
        }
    }

    void animateCards(Transform[] cards)
    {
        DeviceMonitor.highFPS(5);
        // A negative cubeAudioDelay means the spin sound follows cubeAnimDelay. The value is
        // written back, so later calls keep it.
        if (cubeAudioDelay < 0)
        {
            cubeAudioDelay = cubeAnimDelay;
        }
        // cubeAnimAfter stays off while this animation drives the cube's scale and rotation. It is
        // switched back on in the parameterless callback, after the done sound plays.
        if (cubeAnimAfter != null)
        {
            cubeAnimAfter.enabled = false;
        }
        audioModel.Play(audioModel.cubeSpin, cubeAudioDelay);
        float startScale = cube.localScale.x;
        StartCoroutine(Anims.interp(cubeAnimTime, cubeAnimDelay, cubeAnimMode, delegate (float pct)
        {
            // The scale grows from zero to the scale the cube had when the call was made, while
            // the z rotation winds down from cubeSpin degrees to 0.
            cube.localScale = Vector3.one * startScale * pct;
            cube.eulerAngles = Vector3.forward * (1 - pct) * cubeSpin;
        }, delegate (float pct)
        {
            cube.localScale = Vector3.zero;
        }, delegate ()
        {
            audioModel.Play(audioModel.cubeSpinDone, 0);
            if (cubeAnimAfter != null)
            {
                cubeAnimAfter.enabled = true;
            }
        }));

        // Every item starts at the running delay, which then grows. With the defaults animDelay 1
        // and animDelayStep 0.3, three cards start at 1, 1.3 and 1.6. With buttonAnimDelay 0.2,
        // two buttons then start at 1.9 and 2.1, the label fades in at 2.3 and the promo panel at
        // 2.6.
        float delay = animDelay;
        for (int ii = 0; ii < cards.Length; ii++)
        {
            Vector3 offScreen = Vector3.up * 500f;
            Vector3 target = Vector3.zero;
            StartCoroutine(Anims.delay(delay, delegate ()
            {
                audioModel.Play(audioModel.cardArrive, 0);
            }));

            // Each card is moved between a point 500 units up its local y axis and its local
            // origin, with the sound above firing at the same delay.
            StartCoroutine(Anims.localMove(cards[ii], offScreen, target, animTime, delay, animMode, null));
            delay += animDelayStep;
        }
        if (buttons.Length > 0)
        {
            for (int ii = 0; ii < buttons.Length; ii++)
            {
                StartCoroutine(Anims.delay(delay, delegate ()
                {
                    audioModel.Play(audioModel.buttonShow, 0);
                }));
                // Each button's scale runs between buttonScaleMin and buttonScaleMax, which
                // default to 3 and 1.
                StartCoroutine(Anims.scale(
                    buttons[ii],
                    buttonScaleMin,
                    buttonScaleMax,
                    buttonAnimTime,
                    delay,
                    buttonAnimMode));
                delay += buttonAnimDelay;
            }
            // The label fades in only when there are buttons, and its 0.3 second fade pushes the
            // promo panel back by the same amount.
            if (buttonLabel != null)
            {
                StartCoroutine(Anims.fadeIn(buttonLabel, 0.3f, delay));
                delay += 0.3f;
            }
        }
        StartCoroutine(Anims.fadeIn(promoPanel, 0.5f, delay));
        delay += 0.5f;
    }
}
