// Stand-in for the Unity engine's object model (stubs/Unity): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform and ScriptableObject, with Unity's lifecycle driven by Host, and the
// attributes RequireComponent, SerializeField, HideInInspector and Range. No renderer, no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        private static int _nextId;
        private int _id = ++_nextId;
        private string _name = "";
        internal bool destroyed;
        internal bool dontDestroyOnLoad;

        public virtual string name { get => _name; set => _name = value; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => _id;

        public override string ToString() => $"{name} ({GetType().Name})";

        /// <summary>
        /// The delay t is ignored in this stub, unlike Unity, which destroys the object after t
        /// seconds. Here the object goes at the end of the current Host.Frame, or at once when
        /// called outside a frame.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => Host.Destroy(obj, false);

        public static void DestroyImmediate(Object obj) => Host.Destroy(obj, true);

        public static void DontDestroyOnLoad(Object target) => target.dontDestroyOnLoad = true;

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        /// <summary>
        /// worldPositionStays is ignored in this stub. The clone is always parented keeping its
        /// local values, as Unity does only when the flag is false; when it is true, Unity keeps
        /// the original's world position instead.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent);

        public static Object Instantiate(Object original) => Instantiate(original, null);

        public static Object Instantiate(Object original, Transform parent)
        {
            if (original is GameObject go)
            {
                return Host.Clone(go, parent);
            }
            if (original is Component c)
            {
                var clone = Host.Clone(c.gameObject, parent);
                var index = c.gameObject.components.IndexOf(c);
                return clone.components[index];
            }
            var copy = (Object)original.MemberwiseCloneObject();
            return copy;
        }

        internal object MemberwiseCloneObject()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++_nextId;
            copy.name = name + "(Clone)";
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs in this stub; Unity also calls Awake and OnEnable on a newly
        /// created ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool _activeSelf = true;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var rect = components.Contains(typeof(RectTransform));
            Attach(rect ? new RectTransform() : new Transform());
            Host.Register(this);
            foreach (var type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>True when this object lives in the scene, not in an asset such as a prefab.</summary>
        internal bool inScene => !destroyed && !transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Host.Refresh(this);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            if (component is Transform t)
            {
                var old = transform;
                transform = t;
                if (old != null)
                {
                    components[0] = t;
                    t.CopyFrom(old);
                }
                else
                {
                    components.Add(t);
                }
            }
            else
            {
                components.Add(component);
                Host.Components.Add(component);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            if (type == typeof(Transform) || (type == typeof(RectTransform) && transform is RectTransform))
            {
                return transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Host.Refresh(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) =>
            components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        /// <summary>
        /// Only an exact name match is found in this stub; Unity also accepts a name containing '/'
        /// and walks the hierarchy like a path.
        /// </summary>
        public static GameObject Find(string name) =>
            Host.Objects.FirstOrDefault(g => g.name == name && g.inScene && g.activeInHierarchy);
    }

    public partial class Component : Object
    {
        /// <summary>Lifecycle state kept by Host.</summary>
        internal bool awoken, started, isOn;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Whether this component is switched on by its own flag.</summary>
        internal virtual bool selfEnabled => true;
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Host.Refresh(this);
                }
            }
        }

        internal override bool selfEnabled => _enabled;

        public bool isActiveAndEnabled => isOn;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, routine);

        public void StopAllCoroutines() => Host.StopCoroutines(this, null);
    }

    public partial class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localEulerAngles = other.localEulerAngles;
            _parent = other._parent;
            if (_parent != null)
            {
                _parent.children[_parent.children.IndexOf(other)] = this;
            }
            children.AddRange(other.children);
            foreach (var child in children)
            {
                child._parent = this;
            }
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        /// <summary>
        /// Rotation plays no part in this stub. localEulerAngles is not applied here, in position,
        /// in InverseTransformPoint or in SetParent, so points move by offset and scale only; Unity
        /// also rotates them.
        /// </summary>
        public Vector3 TransformPoint(Vector3 local) => position + Vector3.Scale(lossyScale, local);

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            var s = lossyScale;
            var d = world - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            var worldScale = lossyScale;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y,
                    ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
            Host.Refresh(gameObject);
        }

        /// <summary>
        /// Only direct children whose name matches exactly are found in this stub; Unity's
        /// Transform.Find also takes a path such as "a/b" to reach deeper children.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
    }

    public partial class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
