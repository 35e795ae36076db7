/*
 * Mirrors the static AudioModel settings for sound effects, music and haptics onto the panel's
 * images, sliders and haptic toggle knob. Each public handler changes one AudioModel setting and
 * then redraws the whole panel from the model with UpdateFromAudioModel, so the panel keeps no
 * state of its own. Start draws the panel once.
 */
using UnityEngine;
using SimpleSignals;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class CommonSettingsPanel : MonoBehaviour {

    #region Public references
    [FoldoutGroup("Settings")]
    public bool applyToggleColors = true;
    [FoldoutGroup("Settings")]
    public Color toggleButtonColorOn = Colors.blue(1.0f);
    [FoldoutGroup("Settings")]
    public Color toggleButtonColorOff = Colors.red(1.0f);

    [FoldoutGroup("Sound FX")]
    public Image audioToggleBtn;
    [FoldoutGroup("Sound FX")]
    public Image audioOnImage;
    [FoldoutGroup("Sound FX")]
    public Image audioOffImage;
    [FoldoutGroup("Sound FX")]
    public Slider audioSlider;

    [FoldoutGroup("Music")]
    public Image musicToggleBtn;
    [FoldoutGroup("Music")]
    public Image musicOnImage;
    [FoldoutGroup("Music")]
    public Image musicOffImage;
    [FoldoutGroup("Music")]
    public Slider musicSlider;

    [FoldoutGroup("Haptic")]
    public Image hapticToggleBtn;
    [FoldoutGroup("Haptic")]
    public Image hapticOn;
    [FoldoutGroup("Haptic")]
    public Image hapticOff;
    [FoldoutGroup("Haptic")]
    public GameObject hapticOnFill;
    #endregion

    #region Monobehaviour lifecycle
    private void Start() {
        UpdateFromAudioModel();
    }
    #endregion

    #region Private methods
    void UpdateFromAudioModel() {
        hapticOn.enabled = AudioModel.hapticEnabled;
        hapticOff.enabled = !AudioModel.hapticEnabled;
        hapticOnFill.SetActive(AudioModel.hapticEnabled);
        // The haptic knob moves half its parent's width right of the anchor when haptics are on
        // and left when off; for a parent 120 wide, x becomes 60 or -60.
        RectTransform parent = (RectTransform)hapticToggleBtn.transform.parent;
        Vector2 pos = hapticToggleBtn.transform.GetComponent<RectTransform>().anchoredPosition;
        pos.x = AudioModel.hapticEnabled ? parent.sizeDelta.x / 2f : parent.sizeDelta.x / -2f;
        hapticToggleBtn.transform.GetComponent<RectTransform>().anchoredPosition = pos;

        // Assigning Slider.value invokes the slider's onValueChanged when the value changes, so
        // sliders wired to the volume handlers may call back into this method.
        audioSlider.value = AudioModel.audioVolume;
        musicSlider.value = AudioModel.musicVolume;
        audioOnImage.enabled = AudioModel.audioEnabled;
        audioOffImage.enabled = !AudioModel.audioEnabled;
        musicOnImage.enabled = AudioModel.musicEnabled;
        musicOffImage.enabled = !AudioModel.musicEnabled;
        if (applyToggleColors) {
            // These null checks let the toggle buttons be left unassigned for colouring.
            if (audioToggleBtn != null) audioToggleBtn.color = (AudioModel.audioEnabled) ? toggleButtonColorOn : toggleButtonColorOff;
            if (musicToggleBtn != null) musicToggleBtn.color = (AudioModel.musicEnabled) ? toggleButtonColorOn : toggleButtonColorOff;
            if (hapticToggleBtn != null) hapticToggleBtn.color = (AudioModel.hapticEnabled) ? toggleButtonColorOn : toggleButtonColorOff;
        }
    }
    #endregion

    #region Public methods
    public void toggleAudio() {
        AudioModel.enableAudio(!AudioModel.audioEnabled);
        UpdateFromAudioModel();
    }
    public void toggleMusic() {
        AudioModel.enableMusic(!AudioModel.musicEnabled);
        UpdateFromAudioModel();
    }

    public void SetVolumeAudio(float newVolume) {
        AudioModel.setVolumeAudio(newVolume);
        UpdateFromAudioModel();
    }

    public void SetVolumeMusic(float newVolume) {
        AudioModel.setVolumeMusic(newVolume);
        UpdateFromAudioModel();
    }

    public void ToggleHaptic() {
        AudioModel.enableHaptic(!AudioModel.hapticEnabled);
        UpdateFromAudioModel();
        // Reads the model after the toggle, so the light impact plays only when haptics were just
        // turned on, as feedback for the new state.
        if (AudioModel.hapticEnabled) {
            AudioModel.TriggerImpact(AudioModel.Impact.Light);
        }
    }
    #endregion
}
