// Stand-in for the Unity engine (UnityEngine): Input and KeyCode, Time, Application and Debug. What
// they read is set through EngineHost.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _wasHeld = new HashSet<KeyCode>();
        private static float _scroll;

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        /// <summary>True on the first frame the key is held.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return _held.Contains(key) && !_wasHeld.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            // Any axis other than the mouse wheel gives 0 here, where Unity throws an
            // ArgumentException for an axis not set up in the Input Manager.
            return axisName == "Mouse ScrollWheel" ? _scroll : 0f;
        }

        internal static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                _held.Add(key);
            }
            else
            {
                _held.Remove(key);
            }
        }

        internal static void SetScroll(float delta)
        {
            _scroll = delta;
        }

        internal static void EndFrame()
        {
            _wasHeld.Clear();
            _wasHeld.UnionWith(_held);
            _scroll = 0f;
        }

        internal static void Reset()
        {
            _held.Clear();
            _wasHeld.Clear();
            _scroll = 0f;
        }
    }

    /// <summary>Each frame is 0.02 s and exactly one physics step.</summary>
    public static class Time
    {
        public static float time
        {
            get { return (float)(Runtime.frameCount * 0.02); }
        }

        public static float deltaTime
        {
            get { return 0.02f; }
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.DataPath);
                return EngineHost.DataPath;
            }
        }

        public static string version
        {
            get { return EngineHost.Version; }
        }

        /// <summary>Fixed; nothing can change it.</summary>
        public static string identifier
        {
            get { return "com.example.standin"; }
        }

        /// <summary>Only asks the host's frame loop to end.</summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            EngineHost.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only prints the address, unlike Unity, which opens it.
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message == null ? "Null" : message.ToString());
        }
    }
}
