/*
 * Holds four time-warning sounds, and its isUsed override claims a source only if it is one of
 * them by reference.
 */
using UnityEngine;


public class TimerAudioModel : AudioModel {
    public AudioSource	timeWarnMinutes;
    public AudioSource	timeWarnMinute1;
    public AudioSource	timeWarn30s;
    public AudioSource	timeWarn10s;

    public override bool
    isUsed(AudioSource src) {
        if(src == timeWarnMinutes)	return true;
        if(src == timeWarnMinute1)	return true;
        if(src == timeWarn30s)		return true;
        if(src == timeWarn10s)		return true;
        return false;
    }
}
