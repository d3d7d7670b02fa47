/*
 * Converts a screen x and y into a world point through the given camera, filling a point taken
 * from Global.Vector2.
 */
using Framework;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 摄像机工具类
    /// </summary>
    public static class CameraUtil
    {
        public static Vector3 ScreenToWorldPoint(float x, float y, Camera camera)
        {
            var screenPoint = Global.Vector2;
            screenPoint.x = x;
            screenPoint.y = y;
            return camera.ScreenToWorldPoint(screenPoint);
        }
    }
}
