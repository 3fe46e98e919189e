// Stand-in for the game engine's runtime services: Time (a fixed 1/60 s frame, a 0.02 s fixed
// step), Input (driven by the host), Screen, Application, Debug (captured), JsonUtility (public
// fields through System.Text.Json) and the attributes the game writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    /// <summary>The host sets the pointer and keys; a press or release counts for exactly one frame.</summary>
    public static class Input
    {
        static bool held, wasHeld;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches => new Touch[0];

        /// <summary>Host: where the pointer is (pixels, origin bottom left) and whether the button is held.</summary>
        public static void SetPointer(float x, float y, bool pressed)
        {
            mousePosition = new Vector3(x, y, 0);
            held = pressed;
        }

        /// <summary>Host: a key pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static bool pendingDown, pendingUp;

        internal static void BeginFrame()
        {
            pendingDown = held && !wasHeld;
            pendingUp = !held && wasHeld;
            wasHeld = held;
        }

        internal static void Reset()
        {
            SetPointer(0, 0, false);
            wasHeld = false;
            EndFrame();
        }

        internal static void EndFrame()
        {
            pendingDown = pendingUp = false;
            keysDown.Clear();
        }

        public static bool GetButtonDown(string button) => button == "Fire1" && pendingDown;
        public static bool GetButtonUp(string button) => button == "Fire1" && pendingUp;
        public static bool GetButton(string button) => button == "Fire1" && held;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Player_Data");
        public static string persistentDataPath => Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>Every URL opened and whether Quit was called, for the host to print.</summary>
        public static event Action<string> UrlOpened;
        public static bool QuitRequested { get; private set; }
        public static event Action Quitting;

        public static void OpenURL(string url) { UrlOpened?.Invoke(url); }

        public static void Quit()
        {
            QuitRequested = true;
            Quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static event Action<string, bool> Logged;

        public static void Log(object message) { Logged?.Invoke(message?.ToString(), false); }
        public static void LogError(object message) { Logged?.Invoke(message?.ToString(), true); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { LogError(e.ToString()); }
    }

    /// <summary>Public fields only, as the engine's serializer; properties are left out.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object) { return; }
                        foreach (var p in info.Properties.Where(p => !(p.AttributeProvider is FieldInfo)).ToList()) { info.Properties.Remove(p); }
                    }
                }
            }
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    /// <summary>Lower orders wake first; the DI stand-in's contexts use it to inject before others wake.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }
        public int order { get; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Placeholder: the game imports this namespace and uses nothing from it.</summary>
    public static class UINamespace { }
}
