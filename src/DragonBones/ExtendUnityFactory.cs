using System;
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// The game's DragonBones factory. Each UnityDragonBonesData is parsed once, off the main
    /// thread, and the parsed data is kept under its data name.
    /// </summary>
    public class ExtendUnityFactory
    {
        public static readonly ExtendUnityFactory factory = new ExtendUnityFactory();

        private readonly Dictionary<string, DragonBonesData> _dataMap = new Dictionary<string, DragonBonesData>();
        private readonly Dictionary<string, DragonBonesDataAsyncParser> _parserMap = new Dictionary<string, DragonBonesDataAsyncParser>();
        private readonly Dictionary<string, Action<DragonBonesData>> _callbackMap = new Dictionary<string, Action<DragonBonesData>>();

        /// <summary>
        /// Starts the factory over: parses still running are stopped and the data held so far is
        /// dropped. The game object is the factory's host; this factory builds no armatures, so
        /// nothing is put on it.
        /// </summary>
        public void Init(GameObject gameObject)
        {
            foreach (var parser in _parserMap.Values)
            {
                parser.Dispose();
            }
            _parserMap.Clear();
            _callbackMap.Clear();
            _dataMap.Clear();
        }

        /// <summary>
        /// Data already held is handed to the callback at once. Otherwise the callback waits for
        /// the parse of that name, which starts only if none is running yet.
        /// </summary>
        public void LoadDataAsync(UnityDragonBonesData unityData, Action<DragonBonesData> callback)
        {
            var name = unityData.dataName ?? "";
            DragonBonesData data;
            if (_dataMap.TryGetValue(name, out data))
            {
                callback(data);
                return;
            }
            if (_callbackMap.ContainsKey(name))
            {
                _callbackMap[name] += callback;
                return;
            }

            _callbackMap[name] = callback;
            var asyncParser = new DragonBonesDataAsyncParser();
            _parserMap[name] = asyncParser;
            asyncParser.completeEvent += data => OnDataParsed(name, data);
            asyncParser.Parse(name, unityData.dragonBonesJSON, 1f);
        }

        private void OnDataParsed(string name, DragonBonesData data)
        {
            // Null, data that failed to parse, is handed on but not kept, so a later load parses again.
            var callback = _callbackMap[name];
            _callbackMap.Remove(name);
            _parserMap.Remove(name);
            if (data != null)
            {
                _dataMap[name] = data;
            }
            callback(data);
        }
    }
}
