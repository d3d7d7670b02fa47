using Framework;
using TouchScript.Layers;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 层级工具类
    /// </summary>
    public static class LayerUtil
    {
        /// <summary>
        /// Sorting layer IDs are looked up once, when the class is first used.
        /// </summary>
        public static readonly int
            DefaultSortingLayer =
                SortingLayer.NameToID("Default"); // We can manually set it in Lua, but I think it should be safer in C# and cost same performance.

        public static readonly int UISortingLayer = SortingLayer.NameToID("UI");
        public const int Default = 0;
        public const int TransparentFX = 1;
        public const int IgnoreRaycast = 2;
        /// <summary>
        /// Values are Unity's built-in layer indices; index 3 is not defined here.
        /// </summary>
        public const int Water = 4;
        public const int UI = 5;
        /// <summary>
        /// Each mask is 1 &lt;&lt; layer: 1 &lt;&lt; 0 = 1 and 1 &lt;&lt; 5 = 32.
        /// </summary>
        public const int DefaultMask = 1;
        public const int UIMask = 32;

        public static void SetStandardLayerMask(StandardLayer layer, int mask)
        {
            layer.LayerMask = mask;
        }
    }
}
