/*
 * Holds the version strings and the per-file MD5 map, and converts them to and from a JSON object
 * with NiceJson.
 */
using System;
using System.Collections.Generic;
using NiceJson;


namespace Game
{
    /// <summary>
    /// 版本号
    /// </summary>
    public class Version
    {
        /// <summary>
        /// 主版本号
        /// </summary>
        public string version;

        /// <summary>
        /// 子版本号
        /// </summary>
        public string subVersion;

        /// <summary>
        /// 文件版本信息
        /// </summary>
        public Dictionary<string, string> fileMD5Map;

        /// <summary>
        /// 序列化
        /// </summary>
        public string Serialize()
        {
            JsonObject node = new JsonObject();
            node["version"] = version;
            node["subVersion"] = subVersion;
            JsonObject fileMD5Node = new JsonObject();
            // A null map is written as an empty object, so the output always contains the
            // fileMD5Map key.
            if (fileMD5Map != null)
            {
                foreach (KeyValuePair<string, string> pair in fileMD5Map)
                {
                    fileMD5Node[pair.Key] = pair.Value;
                }
            }
            node["fileMD5Map"] = fileMD5Node;
            return node.ToJsonString();
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public void Deserialize(string value)
        {
            // Expects a top-level object holding version, subVersion and fileMD5Map, each with
            // string values; the casts fail otherwise.
            var node = (JsonObject)JsonNode.ParseJsonString(value);
            version = (string)node["version"];
            subVersion = (string)node["subVersion"];
            JsonObject fileMD5Node = (JsonObject)node["fileMD5Map"];
            // The map is always replaced with a new dictionary, so Deserialize never merges into
            // earlier data.
            fileMD5Map = new Dictionary<string, string>();
            foreach (var key in fileMD5Node.Keys)
            {
                fileMD5Map.Add(key, (string)fileMD5Node[key]);
            }
        }
    }
}
