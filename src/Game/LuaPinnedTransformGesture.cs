/*
 * Binds the shared transform-gesture relay to TouchScript's PinnedTransformGesture.
 */
using XLua;
using TouchScript.Gestures.TransformGestures;

namespace Game
{
    public class LuaPinnedTransformGesture : LuaTransformGestureBase<LuaPinnedTransformGesture, PinnedTransformGesture>
    {
    }
}
