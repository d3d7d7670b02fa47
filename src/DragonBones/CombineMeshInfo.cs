using System.Collections.Generic;

namespace DragonBones
{
    /// <summary>
    /// 用于Mesh合并
    /// </summary>
    public struct CombineMeshInfo
    {
        /// <summary>
        /// 代理插槽, Mesh信息来自该节点
        /// </summary>
        public UnitySlot proxySlot;
        /// <summary>
        /// 组合列表
        /// </summary>
        public List<UnityEngine.CombineInstance> combines;
        /// <summary>
        /// 所在插槽信息
        /// </summary>
        public List<UnitySlot> slots;
    }
}
