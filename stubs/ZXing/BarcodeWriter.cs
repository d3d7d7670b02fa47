// Stand-in for ZXing's Unity binding (stubs/ZXing): a BarcodeWriter rendering ZXing.Net's matrix to Color32[].
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }

        private class Color32Renderer : IBarcodeRenderer<Color32[]>
        {
            public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
            {
                return Render(matrix, format, content, null);
            }

            public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
            {
                // Black modules on white, Width * Height pixels; pixel row 0 is the bottom of the code,
                // as SetPixels32 takes it.
                int width = matrix.Width, height = matrix.Height;
                var black = new Color32(0, 0, 0, 255);
                var white = new Color32(255, 255, 255, 255);
                var pixels = new Color32[width * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        pixels[(height - 1 - y) * width + x] = matrix[x, y] ? black : white;
                    }
                }

                return pixels;
            }
        }
    }
}
