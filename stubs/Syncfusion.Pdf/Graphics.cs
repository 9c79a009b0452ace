// Part of the stand-in for Syncfusion.Pdf (namespace Syncfusion.Pdf.Graphics): colours, pens,
// brushes, fonts, string formats, images and PdfGraphics, drawing through PDFsharp's XGraphics.
// Coordinates are points from the top left, as in PDFsharp. A template's PdfGraphics records its
// drawing and replays it on every page.
using System.Drawing;
using PdfSharp.Drawing;

namespace Syncfusion.Pdf.Graphics;

public struct PdfColor
{
    public PdfColor(Color color)
    {
        A = color.A;
        R = color.R;
        G = color.G;
        B = color.B;
    }

    public PdfColor(byte red, byte green, byte blue)
    {
        A = 255;
        R = red;
        G = green;
        B = blue;
    }

    public PdfColor(int red, int green, int blue) : this((byte)red, (byte)green, (byte)blue)
    {
    }

    public byte A { get; set; }
    public byte R { get; set; }
    public byte G { get; set; }
    public byte B { get; set; }

    public static PdfColor Empty => new() { A = 0 };

    public static implicit operator PdfColor(Color color) => new(color);

    internal XColor ToXColor(double alpha = 1) => XColor.FromArgb((int)Math.Round(A * alpha), R, G, B);
}

public abstract class PdfBrush
{
    internal abstract XBrush ToXBrush(double alpha);
}

public class PdfSolidBrush : PdfBrush
{
    public PdfSolidBrush(PdfColor color) => Color = color;

    public PdfColor Color { get; set; }

    internal override XBrush ToXBrush(double alpha) => new XSolidBrush(Color.ToXColor(alpha));
}

public static class PdfBrushes
{
    public static PdfBrush Black => new PdfSolidBrush(System.Drawing.Color.Black);
    public static PdfBrush White => new PdfSolidBrush(System.Drawing.Color.White);
    public static PdfBrush Gray => new PdfSolidBrush(System.Drawing.Color.Gray);
    public static PdfBrush DarkGray => new PdfSolidBrush(System.Drawing.Color.DarkGray);
    public static PdfBrush Red => new PdfSolidBrush(System.Drawing.Color.Red);
    public static PdfBrush Blue => new PdfSolidBrush(System.Drawing.Color.Blue);
    public static PdfBrush Transparent => new PdfSolidBrush(System.Drawing.Color.Transparent);
}

public class PdfPen
{
    public PdfPen(PdfColor color) : this(color, 1f)
    {
    }

    public PdfPen(PdfColor color, float width)
    {
        Color = color;
        Width = width;
    }

    public PdfPen(PdfBrush brush) : this(brush is PdfSolidBrush solid ? solid.Color : new PdfColor(0, 0, 0))
    {
    }

    public PdfPen(PdfBrush brush, float width) : this(brush is PdfSolidBrush solid ? solid.Color : new PdfColor(0, 0, 0), width)
    {
    }

    public PdfColor Color { get; set; }
    public float Width { get; set; }

    internal XPen ToXPen(double alpha) => new(Color.ToXColor(alpha), Width);
}

public static class PdfPens
{
    public static PdfPen Black => new(System.Drawing.Color.Black);
    public static PdfPen Gray => new(System.Drawing.Color.Gray);
    public static PdfPen White => new(System.Drawing.Color.White);
    public static PdfPen Red => new(System.Drawing.Color.Red);
    public static PdfPen Transparent => new(System.Drawing.Color.Transparent);
}

public enum PdfFontFamily
{
    Helvetica,
    Courier
}

[Flags]
public enum PdfFontStyle
{
    Regular = 0,
    Bold = 1,
    Italic = 2
}

public enum PdfTextAlignment
{
    Left,
    Center,
    Right
}

public enum PdfVerticalAlignment
{
    Top,
    Middle,
    Bottom
}

public enum PdfWordWrapType
{
    None,
    Word,
    /// <summary>
    /// In this stub, Character is treated like Word by TextLayout. It breaks at spaces and splits
    /// only words too wide for a line, while Syncfusion's Character mode breaks at any character.
    /// </summary>
    Character
}

public abstract class PdfFont
{
    private XFont _xfont;

    protected PdfFont(float size, PdfFontStyle style)
    {
        Size = size;
        Style = style;
    }

