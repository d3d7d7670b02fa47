// Stand-in for the DragonBones runtime's data parsers (stubs/DragonBones): deserialized JSON, or the binary format's JSON part, to DragonBonesData.
using System;
using System.Collections.Generic;
using System.Text;

namespace DragonBones
{
    public class ObjectDataParser
    {
        /// <summary>Frame rate of data that names none.</summary>
        public const uint DefaultFrameRate = 24;

        public virtual DragonBonesData ParseDragonBonesData(object rawData, float scale = 1f)
        {
            var raw = rawData as Dictionary<string, object>;
            if (raw == null)
            {
                throw new ArgumentException("DragonBones data is not a JSON object.");
            }
            var data = new DragonBonesData
            {
                name = Get(raw, "name", ""),
                version = Get(raw, "version", ""),
                frameRate = Get(raw, "frameRate", DefaultFrameRate)
            };
            if (raw.TryGetValue("armature", out var list) && list is List<object> armatures)
            {
                foreach (Dictionary<string, object> rawArmature in armatures)
                {
                    ArmatureType type;
                    var armature = new ArmatureData
                    {
                        name = Get(rawArmature, "name", ""),
                        type = Enum.TryParse(Get(rawArmature, "type", ""), true, out type) ? type : ArmatureType.Armature,
                        frameRate = Get(rawArmature, "frameRate", data.frameRate),
                        parent = data
                    };
                    data.armatureNames.Add(armature.name);
                    data.armatures[armature.name] = armature;
                }
            }
            return data;
        }

        private static T Get<T>(Dictionary<string, object> raw, string key, T defaultValue) =>
            raw.TryGetValue(key, out var value) && value != null ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
    }

    /// <summary>
    /// The binary format: "DBDT", a 4-byte version, the JSON part's length (4 bytes, little-endian),
    /// the JSON text, then the binary arrays, which this stand-in does not read.
    /// </summary>
    public class BinaryDataParser : ObjectDataParser
    {
        private const int HeaderSize = 12;

        public override DragonBonesData ParseDragonBonesData(object rawData, float scale = 1f)
        {
            var bytes = (byte[])rawData;
            if (bytes.Length < HeaderSize || Encoding.ASCII.GetString(bytes, 0, 4) != "DBDT")
            {
                throw new ArgumentException("Not DragonBones binary data: the header is not DBDT.");
            }
            var length = bytes[8] | bytes[9] << 8 | bytes[10] << 16 | bytes[11] << 24;
            if (length < 0 || length > bytes.Length - HeaderSize)
            {
                throw new ArgumentException("DragonBones binary data is shorter than its JSON part.");
            }
            var json = Encoding.UTF8.GetString(bytes, HeaderSize, length);
            return base.ParseDragonBonesData(MiniJSON.Json.Deserialize(json), scale);
        }
    }
}
