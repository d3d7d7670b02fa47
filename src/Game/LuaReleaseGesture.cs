/*
 * Adds a TouchScript ReleaseGesture and relays each Released event to the Lua callbacks in
 * onReleased, passing the gesture object.
 */
using System;
using XLua;
using TouchScript.Gestures;
using UnityEngine;
using Framework;

namespace Game
{
    public class LuaReleaseGesture : LuaGestureWrapper<LuaReleaseGesture, ReleaseGesture>
    {
        public LuaActionList onReleased = new LuaActionList();

        protected override void OnEnable()
        {
            _gesture.Released += OnReleased;
        }
        protected override void OnDisable()
        {
            _gesture.Released -= OnReleased;
        }
        protected override void OnDispose()
        {
            onReleased.Dispose();
        }
       
        /// <summary>
        /// Invoke is skipped when no Lua callback is registered.
        /// </summary>
        private void OnReleased(object sender, EventArgs e)
        {
            if (onReleased.GetCount() > 0)
            {
                onReleased.Invoke(_gesture);
            }
        }
    }
}
