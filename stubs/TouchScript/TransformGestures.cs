// Stand-in for TouchScript's transform gestures (stubs/TouchScript): moving pointers report how their object would move, turn and scale; the gestures move nothing themselves.
using System;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript.Gestures.TransformGestures.Base
{
    /// <summary>
    /// Starts once a pointer has moved ScreenTransformThreshold (cm) from where it landed, then reports each
    /// move; completes when the last pointer is lifted or cancelled. The deltas keep the last move's values until the next.
    /// </summary>
    public abstract class TransformGestureBase : Gesture
    {
        public float ScreenTransformThreshold = 0.1f;
        private bool _started;
        private Vector2 _move;
        private float _rotation, _scale = 1;

        public event EventHandler TransformStarted, Transformed, TransformCompleted;

        public Vector3 DeltaPosition { get; private set; }

        /// <summary>DeltaPosition in the space of the object's parent, ready to add to its localPosition.</summary>
        public Vector3 LocalDeltaPosition { get; private set; }

        /// <summary>Degrees, counter-clockwise.</summary>
        public float DeltaRotation { get; private set; }

        public float DeltaScale { get; private set; } = 1;

        /// <summary>Turning and scaling happen around this screen point; null: around the other pointers.</summary>
        private protected virtual Vector2? Pivot => null;

        /// <summary>A move on screen as a move of the object in its world.</summary>
        private protected virtual Vector3 ToWorld(Vector2 screenDelta) => screenDelta;

        private protected override void OnPointer(Pointer pointer, Phase phase)
        {
            if (phase == Phase.Updated)
            {
                Accumulate(pointer);
                if (_started || Vector2.Distance(pointer.Position, pointer.PressPosition) >= Cm(ScreenTransformThreshold))
                {
                    var starting = !_started;
                    _started = true;
                    DeltaPosition = ToWorld(_move);
                    var s = transform.parent == null ? Vector3.one : transform.parent.lossyScale;
                    LocalDeltaPosition = new Vector3(DeltaPosition.x / s.x, DeltaPosition.y / s.y, DeltaPosition.z / s.z);
                    DeltaRotation = _rotation;
                    DeltaScale = _scale;
                    _move = Vector2.zero;
                    _rotation = 0;
                    _scale = 1;
                    if (starting)
                    {
                        Raise(TransformStarted);
                    }
                    Raise(Transformed);
                }
            }
            else if (phase != Phase.Pressed && NumPointers == 0)
            {
                _move = Vector2.zero;
                _rotation = 0;
                _scale = 1;
                if (_started)
                {
                    _started = false;
                    Raise(TransformCompleted);
                }
            }
        }

        /// <summary>One pointer moved: the centre moves by its share; turning and scale come from its angle and distance to the pivot.</summary>
        private void Accumulate(Pointer pointer)
        {
            if (Pivot == null)
            {
                _move += (pointer.Position - pointer.PreviousPosition) / NumPointers;
            }
            if (Pivot == null && NumPointers < 2)
            {
                return;
            }
            var others = new System.Collections.Generic.List<Pointer>(ActivePointers);
            others.Remove(pointer);
            var pivot = Pivot ?? Centre(others);
            Vector2 from = pointer.PreviousPosition - pivot, to = pointer.Position - pivot;
            if (from.magnitude > 0 && to.magnitude > 0)
            {
                _scale *= to.magnitude / from.magnitude;
                var turn = (Math.Atan2(to.y, to.x) - Math.Atan2(from.y, from.x)) * 180 / Math.PI;
                _rotation += (float)(turn > 180 ? turn - 360 : turn < -180 ? turn + 360 : turn);
            }
        }

        /// <summary>Where the object is on screen: a UI object's position is in screen pixels; others go through the main camera.</summary>
        private protected Vector2 ScreenPoint()
        {
            var p = transform.position;
            var camera = Camera.main;
            if (transform is RectTransform || camera == null)
            {
                return p;
            }
            var c = camera.transform.position;
            var half = camera.orthographicSize;
            return new Vector2(((p.x - c.x) / (half * camera.aspect) + 1) / 2 * Screen.width,
                ((p.y - c.y) / half + 1) / 2 * Screen.height);
        }
    }
}

namespace TouchScript.Gestures.TransformGestures
{
    using Base;

    /// <summary>Moves in the object's world: screen pixels for a UI object, world units through the main camera otherwise.</summary>
    public class TransformGesture : TransformGestureBase
    {
        private protected override Vector3 ToWorld(Vector2 screenDelta)
        {
            var camera = Camera.main;
            return transform is RectTransform || camera == null
                ? screenDelta
                : (Vector3)(screenDelta * (2 * camera.orthographicSize / Screen.height));
        }
    }

    /// <summary>Moves in screen pixels.</summary>
    public class ScreenTransformGesture : TransformGestureBase
    {
    }

    /// <summary>Pinned at the object's own position: no move, only turning and scaling around it.</summary>
    public class PinnedTransformGesture : TransformGestureBase
    {
        private protected override Vector2? Pivot => ScreenPoint();
    }
}
