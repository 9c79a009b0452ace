/*
 * Seeds a second-quarter 2024 QuarterlyTax row, writes a three-page AcroForm template where the
 * builder reads its blank form, runs Generate941Form and reads the flattened PDF back with
 * PDFsharp. WriteTemplate places each page's fields at fixed heights taken from TemplateFields,
 * and FieldTexts maps every drawn string back to a field using the same heights, so the two must
 * change together. PositionedText walks a page's content stream while tracking the current font
 * and the vertical text position, and it decodes composite-font strings through the font's
 * ToUnicode map. The finally block restores the settings and any form that was already there, then
 * removes the output and the folders the test created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data;
using Galteza.Data.Common;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Program.Tests.SharedCode;
using WelraBex.Common.Pdf;
using Xunit;

namespace Program.Tests.PdfExcel;

/// <summary>
/// Form 941 for a quarter through Irs941FormBuilder.Generate941Form (Syncfusion.Pdf stand-in over
/// PDFsharp): the quarter row comes from QuarterlyTax on the CogPortal stand-in, the blank form is a
/// three-page template in the forms folder with the field tree an IRS form has
/// (topmostSubform[0].PageN[0].f1_1[0] ...); the flattened result is read back with PDFsharp.
/// </summary>
[Collection("AppSettings")]
public class Irs941FormTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public Irs941FormTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Generate941_Q2_2024_FillsAndFlattensTheForm()
    {
        using var conn = _portal.Connect();
        // IF NOT EXISTS lets the statement succeed when the connection already has a QuarterlyTax
        // table.
        await conn.ExecuteNonQueryAsync(
            "CREATE TABLE IF NOT EXISTS QuarterlyTax (QtId INTEGER PRIMARY KEY AUTOINCREMENT, PrYear INT, PrQtr INT, EmployerId NVARCHAR(20), " +
            "EmployerName NVARCHAR(60), EmployerAddr1 NVARCHAR(60), EmployerAddr2 NVARCHAR(60), EmployerCity NVARCHAR(40), EmployerState NVARCHAR(2), " +
            "EmployerZip NVARCHAR(10), NumberofEmployees INT, WagesTipsOther DECIMAL(18,2), FederalIncomeTax DECIMAL(18,2), SocSecWages DECIMAL(18,2), " +
            "SocSecTips DECIMAL(18,2), MedicareWages DECIMAL(18,2), AdditionalMedicareWages DECIMAL(18,2), FractionOfCents DECIMAL(18,2), " +
            "ThirdPartySickPay DECIMAL(18,2), SocSecTipsAdjustment DECIMAL(18,2), MonthlyDepositor BIT, ByDayLiabilities NVARCHAR(4000), " +
            "IrsDeposits NVARCHAR(4000), Balance DECIMAL(18,2), SendRefund BIT)");
        await conn.ExecuteParameterizedNonQueryAsync(
            "INSERT INTO QuarterlyTax (PrYear, PrQtr, EmployerId, EmployerName, EmployerAddr1, EmployerAddr2, EmployerCity, EmployerState, EmployerZip, " +
            "NumberofEmployees, WagesTipsOther, FederalIncomeTax, SocSecWages, SocSecTips, MedicareWages, AdditionalMedicareWages, FractionOfCents, " +
            "ThirdPartySickPay, SocSecTipsAdjustment, MonthlyDepositor, Balance, SendRefund) VALUES " +
            "(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21)",
            [2024, 2, "381234567", "Village of Elm", "1 Main St", "", "Elm", "MI", "48000", 12, 30000m, 3000m, 10000m, 0m, 10000m, 0m, 0m, 0m, 0m, true, 250m, false]);

        // The builder reads its blank form from the machine's forms folder (FormsPath, not configurable): a form
        // already there is kept and put back afterwards, as are the settings the test sets.
        var (contactName, contactTitle, mainPhone) = (AppSettings.OrgContactName, AppSettings.OrgContactTitle, AppSettings.OrgMainPhone);
        // Folders the test makes go again afterwards, each before its parent.
        var madeFolders = new[] { GaltezaLocalFilePaths.FormsPath, GaltezaLocalFilePaths.CommonAppDataPath, GaltezaLocalFilePaths.LocalAppDataTempPath,
            Path.GetDirectoryName(GaltezaLocalFilePaths.LocalAppDataTempPath)! }.Where(folder => !Directory.Exists(folder)).ToList();
        var template = Path.Combine(GaltezaLocalFilePaths.FormsPath, "F941-2024.pdf");
        // The bytes of a form that was already present are kept so the finally block can write it
        // back; null means there was none, and the test's template is deleted instead.
        var userForm = File.Exists(template) ? await File.ReadAllBytesAsync(template) : null;
        // This stays null unless generation returns, so the finally block deletes only a file that
        // was actually produced.
        string output = null;
        try
        {
            AppSettings.OrgContactName = "Pat Clerk";
            AppSettings.OrgContactTitle = "Clerk";
            AppSettings.OrgMainPhone = "555-0100";
            Directory.CreateDirectory(GaltezaLocalFilePaths.FormsPath);
            Directory.CreateDirectory(GaltezaLocalFilePaths.LocalAppDataTempPath);
            WriteTemplate(template);
            // The 1 April 2024 date falls in the second quarter, which matches the PrQtr 2 row.
            output = await new Irs941FormBuilder().Generate941Form(new DateTime(2024, 4, 1), 12, false, conn, false);

            using var pdf = PdfReader.Open(output, PdfDocumentOpenMode.Import);
            // A balance is due, so every page (voucher included) is kept; the fields are drawn and gone.
            Assert.Equal(3, pdf.PageCount);
            // The catalog has no /AcroForm entry, which shows the fields were flattened into page
            // content.
            Assert.Null(pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm"));
            // Each text drawn on a page, under the template field it was drawn in.
            var page1 = FieldTexts(pdf.Pages[0], TemplateFields[1]);
            Assert.Equal("38", page1["f1_1[0]"]);          // EIN, first two digits
            Assert.Equal("1234567", page1["f1_2[0]"]);     // EIN, the rest
            Assert.Equal("Village of Elm", page1["f1_3[0]"]);
            // line 5a: 10,000.00 x (6.2% + 6.2%) = 1,240.00; line 14 and the voucher: 250.00
            Assert.Equal(("1240", "00"), (page1["f1_19[0]"], page1["f1_20[0]"]));
            Assert.Equal(("250", "00"), (page1["f1_53[0]"], page1["f1_54[0]"]));
            // A checked box shows up as a drawn "X" inside its box, and only the second of the
            // four boxes gets one.
            Assert.Equal(["", "X", "", ""], new[] { "c1_1[0]", "c1_1[1]", "c1_1[2]", "c1_1[3]" }.Select(box => page1[box])); // quarter 2
            Assert.Equal("Pat Clerk", FieldTexts(pdf.Pages[1], TemplateFields[2])["f2_13[0]"]);
            var voucher = FieldTexts(pdf.Pages[2], TemplateFields[3]);
            Assert.Equal(("250", "00"), (voucher["f3_1[0]"], voucher["f3_2[0]"]));
        }
        finally
        {
            (AppSettings.OrgContactName, AppSettings.OrgContactTitle, AppSettings.OrgMainPhone) = (contactName, contactTitle, mainPhone);
            if (userForm is null)
            {
                File.Delete(template);
            }
            else
            {
                await File.WriteAllBytesAsync(template, userForm);
            }

            // The property pattern matches only a non-null, non-empty path.
            if (output is { Length: > 0 })
            {
                File.Delete(output);
            }

            // madeFolders holds only folders that were missing at the start, listed child before
            // parent, and only empty ones are removed, so anything else placed there survives.
            foreach (var folder in madeFolders.Where(folder => Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any()))
            {
                Directory.Delete(folder);
            }
        }
    }

    /// <summary>
    /// A blank form laid out as the builder names it: partial names with "[0]" under
    /// topmostSubform[0].PageN[0], the quarter boxes c1_1[0..3] (on state /1) on page 1.
    /// </summary>
    private static void WriteTemplate(string path)
    {
        using var doc = new PdfDocument();
        // The field tree is the root topmostSubform[0], listed in /Fields, with one PageN[0] kid
        // per page, each holding terminal fields that double as widget annotations.
        var root = NewDict(doc, "topmostSubform[0]");
        var rootKids = new PdfArray(doc);
        root.Elements["/Kids"] = rootKids;
        var fields = new PdfArray(doc);
        fields.Elements.Add(root.Reference);
        foreach (var (number, names) in TemplateFields)
        {
            var page = doc.AddPage();
            using (var gfx = XGraphics.FromPdfPage(page))
            {
                gfx.DrawRectangle(XPens.Black, 20, 20, 100, 20);
            }

            var pageField = NewDict(doc, $"Page{number}[0]");
            pageField.Elements["/Parent"] = root.Reference;
            rootKids.Elements.Add(pageField.Reference);
            var kids = new PdfArray(doc);
            pageField.Elements["/Kids"] = kids;
            var annots = new PdfArray(doc);
            page.Elements["/Annots"] = annots;
            // The first field's top is at 750 and each later one is 24 lower; FieldTexts assumes
            // these same numbers.
            var y = 750.0;
            foreach (var name in names)
            {
                var field = NewDict(doc, name);
                field.Elements["/Parent"] = pageField.Reference;
                field.Elements.SetName("/Type", "/Annot");
                field.Elements.SetName("/Subtype", "/Widget");
                field.Elements.SetReference("/P", page);
                field.Elements.SetInteger("/F", 4);
                // Each box is 16 high; checkboxes are 16 wide and text fields 350 wide. For
                // example, the first field spans 734 to 750 and the second 710 to 726.
                field.Elements.SetRectangle("/Rect", new PdfRectangle(new XPoint(50, y - 16), new XPoint(name.StartsWith("c") ? 66 : 400, y)));
                if (name.StartsWith("c"))
                {
                    field.Elements.SetName("/FT", "/Btn");
                    var normal = new PdfDictionary(doc);
                    // The checkbox gets the appearance states /1 and /Off and starts in the off
                    // state, so the builder checks it by selecting /1.
                    normal.Elements["/1"] = new PdfDictionary(doc);
                    normal.Elements["/Off"] = new PdfDictionary(doc);
                    var ap = new PdfDictionary(doc);
                    ap.Elements["/N"] = normal;
                    field.Elements["/AP"] = ap;
                    field.Elements.SetName("/AS", "/Off");
                }
                else
                {
                    field.Elements.SetName("/FT", "/Tx");
                    // The default appearance gives text fields 10-point Helvetica in black.
                    field.Elements.SetString("/DA", "/Helv 10 Tf 0 g");
                }

                // The same dictionary goes into the page field's /Kids and the page's /Annots,
                // which makes it a merged field and widget.
                kids.Elements.Add(field.Reference);
                annots.Elements.Add(field.Reference);
                y -= 24;
            }
        }

        // The AcroForm dictionary is an indirect object that the catalog references.
        var acroForm = new PdfDictionary(doc);
        doc.Internals.AddObject(acroForm);
        acroForm.Elements["/Fields"] = fields;
        doc.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;
        doc.Save(path);
    }

    /// <summary>The template's fields by page, top to bottom: each field's box is 16 high, its top 24 below the one before, from 750.</summary>
    private static readonly Dictionary<int, string[]> TemplateFields = new()
    {
        [1] = ["f1_1[0]", "f1_2[0]", "f1_3[0]", "f1_19[0]", "f1_20[0]", "f1_53[0]", "f1_54[0]", "c1_1[0]", "c1_1[1]", "c1_1[2]", "c1_1[3]"],
        [2] = ["f2_13[0]"],
        [3] = ["f3_1[0]", "f3_2[0]"],
    };

    /// <summary>
    /// The text drawn on a flattened page, by the template field whose box holds the text's baseline (the nearest
    /// box's middle); a field with nothing drawn in it gives "".
    /// </summary>
    private static Dictionary<string, string> FieldTexts(PdfPage page, string[] fields)
    {
        // Every field starts as an empty string, so a field with nothing drawn in it returns "".
        var found = fields.ToDictionary(name => name, _ => string.Empty);
        foreach (var (y, text) in PositionedText(page))
        {
            // A box's middle is 750 - 24i - 8. For example, i = 3 gives 670 (box 662 to 678), so a
            // baseline at 668 lands in field 3.
            var nearest = Enumerable.Range(0, fields.Length).MinBy(i => Math.Abs(y - (750 - 24 * i - 8)));
            // A tolerance of 12 is half the 24 step, so only text lying beyond the outermost boxes
            // fails this check.
            Assert.True(Math.Abs(y - (750 - 24 * nearest - 8)) <= 12, $"\"{text}\" at {y} is in no field's box");
            // Appending joins the pieces when a value is drawn with more than one show operator
            // inside the same box.
            found[fields[nearest]] += text;
        }

        return found;
    }

    /// <summary>Each string a page draws with the baseline height it is drawn at (text line moves Td/TD/Tm; the page sets no cm).</summary>
    private static List<(double Y, string Text)> PositionedText(PdfPage page)
    {
        // The maps are keyed by font resource name, which is the name Tf operands use.
        var maps = new Dictionary<string, Dictionary<int, char>>();
        var fonts = page.Resources?.Elements.GetDictionary("/Font");
        foreach (var key in fonts?.Elements.Keys ?? Enumerable.Empty<string>())
        {
            maps[key] = ToUnicode(fonts.Elements.GetDictionary(key));
        }

        var drawn = new List<(double, string)>();
        var font = string.Empty;
        var y = 0.0;
        Walk(ContentReader.ReadContent(page), op =>
        {
            switch (op.OpCode.Name)
            {
                // The current font decides which ToUnicode map decodes the strings that follow.
                case "Tf" when op.Operands.Count > 0 && op.Operands[0] is CName name:
                    font = name.Name;
                    break;
                // Each text object starts from a reset text matrix, so y returns to 0; x is not
                // tracked.
                case "BT":
                    y = 0;
                    break;
                case "Td" or "TD":
                    // The second operand of Td and TD is a vertical offset relative to the current
                    // line.
                    y += Number(op.Operands[1]);
                    break;
                case "Tm":
                    // The sixth operand of Tm is the absolute vertical position.
                    y = Number(op.Operands[5]);
                    break;
                case "Tj" or "TJ" or "'" or "\"":
                    // Strings collects the string operands of all four show operators, including
                    // those inside TJ arrays, and skips the numeric kerning entries.
                    drawn.Add((y, string.Concat(Strings(op.Operands).Select(s => Decode(s, maps.GetValueOrDefault(font))))));
                    break;
            }
        });
        return drawn;
    }

    /// <summary>
    /// Operands are either integers or reals; any other operand type throws on the cast.
    /// </summary>
    private static double Number(CObject operand) => operand is CInteger integer ? integer.Value : ((CReal)operand).Value;

    private static PdfDictionary NewDict(PdfDocument doc, string partialName)
    {
        var dict = new PdfDictionary(doc);
        doc.Internals.AddObject(dict);
        dict.Elements.SetString("/T", partialName);
        return dict;
    }

    /// <summary>
    /// Recursion reaches operators inside nested sequences as well as top-level ones.
    /// </summary>
    private static void Walk(CSequence sequence, Action<COperator> visit)
    {
        foreach (var item in sequence)
        {
            if (item is COperator op)
            {
                visit(op);
            }
            else if (item is CSequence inner)
            {
                Walk(inner, visit);
            }
        }
    }

    private static IEnumerable<CString> Strings(CSequence operands)
    {
        foreach (var item in operands)
        {
            if (item is CString s)
            {
                yield return s;
            }
            else if (item is CArray array)
            {
                foreach (var inner in Strings(array))
                {
                    yield return inner;
                }
            }
        }
    }

    private static string Decode(CString s, Dictionary<int, char> map)
    {
        if (map is null || map.Count == 0)
        {
            // Without a map, such as for a simple font, the raw string value is returned
            // unchanged.
            return s.Value;
        }

        var chars = new System.Text.StringBuilder();
        var raw = s.Value;
        // Each glyph id is two bytes, high byte first; a trailing odd byte is dropped. For
        // example, the bytes 0x00 and 0x11 give glyph 17, and an unmapped id becomes '?'.
        for (var i = 0; i + 1 < raw.Length; i += 2)
        {
            var gid = (raw[i] << 8) | raw[i + 1];
            chars.Append(map.TryGetValue(gid, out var c) ? c : '?');
        }

        return chars.ToString();
    }

    /// <summary>bfchar entries of a composite font's ToUnicode CMap: glyph id to character.</summary>
    private static Dictionary<int, char> ToUnicode(PdfDictionary font)
    {
        var map = new Dictionary<int, char>();
        // Only Type0 fonts whose ToUnicode entry is an indirect dictionary produce entries; every
        // other font gets an empty map.
        if (font?.Elements.GetName("/Subtype") != "/Type0" || font.Elements["/ToUnicode"] is not PdfReference { Value: PdfDictionary cmap })
        {
            return map;
        }

        var body = cmap.Stream.ToString();
        // Each pair of four-hex-digit codes maps a glyph id to a character. For example, <0011>
        // <0031> maps 17 to '1'.
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(body, @"<([0-9A-Fa-f]{4})>\s*<([0-9A-Fa-f]{4})>"))
        {
            map[Convert.ToInt32(m.Groups[1].Value, 16)] = (char)Convert.ToInt32(m.Groups[2].Value, 16);
        }

        return map;
    }
}
