// Part of the stand-in for Syncfusion.Pdf: layout elements (text elements, page number fields)
// that draw themselves on a page and, when paginating, flow onto following pages.
using System.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfLayoutType
    {
        Paginate,
        OnePage
    }

    public enum PdfLayoutBreakType
    {
        FitPage,
        FitElement,
        FitColumnsToPage
    }

    public class PdfLayoutFormat
    {
        public PdfLayoutFormat()
        {
        }

        public PdfLayoutFormat(PdfLayoutFormat baseFormat)
        {
            Layout = baseFormat.Layout;
            Break = baseFormat.Break;
            PaginateBounds = baseFormat.PaginateBounds;
        }

        public PdfLayoutType Layout { get; set; }
        /// <summary>
        /// No layout in this stub reads Break, whereas Syncfusion uses it to decide whether an
        /// element that does not fit starts on the next page.
        /// </summary>
        public PdfLayoutBreakType Break { get; set; }

        /// <summary>The area used on pages after the first; empty for the page's whole client area.</summary>
        public RectangleF PaginateBounds { get; set; }
    }

    /// <summary>Where a layout ended: the last page and the bounds drawn on it.</summary>
    public class PdfLayoutResult
    {
        public PdfLayoutResult(PdfPage page, RectangleF bounds)
        {
            Page = page;
            Bounds = bounds;
        }

        public PdfPage Page { get; }
        public RectangleF Bounds { get; }
    }

    public abstract class PdfLayoutElement
    {
        public PdfLayoutResult Draw(PdfPage page, PointF location) => Draw(page, location, null);

        public PdfLayoutResult Draw(PdfPage page, float x, float y) => Draw(page, new PointF(x, y), null);

        public PdfLayoutResult Draw(PdfPage page, PointF location, PdfLayoutFormat format)
            => Draw(page, new RectangleF(location, new SizeF(0, 0)), format);

        public PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle) => Draw(page, layoutRectangle, null);

        public PdfLayoutResult Draw(PdfPage page, float x, float y, PdfLayoutFormat format) => Draw(page, new PointF(x, y), format);

        public PdfLayoutResult Draw(PdfPage page, float x, float y, float width, PdfLayoutFormat format)
            => Draw(page, new RectangleF(x, y, width, 0), format);

        public PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle, PdfLayoutFormat format)
            => Layout(page, layoutRectangle, format ?? new PdfLayoutFormat());

        /// <summary>Draws on a page that is not part of a new document (a loaded page), on one page only.</summary>
        public PdfLayoutResult Draw(PdfPageBase page, RectangleF layoutRectangle, PdfLayoutFormat format)
        {
            if (page is PdfPage newPage)
                return Layout(newPage, layoutRectangle, format ?? new PdfLayoutFormat());
            DrawOn(page.Graphics, layoutRectangle);
            return new PdfLayoutResult(null, layoutRectangle);
        }

        public PdfLayoutResult Draw(PdfPageBase page, PointF location)
            => Draw(page, new RectangleF(location, SizeF.Empty), null);

        public void Draw(PdfGraphics graphics, PointF location) => DrawOn(graphics, new RectangleF(location, SizeF.Empty));

        public void Draw(PdfGraphics graphics, float x, float y) => Draw(graphics, new PointF(x, y));

        public void Draw(PdfGraphics graphics, RectangleF bounds) => DrawOn(graphics, bounds);

        /// <summary>Lays the element out from page, adding pages when it paginates.</summary>
        internal abstract PdfLayoutResult Layout(PdfPage page, RectangleF bounds, PdfLayoutFormat format);

        /// <summary>Draws the element on one surface, inside bounds (zero width or height: to the edge).</summary>
        internal abstract void DrawOn(PdfGraphics graphics, RectangleF bounds);
    }

    /// <summary>A rectangle drawn with a pen and/or brush.</summary>
    public class PdfRectangle : PdfLayoutElement
    {
        public PdfRectangle(float width, float height) : this(null, null, new RectangleF(0, 0, width, height))
        {
        }

        public PdfRectangle(RectangleF rectangle) : this(null, null, rectangle)
        {
        }

        public PdfRectangle(PdfPen pen, RectangleF rectangle) : this(pen, null, rectangle)
        {
        }

        public PdfRectangle(PdfBrush brush, RectangleF rectangle) : this(null, brush, rectangle)
        {
        }

        public PdfRectangle(PdfPen pen, PdfBrush brush, RectangleF rectangle)
        {
            Pen = pen ?? (brush == null ? PdfPens.Black : null);
            Brush = brush;
            Bounds = rectangle;
        }

        public PdfPen Pen { get; set; }
        public PdfBrush Brush { get; set; }
        public RectangleF Bounds { get; set; }

        /// <summary>Drawn at its bounds moved by the given location.</summary>
        internal override void DrawOn(PdfGraphics graphics, RectangleF bounds)
            => graphics.DrawRectangle(Pen, Brush, new RectangleF(bounds.X + Bounds.X, bounds.Y + Bounds.Y, Bounds.Width, Bounds.Height));

        internal override PdfLayoutResult Layout(PdfPage page, RectangleF bounds, PdfLayoutFormat format)
        {
            DrawOn(page.Graphics, bounds);
            return new PdfLayoutResult(page, new RectangleF(bounds.X + Bounds.X, bounds.Y + Bounds.Y, Bounds.Width, Bounds.Height));
        }
    }

    /// <summary>Text laid out by words in a rectangle; with Paginate it continues on new pages.</summary>
    public class PdfTextElement : PdfLayoutElement
    {
        public PdfTextElement()
        {
        }

        public PdfTextElement(string text)
        {
            Text = text;
        }

        public PdfTextElement(string text, PdfFont font)
        {
            Text = text;
            Font = font;
        }

        public PdfTextElement(string text, PdfFont font, PdfPen pen)
        {
            Text = text;
            Font = font;
            Pen = pen;
        }

        public PdfTextElement(string text, PdfFont font, PdfBrush brush)
        {
            Text = text;
            Font = font;
            Brush = brush;
        }

        public PdfTextElement(string text, PdfFont font, PdfPen pen, PdfBrush brush, PdfStringFormat format)
        {
            Text = text;
            Font = font;
            Pen = pen;
            Brush = brush;
            StringFormat = format;
        }

        public string Text { get; set; }
        public PdfFont Font { get; set; }
        public PdfPen Pen { get; set; }
        public PdfBrush Brush { get; set; }
        public PdfStringFormat StringFormat { get; set; }

        private PdfFont UsedFont => Font ?? new PdfStandardFont(PdfFontFamily.Helvetica, 8);
        /// <summary>
        /// The pen is never stroked here; it only gives the fill colour when no brush is set,
        /// whereas Syncfusion outlines the text with it.
        /// </summary>
        private PdfBrush UsedBrush => Brush ?? (Pen != null ? new PdfSolidBrush(Pen.Color) : PdfBrushes.Black);

        internal override void DrawOn(PdfGraphics graphics, RectangleF bounds)
        {
            if (string.IsNullOrEmpty(Text))
                return;
            if (bounds.Width <= 0)
                bounds.Width = Math.Max(1, graphics.ClientSize.Width - bounds.X);
            if (bounds.Height <= 0)
                bounds.Height = Math.Max(UsedFont.Height, graphics.ClientSize.Height - bounds.Y);
            graphics.DrawString(Text, UsedFont, null, UsedBrush, bounds, StringFormat);
        }

        internal override PdfLayoutResult Layout(PdfPage page, RectangleF bounds, PdfLayoutFormat format)
        {
            var font = UsedFont;
            var client = page.GetClientSize();
            var width = bounds.Width > 0 ? bounds.Width : client.Width - bounds.X;
            var lines = TextLayout.Wrap(Text ?? string.Empty, font, width, StringFormat);
            var lineHeight = font.Height;
            var area = new RectangleF(bounds.X, bounds.Y, width, bounds.Height > 0 ? bounds.Height : client.Height - bounds.Y);
            var current = page;
            var index = 0;
            while (true)
            {
                var fit = Math.Max(1, (int)((area.Height + 0.5f) / lineHeight));
                var take = format.Layout == PdfLayoutType.OnePage ? lines.Count - index : Math.Min(fit, lines.Count - index);
                var chunk = string.Join("\n", lines.Skip(index).Take(take));
                var drawArea = area;
                if (bounds.Height <= 0 || format.Layout == PdfLayoutType.Paginate)
                    drawArea.Height = Math.Max(lineHeight, take * lineHeight);
                if (take > 0)
                    current.Graphics.DrawString(chunk, font, null, UsedBrush, drawArea, FormatFor(bounds));
                index += take;
                var used = new RectangleF(area.X, area.Y, area.Width, bounds.Height > 0 && format.Layout == PdfLayoutType.OnePage ? area.Height : Math.Max(lineHeight, take * lineHeight));
                if (index >= lines.Count || format.Layout == PdfLayoutType.OnePage)
                    return new PdfLayoutResult(current, used);
                current = NextPage(current);
                var next = format.PaginateBounds;
                area = next.IsEmpty ? new RectangleF(bounds.X, 0, width, current.GetClientSize().Height) : next;
            }
        }

        /// <summary>Vertical alignment only applies inside a fixed rectangle.</summary>
        private PdfStringFormat FormatFor(RectangleF bounds)
        {
            if (StringFormat == null || bounds.Height > 0)
                return StringFormat;
            return new PdfStringFormat(StringFormat.Alignment)
            {
                WordWrap = StringFormat.WordWrap,
                CharacterSpacing = StringFormat.CharacterSpacing,
                ParagraphIndent = StringFormat.ParagraphIndent
            };
        }

        /// <summary>The page after page in its document, added when it is the last.</summary>
        internal static PdfPage NextPage(PdfPage page)
        {
            var pages = page.Owner.Pages;
            var at = pages.IndexOf(page);
            return at >= 0 && at + 1 < pages.Count ? pages[at + 1] : pages.Add();
        }
    }
}

