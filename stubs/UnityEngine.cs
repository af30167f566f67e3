// Stand-in for the Unity engine: the subset the scripts call, with no rendering, sound or
// animation playback. The host builds the scene and calls Engine.Frame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> scene = new();
        internal static List<(MonoBehaviour owner, IEnumerator routine, int frame, double wakeAt)> routines = new();
        internal static List<(MonoBehaviour owner, string method, double at)> invokes = new();
        internal static List<Func<float, bool>> tweens = new();
        static HashSet<(Rigidbody, Collider)> touching = new();
        internal static double time;
        static int frame;

        /// <summary>Empties the scene and the clock, for a fresh scene.</summary>
        public static void Clear()
        {
            scene.Clear(); routines.Clear(); invokes.Clear(); tweens.Clear(); touching.Clear();
            time = 0; frame = 0; Time.time = 0;
        }

        /// <summary>Takes an object out of the scene to serve as a prefab for Instantiate.</summary>
        public static void Prefab(GameObject prefab) => scene.Remove(prefab);

        internal static T[] Live<T>() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static void Frame(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.time = (float)time;
            Time.deltaTime = deltaTime;
            Input.NextFrame();
            foreach (var b in Live<MonoBehaviour>())
                b.Wake();
            foreach (var b in Live<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            // Only the moving body's scripts get OnTriggerEnter or OnCollisionEnter here; Unity
            // also sends the message to the other object.
            foreach (var body in Live<Rigidbody>())
            {
                body.transform.position += body.velocity * deltaTime;
                var box = body.GetComponent<BoxCollider>();
                foreach (var other in Live<BoxCollider>().Where(c => c != box))
                {
                    if (!Overlap(box, other))
                        touching.Remove((body, other));
                    else if (touching.Add((body, other)) && body.gameObject.inScene)
                        foreach (var b in body.gameObject.components.OfType<MonoBehaviour>())
                            b.Send(other.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter", other.isTrigger ? other : new Collision { gameObject = other.gameObject });
                }
            }
            foreach (var b in Live<MonoBehaviour>())
                if (b.gameObject.inScene && b.gameObject.activeInHierarchy)
                    b.Send("Update");
            foreach (var r in routines.ToList())
            {
                if (!r.owner.gameObject.inScene)
                    routines.Remove(r);
                else if (r.frame < frame && time + 1e-3 >= r.wakeAt)
                {
                    routines.Remove(r);
                    Step(r.owner, r.routine);
                }
            }
            foreach (var i in invokes.Where(i => time + 1e-3 >= i.at).ToList())
            {
                invokes.Remove(i);
                if (i.owner.gameObject.inScene)
                    i.owner.Send(i.method);
            }
            tweens.RemoveAll(t => t(deltaTime));
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, frame, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            return Math.Abs(d.x) * 2 < a.size.x + b.size.x && Math.Abs(d.y) * 2 < a.size.y + b.size.y && Math.Abs(d.z) * 2 < a.size.z + b.size.z;
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Copies components but not children, and the clone keeps its own fresh Transform with
        /// only the world position; Unity copies the whole hierarchy and rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            clone.transform.position = original.transform.position;
            foreach (var c in original.components.Skip(1))
            {
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                if (copy is MeshRenderer renderer)
                    renderer.material = new Material { color = renderer.material.color };
                clone.components.Add(copy);
            }
            foreach (var b in clone.components.OfType<MonoBehaviour>())
                b.Wake();
            return clone;
        }

        /// <summary>
        /// Removes the object from the scene at once and leaves its children there; Unity destroys
        /// at the end of the frame and takes the children too.
        /// </summary>
        public static void Destroy(GameObject obj) => Engine.scene.Remove(obj);

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live<T>();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new();
        bool active = true;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        internal bool inScene => Engine.scene.Contains(this);
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Awake is not sent here but at the next Engine.Frame, or in Instantiate; Unity calls
        /// Awake during AddComponent on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
        public void Invoke(string method, float delay) => Engine.invokes.Add((this, method, Engine.time + delay));
        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == method);

        internal void Wake()
        {
            if (awoken)
                return;
            awoken = true;
            Send("Awake");
        }

        internal void Send(string message, object argument = null)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { argument });
        }
    }

    /// <summary>Turns about Y only; a parent's turn carries its children's positions.</summary>
    public class Transform : Component
    {
        List<Transform> children = new();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        float angle;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Keeps localPosition, so the world position moves, and leaves the child in an earlier
        /// parent's list; Unity's SetParent keeps the world position and detaches from the old
        /// parent.
        /// </summary>
        public void SetParent(Transform parent)
        {
            this.parent = parent;
            parent.children.Add(this);
        }

        public Vector3 localEulerAngles
        {
            get => new Vector3(0, angle, 0);
            set => angle = value.y;
        }

        public void Rotate(Vector3 axis, float angle) => this.angle += angle * axis.y;

        float worldAngle => angle + (parent?.worldAngle ?? 0);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Turn(localPosition, parent.worldAngle);
            set => localPosition = parent == null ? value : Turn(value - parent.position, -parent.worldAngle);
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            double r = degrees * Math.PI / 180;
            return new Vector3((float)(v.x * Math.Cos(r) + v.z * Math.Sin(r)), v.y, (float)(v.z * Math.Cos(r) - v.x * Math.Sin(r)));
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);
        /// <summary>
        /// A zero vector gives NaN components here; Unity returns the zero vector when the length
        /// is too small.
        /// </summary>
        public Vector3 normalized => this * (1 / MathF.Sqrt(x * x + y * y + z * z));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class Material { public Color color = new(1, 1, 1); }
    public class MeshRenderer : Component { public Material material = new(); }
    /// <summary>
    /// Play does nothing here; Unity plays the default clip.
    /// </summary>
    public class Animation : Component { public void Play() { } }
    public class Rigidbody : Component { public Vector3 velocity; }
    public class Collider : Component { public bool isTrigger; }
    public class BoxCollider : Collider { public Vector3 size; }
    public class Collision { public GameObject gameObject; }
    public class ScriptableObject : Object { }
    public class HideInInspectorAttribute : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float PingPong(float t, float length) => length - Math.Abs(t % (2 * length) - length);
    }

    public enum KeyCode { Z }

    /// <summary>A key or click that the host presses counts as down in the next frame only.</summary>
    public static class Input
    {
        static HashSet<object> pressed = new(), down = new();

        public static void Press(KeyCode key) => pressed.Add(key);
        public static void Click() => pressed.Add(0);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(button);

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new();
        }
    }

    /// <summary>Read once from a file beside the program and written back on each change, so saved values last from one start to the next.</summary>
    public static class PlayerPrefs
    {
        static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, int> prefs = File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new();

        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out int value) ? value : defaultValue;

        /// <summary>
        /// Writes the file on every SetInt; Unity keeps changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            prefs.Clear();
            File.Delete(path);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
}
