/*
 * Holds one loaded resource for a url: its asset, raw bytes or text, or an error, plus a reference
 * count from ReferenceCountable. A loader fills it through one of the Set methods, and each of
 * them marks it done and raises completeEvent. Dependencies added with AddDependence are retained.
 * They are released when this resource's own Release leaves it unused. Dispose clears the done
 * flag and unloads an AssetBundle asset.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    public class Resource : ReferenceCountable, IDisposable
    {
        public string url { get; private set; }
        public AssetType assetType { get; private set; }
        public ResStorageType storageType { get; private set; }
        public int loadType { get; private set; }
        public event Action<Resource> completeEvent;

        private LinkedList<Resource> _dependenceList;
        private UnityEngine.Object _asset;
        private byte[] _bytes;
        private string _text;

        /// <summary>
        /// isDone also becomes true on failure, so callers must check error; a null or empty error
        /// means success.
        /// </summary>
        public bool isDone { get; private set; }
        public string error { get; private set; }

        public Resource(string url, int loadType)
        {
            this.url = url;
            this.loadType = loadType;
            // Type and storage are derived once from the url; for example, an http url is
            // classified as Remote.
            this.assetType = AssetTypeUtil.GetAssetType(url);
            this.storageType = ResStorageTypeUtil.GetResStorageType(url);
            this.isDone = false;
            this._dependenceList = new LinkedList<Resource>();
        }

        public void Dispose()
        {
            this.isDone = false;
            this._dependenceList = null;
            if (_asset != null)
            {
                // AssetBundles are unloaded with true, which also destroys objects already loaded
                // from them; other assets are only dereferenced.
                if (_asset is UnityEngine.AssetBundle)
                {
                    (_asset as UnityEngine.AssetBundle).Unload(true);
                }
                _asset = null;
            }
        }

        /// <summary>
        /// Each dependency gets one reference here and gives it back in Release once this resource
        /// becomes unused.
        /// </summary>
        public void AddDependence(Resource resource)
        {
            resource.Retain(); // 确保依赖资源进入非回收状态
            this._dependenceList.AddLast(resource);
        }

        public void SetAsset(UnityEngine.Object asset)
        {
            _asset = asset;
            this.OnCompleted();
        }

        public void SetBytes(byte[] bytes)
        {
            _bytes = bytes;
            this.OnCompleted();
        }

        public void SetText(string text)
        {
            _text = text;
            this.OnCompleted();
        }

        public void SetError(string error)
        {
            this.error = error;
            this.OnCompleted();
        }

        public UnityEngine.Object GetAsset()
        {
            return _asset;
        }

        public byte[] GetBytes()
        {
            return _bytes;
        }

        public string GetText()
        {
            return _text;
        }

        public T GetAsset<T>() where T : UnityEngine.Object
        {
            // Direct cast: throws InvalidCastException when the stored asset is of another type,
            // and returns null before an asset is set.
            return (T)_asset;
        }

        /// <summary>
        /// Clears the done flag, the error and the completeEvent subscribers of the failed load.
        /// </summary>
        public void ResetWhenError()
        {
            this.isDone = false;
            this.error = null;
            this.completeEvent = null;
        }

        public bool HasCompleteEvent()
        {
            return this.completeEvent != null;
        }

        public override void Release()
        {
            // The base call lowers the count first. Dependencies are released whenever the
            // resulting state is unused, so a further Release while unused releases them again.
            base.Release();
            if (this.IsUnused())
            {
                for (var it = this._dependenceList.First; it != null; it = it.Next)
                {
                    it.Value.Release();
                }
            }
        }

        private void OnCompleted()
        {
            // Done is set before listeners run, so a listener that calls Load again sees the
            // resource as finished.
            this.isDone = true;
            if (this.completeEvent != null)
            {
                this.completeEvent(this);
            }
        }
    }
}
