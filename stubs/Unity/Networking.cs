// Stand-in for Unity's UnityWebRequest and download handlers (stubs/Unity): http(s) through HttpWebRequest,
// asynchronously; file:// and jar:file:// read from disk; the result is handed over when the operation is polled.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private Task<byte[]> _task;
        private HttpWebRequest _http;
        private string _fetchError;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// Becomes true only inside Poll, that is when the operation's isDone is read; in Unity the
        /// request's isDone turns true on its own once the transfer ends.
        /// </summary>
        public bool isDone { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _task = Fetch();
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>Hands the result to the download handler once the task has ended (on the polling thread).</summary>
        internal bool Poll()
        {
            if (!isDone && _task != null && _task.IsCompleted)
            {
                isDone = true;
                error = _fetchError;
                if (error == null)
                {
                    try
                    {
                        downloadHandler?.Receive(_task.Result, url);
                    }
                    catch (Exception e)
                    {
                        error = e.Message;
                    }
                }
            }
            return isDone;
        }

        /// <summary>Asynchronous all through, so no pool thread waits on the network.</summary>
        private async Task<byte[]> Fetch()
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    _http = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        using (var response = (HttpWebResponse)await _http.GetResponseAsync())
                        {
                            return await Read(response);
                        }
                    }
                    catch (WebException e) when (e.Response is HttpWebResponse response)
                    {
                        using (response)
                        {
                            responseCode = (long)response.StatusCode;
                            _fetchError = $"HTTP/1.1 {responseCode} {response.StatusDescription}";
                            return null;
                        }
                    }
                }
                var path = Uri.UnescapeDataString(url.Substring(url.IndexOf("file://", StringComparison.Ordinal) + 7));
                var bang = path.IndexOf("!/", StringComparison.Ordinal);
                if (!url.StartsWith("jar:") || bang < 0)
                {
                    return File.ReadAllBytes(path);
                }
                using (var zip = new ZipArchive(File.OpenRead(path.Substring(0, bang))))
                {
                    var entry = zip.GetEntry(path.Substring(bang + 2)) ?? throw new FileNotFoundException("Could not find file " + path);
                    using (var stream = entry.Open())
                    {
                        return await ReadAll(stream);
                    }
                }
            }
            catch (Exception e)
            {
                _fetchError = e is FileNotFoundException || e is DirectoryNotFoundException
                    ? "Cannot connect to destination host: " + e.Message
                    : e.Message;
                return null;
            }
        }

        private async Task<byte[]> Read(HttpWebResponse response)
        {
            responseCode = (long)response.StatusCode;
            using (var stream = response.GetResponseStream())
            {
                return await ReadAll(stream);
            }
        }

        private static async Task<byte[]> ReadAll(Stream stream)
        {
            var data = new MemoryStream();
            await stream.CopyToAsync(data);
            return data.ToArray();
        }

        /// <summary>Aborts a request still running.</summary>
        public void Dispose()
        {
            // Only aborts a running http request and leaves the download handler as it is, whereas
            // Unity by default disposes the download handler along with the request.
            _http?.Abort();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        public override bool isDone => webRequest.Poll();
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }

        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] bytes, string url)
        {
            data = bytes;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] bytes, string url)
        {
            base.Receive(bytes, url);
            texture = AssetBundle.NewTexture("", bytes);
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// Both arguments are ignored, and the clip is built from the downloaded bytes in Receive;
        /// Unity decodes the download as the given audioType.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
        }

        public AudioClip audioClip { get; private set; }

        internal override void Receive(byte[] bytes, string url)
        {
            base.Receive(bytes, url);
            audioClip = AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url.Split('?')[0]), bytes);
        }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        /// <summary>A crc of 0 checks nothing; the stand-in checks no crc.</summary>
        public DownloadHandlerAssetBundle(string url, uint crc)
        {
        }

        public AssetBundle assetBundle { get; private set; }

        internal override void Receive(byte[] bytes, string url)
        {
            base.Receive(bytes, url);
            assetBundle = AssetBundle.FromBytes(bytes, Path.GetFileName(url.Split('?')[0]));
        }
    }
}
