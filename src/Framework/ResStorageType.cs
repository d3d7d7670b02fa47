/*
 * Where a resource lives; ResStorageTypeUtil picks the value from the url prefix.
 */
namespace Framework
{
    public enum ResStorageType
    {
        // 本地资源
        Local,
        // 远程资源
        Remote
    }
}
