/*
 * Generic base that pairs a Lua-facing component S with a TouchScript gesture T, which is added in
 * Awake. Subclasses subscribe in OnEnable, unsubscribe in OnDisable and release their Lua callback
 * lists in OnDispose.
 */
using System;
using XLua;
using TouchScript.Gestures;
using UnityEngine;
using Framework;

namespace Game
{
    /// <summary>
    /// 手势包装器
    /// </summary>
	public class LuaGestureWrapper<S,T> : MonoBehaviourGetter<S> where S : MonoBehaviour 
                                                                 where T : Gesture
	{
		protected T _gesture;

        protected virtual void Awake()
        {
            // Awake runs before OnEnable, so _gesture already exists when subclasses subscribe to
            // it.
            _gesture = gameObject.AddComponent<T>();
        }
        protected void OnDestroy()
        {
            OnDispose();
            UnityEngine.Object.Destroy(_gesture);
        }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDispose() { }
    }
}
