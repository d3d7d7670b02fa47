// Stand-in for the Unity player loop (stubs/Unity): the frame loop a host calls, the clock behind Time,
// coroutines and yield instructions, instantiation and destruction of scene objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static bool inFrame, inEndOfFrame;
        internal static bool quitRequested;

        /// <summary>Makes a GameObject that lives in an asset, not in the scene: no lifecycle until instantiated.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        /// <summary>Runs one frame on the host clock.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            inFrame = true;
            Time.Advance(deltaTime);
            foreach (var c in Live())
            {
                if (!c.started && c.isOn)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame in this stub, whatever deltaTime is. Unity
            // runs it zero or more times per frame on its own fixed time step.
            CallAll("FixedUpdate");
            CallAll("Update");
            ResumeCoroutines(false);
            CallAll("LateUpdate");
            inEndOfFrame = true;
            ResumeCoroutines(true);
            inEndOfFrame = false;
            FlushDestroy();
            inFrame = false;
        }

        /// <summary>Runs frames until Application.Quit or the frame count (0 or less: no count).</summary>
        public static int Run(int frames, float deltaTime = 1f / 60f)
        {
            var n = 0;
            while (!quitRequested && (frames <= 0 || n < frames))
            {
                Frame(deltaTime);
                ++n;
            }
            return n;
        }

        /// <summary>Unloads the whole world: every object is destroyed, the clock and quit request are reset.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToList())
            {
                if (go.transform.parent == null)
                {
                    Destroy(go, true);
                }
            }
            Objects.Clear();
            Components.Clear();
            Coroutines.Clear();
            PendingDestroy.Clear();
            quitRequested = false;
            Time.Reset();
        }

        internal static void Register(GameObject go) => Objects.Add(go);

        private static List<Component> Live() => Components.Where(c => c.isOn).ToList();

        private static void CallAll(string method)
        {
            foreach (var c in Live())
            {
                if (c.isOn && c.started)
                {
                    Call(c, method);
                }
            }
        }

        internal static void Call(Component c, string method)
        {
            var type = c.GetType();
            if (!Methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && t != typeof(Component) && info == null; t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                        BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Methods[(type, method)] = info;
            }
            if (info != null)
            {
                try
                {
                    info.Invoke(c, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        /// <summary>Brings every component of the object and its children to the state its activity asks for.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                Refresh(c);
            }
            foreach (Transform child in go.transform)
            {
                Refresh(child.gameObject);
            }
            if (!go.activeInHierarchy)
            {
                foreach (var co in Coroutines.Where(co => co.owner.gameObject == go).ToList())
                {
                    co.Stop();
                }
            }
        }

        internal static void Refresh(Component c)
        {
            if (c is Transform)
            {
                return;
            }
            var active = !c.destroyed && c.gameObject.inScene && c.gameObject.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            var on = active && c.selfEnabled && !c.destroyed;
            if (on && !c.isOn)
            {
                c.isOn = true;
                Call(c, "OnEnable");
            }
            else if (!on && c.isOn)
            {
                c.isOn = false;
                Call(c, "OnDisable");
            }
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null)
            {
                return;
            }
            if (inFrame && !immediate)
            {
                if (!PendingDestroy.Contains(obj))
                {
                    PendingDestroy.Add(obj);
                }
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    Destroy(child.gameObject, true);
                }
                foreach (var c in go.components.ToList())
                {
                    DestroyComponent(c);
                }
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                go.transform.destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform || c.destroyed)
            {
                return;
            }
            foreach (var co in Coroutines.Where(co => co.owner == c).ToList())
            {
                co.Stop();
            }
            if (c.isOn)
            {
                c.isOn = false;
                Call(c, "OnDisable");
            }
            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            Components.Remove(c);
        }

        private static void FlushDestroy()
        {
            inFrame = false;
            while (PendingDestroy.Count > 0)
            {
                var obj = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                Destroy(obj, true);
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(original, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            clone.name = original.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            Refresh(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            // Set without lifecycle calls while the copy is being built.
            go._activeSelf = original.activeSelf;
            go.layer = original.layer;
            go.tag = original.tag;
            map[original] = go;
            map[original.transform] = go.transform;
            CopyFields(original.transform, go.transform, map);
            foreach (var c in original.components)
            {
                if (!(c is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            go.isAsset = true;
            foreach (var child in original.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(go.transform, false);
            }
            go.isAsset = false;
            return go;
        }

        /// <summary>Copies what Unity would serialize: public or [SerializeField] fields, references into the
        /// original hierarchy pointing at the clone.</summary>
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly &&
                        Serializable(f.FieldType))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        /// <summary>
        /// Custom classes and structs outside UnityEngine are left out in this stub, even when
        /// marked [Serializable]; Unity serializes those too. Such fields in a clone made by
        /// Instantiate therefore keep only what the component's constructor gives them.
        /// </summary>
        private static bool Serializable(Type type)
        {
            if (type.IsArray)
            {
                return Serializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) ||
                (type.IsValueType && type.Namespace == "UnityEngine");
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (var i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(Remap(copy.GetValue(i), map), i);
                    }
                    return copy;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(Remap(item, map));
                    }
                    return newList;
                default:
                    return value;
            }
        }

        /// <summary>
        /// The routine starts in this stub even when its owner's GameObject is inactive. Unity
        /// refuses to start a coroutine on an inactive GameObject and logs an error instead.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            Coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in Coroutines.Where(co => co.owner == owner && (routine == null || co.routine == routine)).ToList())
            {
                co.Stop();
            }
        }

        internal static void Finished(Coroutine co) => Coroutines.Remove(co);

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToList())
            {
                if (co.Ready(endOfFrame))
                {
                    co.Step();
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Both follow the host clock in this stub. realtimeSinceStartup is not wall-clock time as
        /// in Unity, and timeSinceLevelLoad is reset only by Host.Reset, not by loading a scene.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            deltaTime = delta;
            time += delta;
            ++frameCount;
        }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    /// <summary>An operation a coroutine can wait on; subclasses say when they are done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// In this stub the base operation counts as done at once. In Unity, isDone turns true only
        /// when the real operation has finished.
        /// </summary>
        public virtual bool isDone => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private readonly List<Coroutine> _waiters = new List<Coroutine>();
        private object _wait;
        private float _resumeTime;
        private int _frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            Host.Finished(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done)
            {
                return false;
            }
            switch (_wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame && Time.frameCount >= _frame;
                case Coroutine _:
                    return false;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= _resumeTime;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                case CustomYieldInstruction cy:
                    return !endOfFrame && !cy.keepWaiting;
                default:
                    return !endOfFrame && Time.frameCount > _frame;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                _wait = top.Current;
                switch (_wait)
                {
                    case IEnumerator nested when !(nested is CustomYieldInstruction):
                        _stack.Push(nested);
                        continue;
                    case Coroutine child:
                        if (child.done)
                        {
                            continue;
                        }
                        child._waiters.Add(this);
                        return;
                    case WaitForSeconds ws:
                        _resumeTime = Time.time + ws.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        _frame = Host.inFrame && !Host.inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                        return;
                    default:
                        _frame = Time.frameCount;
                        return;
                }
            }
        }

        private void Finish()
        {
            Stop();
            foreach (var waiter in _waiters.ToList())
            {
                waiter.Step();
            }
        }
    }
}
