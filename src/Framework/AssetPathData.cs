/*
 * Maps asset paths to the names of the bundles that hold them, merges such tables, and saves or
 * loads them as a flat JSON object of path-to-bundle strings.
 */
using System.Collections.Generic;
using NiceJson;
using UnityEngine;

namespace Framework
{
    public class AssetPathData
    {
        public Dictionary<string, string> DataMap { get; private set; }

        public AssetPathData()
        {
            DataMap = new Dictionary<string, string>();
        }

        /// <summary>
        /// A null argument is ignored, but a path that is already present makes Dictionary.Add
        /// throw, so merged tables must not overlap.
        /// </summary>
        public void AddAssetData(AssetPathData assetPathData)
        {
            if (assetPathData == null)
            {
                return;
            }

            foreach (var pair in assetPathData.DataMap)
            {
                DataMap.Add(pair.Key, pair.Value);
            }
        }

        public void Set(string assetPath, string bundleName)
        {
            if (!DataMap.ContainsKey(assetPath))
            {
                DataMap.Add(assetPath, bundleName);
            }
            else
            {
                DataMap[assetPath] = bundleName;
            }
        }

        /// <summary>
        /// A missing path is logged and yields an empty string instead of null, which loaders check
        /// with string.IsNullOrEmpty.
        /// </summary>
        public string GetBundleName(string assetPath)
        {
            if (!DataMap.TryGetValue(assetPath, out string value))
            {
                Debug.Log($"can not find bundle name, {assetPath}");
                value = string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Scans every value, so the cost grows with the number of mapped paths.
        /// </summary>
        public bool ContainsBundleName(string bundleName)
        {
            return DataMap.ContainsValue(bundleName);
        }

        public string Serialize()
        {
            JsonObject jsonObject = new JsonObject();
            foreach (var pair in DataMap)
            {
                jsonObject.Add(pair.Key, pair.Value);
            }

            return jsonObject.ToJsonString();
        }

        /// <summary>
        /// Clears before parsing, so afterwards the map holds only the parsed entries; every value
        /// is cast to string.
        /// </summary>
        public void Deserialize(string value)
        {
            DataMap.Clear();
            JsonObject dataMap = (JsonObject) JsonNode.ParseJsonString(value);
            foreach (var key in dataMap.Keys)
            {
                DataMap.Add(key, (string) dataMap[key]);
            }
        }
    }
}
