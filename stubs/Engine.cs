// Stand-in for Unity's player loop: Engine.Step plays frames of 1/30 s over the scene that the host
// builds. It is part of the Unity engine stand-in, not of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<GameObject> Doomed = new List<GameObject>();
        private static readonly List<Routine> _routines = new List<Routine>();
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public float ResumeAt;
        }

        /// <summary>Empties the scene and sets the clock back, for a new scene.</summary>
        public static void Reset()
        {
            Roots.Clear();
            Doomed.Clear();
            _routines.Clear();
            _touching.Clear();
            Time.time = 0;
        }

        /// <summary>Takes an object out of the scene: it waits there, unplayed, for Instantiate.</summary>
        public static GameObject Prefab(GameObject obj)
        {
            Roots.Remove(obj);
            return obj;
        }

        public static void Step(float seconds)
        {
            for (var frames = (int)Math.Round(seconds / FrameTime); frames > 0; frames--)
            {
                StartNew();
                Call("Update");
                // Objects made during Update start in the same frame, before anyone sees them.
                StartNew();
                foreach (var routine in _routines.Where(r => r.ResumeAt <= Time.time && r.Owner.gameObject.activeInHierarchy).ToList())
                {
                    Resume(routine);
                }
                foreach (var agent in Components().OfType<NavMeshAgent>())
                {
                    agent.Move(FrameTime);
                }
                // Root motion: an animated object without an agent walks along its forward.
                foreach (var animator in Components().OfType<Animator>().Where(a => a.GetComponent<NavMeshAgent>() == null))
                {
                    animator.transform.position += animator.transform.forward * (animator.GetFloat("Speed_f") * FrameTime);
                }
                // Trigger messages come here, after Update and the coroutines, whereas Unity's
                // physics step sends them before Update.
                Trigger();
                Call("LateUpdate");
                foreach (var obj in Doomed)
                {
                    obj.transform.SetParent(null);
                    Roots.Remove(obj);
                }
                Doomed.Clear();
                Time.time += FrameTime;
            }
        }

        internal static IEnumerable<GameObject> Active(GameObject obj) =>
            obj.activeSelf ? new[] { obj }.Concat(obj.transform._children.ToList().SelectMany(c => Active(c.gameObject))) : Enumerable.Empty<GameObject>();

        internal static IEnumerable<GameObject> Objects() => Roots.ToList().SelectMany(Active);

        internal static IEnumerable<Component> Components() => Objects().SelectMany(o => o._components.ToList());

        internal static void Resume(Routine routine)
        {
            _routines.Remove(routine);
            if (routine.Body.MoveNext())
            {
                // A yield other than WaitForSeconds, such as null, resumes at the same time. A
                // routine started in Update therefore continues in that same frame, while Unity
                // resumes it in the next.
                routine.ResumeAt = Time.time + ((routine.Body.Current as WaitForSeconds)?._seconds ?? 0);
                _routines.Add(routine);
            }
        }

        private static void StartNew()
        {
            foreach (var component in Components().Where(c => !c._started).ToList())
            {
                component._started = true;
                Invoke(component, "Start");
            }
        }

        private static void Call(string method)
        {
            foreach (var component in Components().ToList().Where(c => c.gameObject.activeInHierarchy))
            {
                Invoke(component, method);
            }
        }

        /// <summary>OnTriggerEnter and OnTriggerExit on both objects, as two colliders meet and part.
        /// As in Unity, a collider that leaves the scene parts with no call.</summary>
        private static void Trigger()
        {
            var colliders = Components().OfType<Collider>().ToList();
            var touching = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Count; i++)
            {
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    if (Vector3.Distance(colliders[i].transform.position, colliders[j].transform.position) <= colliders[i].radius + colliders[j].radius)
                    {
                        touching.Add((colliders[i], colliders[j]));
                    }
                }
            }
            foreach (var (a, b) in touching.Except(_touching))
            {
                Invoke(a, b, "OnTriggerEnter");
            }
            foreach (var (a, b) in _touching.Except(touching).Where(p => p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy))
            {
                Invoke(a, b, "OnTriggerExit");
            }
            _touching = touching;
        }

        private static void Invoke(Collider a, Collider b, string method)
        {
            foreach (var component in a.gameObject._components.ToList())
            {
                Invoke(component, method, b);
            }
            foreach (var component in b.gameObject._components.ToList())
            {
                Invoke(component, method, a);
            }
        }

        /// <summary>
        /// An exception thrown by a message leaves Step and stops the rest of the frame, while
        /// Unity logs it and goes on with the other scripts.
        /// </summary>
        private static void Invoke(Component component, string method, params object[] arguments) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, arguments, null);
    }
}
