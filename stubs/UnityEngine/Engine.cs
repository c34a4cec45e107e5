// Stand-in for the Unity engine's Time, Input, Debug, Resources, inspector attributes and
// WaitForFixedUpdate. Debug writes its lines to the console.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float fixedDeltaTime => 0.02f;

        /// <summary>
        /// Every frame is one physics step.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;

        public static float time => PlayerLoop.frameCount * fixedDeltaTime;
    }

    public enum KeyCode
    {
        Space = 32,
        C = 99,
        O = 111,
        R = 114
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        /// <summary>
        /// The host's part: the key reads as pressed during the next frame.
        /// </summary>
        public static void Press(KeyCode key) => keys.Add(key);

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);

        public static void LogWarning(object message) => System.Console.WriteLine("Warning: " + message);
    }

    public static class Resources
    {
        /// <summary>
        /// One asset per file under Resources/path beside the program, named after the file.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(folder))
                return new T[0];
            return Directory.GetFiles(folder).OrderBy(f => f).Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    public class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class HideInInspectorAttribute : System.Attribute
    {
    }

    public sealed class WaitForFixedUpdate
    {
    }
}
