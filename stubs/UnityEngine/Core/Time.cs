// Stand-in for Unity's UnityEngine.Time: not Unity; a simulated clock that the Engine loop steps by Engine.FrameStep a frame (scaled by timeScale for time and deltaTime), so a run takes no wall time.
namespace UnityEngine
{
	public static class Time
	{
		internal static int frames;
		internal static double now, real;

		public static float time => (float)now;

		public static float deltaTime { get; private set; }

		// Unscaled simulated seconds since the start.
		public static float realtimeSinceStartup => (float)real;

		public static int frameCount => frames;

		public static float timeScale { get; set; } = 1f;

		internal static void Step()
		{
			frames++;
			real = frames * (double)Engine.FrameStep;
			deltaTime = Engine.FrameStep * timeScale;
			now += deltaTime;
		}

		internal static void Reset()
		{
			frames = 0;
			now = real = 0;
			deltaTime = 0;
			timeScale = 1f;
		}
	}
}