    public float Size { get; }
    public PdfFontStyle Style { get; }

    /// <summary>Line height of the font.</summary>
    public float Height => (float)XFont.GetHeight();

    internal abstract string FamilyName { get; }

    internal XFont XFont
    {
        get
        {
            if (_xfont != null)
                return _xfont;
            StandInFontResolver.EnsureInstalled();
            var style = XFontStyleEx.Regular;
            if (Style.HasFlag(PdfFontStyle.Bold))
                style |= XFontStyleEx.Bold;
            if (Style.HasFlag(PdfFontStyle.Italic))
                style |= XFontStyleEx.Italic;
            return _xfont = new XFont(FamilyName, Size, style);
        }
    }

    public SizeF MeasureString(string text) => MeasureString(text, null);

    public SizeF MeasureString(string text, PdfStringFormat format)
    {
        if (string.IsNullOrEmpty(text))
            return new SizeF(0, Height);
        var size = TextMeasure.Measure(text, XFont);
        return new SizeF((float)size.Width + (format?.CharacterSpacing ?? 0) * text.Length, (float)size.Height);
    }

    /// <summary>The size of text wrapped to width.</summary>
    public SizeF MeasureString(string text, float width) => MeasureString(text, width, null);

    public SizeF MeasureString(string text, float width, PdfStringFormat format)
    {
        var lines = TextLayout.Wrap(text, this, width, format);
        return new SizeF(lines.Count == 0 ? 0 : Math.Min(width, lines.Max(l => (float)TextMeasure.Measure(l, XFont).Width)), lines.Count * Height);
    }

    /// <summary>The size of text wrapped to the layout area's width (its height does not cut it).</summary>
    public SizeF MeasureString(string text, SizeF layoutArea, PdfStringFormat format) => MeasureString(text, layoutArea.Width, format);

    public SizeF MeasureString(string text, SizeF layoutArea, PdfStringFormat format, out int charactersFitted, out int linesFilled)
    {
        var lines = TextLayout.Wrap(text, this, layoutArea.Width, format);
        var fit = layoutArea.Height <= 0 ? lines.Count : Math.Min(lines.Count, Math.Max(1, (int)(layoutArea.Height / Height)));
        linesFilled = fit;
        charactersFitted = lines.Take(fit).Sum(l => l.Length);
        return new SizeF(layoutArea.Width, fit * Height);
    }
}

public class PdfStandardFont : PdfFont
{
    public PdfStandardFont(PdfFontFamily fontFamily, float size) : this(fontFamily, size, PdfFontStyle.Regular)
    {
    }

    public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style) : base(size, style)
    {
        FontFamily = fontFamily;
    }

    public PdfStandardFont(PdfStandardFont prototype, float size) : this(prototype.FontFamily, size, prototype.Style)
    {
    }

    public PdfStandardFont(PdfStandardFont prototype, float size, PdfFontStyle style) : this(prototype.FontFamily, size, style)
    {
    }

    public PdfFontFamily FontFamily { get; }

    /// <summary>
    /// Standard fonts are drawn here with the installed Arial or Courier New through PDFsharp,
    /// unlike Syncfusion, which uses the PDF standard fonts Helvetica and Courier.
    /// </summary>
    internal override string FamilyName => FontFamily switch
    {
        PdfFontFamily.Courier => "Courier New",
        _ => "Arial"
    };
}

public class PdfTrueTypeFont : PdfFont
{
    private readonly string _family;

    public PdfTrueTypeFont(System.Drawing.Font font) : this(font, font.SizeInPoints)
    {
    }

    public PdfTrueTypeFont(System.Drawing.Font font, float size) : base(size, FromDrawingStyle(font.Style))
    {
        _family = font.FontFamily.Name;
    }

    /// <summary>
    /// The unicode flag is ignored in this stub, whereas Syncfusion uses it to choose Unicode
    /// encoding for the embedded font.
    /// </summary>
    public PdfTrueTypeFont(System.Drawing.Font font, bool unicode) : this(font)
    {
    }

    public PdfTrueTypeFont(string fontFile, float size) : this(fontFile, size, PdfFontStyle.Regular)
    {
    }

