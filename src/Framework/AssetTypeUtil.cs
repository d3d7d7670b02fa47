/*
 * Picks an asset's type from the extension of its path, using a fixed table, and treats unknown
 * extensions as text.
 */
using System.Collections.Generic;
using System.IO;

namespace Framework
{
    public static class AssetTypeUtil
    {
        /// <summary>
        /// Keys include the leading dot, as Path.GetExtension returns, and match case-sensitively,
        /// so ".PNG" is not found; scene files (".unity") are filed as Prefab.
        /// </summary>
        private static readonly Dictionary<string, AssetType> ExtensionToAssetTypeMap = new Dictionary<string, AssetType>
        {
            {".ab", AssetType.AssetBundle},
            {".jpg", AssetType.Texture},
            {".jpeg", AssetType.Texture},
            {".png", AssetType.Texture},
            {".txt", AssetType.Text},
            {".unity", AssetType.Prefab},
            {".prefab", AssetType.Prefab},
            {".mat", AssetType.Material},
            {".bytes", AssetType.Bytes},
            {".pfx", AssetType.Bytes},
            {".json", AssetType.Text},
            {".asset", AssetType.Asset},
            {".mp3", AssetType.AudioClip},
            {".wav", AssetType.AudioClip},
            {".mp4", AssetType.VideoClip},
            {".avi", AssetType.VideoClip},
        };

        /// <summary>
        /// A path with no extension gives an empty extension and so, like any unlisted extension,
        /// resolves to Text; for example "a/b.ogg" is Text.
        /// </summary>
        public static AssetType GetAssetType(string path)
        {
            string extension = Path.GetExtension(path);
            if (!ExtensionToAssetTypeMap.TryGetValue(extension, out AssetType assetType))
            {
                assetType = AssetType.Text;
            }

            return assetType;
        }
    }
}
