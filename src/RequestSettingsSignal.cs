/*
 * Payload-free signal that makes the settings dialog fade in.
 */
using UnityEngine;
using SimpleSignals;

public class RequestSettingsSignal : Signal {
}
