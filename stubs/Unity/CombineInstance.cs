// Stand-in for Unity's CombineInstance (stubs/Unity): named by DragonBones' CombineMeshInfo; no meshes are combined.
namespace UnityEngine
{
    public struct CombineInstance
    {
    }
}
