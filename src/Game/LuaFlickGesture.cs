/*
 * Exposes a TouchScript flick gesture to Lua. The base wrapper adds the FlickGesture component,
 * and each Flicked event is relayed to the Lua callbacks in onFlicked.
 */
using System;
using XLua;
using TouchScript.Gestures;
using UnityEngine;
using Framework;

namespace Game
{
    public class LuaFlickGesture : LuaGestureWrapper<LuaFlickGesture, FlickGesture>
    {
        /// <summary>
        /// Lua registers flick callbacks here. Each callback receives the FlickGesture object
        /// itself.
        /// </summary>
        public LuaActionList onFlicked = new LuaActionList();

        protected override void OnEnable()
        {
            _gesture.Flicked += OnFlicked;
        }
        protected override void OnDisable()
        {
            _gesture.Flicked -= OnFlicked;
        }
        protected override void OnDispose()
        {
            onFlicked.Dispose();
        }

        private void OnFlicked(System.Object sender, EventArgs e)
        {
            if (onFlicked.GetCount() > 0)
            {
                onFlicked.Invoke(_gesture);
            }
        }
    }
}
