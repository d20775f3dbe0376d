// Stand-in for the Unity engine, which is not on these machines and is not rebuilt: only the
// members that the game's scripts and the example host call, with a plain frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // As in the engine, a destroyed object, or a part of one, is false and can't be read.
        public static implicit operator bool(Object o) => o is not null && EngineLoop.objects.Contains(o as GameObject ?? ((Component)o).gameObject);
        internal T Alive<T>(T value) => this ? value : throw new InvalidOperationException(GetType().Name + " was destroyed");

        public static void Destroy(GameObject obj)
        {
            // Removes the object at once and leaves its child objects in the scene, unlike Unity,
            // which destroys the object with its children after the current Update loop.
            EngineLoop.objects.Remove(obj);
        }

        // A copy of the original with copies of its components, active, at the position given.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Children are not copied and the copy is active even when the original is not, unlike
            // Unity, which copies the whole hierarchy and keeps the original's active state.
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.tag = original.tag;
            copy.transform.position = position;
            foreach (Component component in original.components)
            {
                Component part = (Component)component.MemberwiseClone();
                part.gameObject = copy;
                copy.components.Add(part);
            }
            return copy;
        }

        // The active objects of the scene, and their components, of type T.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.objects.Where(o => o.live).SelectMany(o => o.components.Prepend<Object>(o)).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            EngineLoop.objects.Add(this);
        }

        public bool activeSelf => active;
        internal bool live => active && this;
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// A tag that no live object has gives null here; Unity also throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => EngineLoop.objects.FirstOrDefault(o => o.live && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        Transform parent;
        readonly List<Transform> children = new();
        Vector3 local;
        /// <summary>
        /// Rotations add up without wrapping, so angles can go negative or past 360, unlike Unity,
        /// which reports eulerAngles between 0 and 360.
        /// </summary>
        public Vector3 eulerAngles;

        // World position; a child keeps its offset from its parent.
        public Vector3 position
        {
            get { return Alive(parent == null ? local : parent.position + local); }
            set { local = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent = newParent;
            newParent.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index) => children[index];
        public void Rotate(float x, float y, float z) => eulerAngles = new Vector3(eulerAngles.x + x, eulerAngles.y + y, eulerAngles.z + z);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis.x * angle, axis.y * angle, axis.z * angle);
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// No gravity, mass or drag acts on the body; velocity changes only by direct setting or by
        /// AddForce as for a mass of 1. In Unity, a Rigidbody2D falls under gravity by default.
        /// </summary>
        Vector2 speed;
        public Vector2 velocity { get => Alive(speed); set => speed = value; }
        public void AddForce(Vector2 force) => velocity = velocity + force * Time.deltaTime;
    }

    // A circle of radius about its object's position.
    public class Collider2D : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Collision2D
    {
        public readonly GameObject gameObject;
        internal Collision2D(GameObject gameObject) => this.gameObject = gameObject;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Material
    {
        public Vector2 mainTextureOffset;
    }

    public class MeshRenderer : Component
    {
        public Material material = new();
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class HeaderAttribute(string header) : Attribute
    {
        public readonly string header = header;
    }

    public class TooltipAttribute(string tooltip) : Attribute
    {
        public readonly string tooltip = tooltip;
    }

    // The host's frame loop: one frame is a fixed 0.02 s, scaled by Time.timeScale.
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new();
        static readonly HashSet<MonoBehaviour> started = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();

        public static void Frame()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.gameObject.live && started.Add(behaviour))
                {
                    Send(behaviour, "Start");
                }
            }
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.transform.position = body.transform.position + body.velocity * Time.deltaTime;
            }
            Contacts();
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.gameObject.live)
                {
                    Send(behaviour, "Update");
                }
            }
        }

        internal static void Clear()
        {
            objects.Clear();
            started.Clear();
            touching.Clear();
        }

        // Each pair of colliders that starts to overlap this frame tells both objects' behaviours.
        static void Contacts()
        {
            Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>();
            HashSet<(Collider2D, Collider2D)> now = new();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    float reach = a.radius + b.radius;
                    // Overlapping colliders only get enter messages and pass through each other,
                    // unlike Unity, which pushes non-trigger colliders apart.
                    if (a.gameObject != b.gameObject && (a.transform.position - b.transform.position).sqrMagnitude < reach * reach)
                    {
                        now.Add((a, b));
                    }
                }
            }
            (Collider2D, Collider2D)[] entered = now.Except(touching).ToArray();
            touching = now;
            foreach ((Collider2D a, Collider2D b) in entered)
            {
                Touch(a, b);
                Touch(b, a);
            }
        }

        static void Touch(Collider2D self, Collider2D other)
        {
            bool trigger = self.isTrigger || other.isTrigger;
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (self.gameObject.live)
                {
                    Send(behaviour, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? (object)other : new Collision2D(other.gameObject));
                }
            }
        }

        // Calls a message method by name, private or public, where the behaviour has one.
        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime => 0.02f * timeScale;
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new();
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        // Set by the host in place of the player's devices.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Abs(float f) => Math.Abs(f);
        public static float Floor(float f) => (float)Math.Floor(f);
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
    }

    public struct Vector2(float x, float y)
    {
        public float x = x;
        public float y = y;

        public static Vector2 right => new Vector2(1, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3(float x, float y, float z)
    {
        public float x = x;
        public float y = y;
        public float z = z;

        public static Vector3 forward => new Vector3(0, 0, 1);
        public float sqrMagnitude => x * x + y * y + z * z;
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new();
        static Scene active;

        // Set by the host in place of the engine's build settings.
        public static void AddScene(string name, Action build) => builders[name] = build;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // The scene is swapped within this call, unlike Unity, where LoadScene completes on
            // the next frame.
            EngineLoop.Clear();
            active.name = sceneName;
            builders[sceneName]();
        }
    }
}
