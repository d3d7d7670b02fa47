// Stand-in for TouchScript's gestures (stubs/TouchScript): components that recognise press, release, tap, long press, flick and raw pointers from the pointers landing on their object or its children.
using System;
using System.Collections.Generic;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript
{
    internal enum Phase
    {
        Pressed,
        Updated,
        Released,
        Cancelled
    }
}

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        private readonly List<Pointer> _pointers = new List<Pointer>();

        public IList<Pointer> ActivePointers => _pointers;

        public int NumPointers => _pointers.Count;

        /// <summary>Centre of the active pointers; after the last release, where it was lifted.</summary>
        public Vector2 ScreenPosition { get; private set; }

        internal void Hear(Pointer pointer, Phase phase)
        {
            if (phase == Phase.Pressed)
            {
                _pointers.Add(pointer);
            }
            else if (!_pointers.Contains(pointer))
            {
                return;
            }
            ScreenPosition = Centre(_pointers);
            if (phase >= Phase.Released)
            {
                _pointers.Remove(pointer);
            }
            OnPointer(pointer, phase);
        }

        /// <summary>A disabled gesture lets go of its pointers; it hears only pointers pressed after it is on again.</summary>
        private void OnDisable() => _pointers.Clear();

        private protected abstract void OnPointer(Pointer pointer, Phase phase);

        internal static Vector2 Centre(IList<Pointer> pointers)
        {
            var sum = Vector2.zero;
            foreach (var p in pointers)
            {
                sum += p.Position;
            }
            return pointers.Count == 0 ? sum : sum / pointers.Count;
        }

        protected static float Cm(float centimetres) => centimetres * TouchManager.DotsPerCentimeter;

        protected void Raise(EventHandler handler) => handler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Pressed when the first pointer lands.</summary>
    public class PressGesture : Gesture
    {
        public event EventHandler Pressed;

        private protected override void OnPointer(Pointer pointer, Phase phase)
        {
            if (phase == Phase.Pressed && NumPointers == 1)
            {
                Raise(Pressed);
            }
        }
    }

    /// <summary>Released when the last pointer is lifted (not when it is cancelled).</summary>
    public class ReleaseGesture : Gesture
    {
        public event EventHandler Released;

        private protected override void OnPointer(Pointer pointer, Phase phase)
        {
            if (phase == Phase.Released && NumPointers == 0)
            {
                Raise(Released);
            }
        }
    }

    /// <summary>Tapped when all pointers are lifted and none moved farther than DistanceLimit (cm) from where it landed.</summary>
    public class TapGesture : Gesture
    {
        public float DistanceLimit = float.PositiveInfinity;
        private bool _failed;

        public event EventHandler Tapped;

        private protected override void OnPointer(Pointer pointer, Phase phase)
        {
            if (phase == Phase.Pressed && NumPointers == 1)
            {
                _failed = false;
            }
            _failed |= phase == Phase.Cancelled || Vector2.Distance(pointer.Position, pointer.PressPosition) > Cm(DistanceLimit);
            if (phase == Phase.Released && NumPointers == 0 && !_failed)
            {
                Raise(Tapped);
            }
        }
    }

    /// <summary>LongPressed once pointers are held TimeToPress seconds (host clock) without moving beyond DistanceLimit (cm).</summary>
    public class LongPressGesture : Gesture
    {
        public float TimeToPress = 1f;
        public float DistanceLimit = 0.5f;
        private float _pressTime;
        private bool _done;

        public event EventHandler LongPressed;

        private protected override void OnPointer(Pointer pointer, Phase phase)
        {
            if (phase == Phase.Pressed && NumPointers == 1)
            {
                _pressTime = Time.time;
                _done = false;
            }
            _done |= Vector2.Distance(pointer.Position, pointer.PressPosition) > Cm(DistanceLimit);
        }

        private void Update()
        {
            if (NumPointers > 0 && !_done && Time.time - _pressTime >= TimeToPress)
            {
                _done = true;
                Raise(LongPressed);
            }
        }
    }

    /// <summary>Flicked when the pointers are lifted after moving at least MinDistance (cm) within the last FlickTime seconds.</summary>
    public class FlickGesture : Gesture
    {
        public float FlickTime = 0.1f;
        public float MinDistance = 1f;
        private readonly List<KeyValuePair<float, Vector2>> _track = new List<KeyValuePair<float, Vector2>>();

        public Vector2 ScreenFlickVector { get; private set; }

        public event EventHandler Flicked;

        private protected override void OnPointer(Pointer pointer, Phase phase)
        {
            if (phase == Phase.Pressed && NumPointers == 1)
            {
                _track.Clear();
            }
            _track.Add(new KeyValuePair<float, Vector2>(Time.time, ScreenPosition));
            if (phase == Phase.Released && NumPointers == 0)
            {
                // Where the pointers were when the window opened: the last sample at or before it, else the first.
                var from = _track[0].Value;
                foreach (var sample in _track)
                {
                    if (sample.Key <= Time.time - FlickTime)
                    {
                        from = sample.Value;
                    }
                }
                ScreenFlickVector = ScreenPosition - from;
                if (ScreenFlickVector.magnitude >= Cm(MinDistance))
                {
                    Raise(Flicked);
                }
            }
        }
    }

    /// <summary>Passes on every pointer it hears.</summary>
    public class MetaGesture : Gesture
    {
        public event EventHandler PointerPressed, PointerUpdated, PointerReleased, PointerCancelled;

        private protected override void OnPointer(Pointer pointer, Phase phase) =>
            Raise(phase == Phase.Pressed ? PointerPressed :
                phase == Phase.Updated ? PointerUpdated :
                phase == Phase.Released ? PointerReleased : PointerCancelled);
    }
}
