/*
 * Payload-free signal type, registered in SignalContextCommon and raised by SignalButton.
 */
using UnityEngine;
using SimpleSignals;

public class ExitGameSignal : Signal {
}
