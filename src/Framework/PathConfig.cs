/*
 * Holds the folder paths and file URLs for resources and Lua code, split between app folders, a
 * shared persistent folder and a per-version cache under AppCache.
 */
using UnityEngine;

namespace Framework
{
    public static class PathConfig
    {
        public static string AppCache = $"{Application.persistentDataPath}/AppCache";

        /// <summary>
        /// Templates whose {0} and {1} are filled by SetupPath with AppCache and the app version.
        /// </summary>
        public static string LocalPath = "{0}/{1}";

        public static string LocalResPath = "{0}/{1}/Res";

        public static string LocalProgramPath = "{0}/{1}/Lua";

        public static string AppResPath = $"{Application.streamingAssetsPath}/Res";

        public static string AppProgramPath = $"{Application.dataPath}/Resources/Lua";

        public static string LocalSharePath = Application.persistentDataPath;

        public static string LocalShareResPath = $"{Application.persistentDataPath}/Res";

        public static string LocalShareProgramPath = $"{Application.persistentDataPath}/Lua";

        public static string LocalShareAddonProgramPath = $"{Application.persistentDataPath}/AddonLua";

        public static string LocalFileUrl = "file:///{0}/{1}";

        public static string LocalShareFileUrl = $"file:///{Application.persistentDataPath}";

        public static string AppFileUrl = Application.streamingAssetsPath;

        /// <summary>
        /// Must run before the versioned paths are used; for appVersion X, LocalResPath becomes
        /// AppCache/X/Res. A second call changes nothing, since string.Format leaves a string
        /// without placeholders as it is.
        /// </summary>
        public static void SetupPath(string appVersion)
        {
            LocalPath = string.Format(LocalPath, AppCache, appVersion);
            LocalResPath = string.Format(LocalResPath, AppCache, appVersion);
            LocalProgramPath = string.Format(LocalProgramPath, AppCache, appVersion);
            LocalFileUrl = string.Format(LocalFileUrl, AppCache, appVersion);
        }
    }
}
