/*
 * Path helpers for resources: they create a file's parent directory, pick between a downloaded and
 * a packaged bundle path, and test or strip url schemes. Scheme checks are case-sensitive prefix
 * tests.
 */
using System.IO;

namespace Framework
{
    public static class PathUtil
    {
        private const string HttpPrefix = "http://";
        private const string HttpsPrefix = "https://";
        private const string AppPrefix = "file://";
        private const string AppPrefixJar = "jar:file://";

        public static void CreateDirectory(string path)
        {
            // Requires a '/' in path: LastIndexOf returns -1 otherwise and Substring throws. For
            // example "res/ui/a.png" gives "res/ui". Backslashes are not treated as separators.
            path = path.Substring(0, path.LastIndexOf('/')); // 取path的目录
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public static string GetBundlePath(string bundleName)
        {
            // A copy under LocalResPath wins when it exists; otherwise the AppResPath path is
            // returned without checking that it exists.
            var path = Path.Combine(PathConfig.LocalResPath, bundleName);
            if (File.Exists(path))
            {
                return path;
            }
            else
            {
                return Path.Combine(PathConfig.AppResPath, bundleName);
            }
        }

        public static string GetAppFilePath(string path)
        {
            return Path.Combine(PathConfig.AppFileUrl, path);
        }

        public static string GetUrlWithoutHttp(string url)
        {
            if (url.StartsWith(HttpPrefix))
            {
                return url.Substring(HttpPrefix.Length);
            }
            if (url.StartsWith(HttpsPrefix))
            {
                return url.Substring(HttpsPrefix.Length);
            }
            return url;
        }

        public static bool IsHttpFilePath(string path)
        {
            return path.StartsWith(HttpPrefix) || path.StartsWith(HttpsPrefix);
        }

        public static bool IsAppFilePath(string path)
        {
            return path.StartsWith(AppPrefix) || path.StartsWith(AppPrefixJar);
        }
    }
}
