// Stands in for Unity's Time: a fixed frame step of 1/30 s advanced by Engine.Step, scaled by timeScale.
namespace UnityEngine
{
	public sealed class Time
	{
		const float Step = 1f / 30f;
		static float time_, unscaled_;
		static int frame_;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return Step * timeScale; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float fixedDeltaTime { get; set; } = Step;
		public static float time { get { return time_; } }
		///<summary>Seconds of frames stepped so far (the stand-in's clock: frames, not the wall clock).</summary>
		public static float realtimeSinceStartup { get { return unscaled_; } }
		public static int frameCount { get { return frame_; } }

		internal static void Advance()
		{
			frame_++;
			time_ += deltaTime;
			unscaled_ += Step;
		}
		internal static void ResetTime() { time_ = unscaled_ = 0f; frame_ = 0; timeScale = 1f; fixedDeltaTime = Step; }
	}
}
