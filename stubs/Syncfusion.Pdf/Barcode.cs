// Part of the stand-in for Syncfusion.Pdf (namespace Syncfusion.Pdf.Barcode): a Code 39 barcode
// drawn as bars (start and stop characters added), with the text optionally shown under or above.
using System.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Barcode;

public enum TextLocation
{
    None,
    Top,
    Bottom
}

public class PdfCode39Barcode
{
    // Code 39: for each character, five bars and four spaces alternating, 'w' wide and 'n' narrow.
    private static readonly Dictionary<char, string> Patterns = new()
    {
        ['0'] = "nnnwwnwnn", ['1'] = "wnnwnnnnw", ['2'] = "nnwwnnnnw", ['3'] = "wnwwnnnnn", ['4'] = "nnnwwnnnw",
        ['5'] = "wnnwwnnnn", ['6'] = "nnwwwnnnn", ['7'] = "nnnwnnwnw", ['8'] = "wnnwnnwnn", ['9'] = "nnwwnnwnn",
        ['A'] = "wnnnnwnnw", ['B'] = "nnwnnwnnw", ['C'] = "wnwnnwnnn", ['D'] = "nnnnwwnnw", ['E'] = "wnnnwwnnn",
        ['F'] = "nnwnwwnnn", ['G'] = "nnnnnwwnw", ['H'] = "wnnnnwwnn", ['I'] = "nnwnnwwnn", ['J'] = "nnnnwwwnn",
        ['K'] = "wnnnnnnww", ['L'] = "nnwnnnnww", ['M'] = "wnwnnnnwn", ['N'] = "nnnnwnnww", ['O'] = "wnnnwnnwn",
        ['P'] = "nnwnwnnwn", ['Q'] = "nnnnnnwww", ['R'] = "wnnnnnwwn", ['S'] = "nnwnnnwwn", ['T'] = "nnnnwnwwn",
        ['U'] = "wwnnnnnnw", ['V'] = "nwwnnnnnw", ['W'] = "wwwnnnnnn", ['X'] = "nwnnwnnnw", ['Y'] = "wwnnwnnnn",
        ['Z'] = "nwwnwnnnn", ['-'] = "nwnnnnwnw", ['.'] = "wwnnnnwnn", [' '] = "nwwnnnwnn", ['*'] = "nwnnwnwnn",
        ['$'] = "nwnwnwnnn", ['/'] = "nwnwnnnwn", ['+'] = "nwnnnwnwn", ['%'] = "nnnwnwnwn"
    };

    private const float WideRatio = 3f;

    public string Text { get; set; } = string.Empty;
    public float BarHeight { get; set; } = 30;
    public float NarrowBarWidth { get; set; } = 1;
    public TextLocation TextDisplayLocation { get; set; } = TextLocation.Bottom;
    public PdfFont Font { get; set; }

    /// <summary>The characters drawn: the text (upper case, unknown characters dropped) between start and stop.</summary>
    private string Encoded => "*" + new string((Text ?? string.Empty).ToUpperInvariant().Where(c => c != '*' && Patterns.ContainsKey(c)).ToArray()) + "*";

    private float TextHeight => TextDisplayLocation == TextLocation.None ? 0 : (Font ?? DefaultFont).Height;

    private static PdfFont DefaultFont => new PdfStandardFont(PdfFontFamily.Helvetica, 8);

    /// <summary>The barcode's natural size at NarrowBarWidth and BarHeight.</summary>
    public SizeF Size
    {
        get
        {
            var encoded = Encoded;
            var width = encoded.Sum(c => Patterns[c].Sum(e => e == 'w' ? WideRatio : 1f)) + (encoded.Length - 1);
            return new SizeF(width * NarrowBarWidth, BarHeight + TextHeight);
        }
    }

    public void Draw(PdfPageBase page, PointF location) => Draw(page.Graphics, location);

    public void Draw(PdfGraphics graphics, PointF location) => Draw(graphics, new RectangleF(location, Size));

    /// <summary>Draws the barcode scaled to the width of bounds.</summary>
    public void Draw(PdfGraphics graphics, RectangleF bounds)
    {
        var natural = Size;
        var scale = bounds.Width > 0 && natural.Width > 0 ? bounds.Width / natural.Width : 1;
        var narrow = NarrowBarWidth * scale;
        var barHeight = bounds.Height > 0 ? Math.Max(1, bounds.Height - TextHeight) : BarHeight;
        var barTop = TextDisplayLocation == TextLocation.Top ? bounds.Y + TextHeight : bounds.Y;
        var brush = new PdfSolidBrush(new PdfColor(0, 0, 0));
        var x = bounds.X;
        foreach (var c in Encoded)
        {
            var pattern = Patterns[c];
            for (var i = 0; i < pattern.Length; i++)
            {
                var width = (pattern[i] == 'w' ? WideRatio : 1f) * narrow;
                if (i % 2 == 0)
                    graphics.DrawRectangle(brush, new RectangleF(x, barTop, width, barHeight));
                x += width;
            }
            x += narrow;
        }
        if (TextDisplayLocation == TextLocation.None)
            return;
        var textTop = TextDisplayLocation == TextLocation.Top ? bounds.Y : barTop + barHeight;
        graphics.DrawString(Text, Font ?? DefaultFont, brush, new RectangleF(bounds.X, textTop, x - bounds.X, TextHeight), new PdfStringFormat(PdfTextAlignment.Center));
    }
}
