// Stand-in for TouchScript's touch manager, pointers, layers and input source (stubs/TouchScript): pointers driven by TouchInput reach the gestures on their target.
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Layers;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript
{
    public class PointerEventArgs : EventArgs
    {
        public IList<Pointer> Pointers { get; }

        public PointerEventArgs(IList<Pointer> pointers)
        {
            Pointers = pointers;
        }
    }

    /// <summary>The touch service: it tells its subscribers of every pointer and hands pointers to the gestures they land on.</summary>
    public class TouchManager : MonoBehaviour
    {
        /// <summary>Screen dots per centimetre; gesture distances are in centimetres. A setting of the host (160 dpi).</summary>
        public static float DotsPerCentimeter = 160 / 2.54f;

        private static TouchManager _instance;
        private static readonly Dictionary<int, Pointer> Active = new Dictionary<int, Pointer>();
        private static int _nextId;

        /// <summary>The scene's touch manager; one is made when the scene has none.</summary>
        public static TouchManager Instance =>
            _instance != null ? _instance : _instance = new GameObject("TouchManager").AddComponent<TouchManager>();

        public event EventHandler<PointerEventArgs> PointersPressed, PointersReleased, PointersUpdated, PointersCancelled;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        internal static Pointer Press(GameObject target, Vector2 position)
        {
            var pointer = new Pointer(++_nextId, position, StandardLayer.Hits(target) ? target : null);
            for (var t = pointer.Target == null ? null : pointer.Target.transform; t != null; t = t.parent)
            {
                foreach (var gesture in t.GetComponents<Gesture>())
                {
                    if (gesture.isActiveAndEnabled)
                    {
                        pointer.gestures.Add(gesture);
                    }
                }
            }
            Active[pointer.Id] = pointer;
            Dispatch(pointer, Phase.Pressed);
            return pointer;
        }

        internal static void Move(int id, Vector2 position)
        {
            var pointer = Active[id];
            pointer.PreviousPosition = pointer.Position;
            pointer.Position = position;
            Dispatch(pointer, Phase.Updated);
        }

        internal static void End(int id, bool cancel)
        {
            var pointer = Active[id];
            Active.Remove(id);
            Dispatch(pointer, cancel ? Phase.Cancelled : Phase.Released);
        }

        private static void Dispatch(Pointer pointer, Phase phase)
        {
            var manager = Instance;
            var handler = phase == Phase.Pressed ? manager.PointersPressed : phase == Phase.Updated ? manager.PointersUpdated :
                phase == Phase.Released ? manager.PointersReleased : manager.PointersCancelled;
            handler?.Invoke(manager, new PointerEventArgs(new[] { pointer }));
            foreach (var gesture in pointer.gestures.ToArray())
            {
                if (gesture != null && gesture.isActiveAndEnabled)
                {
                    gesture.Hear(pointer, phase);
                }
            }
        }
    }
}

namespace TouchScript.Pointers
{
    public class Pointer
    {
        public int Id { get; }
        public Vector2 Position { get; internal set; }
        public Vector2 PreviousPosition { get; internal set; }
        public Vector2 PressPosition { get; }

        /// <summary>The object the pointer landed on; null when no layer lets it hit.</summary>
        public GameObject Target { get; }

        /// <summary>Gestures on the target and its parents, captured at the press.</summary>
        internal readonly List<Gesture> gestures = new List<Gesture>();

        internal Pointer(int id, Vector2 position, GameObject target)
        {
            Id = id;
            Position = PreviousPosition = PressPosition = position;
            Target = target;
        }
    }
}

namespace TouchScript.InputSources
{
    /// <summary>The touch screen's stand-in: the host or a test puts fingers down, moves and lifts them.</summary>
    public static class TouchInput
    {
        /// <summary>A finger down at a screen position on a target object; returns the pointer's id.</summary>
        public static int Down(GameObject target, Vector2 position) => TouchManager.Press(target, position).Id;

        public static void Move(int id, Vector2 position) => TouchManager.Move(id, position);

        public static void Up(int id) => TouchManager.End(id, false);

        /// <summary>The system took the finger away (e.g. an incoming call).</summary>
        public static void Cancel(int id) => TouchManager.End(id, true);
    }
}

namespace TouchScript.Layers
{
    /// <summary>A layer decides what pointers can hit: objects whose Unity layer is in its mask.</summary>
    public class StandardLayer : MonoBehaviour
    {
        private static readonly List<StandardLayer> Enabled = new List<StandardLayer>();

        public int LayerMask = -1;

        private void OnEnable() => Enabled.Add(this);

        private void OnDisable() => Enabled.Remove(this);

        /// <summary>An active target is hit when no layer is enabled or some layer's mask holds its layer.</summary>
        internal static bool Hits(GameObject target) =>
            target != null && target.activeInHierarchy &&
            (Enabled.Count == 0 || Enabled.Exists(l => (l.LayerMask & (1 << target.layer)) != 0));
    }
}

namespace TouchScript.Layers.UI
{
    /// <summary>Feeds TouchScript's pointers to the EventSystem; src/ has no UI pointer handlers, so it carries none.</summary>
    public class TouchScriptInputModule : UnityEngine.EventSystems.BaseInputModule
    {
    }
}
