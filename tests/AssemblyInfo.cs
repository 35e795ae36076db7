[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
	// PlayerPrefs in memory (EngineHost.Reset empties them), never in a file in the working dir
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init()
	{
		UnityEngine.PlayerPrefs.FilePath = null;
	}
}
