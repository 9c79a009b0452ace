/*
 * A text element that draws strings into rectangles on a page, using a pen, string format and
 * layout held in static fields. Initialize sets the defaults every constructor relies on: visible,
 * bold 8-point Helvetica, left and middle alignment, black text and a 500 by 25 box. The PrintText
 * overloads set colour and alignment, store the text and bounds, then call DrawElement. The
 * PrintText4 overloads do the same but draw through Draw4Up, which repeats the text at four offset
 * positions.
 */
using System.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Page = Syncfusion.Pdf.PdfPage;

namespace WelraBex.Common.Pdf;

public class CogPdfTextOverlayElement : PdfTextElement
{
    private static readonly PdfPen TextPen = new PdfPen(Color.Black, 0.1f);
    private static readonly PdfStringFormat StringFmt = new PdfStringFormat { Alignment = PdfTextAlignment.Left, LineAlignment = PdfVerticalAlignment.Middle, ParagraphIndent = 0f };
    private static readonly PdfLayoutFormat TextLayout = new PdfLayoutFormat
    {
        Layout = PdfLayoutType.OnePage,
        Break = PdfLayoutBreakType.FitElement,
    };

    public PdfTextAlignment Alignment { get; set; }

    public PdfVerticalAlignment LineAlignment { get; set; }

    public PdfColor TextColor { get; set; }

    public RectangleF Bounds { get; set; }

    public bool Visible { get; set; }

    public string BindingName { get; set; }

    public CogPdfTextOverlayElement()
    {
        Initialize();
    }

    public CogPdfTextOverlayElement(string text) : base(text)
    {
        Initialize();
    }

    public CogPdfTextOverlayElement(string text, RectangleF bounds, PdfFont font, PdfPen pen, PdfBrush brush, PdfTextAlignment al, PdfVerticalAlignment vl) : base(text, font, TextPen, PdfBrushes.Black, StringFmt)
    {
        Initialize();
        // Initialize has just set the default font, so a null font argument keeps that default.
        Font = font ?? Font;
        Alignment = al;
        LineAlignment = vl;
        Bounds = bounds;
    }

    public void Initialize()
    {
        Visible = true;
        Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8f, PdfFontStyle.Bold);
        Alignment = PdfTextAlignment.Left;
        LineAlignment = PdfVerticalAlignment.Middle;
        TextColor = Color.Black;
        Bounds = new RectangleF(0.0f, 0.0f, 500f, 25f);
        StringFormat = StringFmt;
    }

    public void PrintText4(Page page, string text, RectangleF bounds, PdfTextAlignment al, PdfColor color, float penWidth)
    {
        TextColor = color;
        Brush = new PdfSolidBrush(color);
        StringFormat.Alignment = al;
        StringFormat.LineAlignment = LineAlignment;
        PrintText4(page, text, bounds, al);
    }

    public void PrintText4(Page page, string text, RectangleF bounds, PdfTextAlignment al)
    {
        StringFormat.Alignment = al;
        StringFormat.LineAlignment = LineAlignment;
        PrintText4(page, text, bounds);
    }

    public void PrintText4(Page page, string text, RectangleF bounds)
    {
        // Null text returns before Text and Bounds change, so the previous values stay; empty text
        // is stored, but DrawElement skips it.
        if (text == null) return;
        Text = text;
        Bounds = bounds;
        Draw4Up(page);
    }

    public void PrintText(Page page, string text, RectangleF bounds, PdfTextAlignment al, PdfColor color, float penWidth)
    {
        TextColor = color;
        Brush = new PdfSolidBrush(color);
        StringFormat.Alignment = al;
        StringFormat.LineAlignment = LineAlignment;
        PrintText(page, text, bounds, al);
    }

    public void PrintText(Page page, string text, RectangleF bounds, PdfTextAlignment al)
    {
        StringFormat.Alignment = al;
        StringFormat.LineAlignment = LineAlignment;
        PrintText(page, text, bounds);
    }

    public void PrintText(Page page, string text, RectangleF bounds)
    {
        if (text == null) return;
        Text = text;
        Bounds = bounds;
        DrawElement(page);
    }

    public void Draw4Up(Page page)
    {
        DrawElement(page);
        // Example trace: bounds at (10, 20) draw at (10, 20), (305.47, 20), (305.47, 406.84) and
        // then (10, 406.84). Bounds is left at that last position for the next call.
        Bounds = new RectangleF(Bounds.X + 295.47f, Bounds.Y, Bounds.Width, Bounds.Height);
        DrawElement(page);
        Bounds = new RectangleF(Bounds.X, Bounds.Y + 386.84f, Bounds.Width, Bounds.Height);
        DrawElement(page);
        Bounds = new RectangleF(Bounds.X - 295.47f, Bounds.Y, Bounds.Width, Bounds.Height);
        DrawElement(page);
    }

    public void DrawElement(Page page)
    {
        // Each guard returns silently, so callers get no signal when nothing is drawn.
        if (page == null) return;
        if (!Visible) return;
        if (string.IsNullOrEmpty(Text)) return;
        Draw(page, Bounds, TextLayout);
    }
}
