// Stand-in for the Unity build of ZXing.Net: BarcodeWriter renders a barcode straight to a Color32[] for Texture2D.SetPixels32.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    /// <summary>A barcode writer whose Write returns the pixels, one Color32 per pixel of the encoded size.</summary>
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Unity.Color32Renderer();
        }
    }
}

namespace ZXing.Unity
{
    /// <summary>Black modules on white, rows ordered bottom-up as Unity textures expect, so the code shows upright.</summary>
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        static readonly Color32 Foreground = new Color32(0, 0, 0, 255);
        static readonly Color32 Background = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            int width = matrix.Width;
            int height = matrix.Height;
            Color32[] result = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    result[row + x] = matrix[x, y] ? Foreground : Background;
                }
            }
            return result;
        }
    }
}
