/*
 * Loads a local asset bundle after first loading, through ResManager, every bundle it depends on.
 * LoadDependences counts the dependencies into _semaphore, and each successful callback records
 * its dependency and counts down. Reaching zero loads the main bundle from disk, by coroutine or
 * synchronously according to the resource's load type. A failed dependency cancels the rest and
 * fails this load.
 */
using System.Collections;
using UnityEngine;

namespace Framework
{
    public class LocalAssetBundleLoader : ResLoader
    {
        private string[] _dependences;

        /// <summary>
        /// Number of dependencies still outstanding; OnCancel withdraws callbacks only while this
        /// is above zero.
        /// </summary>
        private int _semaphore;

        private Coroutine _coroutine;

        public LocalAssetBundleLoader(Resource resource) : base(resource)
        {
        }

        protected override void OnStart()
        {
            LoadDependences();
        }

        protected override void OnCancel()
        {
            if (_semaphore > 0)
            {
                int count = _dependences == null ? 0 : _dependences.Length;
                for (int i = 0; i < count; ++i)
                {
                    var dependence = _dependences[i];
                    ResManager.Instance.Cancel(dependence, OnDependenceLoaded);
                }
            }

            if (_coroutine != null)
            {
                Scheduler.Instance.StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        private void LoadDependences()
        {
            _dependences = ResManager.Instance.abDependenceData.GetDependences(resource.url);
            // GetDependences gives null for a bundle with no recorded dependencies, so both null
            // and an empty array go straight to the main load.
            int count = _dependences == null ? 0 : _dependences.Length;
            if (count == 0)
            {
                OnAllDependenceLoaded();
                return;
            }

            // Set before any request goes out, so callbacks that arrive during the loop count down
            // from the full total; with three dependencies, the third success brings it to zero.
            _semaphore = count;
            for (int i = 0; i < count; ++i)
            {
                var dependence = _dependences[i];
                ResManager.Instance.Load(dependence, OnDependenceLoaded, resource.loadType);
            }
        }

        private void OnDependenceLoaded(Resource dependentResource)
        {
            if (string.IsNullOrEmpty(dependentResource.error))
            {
                resource.AddDependence(dependentResource);
                if (--_semaphore <= 0)
                {
                    OnAllDependenceLoaded();
                }
            }
            else
            {
                // Cancel comes first so the remaining dependency callbacks are withdrawn before
                // the failure is reported.
                Cancel();
                OnFail(dependentResource.error);
            }
        }

        private void OnAllDependenceLoaded()
        {
            if (resource.loadType == ResLoadType.Asynchronize)
            {
                _coroutine = Scheduler.Instance.StartCoroutine(LoadMain());
            }
            else
            {
                OnSuccess(AssetBundle.LoadFromFile(PathUtil.GetBundlePath(resource.url)));
            }
        }

        private IEnumerator LoadMain()
        {
            var request = AssetBundle.LoadFromFileAsync(PathUtil.GetBundlePath(resource.url));
            yield return request;
            _coroutine = null;
            OnSuccess(request.assetBundle);
        }
    }
}
