using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelraBex.Common.Image;

/// <summary>
/// Loading, resizing and encoding of the pictures kept in the Graphics table (user pictures,
/// image categories, thumbnails). Stored pictures are JPEG: transparent parts are painted with
/// the given background colour first, since JPEG has no transparency.
/// </summary>
public static class ImageManagement
{
    /// <summary>
    /// The largest width or height a picture is kept at; Original keeps its own size.
    /// </summary>
    public enum ImageResolutionSizes
    {
        Original = 0,
        Low = 150,
        Medium = 600,
        High = 1200
    }

    /// <summary>
    /// Decodes stored picture bytes; a decodePixelWidth above 0 decodes at that width. Null or
    /// empty bytes give null.
    /// </summary>
    public static BitmapSource? ConvertFromByteArray(byte[]? imageBytes, int decodePixelWidth = 0)
    {
        if (imageBytes == null || imageBytes.Length == 0)
            return null;

        using var stream = new MemoryStream(imageBytes);
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        if (decodePixelWidth > 0)
            image.DecodePixelWidth = decodePixelWidth;
        image.StreamSource = stream;
        image.EndInit();
        image.Freeze();
        return image;
    }

    public static BitmapSource GetImageSourceFromImageFile(string fileName, SolidColorBrush translateBackgroundColor,
        ImageResolutionSizes imageResolutionSize)
    {
        var decoded = ConvertFromByteArray(File.ReadAllBytes(fileName))
                      ?? throw new InvalidDataException($"{fileName} holds no picture.");
        return Flatten(Resize(decoded, imageResolutionSize), translateBackgroundColor);
    }

    public static byte[] GetByteArrayFromImageFile(string fileName, SolidColorBrush translateBackgroundColor,
        ImageResolutionSizes imageResolutionSize)
        => GetByteArrayFromImageSource(GetImageSourceFromImageFile(fileName, translateBackgroundColor, imageResolutionSize),
            translateBackgroundColor);

    /// <summary>
    /// Encodes a picture as JPEG, painted over the background colour.
    /// </summary>
    public static byte[] GetByteArrayFromImageSource(ImageSource imageSource, SolidColorBrush translateBackgroundColor)
    {
        if (imageSource is not BitmapSource bitmap)
        {
            var drawn = new DrawingVisual();
            using (var context = drawn.RenderOpen())
            {
                context.DrawImage(imageSource, new Rect(0, 0, imageSource.Width, imageSource.Height));
            }

            var target = new RenderTargetBitmap((int)Math.Ceiling(imageSource.Width), (int)Math.Ceiling(imageSource.Height), 96, 96,
                PixelFormats.Pbgra32);
            target.Render(drawn);
            bitmap = target;
        }

        return Encode(Flatten(bitmap, translateBackgroundColor));
    }

    public static byte[] GetImageThumbnailBytes(byte[] original, SolidColorBrush translateBackgroundColor)
        => GetResizedEncodedImageBytes(original, ImageResolutionSizes.Low, translateBackgroundColor);

    public static byte[] GetOriginalEncodedImageBytes(byte[] original, SolidColorBrush translateBackgroundColor)
        => GetResizedEncodedImageBytes(original, ImageResolutionSizes.Original, translateBackgroundColor);

    public static byte[] GetResizedEncodedImageBytes(byte[] original, ImageResolutionSizes imageResolutionSize,
        SolidColorBrush translateBackgroundColor)
    {
        var decoded = ConvertFromByteArray(original) ?? throw new InvalidDataException("No picture to encode.");
        return Encode(Flatten(Resize(decoded, imageResolutionSize), translateBackgroundColor));
    }

    /// <summary>
    /// The picture on the clipboard, or null when it holds none.
    /// </summary>
    public static BitmapSource? PasteImageFromClipboard()
        => Clipboard.ContainsImage() ? Clipboard.GetImage() : null;

    /// <summary>
    /// Writes stored picture bytes to a .jpg file, re-encoding them when they are not JPEG.
    /// </summary>
    public static void SaveImageAsJpeg(string fileName, byte[] imageData)
    {
        bool isJpeg = imageData.Length > 2 && imageData[0] == 0xFF && imageData[1] == 0xD8;
        File.WriteAllBytes(fileName, isJpeg
            ? imageData
            : Encode(Flatten(ConvertFromByteArray(imageData)!, new SolidColorBrush(Colors.White))));
    }

    private static BitmapSource Resize(BitmapSource source, ImageResolutionSizes size)
    {
        int largest = Math.Max(source.PixelWidth, source.PixelHeight);
        if (size == ImageResolutionSizes.Original || largest <= (int)size)
            return source;

        double scale = (double)(int)size / largest;
        var resized = new TransformedBitmap(source, new ScaleTransform(scale, scale));
        resized.Freeze();
        return resized;
    }

    private static BitmapSource Flatten(BitmapSource source, SolidColorBrush background)
    {
        var visual = new DrawingVisual();
        var rect = new Rect(0, 0, source.PixelWidth, source.PixelHeight);
        using (var context = visual.RenderOpen())
        {
            context.DrawRectangle(background, null, rect);
            context.DrawImage(source, rect);
        }

        var target = new RenderTargetBitmap(source.PixelWidth, source.PixelHeight, 96, 96, PixelFormats.Pbgra32);
        target.Render(visual);
        target.Freeze();
        return target;
    }

    private static byte[] Encode(BitmapSource source)
    {
        var encoder = new JpegBitmapEncoder { QualityLevel = 90 };
        encoder.Frames.Add(BitmapFrame.Create(source));
        using var stream = new MemoryStream();
        encoder.Save(stream);
        return stream.ToArray();
    }
}
