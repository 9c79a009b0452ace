/*
 * Tests fixed-width HR export records and invoice totals in memory, with no database. The MetLife
 * header must render as one 1225-character positional line. The EEO-4 tests check that row numbers
 * run on across sections, that each row ends with its column sum, that a totals row follows, and
 * that a second export gives the same text. The payment test checks which invoice lines
 * CalculateTotals counts.
 */
using Galteza.Data.Enums;
using WahooORM;
using WelraBex.Modules.Customers;
using WelraBex.Modules.HumanResources;
using Xunit;

namespace Program.Tests.HrCustomers;

public class HrFileLayoutTests
{
    [Fact]
    public void MetLifeHeader_IsPositionalAndPaddedTo1225()
    {
        var header = new MetLifeHeaderRecord
        {
            UisCustomerNumber = 1234,
            DateFileCreated = new DateOnly(2025, 3, 7),
            EmployerName = "ROAD AGENCY",
            ChangesOnlyIndicator = true,
        };

        var text = header.ToString();

        Assert.Equal(1225, text.Length);
        // After the record type "A" come the customer number, zero-padded to seven digits, and the
        // date as MMddyyyy, so 16 characters in all. The employer name starts at index 16.
        Assert.StartsWith("A000123403072025", text);
        Assert.Equal("ROAD AGENCY", text.Substring(16, 50).Trim());
        Assert.Equal('Y', text[66]);
    }

    [Fact]
    public void Eeo4Export_NumbersRowsAcrossSectionsAndTotalsColumnO()
    {
        var header = new Eeo4Header { ControlNumber = "12345678", FunctionCode = "01", StateAbbreviation = "MI" };
        var first = new EeoJobTypeReportingSection();
        first.EmploymentDetailBrackets.Add(new Eeo4EmploymentDetail { ColumnA = 3, ColumnB = 4 });
        var second = new EeoJobTypeReportingSection();
        second.EmploymentDetailBrackets.Add(new Eeo4EmploymentDetail { ColumnC = 5 });
        header.JobTypeCategoryList.Add(first);
        header.JobTypeCategoryList.Add(second);

        var text = header.GetFormattedExportFileContents().ToString();

        // header 147, each numbered row 2 + 15 x 5 = 77
        var row1 = text.Substring(147, 77);
        var row2 = text.Substring(147 + 77, 77);
        // Row number "01", then ColumnA zero-padded to five digits. The row ends with the row's
        // sum, 3 + 4 = 7.
        Assert.StartsWith("0100003", row1);
        Assert.EndsWith("00007", row1);
        Assert.StartsWith("02", row2);
        // Numbering carries on into the second section, so its first detail is row 2.
        Assert.Equal(2, second.EmploymentDetailBrackets[0].RowNumber);
        var totals = text.Substring(147 + 2 * 77, 77);
        // The totals row adds 3, 4 and 5 to give 12.
        Assert.StartsWith("03", totals);
        Assert.EndsWith("00012", totals);
    }

    [Fact]
    public void Eeo4Export_SummaryLinesAreTheSameOnASecondExport()
    {
        var header = new Eeo4Header();
        header.OtherThanFullTimeList.Add(new Eeo4EmploymentDetail { EeoJobCategory = EeoJobCategoryEnum.Professionals, ColumnA = 2 });
        header.OtherThanFullTimeList.Add(new Eeo4EmploymentDetail());
        header.NewHiresList.Add(new Eeo4EmploymentDetail { EeoJobCategory = EeoJobCategoryEnum.Technicians, ColumnB = 1 });
        header.NewHiresList.Add(new Eeo4EmploymentDetail());

        var first = header.GetFormattedExportFileContents().ToString();
        var second = header.GetFormattedExportFileContents().ToString();

        Assert.Equal(first, second);
        // The totals land in each list's trailing blank entry. They stay at 2 and 1 after two
        // exports, so they are not added twice.
        Assert.Equal((2, 1), (header.OtherThanFullTimeList[1].ColumnA, header.NewHiresList[1].ColumnB));
    }

    [Fact]
    public void PaymentPostInvoice_TotalsSkipWholeInvoiceLineAndCountMissingAmountsAsZero()
    {
        var invoice = new PaymentPostInvoice
        {
            InvoiceLines =
            [
                new PaymentPostInvoiceLine { TransactionId = 10, AmountApplied = 50m, WriteOffAmount = 5m, BalanceDue = 20m },
                new PaymentPostInvoiceLine { TransactionId = 11, AmountApplied = null, BalanceDue = 30m },
                new PaymentPostInvoiceLine { TransactionId = -1, AmountApplied = 999m, BalanceDue = 999m },
            ],
        };

        invoice.CalculateTotals();

        // The TransactionId -1 line is left out and the null AmountApplied counts as 0, giving 50.
        // BalanceDue is 20 + 30.
        Assert.Equal(50m, invoice.AppliedAmount);
        Assert.Equal(5m, invoice.WrittenOffAmount);
        Assert.Equal(50m, invoice.BalanceDue);
    }
}
