// Stand-in for the Unity engine (UnityEngine): a plain stand-in with the objects, components and
// services that the game's scripts and the start use. Engine.cs beside it plays the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Removes the object and its children at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.Doomed.Add(obj);

        /// <summary>Copies the object with its children and components into the scene.</summary>
        public static GameObject Instantiate(GameObject original) => original.Copy(null);

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() => Engine.Components().OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        private bool _active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        /// <summary>A new object at the scene's root, or under the given parent at its origin.</summary>
        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Roots.Add(this);
            transform.SetParent(parent);
            transform.localPosition = new Vector3();
        }

        public bool activeSelf => _active;

        /// <summary>Active, with active parents, and in the scene (a prefab is not).</summary>
        public bool activeInHierarchy => _active && (transform._parent == null ? Engine.Roots.Contains(this) : transform._parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here; Unity's SetActive also calls OnEnable or OnDisable on the
        /// object's scripts.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => Engine.Active(this).SelectMany(o => o._components.OfType<T>()).ToArray();

        /// <summary>
        /// Matches a whole name only; Unity's Find also takes a path separated by slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.Objects().FirstOrDefault(o => o.name == name);

        /// <summary>
        /// A tag that no object has, defined or not, gives null here; Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects().FirstOrDefault(o => o.tag == tag);

        internal GameObject Copy(Transform parent)
        {
            // The copy keeps the original's name, where Unity's Instantiate appends (Clone) to it.
            var copy = new GameObject(name, parent) { tag = tag, _active = _active };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.forward = transform.forward;
            foreach (var component in _components.Where(c => !(c is Transform)))
            {
                var clone = component.Clone();
                clone.gameObject = copy;
                copy._components.Add(clone);
            }
            foreach (var child in transform._children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool _started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal virtual Component Clone()
        {
            // Fields are copied as they stand, so a reference to another object of the prefab
            // still points into the prefab. Unity's Instantiate points such references at the new
            // copies.
            var clone = (Component)MemberwiseClone();
            clone._started = false;
            return clone;
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Runs the routine to its first yield; the engine resumes it after its wait.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { Owner = this, Body = routine });
    }

    /// <summary>Positions by translation only; forward is the direction of the last LookAt.</summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 forward = new Vector3(0, 0, 1);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        /// <summary>Moves this under the new parent, keeping its world position.</summary>
        public void SetParent(Transform newParent)
        {
            var world = position;
            if (_parent == null)
            {
                Engine.Roots.Remove(gameObject);
            }
            else
            {
                _parent._children.Remove(this);
            }
            _parent = newParent;
            if (newParent == null)
            {
                Engine.Roots.Add(gameObject);
            }
            else
            {
                newParent._children.Add(this);
            }
            position = world;
        }

        public Transform FindChild(string path)
        {
            var found = this;
            foreach (var part in path.Split('/'))
            {
                found = found?._children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return found;
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 target)
        {
            var direction = target - position;
            if (direction.magnitude > 0)
            {
                forward = direction.normalized;
            }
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

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// A zero vector gives NaN parts here, where Unity's normalized gives a zero vector for one
        /// that is too short.
        /// </summary>
        public Vector3 normalized => this * (1 / magnitude);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    /// <summary>Keeps the parameters it is given so they can be read back.</summary>
    public class Animator : Component
    {
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetTrigger(string name) => _parameters[name] = true;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var value) && (bool)value;
        public float GetFloat(string name) => _parameters.TryGetValue(name, out var value) ? (float)value : 0;

        internal override Component Clone()
        {
            var clone = (Animator)base.Clone();
            clone._parameters = new Dictionary<string, object>(_parameters);
            return clone;
        }
    }

    /// <summary>Walks straight to its destination at its speed, unless stopped.</summary>
    public class NavMeshAgent : Component
    {
        private Vector3? _destination;
        private bool _stopped;
        public float speed;

        public float remainingDistance => _destination.HasValue ? Vector3.Distance(transform.position, _destination.Value) : 0;

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            return true;
        }

        /// <summary>
        /// Always true, and the path is left as it is; Unity computes a path and answers whether
        /// one was found.
        /// </summary>
        public bool CalculatePath(Vector3 target, NavMeshPath path) => true;
        public void Stop() => _stopped = true;
        public void Resume() => _stopped = false;

        internal void Move(float seconds)
        {
            if (_stopped || !_destination.HasValue)
            {
                return;
            }
            var way = _destination.Value - transform.position;
            transform.position = way.magnitude <= speed * seconds ? _destination.Value : transform.position + way.normalized * (speed * seconds);
        }
    }

    public class NavMeshPath
    {
    }

    /// <summary>A sphere: triggers when it comes within the sum of two radii.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public class Camera : Component
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
    }

    public class SkinnedMeshRenderer : Component
    {
        public Rendering.ShadowCastingMode shadowCastingMode;
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        /// <summary>Finds Assets/Resources/&lt;path&gt;.png beside the program, else null.</summary>
        public static T Load<T>(string path) where T : Object, new() =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ".png")) ? new T { name = Path.GetFileName(path) } : null;
    }

    /// <summary>Saved to PlayerPrefs.txt beside the program.</summary>
    public static class PlayerPrefs
    {
        private static readonly string _file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        private static Dictionary<string, int> _values;

        private static Dictionary<string, int> Values => _values ??= File.Exists(_file)
            ? File.ReadAllLines(_file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        /// <summary>
        /// Values stay in memory until Save. Unity's PlayerPrefs are also written when the
        /// application quits, which this stub does not do.
        /// </summary>
        public static void SetInt(string key, int value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;
        public static void Save() => File.WriteAllLines(_file, Values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public static class Random
    {
        private static System.Random _generator = new System.Random();
        public static int seed { set => _generator = new System.Random(value); }
        public static int Range(int min, int max) => _generator.Next(min, max);
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        /// <summary>Set by the host.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>Read by the host, which then ends.</summary>
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }

    public class WaitForSeconds
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Always one frame of 1/30 s, where Unity gives the real length of the last frame.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On,
        Off
    }
}
