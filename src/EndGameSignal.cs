/*
 * Payload-free signal; the pause, settings and end-game dialogs hide on it.
 */
using UnityEngine;
using SimpleSignals;

public class EndGameSignal : Signal {
}
