/*
 * Bundles one data set, armature and skin with two names as a unit.
 */
namespace DragonBones
{
    public class BuildArmaturePackage
    {
        public DragonBonesData data;
        public ArmatureData armature;
        public SkinData skin;

        public string dataName = "";
        public string textureAtlasName = "";
    }
}
