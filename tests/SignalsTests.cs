using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SignalsTests
{
	[Fact]
	public void SignalButtonReachesDialogBoundBeforeRegistration()
	{
		EngineHost.Reset();
		typeof(GlobalContext).GetProperty("SignalManager").SetValue(null, null);
		new GameObject("GlobalContext").AddComponent<GlobalContext>();
		CommonPauseGameDialog dialog = new GameObject("PauseDialog").AddComponent<CommonPauseGameDialog>();
		dialog.CanvasGroup = dialog.gameObject.AddComponent<CanvasGroup>();
		dialog.DialogTransform = dialog.transform;
		SignalButton button = new GameObject("PauseButton").AddComponent<SignalButton>();
		button.InvokeOnClick = nameof(PauseGameSignal);
		EngineHost.Step(0.02f);

		GlobalContext.RegisterSignals(new SignalContextCommon());
		button.GetComponent<Button>().onClick.Invoke();
		Assert.True(dialog.IsVisible);
		Assert.Equal(1f, dialog.CanvasGroup.alpha);

		GlobalContext.Invoke<ResumeGameSignal>();
		Assert.False(dialog.IsVisible);
	}
}
