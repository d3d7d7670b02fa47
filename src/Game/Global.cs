using UnityEngine;

namespace Game
{
    /// <summary>
    /// 全局共享值 Shared values that helpers copy as scratch vectors, so no new vector is made per call.
    /// </summary>
    public static class Global
    {
        public static Vector2 Vector2 = Vector2.one;
        public static Vector3 Vector3 = Vector3.zero;
    }
}
