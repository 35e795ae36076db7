/*
 * Holds tutorial page, help and reveal sounds on top of AudioModel's playback methods.
 */
using UnityEngine;

public class FTUEAudioModel : AudioModel
{
	public AudioSource pageChanged;
	public AudioSource helpShown;
	public AudioSource helpHide;
	public AudioSource revealIcon;
	public AudioSource revealName;
	public AudioSource revealText;
	public AudioSource revealButton;
}
