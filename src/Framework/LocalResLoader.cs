/*
 * Loads one asset out of its local asset bundle. It looks up the bundle name for the resource's
 * url, loads that bundle through ResManager and records it as a dependency. It then loads the
 * asset from the bundle, by coroutine or synchronously. Scene bundles succeed with the bundle
 * itself. Prefabs and DragonBones data assets are held back until every DragonBones data they use
 * has been preloaded through the shared factory, counted down by _semaphore.
 */
using System.Collections;
using System.Collections.Generic;
using DragonBones;
using UnityEngine;

namespace Framework
{
    public class LocalResLoader : ResLoader
    {
        /// <summary>
        /// Non-null only while the bundle request is pending, so OnCancel knows a ResManager
        /// callback is still registered.
        /// </summary>
        private string _bundleName;

        private Resource _resourceBundle;

        private Coroutine _coroutine;

        private int _semaphore;

        /// <summary>
        /// The loaded asset, held until DragonBones preloading ends and it can be passed to
        /// OnSuccess.
        /// </summary>
        private Object _tempAsset;

        /// <summary>
        /// Distinct DragonBones data objects to preload for the current asset.
        /// </summary>
        private LinkedList<UnityDragonBonesData> _dragonBonesDataList;

        public LocalResLoader(Resource resource) : base(resource)
        {
        }

        protected override void OnStart()
        {
            LoadBundle();
        }

        protected override void OnCancel()
        {
            if (!string.IsNullOrEmpty(_bundleName))
            {
                ResManager.Instance.Cancel(_bundleName, OnBundleLoaded);
                _bundleName = null;
            }

            if (_coroutine != null)
            {
                Scheduler.Instance.StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        private void LoadBundle()
        {
            _bundleName = ResManager.Instance.assetPathData.GetBundleName(resource.url);
            if (string.IsNullOrEmpty(_bundleName))
            {
                OnFail($"can not find bundle name, url: {resource.url}");
                return;
            }

            ResManager.Instance.Load(_bundleName, OnBundleLoaded, resource.loadType);
        }

        private void OnBundleLoaded(Resource bundle)
        {
            // Cleared on arrival, since the callback is no longer registered and a later Cancel
            // must not try to withdraw it.
            _bundleName = null;
            if (string.IsNullOrEmpty(bundle.error))
            {
                _resourceBundle = bundle;
                resource.AddDependence(bundle);
                LoadAsset();
            }
            else
            {
                Cancel();
                OnFail(bundle.error);
            }
        }

        private void LoadAsset()
        {
            AssetBundle assetBundle = _resourceBundle.GetAsset<AssetBundle>();
            // A streamed scene bundle cannot be used with LoadAsset, so the bundle itself is the
            // result.
            if (assetBundle.isStreamedSceneAssetBundle)
            {
                OnSuccess(assetBundle);
                return;
            }
            
            if (resource.loadType == ResLoadType.Asynchronize)
            {
                _coroutine = Scheduler.Instance.StartCoroutine(LoadAssetAsync());
            }
            else
            {
                var asset = assetBundle.LoadAsset(resource.url);
                // A bundle that lacks the asset gives null, which is a failure on both paths.
                if (asset == null)
                {
                    OnFail($"can not find asset in bundle, url: {resource.url}");
                }
                else
                {
                    OnSuccess(asset);
                }
            }
        }

        private IEnumerator LoadAssetAsync()
        {
            AssetBundle assetBundle = _resourceBundle.GetAsset<AssetBundle>();
            var request = assetBundle.LoadAssetAsync(resource.url);
            yield return request;
            _coroutine = null;
            OnAssetLoaded(request.asset);
        }

        private void OnAssetLoaded(Object asset)
        {
            if (asset == null)
            {
                OnFail($"can not find asset in bundle, url: {resource.url}");
                return;
            }

            // Passing true to GetComponentsInChildren includes inactive children, and the Contains
            // check drops data shared by several armatures; for example, three armatures over two
            // data objects give two preloads.
            if (resource.assetType == AssetType.Prefab)
            {
                _dragonBonesDataList = new LinkedList<UnityDragonBonesData>();
                GameObject gameObject = asset as GameObject;
                var armatureComponentArray = gameObject.GetComponentsInChildren<UnityArmatureComponent>(true);
                for (int i = 0, count = armatureComponentArray.Length; i < count; ++i)
                {
                    var armatureComponent = armatureComponentArray[i];
                    if (armatureComponent.unityData != null)
                    {
                        if (!_dragonBonesDataList.Contains(armatureComponent.unityData))
                        {
                            _dragonBonesDataList.AddLast(armatureComponent.unityData);
                        }
                    }
                }

                _tempAsset = asset;
                PreloadUnityDragonBonesData();
            }
            else if (asset.GetType() == typeof(UnityDragonBonesData))
            {
                _dragonBonesDataList = new LinkedList<UnityDragonBonesData>();
                _dragonBonesDataList.AddLast((UnityDragonBonesData) asset);
                _tempAsset = asset;
                PreloadUnityDragonBonesData();
            }
            else
            {
                OnSuccess(asset);
            }
        }

        private void PreloadUnityDragonBonesData()
        {
            // Counted before the requests go out, so a callback that runs during the loop counts
            // down from the full total.
            _semaphore = _dragonBonesDataList.Count;
            if (_semaphore > 0)
            {
                for (var current = _dragonBonesDataList.First; current != null; current = current.Next)
                {
                    var unityDragonBonesData = current.Value;
                    ExtendUnityFactory.factory.LoadDataAsync(unityDragonBonesData, OnUnityDragonBonesDataLoaded);
                }
            }
            else
            {
                // There is nothing to preload, so the asset is ready now.
                OnSuccess(_tempAsset);
            }
        }

        private void OnUnityDragonBonesDataLoaded(DragonBonesData dragonBonesData)
        {
            // Callbacks that arrive once isLoading is false, after a cancel or after the load has
            // ended, are ignored and cannot report success again.
            if (isLoading)
            {
                if (--_semaphore <= 0)
                {
                    _dragonBonesDataList.Clear();
                    OnSuccess(_tempAsset);
                }
            }
        }
    }
}
