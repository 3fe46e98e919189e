// Stand-in for the game engine's player loop and scene manager. The host builds a scene's objects
// through SceneBuilder; the loop then wakes them (lowest DefaultExecutionOrder first, so the DI
// contexts inject before anything else wakes) and runs each frame: Start, FixedUpdate at the
// fixed step, the collider mouse messages, Update, LateUpdate and one OnGUI pass (Repaint).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Queue<(string, LoadSceneMode)> pendingLoads = new Queue<(string, LoadSceneMode)>();
        static List<Component> building;
        static Collider hover, pressed;

        /// <summary>Host: creates the objects of the named scene (called while the scene loads).</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Runs each frame after the Update messages (the DI tick and awaited conditions hang here).</summary>
        public static event Action Updated;

        internal static IEnumerable<GameObject> Objects => objects.Where(g => !g.destroyed).ToList();

        internal static void Register(GameObject go)
        {
            go.sceneData = SceneManager.TargetScene;
            objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (building != null) { building.Add(c); }
            else { Wake(c); }
        }

        static void Wake(Component c)
        {
            if (c.awoken || c.destroyed || !c.gameObject.activeInHierarchy) { return; }
            c.awoken = true;
            // Only Awake is sent here; Unity follows it with OnEnable for enabled behaviours.
            Send(c, "Awake");
        }

        static MethodInfo Message(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                         null, Type.EmptyTypes, null);
                }
                messages[(type, name)] = method;
            }
            return method;
        }

        static void Send(Component c, string name)
        {
            var method = c is MonoBehaviour ? Message(c.GetType(), name) : null;
            if (method == null) { return; }
            try { method.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static IEnumerable<Behaviour> Live() =>
            objects.ToList().Where(g => !g.destroyed && g.activeInHierarchy)
                   .SelectMany(g => g.components.ToList()).OfType<Behaviour>()
                   .Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);

        static void SendAll(string name)
        {
            foreach (var b in Live()) { if (!b.destroyed && b.enabled) { Send(b, name); } }
        }

        /// <summary>Loads a scene at once, outside a frame (the host's first scene).</summary>
        public static void LoadNow(string name)
        {
            SceneManager.LoadScene(name);
            ProcessLoads();
        }

        internal static void QueueLoad(string name, LoadSceneMode mode) { pendingLoads.Enqueue((name, mode)); }

        static void ProcessLoads()
        {
            while (pendingLoads.Count > 0)
            {
                var (name, mode) = pendingLoads.Dequeue();
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var old in SceneManager.Loaded.ToList()) { Unload(old); }
                }
                var scene = SceneManager.Open(name, mode);
                building = new List<Component>();
                try { SceneBuilder?.Invoke(name); }
                finally
                {
                    var built = building;
                    building = null;
                    var order = built.Select((c, i) => (c, i))
                                     .OrderBy(p => p.c.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0)
                                     .ThenBy(p => p.i);
                    foreach (var (c, _) in order) { Wake(c); }
                }
                SceneManager.RaiseLoaded(scene, mode);
            }
        }

        static void Unload(SceneData scene)
        {
            foreach (var go in objects.Where(g => g.sceneData == scene && g.transform.parent == null && !g.destroyed).ToList()) { Destroy(go); }
            SceneManager.Close(scene);
        }

        public static void Destroy(Object target)
        {
            if (target == null) { return; }
            if (target is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) { Destroy(child.gameObject); }
                foreach (var c in go.components.ToList()) { Destroy(c); }
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (target is Component c)
            {
                // Only OnDestroy is sent here; Unity sends OnDisable first to enabled behaviours.
                if (c.awoken) { Send(c, "OnDestroy"); }
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else
            {
                target.destroyed = true;
            }
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Frame()
        {
            ProcessLoads();
            Time.frameCount++;
            Time.deltaTime = 1f / 60f;
            Time.time = Time.frameCount / 60f;
            Input.BeginFrame();

            foreach (var c in objects.ToList().Where(g => !g.destroyed).SelectMany(g => g.components.ToList())) { Wake(c); }
            foreach (var b in Live().Where(b => !b.started).ToList())
            {
                b.started = true;
                Send(b, "Start");
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                SendAll("FixedUpdate");
            }
            MouseMessages();
            SendAll("Update");
            Updated?.Invoke();
            SendAll("LateUpdate");

            GUI.Drawn.Clear();
            Event.current.type = EventType.Repaint;
            foreach (var b in Live())
            {
                GUI.color = Color.white;
                GUI.matrix = default;
                GUI.skin = null;
                if (!b.destroyed && b.enabled) { Send(b, "OnGUI"); }
            }
            Input.EndFrame();
        }

        public static void Quit()
        {
            SendAll("OnApplicationQuit");
        }

        static void MouseMessages()
        {
            var pointer = Input.mousePosition;
            var hit = objects.ToList().Where(g => !g.destroyed && g.activeInHierarchy)
                             .SelectMany(g => g.GetComponents<Collider>())
                             .Where(c => c.enabled && c.screenRect.Contains(pointer))
                             .OrderBy(c => c.transform.position.z).FirstOrDefault();
            // Only OnMouseExit, OnMouseDown and OnMouseUp are sent here; Unity also sends
            // OnMouseEnter, OnMouseOver, OnMouseDrag and OnMouseUpAsButton.
            if (hover != hit)
            {
                if (hover) { SendToObject(hover, "OnMouseExit"); }
                hover = hit;
            }
            if (Input.pendingDown && hit)
            {
                pressed = hit;
                SendToObject(hit, "OnMouseDown");
            }
            if (Input.pendingUp && pressed)
            {
                SendToObject(pressed, "OnMouseUp");
                pressed = null;
            }
        }

        static void SendToObject(Component c, string name)
        {
            foreach (var b in c.gameObject.GetComponents<MonoBehaviour>()) { Send(b, name); }
        }

        /// <summary>Destroys every object and scene and resets the clock (a new start of the program).</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) { Destroy(go); }
            objects.Clear();
            pendingLoads.Clear();
            SceneManager.Reset();
            hover = pressed = null;
            Time.frameCount = 0;
            Time.time = Time.fixedTime = 0;
            Input.Reset();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public bool loaded = true;
    }

    public struct Scene
    {
        internal SceneData data;

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null;

        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return PlayerLoop.Objects.Where(g => g.sceneData == d && g.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad" };
        static SceneData active, opening;

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static IEnumerable<SceneData> Loaded => loaded;
        internal static SceneData TargetScene => opening ?? active ?? dontDestroy;

        public static Scene GetActiveScene() => new Scene { data = active };
        public static Scene GetSceneByName(string name) => new Scene { data = loaded.FirstOrDefault(s => s.name == name) };

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) { return false; }
            active = scene.data;
            return true;
        }

        /// <summary>Loaded at the start of the next frame, as the engine does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            PlayerLoop.QueueLoad(sceneName, mode);
        }

        internal static SceneData Open(string name, LoadSceneMode mode)
        {
            var scene = new SceneData { name = name };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null) { active = scene; }
            opening = scene;
            return scene;
        }

        internal static void RaiseLoaded(SceneData scene, LoadSceneMode mode)
        {
            opening = null;
            sceneLoaded?.Invoke(new Scene { data = scene }, mode);
        }

        internal static void Close(SceneData scene)
        {
            scene.loaded = false;
            loaded.Remove(scene);
            if (active == scene) { active = null; }
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            foreach (var go in PlayerLoop.Objects.Where(g => g == root || IsBelow(g.transform, root.transform))) { go.sceneData = dontDestroy; }
        }

        static bool IsBelow(Transform t, Transform root)
        {
            for (var p = t.parent; p != null; p = p.parent) { if (p == root) { return true; } }
            return false;
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = opening = null;
        }
    }
}
