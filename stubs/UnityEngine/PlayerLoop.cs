// Stand-in for the Unity player's loop, the host's part: the scene's objects, script messages found
// by reflection, coroutines, Invoke timers, trigger contacts between sphere colliders, and scene
// loading. One call to Frame runs one frame, which is one physics step.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, whose physics steps run on their own fixed clock apart from rendered frames,
    /// this stub runs exactly one FixedUpdate and one trigger check per Frame call. Invoke timers
    /// are due by frame count, not by elapsed seconds, and a loaded scene replaces the whole object
    /// list at the end of the frame.
    /// </summary>
    public static class PlayerLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string method;
            public object wait;
            public bool done;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, int frame)> timers = new List<(MonoBehaviour, string, int)>();
        internal static int frameCount;
        internal static int sceneToLoad = -1;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Start for scripts not started yet, then FixedUpdate, the trigger messages,
        /// WaitForFixedUpdate resumptions, Update, `yield return null` resumptions, Invoke timers,
        /// and a scene load asked for during the frame.
        /// </summary>
        public static void Frame()
        {
            List<MonoBehaviour> pending;
            while ((pending = Scripts().Where(mb => !mb.started).ToList()).Count > 0)
            {
                foreach (var mb in pending.Where(Live))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            Broadcast("FixedUpdate");
            Triggers();
            Resume(true);
            Broadcast("Update");
            Resume(false);
            foreach (var timer in timers.Where(t => t.frame <= frameCount).ToList())
            {
                timers.Remove(timer);
                if (!timer.owner.destroyed)
                    Send(timer.owner, timer.method);
            }
            if (sceneToLoad >= 0)
            {
                objects.ToList().ForEach(Object.Destroy);
                routines.Clear();
                timers.Clear();
                contacts.Clear();
                SceneManager.Build(sceneToLoad);
                sceneToLoad = -1;
            }
            Input.keys.Clear();
            frameCount++;
        }

        static List<MonoBehaviour> Scripts() => objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(MonoBehaviour mb) => mb.gameObject.activeInHierarchy;

        static void Broadcast(string message)
        {
            foreach (var mb in Scripts().Where(mb => mb.started))
            {
                if (Live(mb))
                    Send(mb, message);
            }
        }

        /// <summary>
        /// Calls the script's method of that name, private ones included, if it has one.
        /// </summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            var key = (mb.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var r = new Routine { owner = owner, routine = routine, method = method };
            routines.Add(r);
            Step(r);
        }

        internal static void Stop(MonoBehaviour owner, string method)
        {
            foreach (var r in routines.Where(r => ReferenceEquals(r.owner, owner) && (method == null || r.method == method)))
                r.done = true;
        }

        static void Step(Routine r)
        {
            if (!Live(r.owner) || !r.routine.MoveNext())
                r.done = true;
            else
                r.wait = r.routine.Current;
        }

        static void Resume(bool fixedStep)
        {
            foreach (var r in routines.ToList())
            {
                if (!r.done && (r.wait is WaitForFixedUpdate) == fixedStep)
                    Step(r);
            }
            routines.RemoveAll(r => r.done);
        }

        /// <summary>
        /// Two enabled sphere colliders, one a trigger, on different bodies, overlap when their
        /// centres are closer than the sum of their radii times their largest scale.
        /// </summary>
        static void Triggers()
        {
            var colliders = objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<SphereCollider>()).Where(c => c.enabled).ToList();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    SphereCollider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    // Unlike Unity, only sphere colliders are tested, at the transform's position
                    // with no centre offset. A pair where neither side has a Rigidbody still
                    // counts here, while Unity sends trigger messages only when one side has a
                    // Rigidbody.
                    if ((a.isTrigger || b.isTrigger) && (bodyA == null || bodyA != bodyB)
                        && (a.transform.position - b.transform.position).magnitude < a.radius * a.transform.lossyScale.max + b.radius * b.transform.lossyScale.max)
                        touching.Add((a, b));
                }
            }
            foreach (var pair in touching)
                Touch(pair, contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in contacts.Where(p => !touching.Contains(p) && p.Item1.Live && p.Item2.Live))
                Touch(pair, "OnTriggerExit");
            contacts = touching;
        }

        static void Touch((Collider a, Collider b) pair, string message)
        {
            foreach (var mb in pair.a.gameObject.components.OfType<MonoBehaviour>().ToList())
                Send(mb, message, pair.b);
            foreach (var mb in pair.b.gameObject.components.OfType<MonoBehaviour>().ToList())
                Send(mb, message, pair.a);
        }
    }
}
