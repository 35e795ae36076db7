// Stands in for Unity's SceneManager: a scene is the builder the host registered under its name
// (EngineHost.RegisterScene); it is loaded at the start of the next EngineHost.Step.
namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
	}
}
