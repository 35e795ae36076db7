/*
 * Payload-free signal type that SignalButton can raise on a click.
 */
using UnityEngine;
using SimpleSignals;

public class NewGameSignal : Signal {
}
