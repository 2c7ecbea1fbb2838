// Stand-in for Unity's UnityEngine (objects, components, transforms and the frame loop), written
// for running src/ without the engine. It is not Unity: see ../shared/unity-stand-in.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed object compares equal to null and converts to false, as in Unity.
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object o) { Engine.doomed.Add(o); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.components.OfType<T>().Where(c => (c as Component).gameObject.activeInHierarchy).ToArray();
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            bool building = Engine.building;
            Engine.building = true;
            var copy = Copy(original, null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.building = building;
            copy.WakeTree();
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var c in original.components) {
                // This is a shallow copy: the clone's fields still point at the original's
                // objects, lists and components. Unity's Instantiate instead points references
                // within the copied hierarchy at the copies.
                var clone = (Component)c.MemberwiseClone();
                if (clone is Behaviour b) b.awoken = b.started = false;
                if (clone is MonoBehaviour m) m.routines = new List<(IEnumerator, float)>();
                copy.Attach(clone);
            }
            foreach (var child in original.transform.children) {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            Engine.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            WakeTree();
        }

        internal void WakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) Engine.Wake(c);
            foreach (var t in transform.children.ToArray()) t.gameObject.WakeTree();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (!components.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
            }
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Engine.components.Add(c);
            if (activeInHierarchy) Engine.Wake(c);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent) {
                var c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T GetComponentInChildren<T>() { return InChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return InChildren<T>().ToArray(); }

        IEnumerable<T> InChildren<T>()
        {
            // Inactive children are searched too, whereas Unity's GetComponentInChildren and
            // GetComponentsInChildren skip inactive objects unless asked to include them.
            return go.components.OfType<T>().Concat(transform.children.SelectMany(t => t.InChildren<T>()));
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<(IEnumerator routine, float until)> routines = new List<(IEnumerator, float)>();

        public void StartCoroutine(IEnumerator routine)
        {
            routines.Add((routine, 0));
            Resume(routines.Count - 1);
        }

        internal void RunCoroutines()
        {
            for (int i = routines.Count - 1; i >= 0; i--) {
                if (Time.time >= routines[i].until) Resume(i);
            }
        }

        void Resume(int i)
        {
            var routine = routines[i].routine;
            if (!routine.MoveNext()) {
                routines.RemoveAt(i);
            }
            else {
                routines[i] = (routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0));
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            var pos = position;
            var rot = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = pos;
            rotation = rot;
        }

        public Vector3 position {
            // Parent scale is ignored, so a child's local offset is in world units; Unity
            // multiplies it by the parent's scale.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 target)
        {
            if ((target - position).sqrMagnitude > 0) rotation = Quaternion.LookRotation(target - position, Vector3.up);
        }
    }

    // The scene's objects and the frame loop that sends the scripts their messages.
    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Object> doomed = new List<Object>();
        internal static bool building;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var method)) {
                methods[key] = method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try {
                method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e) {
                // As in Unity, a script's exception is logged and the frame goes on.
                Console.WriteLine(e);
            }
        }

        internal static void SendToScripts(GameObject go, string message, object arg)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray()) Send(b, message, arg);
        }

        internal static void Wake(Component c)
        {
            if (building || !(c is Behaviour b) || b.awoken) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        static bool Runs(Behaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

        internal static void Frame()
        {
            Time.Advance();
            var scripts = components.OfType<Behaviour>().Where(b => b.awoken).ToArray();
            foreach (var b in scripts) {
                if (!b.started && Runs(b)) {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (var b in scripts) if (b.started && Runs(b)) Send(b, "Update");
            // Coroutines of a disabled script or inactive object pause and resume later. Unity
            // instead stops them when the object is deactivated and keeps them running when only
            // the script is disabled. Also, a routine started in this frame's Start or Update that
            // yields null runs again in this same pass, not next frame as in Unity.
            foreach (var m in scripts.OfType<MonoBehaviour>()) if (Runs(m)) m.RunCoroutines();
            foreach (var b in scripts) if (b.started && Runs(b)) Send(b, "LateUpdate");
            // Physics runs once per frame, after LateUpdate, with the frame's deltaTime, while
            // Unity steps it on a fixed timestep before Update.
            if (Physics.autoSimulation) Physics.Simulate(Time.deltaTime);

            foreach (var o in doomed.ToArray()) Remove(o);
            doomed.Clear();
            Input.EndFrame();
            if (SceneManager.pending >= 0) Load();
        }

        /// <summary>
        /// No OnDisable or OnDestroy is sent here or in Load, and SetActive sends no OnEnable,
        /// unlike Unity.
        /// </summary>
        static void Remove(Object o)
        {
            o.destroyed = true;
            if (o is Component c) {
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            else if (o is GameObject go) {
                foreach (var child in go.transform.children.ToArray()) Remove(child.gameObject);
                foreach (var comp in go.components.ToArray()) Remove(comp);
                go.transform.SetParent(null);
                objects.Remove(go);
            }
        }

        // Destroys every object of the scene and builds the pending one; its Awakes run after the
        // build, in creation order.
        static void Load()
        {
            foreach (var o in objects) o.destroyed = true;
            foreach (var c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            SceneManager.active = SceneManager.pending;
            SceneManager.pending = -1;
            Time.timeSinceLevelLoad = 0;
            building = true;
            SceneManager.scenes[SceneManager.active].build();
            building = false;
            foreach (var c in components.ToArray()) {
                if (c.gameObject.activeInHierarchy) Wake(c);
            }
        }
    }
}
