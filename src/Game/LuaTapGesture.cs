/*
 * Adds a TouchScript TapGesture and relays each Tapped event to the Lua callbacks in onTapped,
 * passing the gesture object.
 */
using System;
using XLua;
using TouchScript.Gestures;
using UnityEngine;
using Framework;

namespace Game
{
    public class LuaTapGesture : LuaGestureWrapper<LuaTapGesture, TapGesture>
    {
        public LuaActionList onTapped = new LuaActionList();

        protected override void Awake()
        {
            // base.Awake creates _gesture, so it must run before DistanceLimit is assigned.
            base.Awake();
            _gesture.DistanceLimit = 1;
        }
        protected override void OnEnable()
        {
            _gesture.Tapped += OnTapped;
        }
        protected override void OnDisable()
        {
            _gesture.Tapped -= OnTapped;
        }
        protected override void OnDispose()
        {
            onTapped.Dispose();
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // Invoke is skipped when no Lua callback is registered.
            if (onTapped.GetCount() > 0)
            {
                onTapped.Invoke(_gesture);
            }
        }
    }
}
