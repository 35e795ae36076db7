/*
 * Payload-free signal that makes the end-game dialog fade in.
 */
using UnityEngine;
using SimpleSignals;

public class RequestEndGameSignal : Signal {
}
