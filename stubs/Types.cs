// Stand-in for the Unity engine, written from what the game's scripts call: math, input,
// physics, the animator and the small types beside them. Not Unity's code; only the members
// that src/, example/ and tests/ use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float d = Distance(current, target);
            return d <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / d);
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public record struct Color(float r, float g, float b, float a);

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName;
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float time;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"Gizmos.DrawLine {from} {to} {color}");
    }

    /// <summary>What the host feeds in: the mouse, and the buttons pressed for the next frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseDown;
        public static HashSet<string> buttonsDown = new HashSet<string>();

        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public class Material : Object { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    /// <summary>A unit box round its object, for rays.</summary>
    public class Collider : Component { }

    /// <summary>A unit box round its object, for 2D triggers.</summary>
    public class Collider2D : Component { }

    /// <summary>A ray along +z, as the camera casts them.</summary>
    public struct Ray
    {
        public Vector3 origin;

        public Ray(Vector3 origin) => this.origin = origin;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public class Camera : Component
    {
        public static Camera main => Engine.Active<Camera>().FirstOrDefault();

        /// <summary>One screen unit to one world unit: the ray runs along +z through world (x, y).</summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, pos.y, transform.position.z));
    }

    public static class Physics
    {
        /// <summary>The nearest collider on the ray within maxDistance; rays run along +z.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (var c in Engine.Active<Collider>())
            {
                Vector3 p = c.transform.position;
                float distance = p.z - 0.5f - ray.origin.z;
                if (Math.Abs(p.x - ray.origin.x) <= 0.5f && Math.Abs(p.y - ray.origin.y) <= 0.5f && distance >= 0 && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.transform = c.transform;
                }
            }
            return hitInfo.transform != null;
        }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// A state machine given by code, as a controller asset would hold it: the first state added is
    /// the entry; a transition with a null source is from any state.
    /// </summary>
    public class Animator : Component
    {
        Dictionary<string, int> ints = new Dictionary<string, int>();
        HashSet<string> triggers = new HashSet<string>();
        Dictionary<string, StateMachineBehaviour[]> states = new Dictionary<string, StateMachineBehaviour[]>();
        List<(string from, string to, string trigger, string parameter, int below)> transitions = new List<(string, string, string, string, int)>();
        string entry;
        public string state;

        public void AddState(string name, params StateMachineBehaviour[] behaviours)
        {
            states[name] = behaviours;
            entry ??= name;
        }

        public void AddTransition(string from, string to, string trigger) => transitions.Add((from, to, trigger, null, 0));

        /// <summary>Taken while the int parameter is below the value.</summary>
        public void AddTransition(string from, string to, string parameter, int below) => transitions.Add((from, to, null, parameter, below));

        public void SetInteger(string name, int value) => ints[name] = value;

        public void SetTrigger(string name) => triggers.Add(name);

        internal void Tick()
        {
            if (state == null)
            {
                Enter(entry);
                return;
            }
            var t = transitions.Where(t => t.from == null).Concat(transitions.Where(t => t.from == state))
                .FirstOrDefault(t => t.trigger != null ? triggers.Contains(t.trigger) : ints.GetValueOrDefault(t.parameter) < t.below);
            if (t.to == null)
                return;
            triggers.Remove(t.trigger ?? "");
            foreach (var b in states[state])
                b.OnStateExit(this, default, 0);
            Enter(t.to);
        }

        void Enter(string name)
        {
            state = name;
            foreach (var b in states[name])
                b.OnStateEnter(this, default, 0);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}
