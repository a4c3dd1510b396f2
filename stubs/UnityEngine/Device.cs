// Stand-in for the Unity engine: screen, input, device and platform statics; plain, with values a driver can set.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
        public static float dpi = 160f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> pressedFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> releasedFrame = new Dictionary<KeyCode, int>();
        static int lastFrame;

        // Tilt of the device; (0, 0, -1) is lying flat, face up.
        public static Vector3 acceleration = new Vector3(0f, 0f, -1f);

        // The touches of this frame; the driver sets them.
        public static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        // Presses or releases a key: GetKeyDown / GetKeyUp answer true during the next frame only.
        public static void SetKey(KeyCode key, bool down)
        {
            Sync();
            if (down == held.Contains(key))
            {
                return;
            }
            if (down)
            {
                held.Add(key);
                pressedFrame[key] = Time.frameCount + 1;
            }
            else
            {
                held.Remove(key);
                releasedFrame[key] = Time.frameCount + 1;
            }
        }

        public static bool GetKey(KeyCode key) => Sync() && held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Sync() && pressedFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => Sync() && releasedFrame.TryGetValue(key, out int f) && f == Time.frameCount;

        // Forgets the keys when the frame count went back (the engine was reset).
        static bool Sync()
        {
            if (Time.frameCount < lastFrame)
            {
                held.Clear();
                pressedFrame.Clear();
                releasedFrame.Clear();
            }
            lastFrame = Time.frameCount;
            return true;
        }
    }

    public static class Handheld
    {
        // How many times the game asked the device to vibrate.
        public static int vibrations;

        public static void Vibrate() => vibrations++;
    }

    public static class QualitySettings
    {
        static int level;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }

    public static class Social
    {
        // What the game reported or opened, one line each, e.g. "ReportScore board 120".
        public static readonly List<string> calls = new List<string>();

        public static ISocialPlatform Active { get; set; } = new LocalPlatform();

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            calls.Add("ReportScore " + board + " " + score);
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            calls.Add("ReportProgress " + achievementID + " " + progress);
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI() => calls.Add("ShowLeaderboardUI");
        public static void ShowAchievementsUI() => calls.Add("ShowAchievementsUI");

        // A local player with no friends, signed in on request.
        class LocalPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated { get; private set; }

            public void Authenticate(ILocalUser user, Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
    }

    public static class GUILayout
    {
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static void Label(string text) { }
        public static bool Button(string text) => false;
    }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) => default(T);

        public T GetStatic<T>(string fieldName) => default(T);

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
    }
}
