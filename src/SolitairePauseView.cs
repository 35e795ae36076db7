using UnityEngine;

/// <summary>
/// Pause menu. The settings panel slides and fades with an elapsed clock in Update, driven by the
/// settingsShown toggle.
/// </summary>
public class SolitairePauseView : MonoBehaviour
{
    public SolitaireAudioModel audioModel;
    public AlertDialog alertDialog;
    public GameObject panelMain;
    public GameObject panelSettings;

    // delegate is to the provider of this view - maybe nobody
    private Transform transformMain;
    private Transform transformSettings;
    private IPauseViewDelegate gameDelegate;
    private CanvasGroup canvasGroup;
    public Vector3 mainPanelPosDefault;
    public Vector3 mainPanelPosWithSettings;
    public Vector3 settingsPanelPosShown;
    public Vector3 settingsPanelPosHidden;
    private bool settingsShown = false;
    private float animateSettingsTime = 0.0f;
    public Vector2 panelFadeRange = new Vector2(0.1f, 0.9f);
    public Anims.Modes panelMoveInMode = Anims.Modes.EaseOut;
    public Anims.Modes panelMoveOutMode = Anims.Modes.EaseIn;
    public float panelMoveTime = 0.5f;
    public float panelMoveInScale = 1.0f;
    public float panelMoveOutScale = 1.5f;

    //--------------------------------------------
    void Awake()
    {
        transformMain = panelMain.transform;
        transformSettings = panelSettings.transform;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void init(IPauseViewDelegate newDelegate, SolitaireAudioModel newAudioModel)
    {
        gameDelegate = newDelegate;
        audioModel = newAudioModel;

        // The dialog is hidden straight away, so the pause menu starts closed until show() is
        // called.
        alertDialog.hide(false);
    }

    // resets panel adjustments for show after hide
    void reset()
    {
        panelMain.Activate();
        panelSettings.Deactivate();

        settingsShown = false;
        animateSettingsTime = 0.0f;

        transformMain.localPosition = mainPanelPosDefault;
        transformSettings.localPosition = settingsPanelPosShown;
        panelSettings.Deactivate();
    }

    public void hide(bool animated)
    {
        alertDialog.hide(animated);
    }
    
    public void show()
    {
        reset();
        alertDialog.show(true);
    }
    
    // toggle internal state
    public void togglePanelSettings()
    {
        // Only the flag flips here. Update moves the clock toward panelMoveTime or toward 0, so
        // toggling mid-slide reverses from the current point.
        settingsShown = !settingsShown;
        audioModel.Play(audioModel.endgameHide);
    }

    //--------------------------------------------
    // updates, based on state and internal elapsed clock
    void Update()
    {
        if (settingsShown) updateSettingsShow();
        else updateSettingsHide();
    }
    
    // updates components for showing the panel
    void updateSettingsShow()
    {
        // clamp time
        if (animateSettingsTime < panelMoveTime) animateSettingsTime += Time.deltaTime * panelMoveInScale;
        // The clock is capped at panelMoveTime so that the percentage never goes above 1.
        if (animateSettingsTime > panelMoveTime) animateSettingsTime = panelMoveTime;

        // position change
        var pos = Anims.getPct(animateSettingsTime, panelMoveTime, panelMoveInMode);
        
        // fade
        var alpha = Mathf.InverseLerp(panelFadeRange.x, panelFadeRange.y, pos);
        setPanelStatus(pos, alpha);
    }
    
    // updates components for hiding the panel
    void updateSettingsHide()
    {
        // clamp time
        if (animateSettingsTime > 0.0f) animateSettingsTime -= Time.deltaTime * panelMoveOutScale;
        if (animateSettingsTime <= 0.0f) animateSettingsTime = 0.0f;

        // position change
        var pos = Anims.getPct(animateSettingsTime, panelMoveTime, panelMoveOutMode);
        
        // fade
        var alpha = Mathf.InverseLerp(panelFadeRange.x, panelFadeRange.y, pos);
        setPanelStatus(pos, alpha);
    }
    
    // changes positions and alpha based on movement and fade percentages
    void setPanelStatus(float movePct, float fadePct)
    {
        // position change
        transformMain.localPosition = Vector3.Lerp(mainPanelPosDefault, mainPanelPosWithSettings, movePct);
        transformSettings.localPosition = Vector3.Lerp(settingsPanelPosShown, settingsPanelPosHidden, movePct);
        
        // fade
        panelSettings.setAlpha(fadePct);
        
        // nasty bug: has to be completely hidden to avoid eating taps on the main buttons
        if (Mathf.Approximately(movePct, 0.0f) && Mathf.Approximately(fadePct, 0.0f))
        {
            panelSettings.Deactivate();
        }
        else
        {
            panelSettings.Activate();
        }
    }

    //--------------------------------------------
    // hides this panel, if possible
    public void hidePanel()
    {
        // if we're already hidden, no big deal
        if (canvasGroup != null && Mathf.Approximately(canvasGroup.alpha, 0.0f)) return;
        
        if (gameDelegate != null)
        {
            // When there is a provider, it owns closing the menu, otherwise the view closes
            // itself.
            gameDelegate.hidePauseView();
        }
        else
        {
            hide(true);
        }
    }
}
