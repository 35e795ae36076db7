/*
 * Payload-free signal on which the pause dialog appears at once.
 */
using UnityEngine;
using SimpleSignals;

public class PauseGameSignal : Signal {
}
