// Stand-in for Unity's ParticleSystem and Animator: not Unity; they keep their play state on the simulated clock (a particle system plays for duration / playbackSpeed unless looping); nothing is drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing, paused;
		float resumedAt, before;

		public float playbackSpeed { get; set; } = 1;
		public float duration { get; set; } = 5;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;

		float elapsed => before + (playing && !paused ? (Time.time - resumedAt) * playbackSpeed : 0);

		public bool isPlaying => playing && !paused && (loop || elapsed < duration);
		public bool isPaused => playing && paused;
		public bool isStopped => !isPlaying && !isPaused;
		public float time => loop ? elapsed % duration : System.Math.Min(elapsed, duration);

		public void Play(bool withChildren = true)
		{
			foreach (var p in Systems(withChildren)) {
				if (p.isPlaying) continue;
				if (!p.isPaused) p.before = 0;
				p.playing = true;
				p.paused = false;
				p.resumedAt = Time.time;
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (var p in Systems(withChildren)) {
				if (p.isPlaying) { p.before = p.elapsed; p.paused = true; }
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (var p in Systems(withChildren)) { p.playing = p.paused = false; p.before = 0; }
		}

		/// <summary>
		/// Does nothing in this stub, since no particles exist; Unity removes the system's live
		/// particles.
		/// </summary>
		public void Clear(bool withChildren = true) { }

		public bool IsAlive(bool withChildren = true)
		{
			foreach (var p in Systems(withChildren)) {
				if (p.isPlaying || p.isPaused) return true;
			}
			return false;
		}

		ParticleSystem[] Systems(bool withChildren) => withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1;
	}
}
