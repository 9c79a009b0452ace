/*
 * Holds what is needed to redraw a loaded form field as plain page content: a layout element, its
 * bounds and layout format, a visibility flag and the text to print. Each constructor builds this
 * from one field type. Text boxes and combo boxes get a text element, check boxes get a bordered
 * rectangle plus a separate text element for the mark, and any other field gets only a name with
 * nothing to draw. DrawElement chooses its drawing path from the type recorded by the constructor
 * and draws PrintText into the field's bounds.
 */
using System.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using Page = Syncfusion.Pdf.PdfPage;

namespace WelraBex.Common.Pdf;

public class CogPdfFormFieldElement
{
    public PdfLayoutElement Element { get; set; }

    public PdfLayoutElement Element2 { get; set; }

    public RectangleF Bounds { get; set; }

    public PointF Location;

    public string PrintText { get; set; }

    public PdfLayoutFormat LayoutFormat { get; set; }

    public bool Visible { get; set; }

    public string Name { get; set; }

    public int FieldIndex { get; set; }

    /// <summary>
    /// CogPdfForm reads this when filling the form: "true" checks a check box, any other text sets
    /// a text box, and non-empty text selects a combo value.
    /// </summary>
    public string FieldText { get; set; }

    /// <summary>
    /// Matched by name in DrawElement; text boxes record PdfTextElement here rather than their own
    /// field type, and both names lead to the same text path.
    /// </summary>
    private Type ElementType { get; }

    public CogPdfFormFieldElement(PdfLoadedField field)
    {
        Name = field.Name;
        Element = null;
        ElementType = typeof(PdfLoadedField);
        Visible = false;
    }

    public CogPdfFormFieldElement(PdfLoadedComboBoxField field)
    {
        var sf = new PdfStringFormat
        {
            Alignment = PdfTextAlignment.Left,
            LineAlignment = PdfVerticalAlignment.Middle,
            ParagraphIndent = 0f,
        };
        var pe = new PdfTextElement { StringFormat = sf, Font = field.Font };
        LayoutFormat = new PdfLayoutFormat
        {
            Break = PdfLayoutBreakType.FitColumnsToPage,
            Layout = PdfLayoutType.OnePage,
            PaginateBounds = field.Bounds,
        };
        Element = pe;
        Name = field.Name;
        Bounds = field.Bounds;
        Visible = field.Visible;
        ElementType = typeof(PdfLoadedComboBoxField);
    }

    public CogPdfFormFieldElement(PdfLoadedTextBoxField field)
    {
        var brush = new PdfSolidBrush(field.ForeColor);
        var sf = new PdfStringFormat
        {
            Alignment = field.TextAlignment,
            LineAlignment = PdfVerticalAlignment.Middle,
            ParagraphIndent = 0f,
        };
        // Multiline text starts at the top of the box instead of being centred vertically.
        if (field.Multiline)
            sf.LineAlignment = PdfVerticalAlignment.Top;
        var pe = new PdfTextElement { Brush = brush, StringFormat = sf, Font = field.Font };
        LayoutFormat = new PdfLayoutFormat
        {
            Break = PdfLayoutBreakType.FitColumnsToPage,
            Layout = PdfLayoutType.OnePage,
            PaginateBounds = field.Bounds,
        };
        Element = pe;
        Name = field.Name;
        Bounds = field.Bounds;
        Visible = field.Visible;
        ElementType = typeof(PdfTextElement);
    }

    public CogPdfFormFieldElement(PdfLoadedCheckBoxField field)
    {
        var brush = new PdfSolidBrush(field.BorderColor);
        var sf = new PdfStringFormat
        {
            Alignment = PdfTextAlignment.Center,
            LineAlignment = PdfVerticalAlignment.Middle,
            ParagraphIndent = 0f,
        };
        var textElement = new PdfTextElement { Brush = brush, StringFormat = sf, Font = field.Font };
        LayoutFormat = new PdfLayoutFormat
        {
            Break = PdfLayoutBreakType.FitColumnsToPage,
            Layout = PdfLayoutType.OnePage,
            PaginateBounds = field.Bounds,
        };
        Element2 = textElement;
        Name = field.Name;
        Location = field.Location;
        Bounds = field.Bounds;
        // The rectangle already carries the field's bounds, so DrawElement draws it at
        // PointF.Empty with no extra offset.
        var ret = new PdfRectangle(new PdfPen(field.BorderColor, field.BorderWidth), field.Bounds);
        Element = ret;
        ElementType = typeof(PdfLoadedCheckBoxField);
        Visible = field.Visible;
    }

    public void DrawElement(Page page)
    {
        // Elements from the generic constructor have no Element, so they draw nothing.
        if (Element == null) return;
        if (!Visible) return;
        switch (ElementType.Name)
        {
            case nameof(PdfLoadedComboBoxField):
            case "PdfTextElement":
                // Empty text draws nothing and leaves the field area blank.
                if (string.IsNullOrEmpty(PrintText)) return;
                ((PdfTextElement)Element).Text = PrintText;
                Element.Draw(page, Bounds, LayoutFormat);
                break;
            case "PdfLoadedCheckBoxField":
                // The mark is drawn only when PrintText is exactly "true"; the border rectangle is
                // drawn in either case.
                if (PrintText == "true" && Element2 != null)
                {
                    ((PdfTextElement)Element2).Text = "3";
                    Element2.Draw(page, Bounds, LayoutFormat);
                }
                Element.Draw(page, PointF.Empty);
                break;
        }
    }
}
