/*
 * Urls with an http, https, file or jar:file prefix count as Remote, even local file urls;
 * everything else is Local.
 */
namespace Framework
{
    public static class ResStorageTypeUtil
    {
        public static ResStorageType GetResStorageType(string url)
        {
            if (PathUtil.IsHttpFilePath(url) || PathUtil.IsAppFilePath(url))
            {
                return ResStorageType.Remote;
            }
            return ResStorageType.Local;
        }
    }
}