    /// <summary>
    /// The font file is never read here; its file name without extension is taken as the family
    /// name of an installed font, whereas Syncfusion loads the font from the file itself.
    /// </summary>
    public PdfTrueTypeFont(string fontFile, float size, PdfFontStyle style) : base(size, style)
    {
        _family = Path.GetFileNameWithoutExtension(fontFile);
    }

    internal override string FamilyName => _family;

    private static PdfFontStyle FromDrawingStyle(System.Drawing.FontStyle style)
    {
        var result = PdfFontStyle.Regular;
        if (style.HasFlag(System.Drawing.FontStyle.Bold))
            result |= PdfFontStyle.Bold;
        if (style.HasFlag(System.Drawing.FontStyle.Italic))
            result |= PdfFontStyle.Italic;
        return result;
    }
}

public class PdfStringFormat
{
    public PdfStringFormat()
    {
    }

    public PdfStringFormat(PdfTextAlignment alignment)
    {
        Alignment = alignment;
    }

    public PdfStringFormat(PdfTextAlignment alignment, PdfVerticalAlignment lineAlignment)
    {
        Alignment = alignment;
        LineAlignment = lineAlignment;
    }

    public PdfTextAlignment Alignment { get; set; }
    public PdfVerticalAlignment LineAlignment { get; set; }
    public PdfWordWrapType WordWrap { get; set; } = PdfWordWrapType.Word;
    public float CharacterSpacing { get; set; }
    public bool LineLimit { get; set; } = true;
    public float ParagraphIndent { get; set; }
}

/// <summary>Measures text with PDFsharp outside any page.</summary>
internal static class TextMeasure
{
    private static XGraphics _measure;
    private static readonly object Gate = new();

    public static XSize Measure(string text, XFont font)
    {
        lock (Gate)
        {
            _measure ??= XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
            return _measure.MeasureString(text ?? string.Empty, font);
        }
    }
}

/// <summary>Breaks text into lines that fit a width.</summary>
internal static class TextLayout
{
    public static List<string> Wrap(string text, PdfFont font, float width, PdfStringFormat format)
    {
        var lines = new List<string>();
        if (string.IsNullOrEmpty(text))
            return lines;
        var paragraphs = text.Replace("\r\n", "\n").Split('\n');
        foreach (var paragraph in paragraphs)
        {
            if (width <= 0 || format?.WordWrap == PdfWordWrapType.None || Fits(paragraph, font, width))
            {
                lines.Add(paragraph);
                continue;
            }
            var current = string.Empty;
            foreach (var word in paragraph.Split(' '))
            {
                var candidate = current.Length == 0 ? word : current + " " + word;
                if (Fits(candidate, font, width))
                {
                    current = candidate;
                    continue;
                }
                if (current.Length > 0)
                    lines.Add(current);
                current = word;
                // A word wider than the line is broken by characters.
                while (!Fits(current, font, width) && current.Length > 1)
                {
                    var cut = current.Length - 1;
                    while (cut > 1 && !Fits(current[..cut], font, width))
                        cut--;
                    lines.Add(current[..cut]);
                    current = current[cut..];
                }
            }
            lines.Add(current);
        }
        return lines;
    }

    private static bool Fits(string text, PdfFont font, float width) => TextMeasure.Measure(text, font.XFont).Width <= width + 0.01;
}

public abstract class PdfImage
{
    internal abstract XImage XImage { get; }

    public float Width => (float)XImage.PointWidth;
    public float Height => (float)XImage.PointHeight;
    public SizeF PhysicalDimension => new(Width, Height);
}

public class PdfBitmap : PdfImage
{
    private readonly byte[] _data;
    private XImage _image;

    public PdfBitmap(Stream stream)
    {
        using var copy = new MemoryStream();
        stream.CopyTo(copy);
        _data = copy.ToArray();
    }

    public PdfBitmap(string path)
    {
        _data = File.ReadAllBytes(path);
    }

    internal byte[] Data => _data;

    internal override XImage XImage => _image ??= XImage.FromStream(new MemoryStream(_data));
}

/// <summary>
/// Drawing surface of a page or template. Text is laid out in a rectangle by the string format
/// (alignment, vertical alignment, word wrap); transparency applies to what is drawn after it.
/// </summary>
public class PdfGraphics
{
    private readonly Func<XGraphics> _target;
    private readonly List<Action<PdfGraphics>> _recording;
    private readonly Stack<(XGraphicsState State, double Alpha)> _states = new();
    private double _alpha = 1;

