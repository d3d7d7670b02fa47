namespace DragonBones
{
    /// <summary>
    /// 骨架显示代理接口。
    /// </summary>
    public interface IArmatureProxy : IEventDispatcher<EventObject>
    {
        /// <summary>
        /// 初始化。
        /// @param armature 骨架。
        /// </summary>
        /// <internal/>
        void DBInit(Armature armature);
        /// <summary>
        /// 清除。
        /// </summary>
        /// <internal/>
        void DBClear();
        /// <summary>
        /// 更新。
        /// </summary>
        /// <internal/>
        void DBUpdate();
        /// <summary>
        /// 释放资源。
        /// @param disposeProxy 是否释放代理。
        /// </summary>
        /// <internal/>
        void Dispose(bool disposeProxy);
        /// <summary>
        /// 骨架。
        /// </summary>
        /// <internal/>
        Armature armature { get; }
        /// <summary>
        /// 动画。
        /// </summary>
        /// <internal/>
        Animation animation { get; }
    }
}
