/*
 * Downloads a resource from its url with a UnityWebRequest, driven by a coroutine on Scheduler. It
 * chooses the download handler by asset type and hands the matching result, such as a bundle,
 * bytes, text, texture or audio clip, to OnSuccess. A request error goes to OnFail. Cancelling
 * stops the coroutine and disposes the request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Framework
{
    public class RemoteResLoader : ResLoader
    {
        private UnityWebRequest _request;

        private Coroutine _coroutine;

        public RemoteResLoader(Resource resource) : base(resource)
        {
        }

        protected override void OnStart()
        {
            LoadRemote();
        }

        protected override void OnCancel()
        {
            // StartCoroutine runs the iterator up to its first yield at once, so whenever
            // _coroutine is set the request already exists and can be disposed.
            if (_coroutine != null)
            {
                Scheduler.Instance.StopCoroutine(_coroutine);
                _coroutine = null;
                _request.Dispose();
                _request = null;
            }
        }

        private void LoadRemote()
        {
            _coroutine = Scheduler.Instance.StartCoroutine(SendWebRequest());
        }

        private IEnumerator SendWebRequest()
        {
            _request = new UnityWebRequest(resource.url);
            _request.downloadHandler = CreateDownloadHandler(resource);
            yield return _request.SendWebRequest();
            // Cleared before the callbacks, so a Cancel made from inside them does not stop or
            // dispose work that has already finished.
            _coroutine = null;
            if (string.IsNullOrEmpty(_request.error))
            {
                switch (resource.assetType)
                {
                    case AssetType.AssetBundle:
                        OnSuccess((_request.downloadHandler as DownloadHandlerAssetBundle).assetBundle);
                        break;
                    case AssetType.Bytes:
                    case AssetType.Asset:
                        OnSuccess(_request.downloadHandler.data);
                        break;
                    case AssetType.Text:
                        OnSuccess(_request.downloadHandler.text);
                        break;
                    case AssetType.Texture:
                        OnSuccess((_request.downloadHandler as DownloadHandlerTexture).texture);
                        break;
                    case AssetType.AudioClip:
                        OnSuccess((_request.downloadHandler as DownloadHandlerAudioClip).audioClip);
                        break;
                }

                _request.Dispose();
                _request = null;
            }
            else
            {
                // The message is copied out before Dispose so it can still be reported.
                string error = _request.error;
                _request.Dispose();
                _request = null;
                OnFail(error);
            }
        }

        private DownloadHandler CreateDownloadHandler(Resource resource)
        {
            switch (resource.assetType)
            {
                case AssetType.AssetBundle:
                    // A CRC of 0 tells Unity to skip the checksum check.
                    return new DownloadHandlerAssetBundle(resource.url, 0);
                case AssetType.Texture:
                    return new DownloadHandlerTexture();
                case AssetType.AudioClip:
                    // Every audio download is decoded as MPEG, whatever the file's own format.
                    return new DownloadHandlerAudioClip(resource.url, AudioType.MPEG);
                default:
                    // Bytes, Asset and Text results are read from this plain buffer.
                    return new DownloadHandlerBuffer();
            }
        }
    }
}
