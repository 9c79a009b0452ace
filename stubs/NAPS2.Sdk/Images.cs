// Stand-in for NAPS2.Images and NAPS2.Images.Wpf: in-memory scanned images kept as WPF bitmaps,
// their brightness/contrast transforms and saving to a stream.
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NAPS2.Images.Transforms;
using Transform = NAPS2.Images.Transforms.Transform;

namespace NAPS2.Images
{
    public enum ImageFileFormat
    {
        Unknown,
        Bmp,
        Png
    }

    public abstract class ImageContext
    {
    }

    /// <summary>A scanned image held in memory, 32 bits a pixel in BGRA order.</summary>
    public interface IMemoryImage : IDisposable
    {
        int Width { get; }
        int Height { get; }
        IMemoryImage Clone();
        void Transform(Transform transform);
        void Save(Stream stream, ImageFileFormat format);
    }

    public static class MemoryImageExtensions
    {
        /// <summary>Applies the transform to the image itself and returns it.</summary>
        public static IMemoryImage PerformTransform(this IMemoryImage image, Transform transform)
        {
            image.Transform(transform);
            return image;
        }
    }

    /// <summary>One page from a scan.</summary>
    public class ProcessedImage : IDisposable
    {
        public ProcessedImage(IMemoryImage image)
        {
            Image = image;
        }

        public IMemoryImage Image { get; }

        public MemoryStream SaveToMemoryStream(ImageFileFormat format)
        {
            var stream = new MemoryStream();
            Image.Save(stream, format);
            stream.Position = 0;
            return stream;
        }

        public void Dispose() => Image.Dispose();
    }
}

namespace NAPS2.Images.Transforms
{
    public abstract class Transform
    {
    }

    /// <summary>Brightness change from -1000 (black) to 1000 (white).</summary>
    public class BrightnessTransform(int brightness) : Transform
    {
        public int Brightness { get; } = brightness;
    }

    /// <summary>Contrast change from -1000 (flat grey) to 1000 (strongest).</summary>
    public class TrueContrastTransform(int contrast) : Transform
    {
        public int Contrast { get; } = contrast;
    }
}

namespace NAPS2.Images.Wpf
{
    public class WpfImageContext : ImageContext
    {
    }

    public class WpfImage : IMemoryImage
    {
        public WpfImage(WriteableBitmap bitmap)
        {
            Bitmap = bitmap.Format == PixelFormats.Bgra32
                ? bitmap
                : new WriteableBitmap(new FormatConvertedBitmap(bitmap, PixelFormats.Bgra32, null, 0));
        }

        public WriteableBitmap Bitmap { get; }

        public int Width => Bitmap.PixelWidth;

        public int Height => Bitmap.PixelHeight;

        internal static WpfImage CreateBlank(int width, int height, int dpi)
        {
            var bitmap = new WriteableBitmap(width, height, dpi, dpi, PixelFormats.Bgra32, null);
            var pixels = new byte[width * 4 * height];
            Array.Fill(pixels, (byte)255);
            bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), pixels, width * 4, 0);
            return new WpfImage(bitmap);
        }

        public IMemoryImage Clone() => new WpfImage(Bitmap.Clone());

        public void Transform(Transform transform)
        {
            int stride = Width * 4;
            var pixels = new byte[stride * Height];
            Bitmap.CopyPixels(pixels, stride, 0);
            Func<double, double> map = transform switch
            {
                BrightnessTransform b => v => v + b.Brightness / 1000.0 * 255,
                TrueContrastTransform c => ContrastMap(c.Contrast),
                _ => v => v
            };
            for (int i = 0; i < pixels.Length; i += 4)
            {
                // Blue, green and red change; alpha stays.
                for (int k = 0; k < 3; k++)
                {
                    pixels[i + k] = (byte)Math.Clamp(Math.Round(map(pixels[i + k])), 0, 255);
                }
            }
            Bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, Width, Height), pixels, stride, 0);
        }

        private static Func<double, double> ContrastMap(int contrast)
        {
            double amount = Math.Clamp(contrast, -1000, 1000) / 1000.0;
            double factor = amount >= 0 ? 1 / Math.Max(1 - amount, 0.01) : 1 + amount;
            return v => (v - 127.5) * factor + 127.5;
        }

        public void Save(Stream stream, ImageFileFormat format)
        {
            // This stub has no Jpeg or Tiff format, which NAPS2 has, and writes PNG for every
            // format but Bmp, Unknown included.
            BitmapEncoder encoder = format switch
            {
                ImageFileFormat.Bmp => new BmpBitmapEncoder(),
                _ => new PngBitmapEncoder()
            };
            encoder.Frames.Add(BitmapFrame.Create(Bitmap));
            encoder.Save(stream);
        }

        public void Dispose()
        {
        }
    }

    public static class WpfImageExtensions
    {
        public static BitmapSource AsBitmapSource(this IMemoryImage image) =>
            image is WpfImage wpfImage ? wpfImage.Bitmap : throw new ArgumentException("Not a WPF image.", nameof(image));
    }
}
