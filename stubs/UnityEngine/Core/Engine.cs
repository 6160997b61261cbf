// Stand-in for Unity's static engine services (Time, Input, Screen, Cursor, Application, Debug, Resources), written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup => (float)Host.clock.Elapsed.TotalSeconds;
        internal static int frameCount;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static Vector3 mouse;

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only keys count here; Unity's anyKeyDown is also true on the frame a mouse button is
        /// pressed.
        /// </summary>
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) { if (held.Add(key)) Input.down.Add(key); }
            else held.Remove(key);
        }
        public static void SetMouseButton(int button, bool down)
        {
            if (mouseHeld[button] == down) return;
            mouseHeld[button] = down;
            (down ? mouseDown : mouseUp)[button] = true;
        }
        public static void SetMousePosition(Vector3 position) => mouse = position;

        internal static void EndFrame()
        {
            down.Clear();
            Array.Clear(mouseDown, 0, 3);
            Array.Clear(mouseUp, 0, 3);
        }
        internal static void Clear()
        {
            EndFrame();
            held.Clear();
            Array.Clear(mouseHeld, 0, 3);
            mouse = default;
        }
    }

    public static class Screen
    {
        public static int width => Host.ScreenWidth;
        public static int height => Host.ScreenHeight;
        /// <summary>
        /// Always 96 here; Unity reports the display's DPI, or 0 when it is unknown.
        /// </summary>
        public static float dpi => 96f;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        internal static Texture2D texture;
        public static bool visible { get; set; } = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Cursor.texture = texture;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, LinuxPlayer = 13 }

    public static class Application
    {
        public static string dataPath => Host.DataPath;
        public static string persistentDataPath { get { Directory.CreateDirectory(Host.PersistentDataPath); return Host.PersistentDataPath; } }
        /// <summary>
        /// Fixed answers: this is never the editor and always a Linux player, whatever the real
        /// platform.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool runInBackground { get; set; }
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log("Log", message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Host.Log("Warning", message?.ToString() ?? "Null");
        public static void LogError(object message) => Host.Log("Error", message?.ToString() ?? "Null");
        public static void LogException(Exception exception) => Host.Log("Exception", exception.ToString());
    }

    public static class Resources
    {
        /// <summary>
        /// Any path yields a new blank object of the asked type named after the path, where Unity
        /// gives null if no Resources asset exists there.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = (Object)Activator.CreateInstance(systemTypeInstance, true);
            o.name = path;
            return o;
        }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
