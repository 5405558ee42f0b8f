// Stand-in for UnityEngine.Time and AudioSettings (engine): simulated frames of 1/60 s; the audio clock advances with them.
namespace UnityEngine
{
	public static class Time
	{
		static float now;
		static int frames;

		/// <summary>
		/// time, unscaledTime and realtimeSinceStartup all read one clock, so unlike Unity they
		/// stay equal when timeScale is not 1.
		/// </summary>
		public static float time { get { return now; } }
		public static float unscaledTime { get { return now; } }
		public static float realtimeSinceStartup { get { return now; } }
		public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return frames; } }

		internal static void Advance(float dt)
		{
			now += dt;
			frames++;
		}

		internal static void Reset()
		{
			now = 0f;
			frames = 0;
			AudioSettings.Reset();
		}
	}

	public static class AudioSettings
	{
		static double dsp;

		public static double dspTime { get { return dsp; } }
		public static int outputSampleRate { get { return Engine.SampleRate; } }

		internal static void Advance(float dt) { dsp += dt; }
		internal static void Reset() { dsp = 0; }
	}
}
