// Stands in for Unity's AudioSource: it keeps its settings and play state and makes no sound.
namespace UnityEngine {
	public class AudioSource : Behaviour {
		public float volume = 1f;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void PlayDelayed(float delay) { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}
}
