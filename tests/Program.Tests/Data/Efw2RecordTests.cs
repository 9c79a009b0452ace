/*
 * Checks that RaRecord, RwRecord and ReRecord each render to a 512-character line ending in a
 * newline, with every value at a fixed zero-based column. Each test builds a record with an object
 * initializer, calls ToString, strips the trailing newline and reads fields by Substring. Money is
 * written in cents and zero-filled, numbers are left-padded with zeros, and ZIP codes are cut or
 * space-padded to five characters.
 */
using Galteza.Data.CustomData;
using Xunit;

namespace Program.Tests.Data;

public class Efw2RecordTests
{
    [Fact]
    public void RaRecord_Is512Wide_WithFieldsAtTheirColumns()
    {
        var line = new RaRecord
        {
            SubmitterEmployerIdentification = 123456789,
            UserIdentification = "AB12CD34",
            CompanyName = "CITY",
            ContactPhoneNumber = 5175550100,
        }.ToString();

        Assert.EndsWith(Environment.NewLine, line);
        // Stripping the platform newline first keeps the 512 width check the same whether it is
        // "\n" or "\r\n".
        var body = line[..^Environment.NewLine.Length];
        Assert.Equal(512, body.Length);
        Assert.Equal("RA", body[..2]);
        Assert.Equal("123456789", body.Substring(2, 9));
        Assert.Equal("AB12CD34", body.Substring(11, 8));
        Assert.Equal("0", body.Substring(28, 1));   // resubmission indicator
        Assert.Equal("99", body.Substring(35, 2));  // software code
    }

    [Fact]
    public void RwRecord_Is512Wide_MoneyInCentsZeroFilled()
    {
        var line = new RwRecord
        {
            SocialSecurityNumber = "12345678",
            WagesTipsAndOtherCompensation = 52000.25m,
            FederalIncomeTaxWithheld = 0m,
            RetirementPlanIndicator = true,
            PrimaryTreasuryTippedOccupationCode = 7,
        }.ToString();

        var body = line[..^Environment.NewLine.Length];
        Assert.Equal(512, body.Length);
        // The eight-digit number is left-padded to nine digits, so "RW" is followed by 012345678.
        Assert.Equal("RW012345678", body[..11]);
        // 52000.25 becomes 5200025 cents, zero-filled to eleven columns as 00005200025; a zero
        // amount still fills all eleven.
        Assert.Equal("00005200025", body.Substring(187, 11));
        Assert.Equal("00000000000", body.Substring(198, 11));
        // Statutory, blank, retirement, third-party sick pay, then the 3-digit code.
        Assert.Equal("0 10007", body.Substring(485, 7));
    }

    [Theory]
    [InlineData(EmploymentCodeEnum.A, KindOfEmployerEnum.F)]
    [InlineData(EmploymentCodeEnum.H, KindOfEmployerEnum.S)]
    [InlineData(EmploymentCodeEnum.M, KindOfEmployerEnum.T)]
    [InlineData(EmploymentCodeEnum.Q, KindOfEmployerEnum.Y)]
    [InlineData(EmploymentCodeEnum.X, KindOfEmployerEnum.N)]
    [InlineData(EmploymentCodeEnum.F, KindOfEmployerEnum.N)]
    [InlineData(EmploymentCodeEnum.R, KindOfEmployerEnum.N)]
    public void ReRecord_WritesTheCodeLetters_AtTheirColumns(EmploymentCodeEnum employmentCode, KindOfEmployerEnum kindOfEmployer)
    {
        // The W-3 builder's names are aliases of these members; the record must still write the
        // letters of the codes themselves.
        var body = new ReRecord
        {
            TaxYear = 2024,
            KindOfEmployer = kindOfEmployer,
            EmploymentCode = employmentCode,
            EmployerPin = 1234,
        }.ToString()[..^Environment.NewLine.Length];

        Assert.Equal(512, body.Length);
        Assert.Equal("RE2024", body[..6]);
        // Indexing by the enum's integer value assumes its members are declared in the order A, H,
        // M, Q, X, F, R (and F, S, T, Y, N below).
        Assert.Equal(new[] { "A", "H", "M", "Q", "X", "F", "R" }[(int)employmentCode], body.Substring(218, 1));
        Assert.Equal(new[] { "F", "S", "T", "Y", "N" }[(int)kindOfEmployer], body.Substring(173, 1));
        // PIN 001234: digit sum with every second digit doubled is 14, so the check digit is 1.
        Assert.Equal("S-001234-1", body.Substring(318, 10));
    }

    /// <summary>
    /// An empty ZIP becomes five spaces, a three-character one is padded on the right with spaces,
    /// and a ZIP+4 keeps only its first five characters.
    /// </summary>
    [Theory]
    [InlineData("", "     ")]
    [InlineData("123", "123  ")]
    [InlineData("48198-1234", "48198")]
    public void RaAndReRecords_WriteAShortOrEmptyZip_PaddedToFive(string zip, string expected)
    {
        var ra = new RaRecord { ZipCode = zip, SubmitterZipCode = zip }.ToString()[..^Environment.NewLine.Length];
        var re = new ReRecord { ZipCode = zip }.ToString()[..^Environment.NewLine.Length];

        Assert.Equal(512, ra.Length);
        Assert.Equal(expected, ra.Substring(162, 5));   // employer ZIP
        Assert.Equal(expected, ra.Substring(341, 5));   // submitter ZIP
        Assert.Equal(512, re.Length);
        Assert.Equal(expected, re.Substring(164, 5));
    }

    [Fact]
    public void RaAndReRecords_KeepTheLeadingZeroOfAnEin()
    {
        // These lines keep their newline, which sits at the end and doesn't move the columns read
        // here.
        var ra = new RaRecord { SubmitterEmployerIdentification = 12345678 }.ToString();
        var re = new ReRecord { TaxYear = 2024, EmployerAgentIdentificationNumber = 12345678, OtherEin = 98765432 }.ToString();

        // 12345678 is zero-filled on the left to nine digits, 012345678, in both record types.
        Assert.Equal("012345678", ra.Substring(2, 9));
        Assert.Equal("012345678", re.Substring(7, 9));
        Assert.Equal("098765432", re.Substring(30, 9));
    }
}
