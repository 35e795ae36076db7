using UnityEngine;

/// <summary>
/// Base of the game controllers: the round clock counting down from timeMax, and the input gate.
/// </summary>
public class TimedGameController : MonoBehaviour
{
	public GameTimerView timerView;

	// seconds left in the round, and the round length
	protected float timeNow = 0f;
	protected float timeMax = 0f;
	// time absorbed before the clock counts down; subclasses refresh it until the first input
	protected float timeBuffer = 0f;
	protected bool timeFlowing = false;

	// cleared by subclasses just before base.appResumed() to keep time or input paused
	protected bool timeResumeOnForeground = true;
	protected bool inputResumeOnForeground = true;

	private bool inputActive = false;
	private float inputBlockedUntil = 0f;
	private bool timeFlowedAtPause = false;
	private bool inputActiveAtPause = false;
	private int lastSeconds = -1;

	protected void setRoundTime(float time)
	{
		timeMax = time;
	}

	protected void timerReset()
	{
		timeNow = timeMax;
		lastSeconds = -1;
		timerView.setTimer(timeNow, timeMax);
	}

	protected void timerStart()
	{
		timeFlowing = true;
	}

	protected void timerPause()
	{
		timeFlowing = false;
	}

	/// <summary>
	/// Called from the subclass's Update while timeFlowing. Frame time first uses up timeBuffer,
	/// the rest comes off the clock; at zero the clock stops and timeout() runs once.
	/// </summary>
	protected void updateTimer()
	{
		float dt = Time.deltaTime;
		float buffered = Mathf.Min(timeBuffer, dt);
		timeBuffer -= buffered;
		timeNow = Mathf.Max(0f, timeNow - (dt - buffered));
		timerView.setTimer(timeNow, timeMax, true);

		// the last whole seconds are announced to the countdown view
		int seconds = Mathf.FloorToInt(timeNow);
		if (seconds != lastSeconds && seconds < 6 && GlobalContext.IsSignalsRegistered)
		{
			GlobalContext.Invoke<TimerCountdownSignal>(seconds);
		}
		lastSeconds = seconds;

		if (timeNow <= 0f)
		{
			timerPause();
			timeout();
		}
	}

	protected virtual void timeout()
	{
	}

	protected virtual void inputStart()
	{
		inputActive = true;
	}

	protected void inputPause()
	{
		inputActive = false;
	}

	/// <summary>
	/// Blocks input for the given seconds; a later call extends the block. Whether input is on
	/// afterwards is still up to inputStart/inputPause.
	/// </summary>
	protected void inputDelay(float delay)
	{
		inputBlockedUntil = Mathf.Max(inputBlockedUntil, Time.time + delay);
	}

	protected bool isInputActive()
	{
		return inputActive && Time.time >= inputBlockedUntil;
	}

	protected void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			appPaused();
		}
		else
		{
			appResumed();
		}
	}

	protected virtual void appPaused()
	{
		timeFlowedAtPause = timeFlowing;
		inputActiveAtPause = inputActive;
		timerPause();
		inputPause();
	}

	protected virtual void appResumed()
	{
		if (timeFlowedAtPause && timeResumeOnForeground)
		{
			timerStart();
		}
		if (inputActiveAtPause && inputResumeOnForeground)
		{
			inputStart();
		}
		timeFlowedAtPause = false;
		inputActiveAtPause = false;
		timeResumeOnForeground = true;
		inputResumeOnForeground = true;
	}
}