namespace Syncfusion.Pdf
{
    using Syncfusion.Pdf.Graphics;

    /// <summary>A piece of text computed when drawn (page numbers in templates).</summary>
    public abstract class PdfAutomaticField : PdfLayoutElement
    {
        protected PdfAutomaticField(PdfFont font, PdfBrush brush)
        {
            Font = font;
            Brush = brush;
        }

        public PdfFont Font { get; set; }
        public PdfBrush Brush { get; set; }
        public PdfStringFormat StringFormat { get; set; }
        public RectangleF Bounds { get; set; }

        internal abstract string GetValue(PdfGraphics graphics);

        internal override void DrawOn(PdfGraphics graphics, RectangleF bounds)
        {
            // Templates record the call and replay it on each page, when the numbers are known.
            graphics.DrawDeferred(g => g.DrawString(GetValue(g), Font, null, Brush ?? PdfBrushes.Black,
                bounds.Width > 0 ? bounds : new RectangleF(bounds.Location, Bounds.Size), StringFormat));
        }

        internal override PdfLayoutResult Layout(PdfPage page, RectangleF bounds, PdfLayoutFormat format)
        {
            var pages = page.Owner.Pages;
            var g = page.Graphics;
            g.PageNumber = pages.IndexOf(page) + 1;
            g.PageCount = pages.Count;
            DrawOn(g, bounds);
            return new PdfLayoutResult(page, bounds);
        }
    }

