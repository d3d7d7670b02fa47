/*
 * Adds a TouchScript LongPressGesture and relays each LongPressed event to the Lua callbacks in
 * onLongPressed, passing the gesture object.
 */
using System;
using XLua;
using TouchScript.Gestures;
using UnityEngine;
using Framework;

namespace Game
{
    public class LuaLongPressGesture : LuaGestureWrapper<LuaLongPressGesture, LongPressGesture>
    {
        public LuaActionList onLongPressed = new LuaActionList();

        protected override void OnEnable()
        {
            _gesture.LongPressed += OnLongPressed;
        }
        protected override void OnDisable()
        {
            _gesture.LongPressed -= OnLongPressed;
        }
        protected override void OnDispose()
        {
            onLongPressed.Dispose();
        }    

        /// <summary>
        /// TouchScript raises this once a press has been held long enough. Invoke is skipped when
        /// no Lua callback is registered.
        /// </summary>
        private void OnLongPressed(System.Object sender, EventArgs e)
        {
            if (onLongPressed.GetCount() > 0)
            {
                onLongPressed.Invoke(_gesture);
            }
        }
    }
}
