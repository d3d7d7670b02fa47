// Stand-in for the DragonBones runtime's data and display types (stubs/DragonBones): the parsed data, its armatures, and empty types that src/DragonBones names.
using System.Collections.Generic;

namespace DragonBones
{
    public class DragonBonesData
    {
        public string name;
        public string version;
        public uint frameRate;
        public readonly List<string> armatureNames = new List<string>();
        public readonly Dictionary<string, ArmatureData> armatures = new Dictionary<string, ArmatureData>();
    }

    public class ArmatureData
    {
        public string name;
        public ArmatureType type;
        public uint frameRate;
        public DragonBonesData parent;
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
