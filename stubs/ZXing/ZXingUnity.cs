// Stand-in for the Unity build of ZXing.Net, which the served ZXing.Net package does not include:
// BarcodeWriter drawing to Unity's Color32 pixels and BarcodeReader reading them. The encoding and
// decoding are the served package's own; rows run bottom-up, as Unity keeps texture pixels.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            // The colours are fixed black on white here, where ZXing.Net's renderer takes them
            // from its Foreground and Background properties.
            Color32 black = new Color32(0, 0, 0, 255), white = new Color32(255, 255, 255, 255);
            Color32[] pixels = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    pixels[(matrix.Height - 1 - y) * matrix.Width + x] = matrix[x, y] ? black : white;
            return pixels;
        }
    }

    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter() { Renderer = new Color32Renderer(); }
    }

    public class Color32LuminanceSource : BaseLuminanceSource
    {
        public Color32LuminanceSource(Color32[] pixels, int width, int height) : base(width, height)
        {
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    luminances[y * width + x] = (byte)((c.r * 19562 + c.g * 38550 + c.b * 7424) >> 16);
                }
        }

        Color32LuminanceSource(byte[] luminanceArray, int width, int height) : base(luminanceArray, width, height) { }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height) => new Color32LuminanceSource(newLuminances, width, height);
    }

    public class BarcodeReader : BarcodeReaderGeneric, IBarcodeReader
    {
        public Result Decode(Color32[] rawColor32, int width, int height) => Decode(new Color32LuminanceSource(rawColor32, width, height));
    }

    public static class BarcodeReaderColor32Extensions
    {
        public static Result Decode(this IBarcodeReader reader, Color32[] rawColor32, int width, int height) =>
            reader.Decode(new Color32LuminanceSource(rawColor32, width, height));
    }
}
