/*
 * Encodes a string as a QR code with ZXing and copies the resulting pixels into a new Unity
 * texture of the requested size.
 */
using UnityEngine;
using ZXing;
using ZXing.QrCode;


namespace Game {
    /// <summary>
    /// 二维码工具类
    /// </summary>
    public static class ZXingUtil {
        /// <summary>
        /// 创建一个二维码贴图，并对贴图进行缩放,大小一样
        /// </summary>
        public static Texture2D CreateQRTexture(string value, int width, int height) {
            // 二维码参数
            QrCodeEncodingOptions options = new QrCodeEncodingOptions();
            //设置字符转码格式
            options.CharacterSet = "UTF-8";
            //宽度               
            options.Width = width;
            //高度
            options.Height = height;
            //白边框宽度
            options.Margin = 1;

            //输出控件，当生成二维码的时候输出的为灰度信息数值
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = options;
            //输出的像素颜色
            Color32[] colors = writer.Write(value);
            // The texture takes the same width and height that were given to the writer's options,
            // and SetPixels32 fills it from the returned array.
            Texture2D targetTexture = new Texture2D(width, height);
            //刷图填充
            targetTexture.SetPixels32(colors);
            // Apply uploads the pixels set above. Without it, the texture would not show the code
            // when drawn.
            targetTexture.Apply();
            return targetTexture;
        }
    }
}
