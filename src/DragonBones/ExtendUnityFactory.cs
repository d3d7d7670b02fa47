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

        public GameObject gameObject { get; private set; }

        /// <summary>
        /// Starts the factory over on the given object: parses still running are stopped and the
        /// data held so far is dropped.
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
            this.gameObject = gameObject;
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
            asyncParser.completeEvent += OnDataParsed;
            asyncParser.Parse(name, unityData.dragonBonesJSON, 1f);
        }

        private void OnDataParsed(DragonBonesData data)
        {
            // The async parser names the data after the request, so the name is the map key.
            var callback = _callbackMap[data.name];
            _callbackMap.Remove(data.name);
            _parserMap.Remove(data.name);
            _dataMap[data.name] = data;
            callback(data);
        }
    }
}
