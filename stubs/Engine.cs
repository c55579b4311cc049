// Stand-in for the Unity engine, written from what the game's scripts call: the object model
// (GameObject, Component, Transform, Instantiate, Destroy) and the frame loop that sends the
// scripts their messages. Not Unity's code; only the members that src/, example/ and tests/ use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null, null);

        /// <summary>
        /// The rotation argument is ignored in this stub, whose Transform has no rotation; Unity
        /// applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object =>
            Copy(original, parent, position);

        // Copies the hierarchy with its components; references into it point at the copies.
        static T Copy<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original as GameObject ?? (original as Component).gameObject, map);
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped))
                            f.SetValue(c, mapped);
            copy.transform.SetParent(parent, false);
            if (position != null)
                copy.transform.position = position.Value;
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            // Unity adds "(Clone)" to the copied root's name; here every copy keeps its source's
            // name, so GameObject.Find can match a copy.
            var copy = new GameObject(source.name, true) { activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            foreach (var c in source.components.Skip(1))
            {
                var clone = (Component)c.MemberwiseClone();
                clone.awake = clone.live = clone.started = false;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
                Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Only a GameObject can be destroyed here; a component throws InvalidCastException,
        /// whereas Unity's Destroy also removes a single component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);

        /// <summary>
        /// This sends OnDisable through Refresh but never OnDestroy, which Unity calls on each
        /// behaviour of a destroyed object.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            var go = (GameObject)obj;
            go.transform.SetParent(null);
            Engine.roots.Remove(go);
            Engine.Refresh(go);
        }

        public static T[] FindObjectsOfType<T>() => Engine.Active<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; internal set; } = true;

        /// <summary>A prefab is kept out of the scene; Instantiate puts its copies in.</summary>
        public GameObject(string name = "GameObject", bool prefab = false)
        {
            this.name = name;
            components.Add(transform = new Transform { gameObject = this });
            // Unity's GameObject constructor has no prefab flag and always puts the object in the
            // scene; here true keeps it off the roots, so it gets no messages.
            if (!prefab)
                Engine.roots.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>() where T : Component =>
            GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        /// <summary>
        /// A behaviour without the method is skipped silently, whereas Unity's SendMessage by
        /// default logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, params object[] args)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(b, methodName, args);
        }

        public static GameObject Find(string name) => Engine.roots.SelectMany(Engine.Tree).FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awake, live, started;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => Engine.Tree(gameObject).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        /// <summary>
        /// Only parent offsets add up here; Unity also applies the parents' rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            Engine.roots.Remove(gameObject);
            parent = p;
            if (p == null)
                Engine.roots.Add(gameObject);
            else
                p.children.Add(this);
            if (worldPositionStays)
                position = world;
            Engine.Refresh(gameObject);
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(string methodName) =>
            Engine.Resume((IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>The host: the scene's root objects and the frame loop.</summary>
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> destroyed = new List<GameObject>();
        static List<(IEnumerator routine, float at)> routines = new List<(IEnumerator, float)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static GameObject hovered;

        public static void NewScene()
        {
            roots.Clear();
            destroyed.Clear();
            routines.Clear();
            touching.Clear();
            hovered = null;
            Time.time = 0;
            Input.mouseDown = false;
            Input.buttonsDown.Clear();
        }

        /// <summary>Runs one frame of Time.deltaTime, in Unity's order.</summary>
        public static void RunFrame()
        {
            Time.time += Time.deltaTime;
            foreach (var b in Active<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            Send("FixedUpdate");

            var colliders = Active<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Any two active Collider2D boxes closer than one unit send OnTriggerEnter2D both
            // ways; Unity needs a trigger collider and a Rigidbody2D on one of them.
            foreach (var a in colliders)
                foreach (var b in colliders)
                {
                    Vector3 d = a.transform.position - b.transform.position;
                    if (a != b && System.Math.Abs(d.x) < 1 && System.Math.Abs(d.y) < 1 && now.Add((a, b)) && !touching.Contains((a, b)))
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                }
            touching = now;

            if (Cursor.lockState != CursorLockMode.Locked)
            {
                GameObject over = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.PositiveInfinity) ? hit.transform.gameObject : null;
                if (over != hovered)
                {
                    hovered?.SendMessage("OnMouseExit");
                    over?.SendMessage("OnMouseEnter");
                    hovered = over;
                }
                if (Input.mouseDown)
                    over?.SendMessage("OnMouseDown");
            }

            Send("Update");
            foreach (var r in routines.ToList().Where(r => r.at < Time.time))
            {
                routines.Remove(r);
                Resume(r.routine);
            }
            foreach (var a in Active<Animator>())
                a.Tick();
            destroyed.ForEach(Object.DestroyImmediate);
            destroyed.Clear();
            Input.buttonsDown.Clear();
            Input.mouseDown = false;
        }

        static void Send(string message)
        {
            foreach (var b in Active<MonoBehaviour>().Where(b => b.started))
                Call(b, message);
        }

        // Messages are found by name, private ones included.
        internal static void Call(MonoBehaviour b, string message, params object[] args) =>
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        // Active objects, depth first in sibling order.
        internal static IEnumerable<GameObject> Tree(GameObject go) =>
            go.activeSelf ? go.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(go) : Enumerable.Empty<GameObject>();

        internal static List<T> Active<T>() => roots.SelectMany(Tree).SelectMany(g => g.components).OfType<T>().ToList();

        // Awake on a component's first activation in the scene, then OnEnable / OnDisable as that changes.
        internal static void Refresh(GameObject go)
        {
            Transform root = go.transform;
            while (root.parent != null)
                root = root.parent;
            bool on = roots.Contains(root.gameObject) && go.activeInHierarchy;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (on && !b.awake)
                {
                    b.awake = true;
                    Call(b, "Awake");
                }
                if (on != b.live)
                {
                    b.live = on;
                    Call(b, on ? "OnEnable" : "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList())
                Refresh(child.gameObject);
        }
    }
}
