/*
 * Drives a test subclass of TimedGameController step by step through EngineHost, to check the
 * round clock, its countdown signal and timeout, and how pausing and delaying input interact.
 */
using System.Collections.Generic;
using SimpleSignals;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimedGameControllerTests
{
	/// <summary>
	/// Exposes the controller's protected timer and input members, ticks the timer each frame only
	/// while time is flowing, and counts timeouts.
	/// </summary>
	class Clock : TimedGameController
	{
		public int timeouts;
		public float left { get { return timeNow; } }
		public bool input { get { return isInputActive(); } }

		void Update() { if (timeFlowing) updateTimer(); }
		protected override void timeout() { timeouts++; }
		public void begin(float round, float buffer)
		{
			setRoundTime(round);
			timerReset();
			timeBuffer = buffer;
			timerStart();
			inputStart();
		}
		public void pauseInput() { inputPause(); }
		public void delayInput(float seconds) { inputDelay(seconds); }
	}

	class CountdownListener
	{
		public List<int> seconds = new List<int>();
		[ListenTo(typeof(TimerCountdownSignal))]
		void OnTimerCountdownSignal(int left) { seconds.Add(left); }
	}

	static Clock makeClock()
	{
		EngineHost.Reset();
		GameObject go = new GameObject("clock");
		GameTimerView view = go.AddComponent<GameTimerView>();
		view.timeIcon = go.AddComponent<Image>();
		view.fxParent = go.transform;
		Clock clock = go.AddComponent<Clock>();
		clock.timerView = view;
		return clock;
	}

	[Fact]
	public void ClockRunsDownAfterTheBufferAnnouncesLastSecondsAndTimesOutOnce()
	{
		Clock clock = makeClock();
		new GameObject("context").AddComponent<GlobalContext>();
		GlobalContext.RegisterSignals(new SignalContextCommon());
		CountdownListener listener = new CountdownListener();
		GlobalContext.BindSignals(listener);
		clock.begin(3f, 1f);

		// With a 3-second round and a 1-second buffer, seven half-second steps leave 0.5 seconds:
		// the first second is buffer, then 2.5 of the 3 seconds run.
		for (int i = 0; i < 7; i++) EngineHost.Step(0.5f);
		Assert.Equal(0.5f, clock.left);
		Assert.Equal(0, clock.timeouts);
		// Three more steps run past zero, yet the clock stays at 0, timeout fires once, and the
		// signal has carried 3, 2, 1 and 0.
		for (int i = 0; i < 3; i++) EngineHost.Step(0.5f);
		Assert.Equal(0f, clock.left);
		Assert.Equal(1, clock.timeouts);
		Assert.Equal(new[] { 3, 2, 1, 0 }, listener.seconds);
	}

	[Fact]
	public void InputDelayBlocksInputForItsTimeButDoesNotStartPausedInput()
	{
		Clock clock = makeClock();
		clock.begin(100f, 0f);
		clock.delayInput(0.5f);
		Assert.False(clock.input);
		EngineHost.Step(0.6f);
		Assert.True(clock.input);

		// help opens: input paused, then the cards' fade delays input
		clock.pauseInput();
		clock.delayInput(0.2f);
		EngineHost.Step(0.3f);
		Assert.False(clock.input);
	}
}