    public class PdfPageNumberField : PdfAutomaticField
    {
        public PdfPageNumberField(PdfFont font) : base(font, null)
        {
        }

        public PdfPageNumberField(PdfFont font, PdfBrush brush) : base(font, brush)
        {
        }

        internal override string GetValue(PdfGraphics graphics) => graphics.PageNumber.ToString();
    }

    public class PdfPageCountField : PdfAutomaticField
    {
        public PdfPageCountField(PdfFont font) : base(font, null)
        {
        }

        public PdfPageCountField(PdfFont font, PdfBrush brush) : base(font, brush)
        {
        }

        internal override string GetValue(PdfGraphics graphics) => graphics.PageCount.ToString();
    }

    /// <summary>Text with {0}, {1}... filled by the values of its automatic fields.</summary>
    public class PdfCompositeField : PdfAutomaticField
    {
        public PdfCompositeField(PdfFont font, PdfBrush brush, string text, params PdfAutomaticField[] list) : base(font, brush)
        {
            Text = text;
            AutomaticFields = list;
        }

        public string Text { get; set; }
        public PdfAutomaticField[] AutomaticFields { get; set; }

        internal override string GetValue(PdfGraphics graphics)
            => string.Format(Text ?? string.Empty, (AutomaticFields ?? Array.Empty<PdfAutomaticField>()).Select(f => (object)f.GetValue(graphics)).ToArray());
    }
}
