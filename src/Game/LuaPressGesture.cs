/*
 * Adds a TouchScript PressGesture and relays each Pressed event to the Lua callbacks in onPressed,
 * passing the gesture object.
 */
using System;
using XLua;
using TouchScript.Gestures;
using UnityEngine;
using Framework;

namespace Game
{
    public class LuaPressGesture : LuaGestureWrapper<LuaPressGesture, PressGesture>
    {
        public LuaActionList onPressed = new LuaActionList();

        protected override void OnEnable()
        {
            _gesture.Pressed += OnPressed;
        }
        protected override void OnDisable()
        {
            _gesture.Pressed -= OnPressed;
        }
        protected override void OnDispose()
        {
            onPressed.Dispose();
        }
       
        /// <summary>
        /// Invoke is skipped when no Lua callback is registered.
        /// </summary>
        private void OnPressed(object sender, EventArgs e)
        {
            if (onPressed.GetCount() > 0)
            {
                onPressed.Invoke(_gesture);
            }
        }
    }
}
