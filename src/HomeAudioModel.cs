/*
 * Home screen sounds and music; StopTrailingSounds halts card-arrive and both cube-spin sounds.
 */
using UnityEngine;

public class HomeAudioModel : AudioModel
{
	public AudioSource cardArrive;
	public AudioSource cubeSpin;
	public AudioSource cubeSpinDone;
	public AudioSource buttonShow;
	public AudioSource buttonTap;

	public AudioSource music;

	public override void StopTrailingSounds()
	{
		Stop(cardArrive);
		Stop(cubeSpin);
		Stop(cubeSpinDone);
	}
}
