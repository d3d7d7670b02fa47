namespace DragonBones
{
    /// <summary>
    /// Listener signature: the event type string plus the event payload, matching DispatchDBEvent's
    /// arguments.
    /// </summary>
    public delegate void ListenerDelegate<T>(string type, T eventObject); // eventListener
    /// <summary>
    /// 事件接口。
    /// </summary>
    public interface IEventDispatcher<T>
    {
        /// <summary>
        /// 是否包含指定类型的事件。
        /// </summary>
        bool HasDBEventListener(string type);

        /// <summary>
        /// 分发事件。
        /// </summary>
        void DispatchDBEvent(string type, T eventObject);

        /// <summary>
        /// 添加事件。
        /// </summary>
        void AddDBEventListener(string type, ListenerDelegate<T> listener);

        /// <summary>
        /// 移除事件。
        /// </summary>
        void RemoveDBEventListener(string type, ListenerDelegate<T> listener);
    }
}
