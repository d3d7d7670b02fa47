/*
 * Relays TouchScript's global pointer press, release and update events to three Lua callback
 * lists. The sender and the PointerEventArgs are passed on unchanged.
 */
using Framework;
using TouchScript;
using XLua;

namespace Game
{
    /// <summary>
    /// 触控管理包装器 将TouchScript的触控事件转发给Lua回调
    /// </summary>
    public class LuaTouchManager : Singleton<LuaTouchManager>
    {
        public LuaActionList pointersPressed = new LuaActionList();
        public LuaActionList pointersReleased = new LuaActionList();
        public LuaActionList pointersUpdated = new LuaActionList();

        /// <summary>
        /// Subscription happens when the singleton is constructed, so TouchManager.Instance must be
        /// available at that point. Events raised before then are not forwarded.
        /// </summary>
        public LuaTouchManager()
        {
            TouchManager.Instance.PointersPressed += OnPointersPressed;
            TouchManager.Instance.PointersReleased += OnPointersReleased;
            TouchManager.Instance.PointersUpdated += OnPointersUpdated;
        }

        private void OnPointersPressed(object eventObject, PointerEventArgs pointerEventArgs)
        {
            // Unlike the gesture wrappers, this calls Invoke without first checking the count.
            pointersPressed.Invoke(eventObject, pointerEventArgs);
        } 
        private void OnPointersReleased(object eventObject, PointerEventArgs pointerEventArgs)
        {
            pointersReleased.Invoke(eventObject, pointerEventArgs);
        } 
        private void OnPointersUpdated(object eventObject, PointerEventArgs pointerEventArgs)
        {
            pointersUpdated.Invoke(eventObject, pointerEventArgs);
        }      
    }
}
