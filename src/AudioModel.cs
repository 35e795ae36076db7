/*
 * Plays sound effects, looping sounds and a single music track through Unity AudioSources, and
 * asks iOSHapticController.instance for haptic impacts. The player's settings live in static
 * fields: loadSettings reads them from PlayerPrefs, and the enable and setVolume methods write
 * them back. Every AudioModel instance shares those fields and activeMusic. Each play path checks
 * the enabled flag and volume first, then applyBaseVolume rescales the source from its remembered
 * starting volume through the EffectiveVolume curve before Play. Delays and fades run as
 * coroutines on this component, and subclasses add their own sources and override isUsed and
 * StopTrailingSounds.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class AudioModel : MonoBehaviour
{
	/// <summary>
	/// None has no case in TriggerImpact, so it triggers nothing.
	/// </summary>
	public enum Impact { Light, Medium, Heavy, None };
	[FoldoutGroup("Settings")]
	public bool debugSounds = false;
	/// <summary>
	/// These are static, so the settings and activeMusic are the same for every AudioModel subclass
	/// instance.
	/// </summary>
	public static bool hapticEnabled = true;
	public static bool musicEnabled = true;
	public static bool audioEnabled = true;
	public static float musicVolume = 1;
	public static float audioVolume = 1;
	/// <summary>
	/// Set by PlayMusic and not cleared by any stop or pause method here, so ResumeMusic and
	/// enableMusic can still restart the last track.
	/// </summary>
	public static AudioSource activeMusic = null;
	private static System.Action cachedCallback;
	[FoldoutGroup("Settings")]
	public float pitchStepBig = 0.05f;
	[FoldoutGroup("Settings")]
	public float pitchStepSmall = 0.02f;
	[FoldoutGroup("Settings")]
	public float pitchRandomBig = 0.3f;
	[FoldoutGroup("Settings")]
	public float pitchRandomSmall = 0.1f;
	[FoldoutGroup("Settings")]
	public int stepOffset = -10;
	[FoldoutGroup("Settings")]
	public float musicFadeIn = 0.5f;
	[FoldoutGroup("Settings")]
	public float musicFadeOut = 0.5f;
	/// <summary>
	/// Holds each source's volume as first seen by applyBaseVolume. Later calls scale from this
	/// value, so repeated plays don't shrink the volume step by step.
	/// </summary>
	protected Dictionary<AudioSource, float> baseVolume = new Dictionary<AudioSource, float>();

	/// <summary>
	/// Maps a 0..1 slider value onto a curve that stays low for most of the range. For example, 0.5
	/// gives 1 - sqrt(0.75) ≈ 0.134, 0.75 gives ≈ 0.339, and 1 gives 1. The square is clamped, so
	/// inputs above 1 give 1.
	/// </summary>
	public static float EffectiveVolume(float pct)
	{ return 1f - Mathf.Sqrt(1f - Mathf.Clamp01(pct * pct)); }

	/// <summary>
	/// Resets the source to its remembered base, then multiplies by the curved pct. For example,
	/// base 0.8 and pct 0.5 give about 0.107, and a later call with pct 1 gives 0.8 again. On first
	/// sight, the current volume is stored as the base.
	/// </summary>
	public float applyBaseVolume(AudioSource src, float pct)
	{
		if (!baseVolume.ContainsKey(src)) baseVolume[src] = src.volume;
		else src.volume = baseVolume[src];
		return src.volume = EffectiveVolume(pct) * src.volume;
	}

	/////// Settings

	public static void loadSettings()
	{
		// Missing keys fall back to haptics on, effects at 75 percent, music at 60 percent, and
		// both enabled.
		int haptics = PlayerPrefs.GetInt("Setting-haptic", 1);
		int volAudio = PlayerPrefs.GetInt("AudioVolume", 75);
		int volMusic = PlayerPrefs.GetInt("MusicVolume", 60);
		int onAudio = PlayerPrefs.GetInt("AudioEnabled", 1);
		int onMusic = PlayerPrefs.GetInt("MusicEnabled", 1);

		// The SkillzCrossPlatform effect and music volumes are set to 0 on every load, whatever
		// the stored values are.
		SkillzCrossPlatform.setSFXVolume(0);
		SkillzCrossPlatform.setSkillzMusicVolume(0);
		hapticEnabled = (haptics != 0);
		audioEnabled = (onAudio != 0);
		musicEnabled = (onMusic != 0);
		audioVolume = volAudio / 100.0f;
		musicVolume = volMusic / 100.0f;
		// Clamped so that stored percents outside 0..100 still give a 0..1 volume.
		audioVolume = Mathf.Clamp01(audioVolume);
		musicVolume = Mathf.Clamp01(musicVolume);
	}

	public static void enableHaptic(bool enabled)
	{
		// PlayerPrefs is written only when the value actually changes, and the other setters
		// follow the same rule.
		if (hapticEnabled != enabled) { hapticEnabled = enabled; PlayerPrefs.SetInt("Setting-haptic", enabled ? 1 : 0); }
	}
	public static void enableAudio(bool enabled)
	{
		if (audioEnabled != enabled) { audioEnabled = enabled; PlayerPrefs.SetInt("AudioEnabled", enabled ? 1 : 0); }
	}
	public static void enableMusic(bool enabled)
	{
		if (musicEnabled != enabled) {
			musicEnabled = enabled;
			PlayerPrefs.SetInt("MusicEnabled", enabled ? 1 : 0);
			// Only activeMusic is paused or resumed here; loops and effects are left as they are.
			if (activeMusic != null) {
				if (enabled) activeMusic.Play();
				else activeMusic.Pause();
			}
		}
	}

	public static void setVolumeAudio(float value)
	{
		// The value is saved as a rounded percent, so 0.756 is stored as 76 and reads back as
		// 0.76. Sources that are already playing keep their volume until their next play call.
		if (audioVolume != value) { audioVolume = value; PlayerPrefs.SetInt("AudioVolume", Mathf.RoundToInt(value * 100)); }
	}

	public static void setVolumeMusic(float value)
	{
		// Clamped before the comparison, so out-of-range input that equals the current value after
		// clamping changes nothing.
		value = Mathf.Clamp01(value);
		if (musicVolume != value)
		{
			musicVolume = value; PlayerPrefs.SetInt("MusicVolume", Mathf.RoundToInt(value * 100));
			// Sets the curved value directly rather than through applyBaseVolume, so the track's
			// base volume is not factored in.
			if (activeMusic != null) activeMusic.volume = EffectiveVolume(value);
		}
	}


	////// Play Sounds

	public bool PlayPitched(AudioSource src, int pitchSteps = 0, int size = 0)
	{
		if (src == null) return false;
		var pitchStep = (size <= 0 ? pitchStepSmall : pitchStepBig);
		// The pitch is set even when sound is off and nothing plays.
		src.pitch = 1 + (pitchStep * (pitchSteps + stepOffset));
		if (audioEnabled && (audioVolume > 0)) {
			applyBaseVolume(src, audioVolume);
			if (debugSounds) Debug.LogFormat("Playing Pitched Clip: {0}, pitch: {1}", src, src.pitch);
			src.Play();
			return true;
		}
		return false;
	}

	public bool PlayRandomPitch(AudioSource src, int size = 0, float delay = 0)
	{
		if (src == null) return false;
		var pitchRangeStep = (size <= 0 ? pitchRandomSmall : pitchRandomBig);
		src.pitch = 1 + Random.Range(-pitchRangeStep, pitchRangeStep);
		if (audioEnabled && (audioVolume > 0)) {
			applyBaseVolume(src, audioVolume);
			if (delay > 0) {
				if (debugSounds) Debug.LogFormat("Playing Random Clip: {0}, delay: {1}", src, delay);
				src.PlayDelayed(delay);
			} else {
				if (debugSounds) Debug.LogFormat("Playing Random Clip: {0}", src);
				src.Play();
			}
			return true;
		}
		return false;
	}

	public bool Play(AudioSource src, float delay = 0)
	{
		if (src == null) return false;
		if (audioEnabled && (audioVolume > 0)) {
			applyBaseVolume(src, audioVolume);
			if (delay > 0) {
				if (debugSounds) Debug.LogFormat("Playing Clip: {0}, delay:{1}", src, delay);
				src.PlayDelayed(delay);
			} else {
				if (debugSounds) Debug.LogFormat("Playing Clip: {0}", src);
				src.Play();
			}
			return true;
		}
		return false;
	}

	public bool Play(AudioSource[] srcs)
	{
		// An empty array returns false.
		if (srcs.Length <= 0) return false;
		// Integer Random.Range excludes its maximum, so every index from 0 to Length-1 can be
		// picked.
		var index = Random.Range(0, srcs.Length);
		return Play(srcs[index]);
	}

	public bool Play(AudioSource[] srcs, int index, float delay = 0)
	{
		if (srcs.Length <= 0) return false;
		// Clamps out-of-range indexes to the ends. For example, with 3 sources, 7 plays the last
		// and -2 plays the first.
		var select = Mathf.Max(0, Mathf.Min(index, srcs.Length - 1));
		return Play(srcs[select], delay);
	}

	public bool PlayDelayed(AudioSource src, float delay, int pitchSteps, int size)
	{
		if (src == null) return false;
		if (audioEnabled && (audioVolume > 0)) {
			if (debugSounds) Debug.LogFormat("Playing Delayed Clip: {0}", src);
			applyBaseVolume(src, audioVolume);
			// The checks and the volume apply now, but pitch and Play wait for the coroutine.
			// Turning sound off meanwhile doesn't cancel it, and it never plays if this GameObject
			// is deactivated or destroyed first.
			StartCoroutine(Anims.delay(delay, () => {
				var pitchStep = (size <= 0 ? pitchStepSmall : pitchStepBig);
				src.pitch = 1 + (pitchStep * (pitchSteps + stepOffset));
				src.Play();
			}));
			return true;
		}
		return false;
	}

	public bool PlayDelayed(AudioSource src, float delay = 0)
	{
		if (src == null) return false;
		if (audioEnabled && (audioVolume > 0)) {
			if (debugSounds) Debug.LogFormat("Playing Delayed Clip: {0}", src);
			applyBaseVolume(src, audioVolume);
			StartCoroutine(Anims.delay(delay, () => { src.Play(); }));
			return true;
		}
		return false;
	}

	public bool PlayDelayed(AudioSource[] srcs, int index, float delay = 0)
	{
		if (srcs.Length <= 0) return false;
		var select = Mathf.Max(0, Mathf.Min(index, srcs.Length - 1));
		return PlayDelayed(srcs[select], delay);
	}

	//////// Loop

	public bool PlayLoop(AudioSource src, bool animated = false)
	{
		if (src == null) return false;
		// The isPlaying check stops repeat calls from restarting a loop that is already running;
		// those calls return false.
		if (audioEnabled && (audioVolume > 0) && !src.isPlaying) {
			if (debugSounds) Debug.LogFormat("Playing Looping Clip: {0}", src);
			applyBaseVolume(src, audioVolume);
			src.Play();
			// The fade targets audioVolume and takes musicFadeIn as its duration.
			if (animated) StartCoroutine(Anims.fadeIn(src, audioVolume, musicFadeIn, 0, Anims.Modes.EaseIn));
			return true;
		}
		return false;
	}

	public bool SetLoopVolume(AudioSource src, float pct)
	{
		if (src == null) return false;
		// Bypasses baseVolume. For example, audioVolume 0.75 with pct 0.5 gives about 0.339 * 0.5
		// ≈ 0.169. When sound is off, the source is muted but keeps playing.
		if (audioEnabled && (audioVolume > 0)) { src.volume = EffectiveVolume(audioVolume) * pct; return true; }
		else { src.volume = 0; return false; }
	}

	public bool StopLoop(AudioSource src, bool animated = false)
	{
		if (src == null) return false;
		if (src.isPlaying) {
			// Stop is deferred to the fade's completion callback, but true is returned as soon as
			// the fade starts.
			if (animated) StartCoroutine(Anims.fadeOut(src, musicFadeOut, 0, Anims.Modes.EaseInOut, () => {
				src.Stop();
			}));
			else src.Stop();
			return true;
		}
		return false;
	}

	public void Stop(AudioSource src)
	{ if (src != null) src.Stop(); }

	////////// Music

	public bool PlayMusic(AudioSource src, bool animated = true, bool forceRestart = false, float delay = 0)
	{
		// Asking for the current track again does nothing unless forceRestart is set.
		if (src == null || (src == activeMusic && !forceRestart)) return false;
		if (activeMusic != null && activeMusic != src) StopMusic(activeMusic, animated);
		// activeMusic switches even when music is off, so a later enableMusic(true) starts this
		// track.
		activeMusic = src;
		applyBaseVolume(activeMusic, musicVolume);
		if (musicEnabled && (musicVolume > 0)) {
			if (debugSounds) Debug.LogFormat("Playing Music Clip: {0}", src);
			// delay is passed only to the fade coroutine; Play itself is called at once.
			if (animated) StartCoroutine(Anims.fadeIn(activeMusic, musicVolume, musicFadeIn, delay, Anims.Modes.EaseIn));
			activeMusic.Play();
			return true;
		}
		return false;
	}

	// Start playing any of the supplied audio sources (spin doctor - allows us to rotate variations of music)
	public bool PlayMusic(AudioSource[] srcs, bool animated = false, bool forceRestart = false)
	{
		// Unlike the single-source overload, animated defaults to false here. With exactly one
		// source, no random pick is made.
		if (srcs.Length > 1) {
			var index = Random.Range(0, srcs.Length);
			return PlayMusic(srcs[index], animated, forceRestart);
		} else if (srcs.Length > 0)
			return PlayMusic(srcs[0], animated, forceRestart);
		return false;
	}

	public bool ResumeMusic(bool animated = false)
	{
		if (activeMusic != null) {
			// Returns true whenever a track exists, even if music is off and nothing plays.
			if (animated) StartCoroutine(Anims.fadeIn(activeMusic, musicVolume, musicFadeIn, 0, Anims.Modes.EaseIn));
			applyBaseVolume(activeMusic, musicVolume);
			if (musicEnabled && (musicVolume > 0)) activeMusic.Play();
			return true;
		}
		return false;
	}

	public bool PauseMusic(bool animated = false)
	{
		if (activeMusic != null) {
			if (animated) StartCoroutine(Anims.fadeOut(activeMusic, musicFadeOut, 0, Anims.Modes.EaseIn, () => {
				activeMusic.Pause();
			}));
			else {
				// base times curve(0) is 0, so the track is silenced before pausing, and
				// ResumeMusic restores the volume through applyBaseVolume.
				applyBaseVolume(activeMusic, 0);
				activeMusic.Pause();
			}
			return true;
		}
		return false;
	}

	private void FadeOutAnimated(AudioSource src)
	{
		StartCoroutine(Anims.fadeOut(src, musicFadeOut, 0, Anims.Modes.EaseIn, () => {
			src.Stop();
		}));
	}

	public bool StopMusic(bool animated = false)
	{
		// activeMusic stays set, so afterwards PlayMusic with the same source returns false unless
		// forceRestart is passed.
		if (activeMusic != null) {
			if (animated) FadeOutAnimated(activeMusic);
			else activeMusic.Stop();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called by PlayMusic to stop the previous track; a null source is ignored.
	/// </summary>
	public void StopMusic(AudioSource src, bool animated = true)
	{
		if (src == null) return;
		if (animated) StartCoroutine(Anims.fadeOut(src, musicFadeOut, 0, Anims.Modes.EaseIn, () => { src.Stop(); }));
		else src.Stop();
	}

	public void PauseListener()
	{
	}
	public void ResumeListener()
	{
	}

	/// <summary>
	/// The base version does nothing; subclasses override it to stop their own lingering sounds.
	/// </summary>
	public virtual void StopTrailingSounds()
	{ }

	public void triggerImpact(Impact which)
	{
		TriggerImpact(which, 0);
	}

	public static void TriggerImpact(Impact which = Impact.Light, float delay = 0)
	{
		// Nothing happens when haptics are off or no controller instance exists.
		if (!hapticEnabled || iOSHapticController.instance == null) return;
		switch (which) {
			case Impact.Heavy:
				iOSHapticController.instance.TriggerImpactHeavy();
				break;
			case Impact.Medium:
				iOSHapticController.instance.TriggerImpactMedium();
				break;
			case Impact.Light:
				iOSHapticController.instance.TriggerImpactLight();
				break;
		}
	}

	// Specific things for purpose-built classes
	public virtual bool isUsed(AudioSource src)
	{ return false; }


}
