using SimpleSignals;

/// <summary>
/// Raised by the round clock for its last seconds; carries the whole seconds left (an int).
/// </summary>
public class TimerCountdownSignal : Signal {
}
