/*
 * Records, for each asset bundle name, the names of the bundles it depends on, and round-trips
 * that table through JSON with NiceJson. Deserialize rebuilds the table that Serialize writes: a
 * JSON object whose keys are bundle names and whose values are arrays of dependency names.
 */
using System.Collections.Generic;
using NiceJson;

namespace Framework
{
    public class ABDependenceData
    {
        public Dictionary<string, string[]> DataMap { get; private set; }

        public ABDependenceData()
        {
            DataMap = new Dictionary<string, string[]>();
        }

        /// <summary>
        /// Replaces any list already stored for the bundle, so the last call wins.
        /// </summary>
        public void Set(string bundleName, string[] dependences)
        {
            if (!DataMap.ContainsKey(bundleName))
            {
                DataMap.Add(bundleName, dependences);
            }
            else
            {
                DataMap[bundleName] = dependences;
            }
        }

        /// <summary>
        /// Returns null, not an empty array, for an unknown bundle, so callers must treat null as
        /// having no dependencies.
        /// </summary>
        public string[] GetDependences(string bundleName)
        {
            return DataMap.ContainsKey(bundleName) ? DataMap[bundleName] : null;
        }

        public string Serialize()
        {
            JsonObject jsonObject = new JsonObject();
            foreach (var pair in DataMap)
            {
                JsonArray jsonArray = new JsonArray();
                string[] dependences = pair.Value;
                for (int i = 0, count = dependences.Length; i < count; ++i)
                {
                    jsonArray.Add(dependences[i]);
                }

                jsonObject.Add(pair.Key, jsonArray);
            }

            return jsonObject.ToJsonString();
        }

        /// <summary>
        /// Clears first, so afterwards the map holds only the parsed entries; the casts expect an
        /// object of string arrays and throw on any other shape.
        /// </summary>
        public void Deserialize(string value)
        {
            DataMap.Clear();
            JsonObject dataMap = (JsonObject) JsonNode.ParseJsonString(value);
            foreach (var key in dataMap.Keys)
            {
                JsonArray jsonArray = (JsonArray) dataMap[key];
                int count = jsonArray.Count;
                string[] dependences = new string[count];
                for (int i = 0; i < count; ++i)
                {
                    dependences[i] = (string) jsonArray[i];
                }

                DataMap.Add(key, dependences);
            }
        }
    }
}
