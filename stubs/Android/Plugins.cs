// Stands in for the Android parts of Plugin.CurrentActivity and Plugin.Permissions, and for ZXing.Mobile's Android renderer over the real ZXing.Net.
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public class CrossCurrentActivity : ICurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CrossCurrentActivity();

        /// <summary>The activity resumed last (set by the device).</summary>
        public Activity Activity { get; set; }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>CrossPermissions answers at once on this device, so no request waits for this result.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace ZXing.Mobile
{
    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
        public BarcodeWriter() => Renderer = new BitmapRenderer();
    }

    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Color Foreground { get; set; } = Color.Black;

        public Color Background { get; set; } = Color.White;

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var pixels = new int[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? Foreground.Argb : Background.Argb;
            return new Bitmap(matrix.Width, matrix.Height, pixels);
        }
    }
}
