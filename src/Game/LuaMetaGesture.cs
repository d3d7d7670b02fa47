/*
 * Relays a TouchScript MetaGesture's per-pointer press, update, release and cancel events to four
 * Lua callback lists, and each list receives the gesture object. Handlers are attached only while
 * the component is enabled, and all four lists are disposed when it is destroyed.
 */
using System;
using XLua;
using TouchScript.Gestures;
using UnityEngine;
using Framework;

namespace Game
{
    public class LuaMetaGesture : LuaGestureWrapper<LuaMetaGesture, MetaGesture>
    {
        public LuaActionList onPointerPressed = new LuaActionList();
        public LuaActionList onPointerCancelled = new LuaActionList();
        public LuaActionList onPointerReleased = new LuaActionList();
        /// <summary>
        /// This fires as pointers move, so these callbacks can run many times between a press and
        /// its release.
        /// </summary>
        public LuaActionList onPointerUpdated = new LuaActionList();

        protected override void OnEnable()
        {
            _gesture.PointerPressed += OnPointerPressed;
            _gesture.PointerCancelled += OnPointerCancelled;
            _gesture.PointerReleased += OnPointerReleased;
            _gesture.PointerUpdated += OnPointerUpdated;
        }
        /// <summary>
        /// Each subscription made in OnEnable is undone here, so re-enabling the component does not
        /// attach the handlers twice.
        /// </summary>
        protected override void OnDisable()
        {
            _gesture.PointerPressed -= OnPointerPressed;
            _gesture.PointerCancelled -= OnPointerCancelled;
            _gesture.PointerReleased -= OnPointerReleased;
            _gesture.PointerUpdated -= OnPointerUpdated;
        }
        protected override void OnDispose()
        {
            onPointerPressed.Dispose();
            onPointerCancelled.Dispose();
            onPointerReleased.Dispose();
            onPointerUpdated.Dispose();
        }

        private void OnPointerPressed(System.Object sender, EventArgs e)
        {
            // Each handler skips Invoke when its list has no callbacks.
            if (onPointerPressed.GetCount() > 0)
            {
                onPointerPressed.Invoke(_gesture);
            }
        }
        private void OnPointerUpdated(System.Object sender, EventArgs e)
        {
            if (onPointerUpdated.GetCount() > 0)
            {
                onPointerUpdated.Invoke(_gesture);
            }
        }
        private void OnPointerReleased(object sender, EventArgs e)
        {
            if (onPointerReleased.GetCount() > 0)
            {
                onPointerReleased.Invoke(_gesture);
            }
        }
        /// <summary>
        /// Cancelled pointers go only to onPointerCancelled, so release callbacks never see them.
        /// </summary>
        private void OnPointerCancelled(object sender, EventArgs e)
        {
            if (onPointerCancelled.GetCount() > 0)
            {
                onPointerCancelled.Invoke(_gesture);
            }
        }
    }
}
