// Stand-in for Unity's RenderTexture (stubs/Unity): a GPU-less texture whose pixels are kept in memory and readable.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private readonly Color[] _pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>Pixel (x, y), rows from the bottom as Unity lays them.</summary>
        public Color GetPixel(int x, int y) => _pixels[y * width + x];

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;
    }
}
