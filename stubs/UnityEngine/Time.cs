// Stand-in for the Unity engine: Time, advanced by the driver in fixed steps so runs are repeatable.
using System;

namespace UnityEngine
{
	public static class Time
	{
		static double timeValue, unscaledTimeValue;
		static float timeScaleValue = 1f, deltaTimeValue = Engine.frameTime;

		public static float timeScale
		{
			get { return timeScaleValue; }
			set { timeScaleValue = Math.Max(0f, value); }
		}

		public static float deltaTime => deltaTimeValue;
		public static float smoothDeltaTime => deltaTimeValue;
		public static float unscaledDeltaTime => Engine.frameTime;
		public static float time => (float)timeValue;
		public static float unscaledTime => (float)unscaledTimeValue;
		public static float realtimeSinceStartup => (float)unscaledTimeValue;
		public static int frameCount { get; private set; }
		public static int renderedFrameCount => frameCount;

		internal static void Advance()
		{
			frameCount++;
			deltaTimeValue = Engine.frameTime * timeScaleValue;
			timeValue += deltaTimeValue;
			unscaledTimeValue += Engine.frameTime;
		}

		internal static void Reset()
		{
			timeValue = unscaledTimeValue = 0;
			timeScaleValue = 1f;
			deltaTimeValue = Engine.frameTime;
			frameCount = 0;
		}
	}
}
