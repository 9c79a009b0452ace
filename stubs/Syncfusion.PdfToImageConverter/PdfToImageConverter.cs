// Stand-in for Syncfusion.PdfToImageConverter: no PDF renderer is rebuilt here. Each page comes
// back as a blank white PNG of the page's size (read with PDFsharp), so previews keep their shape.
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Pdf.IO;

namespace Syncfusion.PdfToImageConverter;

public class PdfToImageConverter
{
    private readonly List<Size> _pageSizes = [];

    public int PageCount => _pageSizes.Count;

    /// <summary>Reads the page sizes of the PDF in the stream.</summary>
    public void Load(Stream stream)
    {
        _pageSizes.Clear();
        using var document = PdfReader.Open(stream, PdfDocumentOpenMode.Import);
        foreach (var page in document.Pages)
        {
            _pageSizes.Add(new Size(page.Width.Point, page.Height.Point));
        }
    }

    /// <summary>Returns the page as a PNG stream at 96 dpi (one pixel per 0.75 point).</summary>
    public Stream Convert(int pageIndex, bool keepTransparency, bool isSkipAnnotations)
    {
        var size = _pageSizes[pageIndex];
        int width = Math.Max(1, (int)Math.Round(size.Width * 96 / 72));
        int height = Math.Max(1, (int)Math.Round(size.Height * 96 / 72));
        var visual = new DrawingVisual();
        using (var context = visual.RenderOpen())
        {
            if (!keepTransparency)
            {
                context.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
            }
        }
        var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        var output = new MemoryStream();
        encoder.Save(output);
        output.Position = 0;
        return output;
    }
}
