// Stand-in for the Unity engine (UnityEngine), not the engine: only the members that the garage's
// scripts, its example and its tests call. Components run in Unity's order: Awake and OnEnable when
// they become active, OnDisable when their object is switched off, Start once before the next frame.
// PlayerPrefs are kept in the file PlayerPrefs.txt in the working folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// A removed object still converts to true here, unlike Unity, where a destroyed object
        /// converts to false.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null;

        // Taken out of the scene at once; a loop over its parent's children goes on over a copy.
        public static void Destroy(GameObject obj) => obj.Remove();

        public static GameObject Instantiate(GameObject original) => original.Clone();

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        // Every object of the loaded scene; building a new scene clears it.
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            components.Add(transform = new Transform { gameObject = this });
            scene.Add(this);
        }

        /// <summary>
        /// Matches the name exactly and reads no path, unlike Unity, where a name with a slash is
        /// taken as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => scene.Find(obj => obj.name == name && obj.activeInHierarchy);

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) (component as MonoBehaviour)?.Enable();
            return component;
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (activeInHierarchy != wasActive) Switch(activeInHierarchy);
        }

        void Switch(bool on)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (on) behaviour.Enable(); else behaviour.Call("OnDisable");
            }
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf) child.gameObject.Switch(on);
            }
        }

        internal GameObject Clone()
        {
            // Each child copy also gets "(Clone)" added to its name, unlike Unity, which renames
            // only the root copy.
            GameObject clone = new GameObject(name + "(Clone)") { activeSelf = activeSelf };
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localEulerAngles = transform.localEulerAngles;
            clone.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1)) clone.Add((Component)component.Copy());
            foreach (Transform child in transform) child.gameObject.Clone().transform.parent = clone.transform;
            return clone;
        }

        internal void Remove()
        {
            // Calls no OnDisable or OnDestroy, unlike Unity's Destroy, which calls them and
            // removes the object at the end of the frame.
            transform.parent = null;
            scene.Remove(this);
            foreach (Transform child in transform) child.gameObject.Remove();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
        bool awake;

        internal void Enable()
        {
            if (!awake)
            {
                awake = true;
                Call("Awake");
                starting.Add(this);
            }
            Call("OnEnable");
        }

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        // The start of a frame: Start, once, for each behaviour that has become active since the last one.
        public static void Frame()
        {
            MonoBehaviour[] now = starting.ToArray();
            starting.Clear();
            foreach (MonoBehaviour behaviour in now) behaviour.Call("Start");
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localEulerAngles, localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Adds local positions only, unlike Unity, where a parent's rotation and scale also
            // move the child.
            get => parent != null ? parent.position + localPosition : localPosition;
            set => localPosition = parent != null ? value - parent.position : value;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>
        /// Includes inactive objects, unlike Unity's call without arguments, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component =>
            gameObject.components.OfType<T>().Concat(children.SelectMany(child => child.GetComponentsInChildren<T>())).ToArray();
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field, unlike Unity, where reading renderer.material gives the renderer its own
        /// copy of the shared material.
        /// </summary>
        public Material material;
        public Bounds bounds;
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }

        public Color GetColor(string name) => colors[name];

        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Shader : Object { }

    public struct Bounds
    {
        public Vector3 center;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public override string ToString() => FormattableString.Invariant($"({x}, {y})");
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public override string ToString() => FormattableString.Invariant($"RGBA({r}, {g}, {b}, {a})");
    }

    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? int.Parse(Prefs[key]) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) => HasKey(key) ? float.Parse(Prefs[key], CultureInfo.InvariantCulture) : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString());

        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void DeleteAll()
        {
            Prefs.Clear();
            File.Delete(path);
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            File.WriteAllLines(path, Prefs.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
    }
}
