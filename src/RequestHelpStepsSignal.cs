/*
 * Payload-free signal that makes the help-steps dialog show its instructions.
 */
using UnityEngine;
using SimpleSignals;

public class RequestHelpStepsSignal : Signal {
}
