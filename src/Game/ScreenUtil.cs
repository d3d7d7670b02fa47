using Framework;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 屏幕工具类
    /// </summary>
    public static class ScreenUtil
    {
        /// <summary>
        /// 获取宽度
        /// </summary>
        public static int GetWidth()
        {
            // Read fresh on each call, so the values follow resolution or orientation changes.
            return Screen.width;
        }

        /// <summary>
        /// 获取高度
        /// </summary>
        public static int GetHeight()
        {
            return Screen.height;
        }
    }
}
