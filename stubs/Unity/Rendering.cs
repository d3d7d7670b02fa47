// Stand-in for Unity's SpriteRenderer (stubs/Unity): keeps its flips; nothing is drawn.
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public bool flipX;
        public bool flipY;
    }
}
