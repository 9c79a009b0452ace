/*
 * Static helpers for PDF output: setting text on a read-only field, stamping a faint diagonal
 * "Completed" watermark on a page, and formatting names and dates for display.
 */
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace WelraBex.Common.Pdf
{
    public static class PdfFormatHelpers
    {
        /// <summary>
        /// used for SS-4 which have special form type versions by year
        /// </summary>
        public static Dictionary<string, string> OpenWith = new Dictionary<string, string>();
        /// <summary>
        /// ReadOnly is cleared so the text can be set, then set to true, so the field always ends
        /// up read-only whatever it was before. A field that is not a loaded text box makes the
        /// cast throw.
        /// </summary>
        public static void SetReadOnlyText(PdfField pdffield, string text)
        {
            pdffield.ReadOnly = false;
            var field = (PdfLoadedTextBoxField)pdffield;
            field.Text = text;
            pdffield.ReadOnly = true;
        }
        /// <summary>
        /// Draws only on the first page, in 100-point gray Helvetica at 10 percent opacity, after
        /// rotating the coordinate space by -45 degrees.
        /// </summary>
        public static void AddWatermark(PdfLoadedDocument loadedDocument)
        {
            var g = loadedDocument.Pages[0].Graphics;
            PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 100);
            g.Save();
            g.SetTransparency(0.1f);
            g.RotateTransform(-45);
            g.DrawString("Completed", font, PdfPens.Gray, PdfBrushes.Gray, new PointF(-355, 500));
        }
        public static void AddWatermark(PdfPage page)
        {
            var g = page.Graphics;
            PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 100);
            g.Save();
            g.SetTransparency(0.1f);
            g.RotateTransform(-45);
            g.DrawString("Completed", font, PdfPens.Gray, PdfBrushes.Gray, new PointF(-355, 500));
            g.Save();
        }
        /// <summary>
        /// Returns whichever part is present, both parts joined by one space, or an empty string
        /// when both are null or empty.
        /// </summary>
        public static string FormatPersonName(string first, string last)
        {
            if (string.IsNullOrEmpty(first))
            {
                if (!string.IsNullOrEmpty(last))
                {
                    return last;
                }
                return string.Empty;
            }
            else if (string.IsNullOrEmpty(last))
            {
                return first;
            }
            return first + " " + last;
        }

        /// <summary>
        /// Uses a 12-hour clock with an AM/PM designator, and a null value gives an empty string.
        /// </summary>
        public static string FormatDateAndTime(DateTime? displaydate)
        {
            if (displaydate == null)
            {
                return string.Empty;
            }
            return displaydate.Value.ToString("MM/dd/yyyy hh:mm tt");
        }
    }
}
