/*
 * Shared base for Lua wrappers around TouchScript transform gestures. While enabled, it attaches
 * to the gesture's TransformStarted, Transformed and TransformCompleted events and relays each to
 * its own Lua callback list, passing the gesture object. Concrete subclasses only choose the
 * gesture type.
 */
using System;
using XLua;
using TouchScript.Gestures.TransformGestures.Base;
using UnityEngine;
using Framework;

namespace Game
{
    /// <summary>
    /// 变换手势包装器
    /// </summary>
    public class LuaTransformGestureBase<S, T> : LuaGestureWrapper<S, T> where S : MonoBehaviour 
                                                                         where T : TransformGestureBase
    {
        public LuaActionList onTransformStarted = new LuaActionList();
        /// <summary>
        /// Transformed fires on each update between start and completion, so these callbacks can
        /// run many times per gesture.
        /// </summary>
        public LuaActionList onTransformed = new LuaActionList();
        public LuaActionList onTransformCompleted = new LuaActionList();

        protected override void OnEnable()
        {
            _gesture.TransformStarted += OnTransformStarted;
            _gesture.Transformed += OnTransformed;
            _gesture.TransformCompleted += OnTransformCompleted;
        }
        protected override void OnDisable()
        {
            _gesture.TransformStarted -= OnTransformStarted;
            _gesture.Transformed -= OnTransformed;
            _gesture.TransformCompleted -= OnTransformCompleted;
        }
        /// <summary>
        /// Unity calls OnDisable before OnDestroy, so the handlers are already detached when these
        /// lists are disposed.
        /// </summary>
        protected override void OnDispose()
        {
            onTransformStarted.Dispose();
            onTransformed.Dispose();
            onTransformCompleted.Dispose();
        }

        private void OnTransformStarted(object sender, EventArgs e)
        {
            if (onTransformStarted.GetCount() > 0)
            {
                onTransformStarted.Invoke(_gesture);
            }
        }
        /// <summary>
        /// Invoke is skipped when no Lua callback is registered.
        /// </summary>
        private void OnTransformed(object sender, EventArgs e)
        {
            if (onTransformed.GetCount() > 0)
            {
                onTransformed.Invoke(_gesture);
            }
        }
        private void OnTransformCompleted(object sender, EventArgs e)
        {
            if (onTransformCompleted.GetCount() > 0)
            {
                onTransformCompleted.Invoke(_gesture);
            }
        }
    }
}
