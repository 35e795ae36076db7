/*
 * Payload-free signal raised when an open help-steps dialog resumes.
 */
using UnityEngine;
using SimpleSignals;

public class HelpStepsCompleteSignal : Signal {
}
