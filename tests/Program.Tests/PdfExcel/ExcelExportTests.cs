using System;
using System.IO;
using ClosedXML.Excel;
using WelraBex.Modules.HumanResources;
using Xunit;

namespace Program.Tests.PdfExcel;

/// <summary>
/// The 457(b) export of TheStandardExportViewModel through ExcelExport.Write457GExcelFile
/// (Syncfusion.XlsIO stand-in over ClosedXML), to a ".xls" name as its save dialog gives, read back
/// with ClosedXML.
/// </summary>
public class ExcelExportTests
{
    [Fact]
    public void Write457G_HeadersRowAndColumnFormats()
    {
        var row = new Pr457GLayout("Ann", "Lee", "B")
        {
            EmpNbr = "E7",
            SocialSecurityNumber = 123456789,
            DateOfBirth = new DateTime(1980, 2, 3),
            DateOfHire = new DateTime(2010, 5, 6),
            Hours = 1040.5m,
            TotalComp = 25000m,
            EmployeeDeferrals = 1250.25m,
            ContributionRatePreTax = 5m,
            City = "Elm",
            ZipCode = "48000",
        };
        var file = Path.Combine(Path.GetTempPath(), $"457g-{Guid.NewGuid():N}.xls");
        try
        {
            ExcelExport.Write457GExcelFile([row], ExcelFileType.Xls, file);

            using var stream = File.OpenRead(file);
            using var book = new XLWorkbook(stream);
            var sheet = book.Worksheet(1);
            // ImportData lays the properties out left to right under their names.
            Assert.Equal("EmpNbr", sheet.Cell(1, 1).GetString());
            Assert.Equal("EmployeeName", sheet.Cell(1, 3).GetString());
            Assert.Equal("ZipCode", sheet.Cell(1, 17).GetString());
            Assert.Equal("E7", sheet.Cell(2, 1).GetString());
            Assert.Equal("Lee, Ann B", sheet.Cell(2, 3).GetString());
            Assert.Equal(new DateTime(1980, 2, 3), sheet.Cell(2, 4).GetDateTime());
            Assert.True(sheet.Cell(2, 6).IsEmpty()); // no termination date
            Assert.Equal(1250.25, sheet.Cell(2, 9).GetDouble());
            Assert.Equal(5, sheet.Cell(2, 10).GetDouble());
            // The column styles set before the import hold for the data cells.
            Assert.Equal("MM/dd/yyyy", sheet.Cell(2, 4).Style.NumberFormat.Format);
            Assert.Equal("##0.00", sheet.Cell(2, 9).Style.NumberFormat.Format);
            Assert.Equal("#0", sheet.Cell(2, 10).Style.NumberFormat.Format);
            Assert.Equal(XLAlignmentHorizontalValues.Left, sheet.Cell(2, 3).Style.Alignment.Horizontal);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
