// Stand-in for Unity's AudioSource and AudioListener: not Unity; a source keeps its clip, volume, loop and what is playing on the simulated clock (a clip plays for its length; a 0 s clip only until the next frame); nothing sounds.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float vol = 1;
		bool playing, paused;
		float startAt;
		int startFrame;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool mute { get; set; }
		public float pitch { get; set; } = 1;
		public int priority { get; set; } = 128;
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }

		public bool isPlaying {
			get {
				if (!playing || paused || clip == null) return false;
				float now = Time.realtimeSinceStartup, length = clip.length;
				if (loop || now < startAt) return true;
				return length > 0 ? now < startAt + length : Time.frameCount <= startFrame;
			}
		}

		public void Play() => PlayDelayed(0);

		public void PlayDelayed(float delay)
		{
			playing = clip != null;
			paused = false;
			startAt = Time.realtimeSinceStartup + delay;
			startFrame = Time.frameCount;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
		public void Stop() { playing = paused = false; }
		public void Pause() { paused = playing; }
		public void UnPause() { paused = false; }
	}

	public sealed class AudioListener : Behaviour { }
}
