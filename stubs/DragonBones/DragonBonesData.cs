// Stand-in for the DragonBones runtime's data and display types (stubs/DragonBones): the parsed data and empty types that src/DragonBones names.
namespace DragonBones
{
    public class DragonBonesData
    {
        public string name;
    }

    public class ArmatureData
    {
    }

    public class Armature
    {
        public bool flipX;
        public bool flipY;
    }

    public class SkinData
    {
    }

    public class EventObject
    {
    }

    public class Animation
    {
    }

    public class WorldClock
    {
    }

    public class UnitySlot
    {
    }
}
