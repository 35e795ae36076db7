/*
 * Payload-free signal on which the pause, settings, end-game and help dialogs close.
 */
using UnityEngine;
using SimpleSignals;

public class ResumeGameSignal : Signal {
}
