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

        AppSettings.OrgContactName = "Pat Clerk";
        AppSettings.OrgContactTitle = "Clerk";
        AppSettings.OrgMainPhone = "555-0100";
        Directory.CreateDirectory(GaltezaLocalFilePaths.FormsPath);
        Directory.CreateDirectory(GaltezaLocalFilePaths.LocalAppDataTempPath);
        var template = Path.Combine(GaltezaLocalFilePaths.FormsPath, "F941-2024.pdf");
        WriteTemplate(template);
        string output = null;
        try
        {
            output = await new Irs941FormBuilder().Generate941Form(new DateTime(2024, 4, 1), 12, false, conn, false);

            using var pdf = PdfReader.Open(output, PdfDocumentOpenMode.Import);
            // A balance is due, so every page (voucher included) is kept; the fields are drawn and gone.
            Assert.Equal(3, pdf.PageCount);
            Assert.Null(pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm"));
            var page1 = PageText(pdf.Pages[0]);
            // line 5a: 10,000.00 x (6.2% + 6.2%) = 1,240.00; line 13 and the voucher: 250.00
            Assert.Contains("Village of Elm", page1);
            Assert.Contains("38", page1);
            Assert.Contains("1234567", page1);
            Assert.Contains("1240", page1);
            Assert.Contains("250", page1);
            Assert.Contains("X", page1); // quarter 2 box
            Assert.Contains("Pat Clerk", PageText(pdf.Pages[1]));
            Assert.Contains("250", PageText(pdf.Pages[2]));
        }
        finally
        {
            File.Delete(template);
            if (output is { Length: > 0 })
            {
                File.Delete(output);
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
        var root = NewDict(doc, "topmostSubform[0]");
        var rootKids = new PdfArray(doc);
        root.Elements["/Kids"] = rootKids;
        var fields = new PdfArray(doc);
        fields.Elements.Add(root.Reference);
        var pages = new Dictionary<int, string[]>
        {
            [1] = ["f1_1[0]", "f1_2[0]", "f1_3[0]", "f1_19[0]", "f1_20[0]", "f1_53[0]", "f1_54[0]", "c1_1[0]", "c1_1[1]", "c1_1[2]", "c1_1[3]"],
            [2] = ["f2_13[0]"],
            [3] = ["f3_1[0]", "f3_2[0]"],
        };
        foreach (var (number, names) in pages)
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
            var y = 750.0;
            foreach (var name in names)
            {
                var field = NewDict(doc, name);
                field.Elements["/Parent"] = pageField.Reference;
                field.Elements.SetName("/Type", "/Annot");
                field.Elements.SetName("/Subtype", "/Widget");
                field.Elements.SetReference("/P", page);
                field.Elements.SetInteger("/F", 4);
                field.Elements.SetRectangle("/Rect", new PdfRectangle(new XPoint(50, y - 16), new XPoint(name.StartsWith("c") ? 66 : 400, y)));
                if (name.StartsWith("c"))
                {
                    field.Elements.SetName("/FT", "/Btn");
                    var normal = new PdfDictionary(doc);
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
                    field.Elements.SetString("/DA", "/Helv 10 Tf 0 g");
                }

                kids.Elements.Add(field.Reference);
                annots.Elements.Add(field.Reference);
                y -= 24;
            }
        }

        var acroForm = new PdfDictionary(doc);
        doc.Internals.AddObject(acroForm);
        acroForm.Elements["/Fields"] = fields;
        doc.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;
        doc.Save(path);
    }

    private static PdfDictionary NewDict(PdfDocument doc, string partialName)
    {
        var dict = new PdfDictionary(doc);
        doc.Internals.AddObject(dict);
        dict.Elements.SetString("/T", partialName);
        return dict;
    }

    /// <summary>The text shown on a page: the strings of its text operators, each glyph id mapped back through the font's ToUnicode map.</summary>
    private static string PageText(PdfPage page)
    {
        var maps = new Dictionary<string, Dictionary<int, char>>();
        var fonts = page.Resources?.Elements.GetDictionary("/Font");
        foreach (var key in fonts?.Elements.Keys ?? Enumerable.Empty<string>())
        {
            maps[key] = ToUnicode(fonts.Elements.GetDictionary(key));
        }

        var text = new System.Text.StringBuilder();
        var font = string.Empty;
        Walk(ContentReader.ReadContent(page), op =>
        {
            if (op.OpCode.Name == "Tf" && op.Operands.Count > 0 && op.Operands[0] is CName name)
            {
                font = name.Name;
            }
            else if (op.OpCode.Name is "Tj" or "TJ" or "'" or "\"")
            {
                foreach (var s in Strings(op.Operands))
                {
                    text.Append(Decode(s, maps.GetValueOrDefault(font)));
                }

                text.Append(' ');
            }
        });
        return text.ToString();
    }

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
            return s.Value;
        }

        var chars = new System.Text.StringBuilder();
        var raw = s.Value;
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
        if (font?.Elements.GetName("/Subtype") != "/Type0" || font.Elements["/ToUnicode"] is not PdfReference { Value: PdfDictionary cmap })
        {
            return map;
        }

        var body = cmap.Stream.ToString();
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(body, @"<([0-9A-Fa-f]{4})>\s*<([0-9A-Fa-f]{4})>"))
        {
            map[Convert.ToInt32(m.Groups[1].Value, 16)] = (char)Convert.ToInt32(m.Groups[2].Value, 16);
        }

        return map;
    }
}