    internal PdfGraphics(Func<XGraphics> target, SizeF clientSize)
    {
        _target = target;
        ClientSize = clientSize;
    }

    /// <summary>A recording surface (templates): drawing is kept and replayed with Replay.</summary>
    internal PdfGraphics(SizeF size)
    {
        _recording = new List<Action<PdfGraphics>>();
        ClientSize = size;
    }

    public SizeF ClientSize { get; internal set; }
    public SizeF Size => ClientSize;

    /// <summary>Page number and count while a template is replayed on a page.</summary>
    internal int PageNumber { get; set; }
    internal int PageCount { get; set; }

    internal void Replay(PdfGraphics target)
    {
        foreach (var op in _recording)
            op(target);
    }

    private bool Record(Action<PdfGraphics> op)
    {
        if (_recording == null)
            return false;
        _recording.Add(op);
        return true;
    }

    private XGraphics G => _target();

    /// <summary>Runs draw now, or at replay time on a recording surface.</summary>
    internal void DrawDeferred(Action<PdfGraphics> draw)
    {
        if (Record(draw))
            return;
        draw(this);
    }

    public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point)
        => DrawString(s, font, null, brush, point, null);

    public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point, PdfStringFormat format)
        => DrawString(s, font, null, brush, point, format);

    public void DrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, PointF point)
        => DrawString(s, font, pen, brush, point, null);

    public void DrawString(string s, PdfFont font, PdfBrush brush, float x, float y)
        => DrawString(s, font, null, brush, new PointF(x, y), null);

    public void DrawString(string s, PdfFont font, PdfBrush brush, float x, float y, PdfStringFormat format)
        => DrawString(s, font, null, brush, new PointF(x, y), format);

    public void DrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, float x, float y)
        => DrawString(s, font, pen, brush, new PointF(x, y), null);

    public void DrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, PointF point, PdfStringFormat format)
    {
        if (Record(g => g.DrawString(s, font, pen, brush, point, format)))
            return;
        if (string.IsNullOrEmpty(s))
            return;
        // A point gives the top-left corner of the text (right/centre alignment measure from it).
        var size = font.MeasureString(s, format);
        var x = format?.Alignment switch
        {
            PdfTextAlignment.Right => point.X - size.Width,
            PdfTextAlignment.Center => point.X - size.Width / 2,
            _ => point.X
        };
        // A pen only lends its colour when no brush is given, and no outline is drawn; Syncfusion
        // strokes the glyph outlines with the pen, and it does so alongside any brush fill.
        DrawLine(s, font, brush ?? (pen != null ? new PdfSolidBrush(pen.Color) : PdfBrushes.Black), x, point.Y);
    }

    public void DrawString(string s, PdfFont font, PdfBrush brush, RectangleF layoutRectangle)
        => DrawString(s, font, null, brush, layoutRectangle, null);

    public void DrawString(string s, PdfFont font, PdfBrush brush, RectangleF layoutRectangle, PdfStringFormat format)
        => DrawString(s, font, null, brush, layoutRectangle, format);

    public void DrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, RectangleF layoutRectangle)
        => DrawString(s, font, pen, brush, layoutRectangle, null);

    public void DrawString(string s, PdfFont font, PdfPen pen, PdfBrush brush, RectangleF layoutRectangle, PdfStringFormat format)
    {
        if (Record(g => g.DrawString(s, font, pen, brush, layoutRectangle, format)))
            return;
        if (string.IsNullOrEmpty(s))
            return;
        var lines = TextLayout.Wrap(s, font, layoutRectangle.Width, format);
        var lineHeight = font.Height;
        if (layoutRectangle.Height > 0 && format?.LineLimit != false)
        {
            var maxLines = Math.Max(1, (int)((layoutRectangle.Height + 0.5f) / lineHeight));
            if (lines.Count > maxLines)
                lines = lines.Take(maxLines).ToList();
        }
        var textHeight = lines.Count * lineHeight;
        var top = format?.LineAlignment switch
        {
            PdfVerticalAlignment.Middle when layoutRectangle.Height > 0 => layoutRectangle.Y + (layoutRectangle.Height - textHeight) / 2,
            PdfVerticalAlignment.Bottom when layoutRectangle.Height > 0 => layoutRectangle.Bottom - textHeight,
            _ => layoutRectangle.Y
        };
        var fill = brush ?? (pen != null ? new PdfSolidBrush(pen.Color) : PdfBrushes.Black);
        for (var i = 0; i < lines.Count; i++)
        {
            var width = (float)TextMeasure.Measure(lines[i], font.XFont).Width;
            var indent = i == 0 ? format?.ParagraphIndent ?? 0 : 0;
            var x = format?.Alignment switch
            {
                PdfTextAlignment.Right => layoutRectangle.Right - width,
                PdfTextAlignment.Center => layoutRectangle.X + (layoutRectangle.Width - width) / 2,
                _ => layoutRectangle.X + indent
            };
            DrawLine(lines[i], font, fill, x, top + i * lineHeight);
        }
    }

    private void DrawLine(string text, PdfFont font, PdfBrush brush, float x, float y)
    {
        var xfont = font.XFont;
        G.DrawString(text, xfont, brush.ToXBrush(_alpha), new XRect(x, y, Math.Max(1, TextMeasure.Measure(text, xfont).Width), font.Height), XStringFormats.TopLeft);
    }

    public void DrawRectangle(PdfPen pen, RectangleF rectangle) => DrawRectangle(pen, null, rectangle);

    public void DrawRectangle(PdfBrush brush, RectangleF rectangle) => DrawRectangle(null, brush, rectangle);

    public void DrawRectangle(PdfPen pen, float x, float y, float width, float height) => DrawRectangle(pen, null, new RectangleF(x, y, width, height));

    public void DrawRectangle(PdfBrush brush, float x, float y, float width, float height) => DrawRectangle(null, brush, new RectangleF(x, y, width, height));

    public void DrawRectangle(PdfPen pen, PdfBrush brush, float x, float y, float width, float height) => DrawRectangle(pen, brush, new RectangleF(x, y, width, height));

    public void DrawRectangle(PdfPen pen, PdfBrush brush, RectangleF rectangle)
    {
        if (Record(g => g.DrawRectangle(pen, brush, rectangle)))
            return;
        var rect = new XRect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        if (pen != null && brush != null)
            G.DrawRectangle(pen.ToXPen(_alpha), brush.ToXBrush(_alpha), rect);
        else if (brush != null)
            G.DrawRectangle(brush.ToXBrush(_alpha), rect);
        else if (pen != null)
            G.DrawRectangle(pen.ToXPen(_alpha), rect);
    }

    public void DrawLine(PdfPen pen, PointF point1, PointF point2) => DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y);

    public void DrawLine(PdfPen pen, float x1, float y1, float x2, float y2)
    {
        if (Record(g => g.DrawLine(pen, x1, y1, x2, y2)))
            return;
        G.DrawLine(pen.ToXPen(_alpha), x1, y1, x2, y2);
    }

    public void DrawImage(PdfImage image, PointF point) => DrawImage(image, point.X, point.Y, image.Width, image.Height);

    public void DrawImage(PdfImage image, float x, float y) => DrawImage(image, x, y, image.Width, image.Height);

    public void DrawImage(PdfImage image, RectangleF rectangle) => DrawImage(image, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

    public void DrawImage(PdfImage image, PointF point, SizeF size) => DrawImage(image, point.X, point.Y, size.Width, size.Height);

    public void DrawImage(PdfImage image, float x, float y, float width, float height)
    {
        if (Record(g => g.DrawImage(image, x, y, width, height)))
            return;
        G.DrawImage(image.XImage, x, y, width, height);
    }

    /// <summary>
    /// Syncfusion's Save returns a PdfGraphicsState to pass to Restore later, while this one
    /// returns nothing.
    /// </summary>
    public void Save()
    {
        if (Record(g => g.Save()))
            return;
        _states.Push((G.Save(), _alpha));
    }

    /// <summary>Drawing after this call is this opaque (0 transparent .. 1 opaque).</summary>
    public void SetTransparency(float alpha)
    {
        if (Record(g => g.SetTransparency(alpha)))
            return;
        _alpha = Math.Clamp(alpha, 0f, 1f);
    }

    public void RotateTransform(float angle)
    {
        if (Record(g => g.RotateTransform(angle)))
            return;
        G.RotateTransform(angle);
    }
}
