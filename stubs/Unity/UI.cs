// Stand-in for Unity UI (stubs/Unity): Graphic and its mesh rebuild, VertexHelper, UIVertex, ScrollRect,
// GridLayoutGroup, UnityEvent. Meshes are kept for reading back; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        private readonly List<Action<T0>> _listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> call) => _listeners.Add(call);

        public void RemoveListener(Action<T0> call) => _listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    /// <summary>Vertices and triangles a Graphic builds in OnPopulateMesh.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount => _vertices.Count;

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        /// <summary>Four corners in order round the quad; two triangles 0-1-2 and 2-3-0.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            var start = _vertices.Count;
            _vertices.AddRange(verts);
            _indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = _vertices[i];
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        private bool _dirty;

        public RectTransform rectTransform => (RectTransform)transform;

        public virtual Color color
        {
            get => _color;
            set
            {
                _color = value;
                SetVerticesDirty();
            }
        }

        /// <summary>The mesh of the last rebuild (stand-in only; Unity hands it to the canvas renderer).</summary>
        public VertexHelper mesh { get; } = new VertexHelper();

        /// <summary>A rebuild pending when the object went inactive was stopped with its coroutines: ask again.</summary>
        protected virtual void OnEnable()
        {
            _dirty = false;
            SetVerticesDirty();
        }

        /// <summary>The mesh is rebuilt at the end of the frame while the graphic is on.</summary>
        public virtual void SetVerticesDirty()
        {
            if (!_dirty && isActiveAndEnabled)
            {
                _dirty = true;
                StartCoroutine(RebuildAtEndOfFrame());
            }
        }

        private IEnumerator RebuildAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            _dirty = false;
            OnPopulateMesh(mesh);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 _position;

        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        public float horizontalNormalizedPosition
        {
            get => _position.x;
            set => SetNormalizedPosition(new Vector2(value, _position.y));
        }

        public float verticalNormalizedPosition
        {
            get => _position.y;
            set => SetNormalizedPosition(new Vector2(_position.x, value));
        }

        private void SetNormalizedPosition(Vector2 value)
        {
            if (value.x != _position.x || value.y != _position.y)
            {
                _position = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }
    }
}
