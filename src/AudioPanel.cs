/*
 * Settings panel for sound effects, music and haptics that mirrors the static AudioModel state.
 * Every toggle and slider handler writes to AudioModel first and then calls updateFromModel, which
 * redraws icons, colors, slider values and labels from the model, so the view always reads its
 * state back from the model. show and hide fade panelWindow and notify the optional delegate given
 * to init, and show acts as a toggle when the panel is already active.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;

public class AudioPanel : MonoBehaviour
{
    /// <summary>
    /// Set by init; it may be null, and each notification checks for that.
    /// </summary>
    public IAudioPanelDelegate panelDelegate;



    // refs
    [FoldoutGroup("Refs")]
    public Button panelToggleBtn;

    [FoldoutGroup("Refs")]
    public GameObject panelWindow;

    /// <summary>
    /// Instance used only to resume music when the music volume rises from zero; the rest of the
    /// panel goes through AudioModel's static members.
    /// </summary>
    [FoldoutGroup("Refs")]
    public AudioModel musicAudioModel;

    [FoldoutGroup("Refs")]
    public Image masterToggleOnImage, masterToggleOffImage;

    // audio
    [FoldoutGroup("Sound FX")]
    public Image audioOnImage, audioOffImage;

    [FoldoutGroup("Music")]
    public Image musicOnImage, musicOffImage;

    [FoldoutGroup("Sound FX")]
    public Button audioToggleBtn;

    [FoldoutGroup("Music")]
    public Button musicToggleBtn;

    [FoldoutGroup("Haptic")]
    public Button hapticToggleBtn;

    [FoldoutGroup("Sound FX")]
    public Slider audioSlider;

    [FoldoutGroup("Sound FX")]
    public Image audioSliderFill, audioSliderBG;

    [FoldoutGroup("Music")]
    public Slider musicSlider;

    [FoldoutGroup("Music")]
    public Image musicSliderFill, musicSliderBG;

    // misc
    [FoldoutGroup("Haptic")]
    public GameObject hapticOn, hapticOff;

    [FoldoutGroup("Haptic")]
    public Text hapticLabel;

    [FoldoutGroup("Haptic")]
    public TMP_Text tm_hapticLabel;



    // settings
    [FoldoutGroup("Settings")]
    public Color colorSliderEnabled = Colors.green(1f);

    /// <summary>
    /// The enabled and disabled colors tint the slider fills and toggle graphics directly, while
    /// each slider background gets the same color passed through Colors.alpha with 0.25.
    /// </summary>
    [FoldoutGroup("Settings")]
    public Color colorSliderDisabled = Colors.red(1f);




    //
    // state
    //

    void Start()
    {
        // init from saved values
        this.updateFromModel();
    }
    //
    public void init(IAudioPanelDelegate del = null, bool hidden = true)
    {
        this.panelDelegate = del;

        // Refreshes right away so the controls match the saved settings even while the panel stays
        // inactive and Start has not run yet.
        this.updateFromModel();

        // Hidden by default; the first show call then activates the panel and fades it in.
        if (hidden) this.gameObject.SetActive(false);
    }

    // change state based on AudioModel status
    // called from toggle button actions
    void updateFromModel(bool forceResumeMusic = false)
    {
        // reset page based on model
        if (AudioModel.hapticEnabled)
        {
            // Haptic visuals are refreshed only when hapticOn is assigned; the TMP label is
            // preferred, and the legacy Text label is used only when no TMP label is set.
            if (this.hapticOn != null)
            {
                this.hapticOn.Activate();
                this.hapticOff.Deactivate();
                if (this.hapticToggleBtn != null) this.hapticToggleBtn.targetGraphic.color = colorSliderEnabled;
                if (this.tm_hapticLabel != null) this.tm_hapticLabel.text = "Haptic feedback ON";
                else if (this.hapticLabel != null) this.hapticLabel.text = "Haptic feedback ON";
            }
        }
        else
        {
            if (this.hapticOn != null)
            {
                this.hapticOn.Deactivate();
                this.hapticOff.Activate();
                if (this.hapticToggleBtn != null) this.hapticToggleBtn.targetGraphic.color = colorSliderDisabled;
                if (this.tm_hapticLabel != null) this.tm_hapticLabel.text = "Haptic feedback OFF";
                else if (this.hapticLabel != null) this.hapticLabel.text = "Haptic feedback OFF";
            }
        }

        // Slider positions come straight from the stored volumes and ignore the enabled flags, so
        // a muted channel still shows its last volume.
        audioSlider.value = AudioModel.audioVolume;
        musicSlider.value = AudioModel.musicVolume;

        if (AudioModel.audioEnabled)
        {
            audioOnImage.enabled = true;
            audioOffImage.enabled = false;
            audioSliderFill.color = colorSliderEnabled;
            audioSliderBG.color = Colors.alpha(colorSliderEnabled, 0.25f);
            audioToggleBtn.targetGraphic.color = colorSliderEnabled;
        }
        else
        {
            audioOnImage.enabled = false;
            audioOffImage.enabled = true;
            audioSliderFill.color = colorSliderDisabled;
            audioSliderBG.color = Colors.alpha(colorSliderDisabled, 0.25f);
            audioToggleBtn.targetGraphic.color = colorSliderDisabled;
        }

        if (AudioModel.musicEnabled)
        {
            musicOnImage.enabled = true;
            musicOffImage.enabled = false;
            musicSliderFill.color = colorSliderEnabled;
            musicSliderBG.color = Colors.alpha(colorSliderEnabled, 0.25f);
            musicToggleBtn.targetGraphic.color = colorSliderEnabled;

            // audio manager might have paused the music if this AudioModel was turned off for a while
            // in that case, reactivate when we go back to on
            if (this.musicAudioModel != null && forceResumeMusic)
            {
                // Runs only when the caller asks, which setVolumeMusic does only when the volume
                // rises from zero; toggleMusic never passes the flag.
                this.musicAudioModel.ResumeMusic(false);
            }
        }
        else
        {
            musicOnImage.enabled = false;
            musicOffImage.enabled = true;
            musicSliderFill.color = colorSliderDisabled;
            musicSliderBG.color = Colors.alpha(colorSliderDisabled, 0.25f);
            musicToggleBtn.targetGraphic.color = colorSliderDisabled;
        }

        // master toggle
        var on = AudioModel.audioEnabled || AudioModel.musicEnabled;
        // The master icon shows on when either sound effects or music is enabled; haptics do not
        // count. For example, audio off and music on shows the on image.
        if (this.masterToggleOnImage != null) this.masterToggleOnImage.enabled = on;
        if (this.masterToggleOffImage != null) this.masterToggleOffImage.enabled = !on;
    }



    //
    // show/hide
    //

    public void show()
    {
        // Calling show on an already active panel hides it instead, so a single button can open
        // and close the panel.
        if (this.gameObject.activeInHierarchy)
        {
            this.hide();
            return;
        }

        this.gameObject.SetActive(true);

        StartCoroutine(Anims.fadeIn(this.panelWindow, 0.3f, 0f, Anims.Modes.EaseInOut));
        if (this.panelDelegate != null) this.panelDelegate.audioPanelShown();
    }
    public void hide()
    {
        if (!this.gameObject.activeInHierarchy) return;

        // The delegate is told about hiding as the fade starts, not when the fade callback finally
        // deactivates the object.
        if (this.panelDelegate != null) this.panelDelegate.audioPanelHidden();

        StartCoroutine(Anims.fadeOut(this.panelWindow, 0.2f, 0f, Anims.Modes.EaseInOut, () => {
            this.gameObject.SetActive(false);
        }));
    }



    //
    // actions
    //

    public void setVolumeAudio(float newVolume)
    {
        AudioModel.setVolumeAudio(newVolume);
        updateFromModel();
    }
    public void setVolumeMusic(float newVolume)
    {
        // Computed before the model changes because it needs the old volume: old 0 and new 0.4
        // gives true, while old 0.2 and new 0.4 gives false.
        var forceResumeMusic = AudioModel.musicVolume == 0f && newVolume > 0f;

        AudioModel.setVolumeMusic(newVolume);
        updateFromModel(forceResumeMusic);
    }


    public void toggleAudio()
    {
        AudioModel.enableAudio(!AudioModel.audioEnabled);
        updateFromModel();
    }
    public void toggleMusic()
    {
        AudioModel.enableMusic(!AudioModel.musicEnabled);
        updateFromModel();
    }
    public void toggleHaptic()
    {
        // Flips the model flag, redraws, and then requests a light impact to mark the change.
        AudioModel.enableHaptic(!AudioModel.hapticEnabled);
        updateFromModel();

        // notify user of state change with a vibration
        AudioModel.TriggerImpact(AudioModel.Impact.Light);
    }
}
