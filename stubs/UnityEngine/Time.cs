// Stand-in for UnityEngine.Time: the engine loop advances time by a fixed step each frame (Engine.FixedStep,
// multiplied by timeScale for the game time); realtimeSinceStartup is the unscaled sum of the steps, so runs are
// repeatable.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now, unscaledNow, levelLoadTime;
		internal static float delta;

		public static float deltaTime
		{
			get { return delta; }
		}

		public static float time
		{
			get { return (float)now; }
		}

		public static float timeScale { get; set; } = 1f;

		public static float realtimeSinceStartup
		{
			get { return (float)unscaledNow; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(now - levelLoadTime); }
		}

		public static int frameCount
		{
			get { return Engine.FrameCount; }
		}

		internal static void Reset()
		{
			now = unscaledNow = levelLoadTime = 0;
			delta = 0f;
			timeScale = 1f;
		}
	}
}
