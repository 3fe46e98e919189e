// Stand-in for the game engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and the built-in components the game touches. Objects live in the
// scenes that SceneManager keeps; PlayerLoop drives their lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal string resourcePath;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>Stand-in only: the Resources path an asset was loaded from, for the host to print.</summary>
        public string ResourcePath => resourcePath;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void DontDestroyOnLoad(Object target)
        {
            // Here a child target moves its whole root tree to the DontDestroyOnLoad scene; Unity
            // applies this only to root objects and warns otherwise.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            var root = go.transform;
            while (root.parent != null) { root = root.parent; }
            SceneManager.MoveToDontDestroy(root.gameObject);
        }

        /// <summary>
        /// Immediate here; Unity delays the destruction until the end of the current frame's
        /// update.
        /// </summary>
        public static void Destroy(Object target) { PlayerLoop.Destroy(target); }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only GameObjects can be cloned here; Unity's Instantiate copies any Object,
            // components and assets included.
            if (original is GameObject go) { return (T)(Object)go.Clone(); }
            throw new NotSupportedException("Instantiate of " + typeof(T).Name);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            PlayerLoop.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        public Scene scene => new Scene { data = sceneData };
        bool activeSelfValue = true;

        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            PlayerLoop.Register(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        [Obsolete("engine-obsolete, kept because the game reads and writes it")]
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        /// <summary>
        /// Only the flag changes here; Unity also sends OnEnable or OnDisable to the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) { activeSelfValue = value; }

        void Attach(Component c)
        {
            c.owner = this;
            c.name = name;
            components.Add(c);
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            PlayerLoop.ComponentAdded(c);
            return c;
        }

        public static GameObject Find(string name) =>
            PlayerLoop.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            // A plain Collider here; Unity adds a MeshFilter and a collider matching the shape.
            go.AddComponent<Collider>();
            return go;
        }

        internal GameObject Clone()
        {
            var copy = new GameObject(name + "(Clone)") { layer = layer };
            copy.activeSelfValue = activeSelfValue;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.SetParent(transform.parent);
            // Children are not cloned here and fields are copied as they stand, so references to
            // the original's components stay; Unity clones the hierarchy and remaps them.
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                foreach (var f in AllFields(c.GetType())) { f.SetValue(clone, f.GetValue(c)); }
                copy.Attach(clone);
                clone.owner = copy;
                PlayerLoop.ComponentAdded(clone);
            }
            return copy;
        }

        static IEnumerable<System.Reflection.FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                              System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    yield return f;
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(owner.GetComponents<T>());
            // Includes inactive children here; Unity's default call skips them.
            foreach (var child in transform.children) { found.AddRange(child.GetComponentsInChildren<T>()); }
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    /// <summary>World position is the parent's plus the local one; rotation and parent scale are not modelled.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;
        Vector3 scale = Vector3.one;
        Vector3 euler;

        public Transform parent { get; private set; }
        public bool hasChanged { get; set; } = true;
        /// <summary>
        /// Fixed here, whatever localEulerAngles holds; in Unity it follows the rotation.
        /// </summary>
        public Vector3 forward => Vector3.forward;

        public Vector3 localPosition { get => local; set { local = value; hasChanged = true; } }
        public Vector3 localScale { get => scale; set { scale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => euler; set { euler = value; hasChanged = true; } }

        public Vector3 position
        {
            get => parent == null ? local : parent.position + local;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            // The local position is kept here, so the world position changes; Unity's SetParent
            // keeps the world position by default.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            hasChanged = true;
        }
    }

    /// <summary>
    /// Orthographic camera whose world units are screen pixels: the camera sits at the screen centre
    /// and z 0 of the world lies 10 units in front of it, so ScreenToWorldPoint and WorldToScreenPoint
    /// are exact inverses.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera current;
        public bool orthographic = true;
        public float nearClipPlane = 0.3f;
        public float fieldOfView = 60;
        public int cullingMask = -1;
        internal int renders;

        public float orthographicSize => Screen.height / 2f;
        public float aspect => (float)Screen.width / Screen.height;

        Vector3 Origin => new Vector3(transform.position.x - Screen.width / 2f, transform.position.y - Screen.height / 2f, transform.position.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x, p.y, p.z) + Origin;
        public Vector3 WorldToScreenPoint(Vector3 p) => p - Origin;
        public void Render() { renders++; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public Material sharedMaterial => material;

        /// <summary>A unit quad centred on the transform, scaled by it.</summary>
        public Bounds bounds
        {
            get
            {
                var half = transform.localScale / 2f;
                half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
                return new Bounds { min = transform.position - half, max = transform.position + half };
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Hit by the pointer over <see cref="screenRect"/> (pixels, origin bottom left), which the host sets.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Rect screenRect;
    }

    public class TextMesh : Component
    {
        public string text;
        public Font font;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// A new module each call here, so setting enabled or color on it changes nothing; in Unity
        /// the module writes through to the system.
        /// </summary>
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule();

        public struct ColorOverLifetimeModule
        {
            public bool enabled { get; set; }
            public MinMaxGradient color { get; set; }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public static implicit operator MinMaxGradient(Gradient g) => new MinMaxGradient { gradient = g };
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public struct LayerMask
    {
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "ForGround" };
        public static int NameToLayer(string name) => Array.IndexOf(Names, name);
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}
