// Stand-in for the Unity engine's host-set state: Input, Touch, Time, Screen, Application, PlayerPrefs and small helpers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static bool mouseButtonDown, mouseButtonUp;
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }
    }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
    }

    public static class Time
    {
        /// <summary>
        /// Each RunFrame advances time by exactly 1/30 s, so 45 frames give 1.5. In Unity,
        /// Time.time follows real elapsed time scaled by Time.timeScale.
        /// </summary>
        public static float time { get { return Host.frames / 30f; } }
    }

    public static class Screen
    {
        static int w = 1080, h = 1920;
        internal static bool constructing;
        // As in Unity, the screen size may not be read from a component's constructor or field initializer.
        public static int width { get { return Checked(w); } set { w = value; } }
        public static int height { get { return Checked(h); } set { h = value; } }
        static int Checked(int v)
        {
            if (constructing) throw new InvalidOperationException("Screen size is not allowed to be called from a MonoBehaviour constructor (or instance field initializer), call it in Awake or Start instead.");
            return v;
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, WindowsEditor }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Only ints are kept, and only in memory, unlike Unity, where PlayerPrefs also store
        /// floats and strings and persist between runs.
        /// </summary>
        static Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static bool HasKey(string key) { return ints.ContainsKey(key); }
        public static void DeleteAll() { ints.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }
}
