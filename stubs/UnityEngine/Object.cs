// Stand-in for the Unity engine's objects: Object, GameObject, Component, MonoBehaviour and
// Transform, as the scripts of src/ use them. Every GameObject belongs to the scene; a destroyed
// object equals null, as in Unity.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => base.GetHashCode();

        public static implicit operator bool(Object o) => o != null;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : (object)a == (object)b;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destroys a GameObject with its children and components; they leave the scene at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Unity destroys after the current frame's updates and sends OnDestroy; here the flag
            // is set at once and no message is sent. Destroying a component only marks it, and it
            // stays in its GameObject's list, where Unity removes it. GetComponent can still
            // return it, though it compares equal to null.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                go.transform.parent?.children.Remove(go.transform);
                foreach (var g in go.Tree().ToList())
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                    PlayerLoop.objects.Remove(g);
                }
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are gathered, so asking for GameObject gives an empty array here,
            // where Unity returns the active GameObjects.
            return PlayerLoop.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = copy is GameObject go ? go.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Copies the original's GameObject with its children and components, points references
        /// inside the copy at the copies, and wakes the copy's scripts once it is in place.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace = false) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Copy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var script in map.Values.OfType<MonoBehaviour>())
            {
                foreach (var field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.GetValue(script) is Object o && map.TryGetValue(o, out var mapped))
                        field.SetValue(script, mapped);
                }
            }
            copy.transform.SetParent(parent, instantiateInWorldSpace);
            copy.Wake();
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            // Inactive while it is put together, so that no script wakes before the copy is whole.
            var go = new GameObject(source.name) { layer = source.layer, activeSelf = false };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private ones included, and arrays and lists
                // stay shared with the original. Unity copies only serialized fields and gives the
                // copy its own arrays. References are redirected only where a script field holds
                // an Object directly, not inside arrays and not on built-in components such as a
                // joint's connectedBody, all of which Unity redirects.
                var clone = (Component)c.MemberwiseClone();
                if (clone is MonoBehaviour mb)
                    mb.awoken = mb.started = false;
                clone.gameObject = go;
                go.components.Add(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
                Copy(child.gameObject, map).transform.SetParent(go.transform, false);
            go.activeSelf = source.activeSelf;
            return go;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public int layer;

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        /// <summary>
        /// Inactive when it or any parent is inactive, or once destroyed.
        /// </summary>
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.objects.Add(this);
        }

        /// <summary>
        /// Scripts that become active are woken; those that become inactive lose their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.ToList().SelectMany(t => t.gameObject.Tree()));

        internal void Wake()
        {
            foreach (var go in Tree().ToList())
            {
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!go.activeInHierarchy)
                        PlayerLoop.Stop(mb, null);
                    else if (!mb.awoken)
                    {
                        mb.awoken = true;
                        PlayerLoop.Send(mb, "Awake");
                    }
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// This object's first, then its children's depth first, active ones only.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            if (!gameObject.activeInHierarchy)
                return new T[0];
            return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(t => t.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Run(this, routine, null);

        public void StartCoroutine(string methodName) => PlayerLoop.Run(this, (IEnumerator)PlayerLoop.Send(this, methodName), methodName);

        public void StopCoroutine(string methodName) => PlayerLoop.Stop(this, methodName);

        public void StopAllCoroutines() => PlayerLoop.Stop(this, null);

        public void Invoke(string methodName, float time) => PlayerLoop.timers.Add((this, methodName, PlayerLoop.frameCount + (int)System.Math.Round(time / Time.fixedDeltaTime)));
    }

    /// <summary>
    /// Keeps its local pose; the world pose is worked out through the parents.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : Vector3.Scale(_parent.rotation.inverse * (value - _parent.position), _parent.lossyScale.inverse);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : _parent.rotation.inverse * value;
        }

        internal Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            gameObject.Wake();
        }

        /// <summary>
        /// Keeps the rotation when there is no direction to look along or the up vector lies on it.
        /// </summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 f = (worldPosition - position).normalized, r = Vector3.Cross(worldUp, f).normalized;
            if (r.sqrMagnitude > 0.5f)
                rotation = Quaternion.FromAxes(r, Vector3.Cross(f, r), f);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
    }
}
