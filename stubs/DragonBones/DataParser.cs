// Stand-in for the DragonBones runtime's data parsers (stubs/DragonBones): checks deserialized JSON, or the binary format's JSON part, and gives a DragonBonesData whose name the caller sets.
using System;
using System.Collections.Generic;
using System.Text;

namespace DragonBones
{
    public class ObjectDataParser
    {
        public virtual DragonBonesData ParseDragonBonesData(object rawData, float scale = 1f)
        {
            if (!(rawData is Dictionary<string, object>))
            {
                throw new ArgumentException("DragonBones data is not a JSON object.");
            }
            return new DragonBonesData();
        }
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
