/*
 * Resolves shaders by name, falling back to shaders packed in one AssetBundle resource.
 * SetResource retains the resource and indexes every Shader in the bundle by name. Clear releases
 * the resource and drops the index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Framework
{
    public static class ShaderUtil
    {
        private static Resource _shaderResource;
        private static Dictionary<string, Shader> _nameToShaderMap;

        public static void SetResource(Resource resource)
        {
            _shaderResource = resource;
            _shaderResource.Retain();
            _nameToShaderMap = new Dictionary<string, Shader>();
            var assets = _shaderResource.GetAsset<AssetBundle>().LoadAllAssets();
            var length = assets.Length;
            UnityEngine.Debug.Log("asset count");
            for (var i = 0; i < length; ++i)
            {
                var asset = assets[i];
                if (asset is Shader)
                {
                    var shader = (Shader)asset;
                    UnityEngine.Debug.Log(shader.name);
                    // Add throws ArgumentException if two shaders in the bundle share a name.
                    _nameToShaderMap.Add(shader.name, shader);
                }
            }
        }

        public static void Clear()
        {
            if (_shaderResource != null)
            {
                _shaderResource.Release();
                _shaderResource = null;
                _nameToShaderMap = null;
            }
        }

        public static Shader Find(string shaderName)
        {
            Shader shader = Shader.Find(shaderName);
            if (shader == null)
            {
                // Requires an earlier SetResource call; the indexer throws KeyNotFoundException
                // when the name is found in neither place.
                shader = _nameToShaderMap[shaderName];
            }
            return shader;
        }
    }
}
