namespace Framework
{
    /// <summary>
    /// Declared without values, so reordering members renumbers them.
    /// </summary>
    public enum AssetType
    {
        // 打包
        AssetBundle,
        // 贴图
        Texture,
        // 文本
        Text,
        // 预制体
        Prefab,
        // 材质球
        Material,
        // 原生文件
        Bytes,
        // 音频文件
        AudioClip,
        // 视频文件
        VideoClip,
        // 其他资源
        Asset
    }
}
