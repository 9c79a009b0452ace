/*
 * Formats 1099-NEC and 1099-MISC electronic-file rows with ToString and splits them on commas to
 * check fields by position. Each assertion depends on the writer keeping a fixed field count and
 * keeping commas out of field values. NecRow fills a fixed payer and varies only the recipient's
 * TIN, name type, name and box 1a amount.
 */
using WelraBex.Modules.Payables;
using Xunit;

namespace Program.Tests.PayablesInventory;

public class Form1099EFileTests
{
    private static Form1099NECEFile NecRow(Form1099MISCEFile.TINRequestTypeCodeType tinType, string tin, Form1099MISCEFile.NameType nameType, string name, decimal box1) => new()
    {
        Form = "1099-NEC",
        TaxYear = "2025",
        PayerTINType = Form1099MISCEFile.TINRequestTypeCodeType.EIN,
        PayerEin = "381234567",
        PayerType = Form1099MISCEFile.NameType.B,
        PayerBusinessNameLine1 = "City of Example, MI",
        PayerCountry = Form1099MISCEFile.CountryType.US,
        PayerAddressLine1 = "1 Main St",
        PayerCity = "Example",
        PayerState = Form1099MISCEFile.StateType.MI,
        PayerZIPCode = "49000",
        PayerPhoneType = Form1099MISCEFile.PhoneType.D,
        PayerPhone = "(616) 555-1212",
        RecipientTINRequestTypeCd = tinType,
        RecipientTIN = tin,
        RecipientNameType = nameType,
        RecipientBusinessNameLine1 = nameType == Form1099MISCEFile.NameType.B ? name : string.Empty,
        RecipientLastNameField = nameType == Form1099MISCEFile.NameType.I ? name : string.Empty,
        RecipientCountry = Form1099MISCEFile.CountryType.US,
        RecipientAddressLine1 = "2 Elm St",
        RecipientCity = "Example",
        RecipientUSState = Form1099MISCEFile.StateType.MI,
        RecipientZIPCode = "49000",
        SecondTINNotice = "N",
        Box1a = box1,
        Box2 = "N",
    };

    [Fact]
    public void TwoVendorsGiveOneRowEachWithTheirTinMaskAndAmount()
    {
        // The business name contains a comma, so this split lines up field for field with the
        // person row only if the writer drops that comma.
        var business = NecRow(Form1099MISCEFile.TINRequestTypeCodeType.EIN, "12-3456789", Form1099MISCEFile.NameType.B, "Acme Paving, Inc.", 1234.5m).ToString().Split(',');
        var person = NecRow(Form1099MISCEFile.TINRequestTypeCodeType.SSN, "012-34-5678", Form1099MISCEFile.NameType.I, "Smith", 600m).ToString().Split(',');

        Assert.Equal(business.Length, person.Length);
        Assert.Equal("1099-NEC", business[0]);
        Assert.Equal("12-3456789", business[20]);
        Assert.Equal("Acme Paving Inc", business[22]); // the comma and full stop are not allowed symbols
        Assert.Equal("1234.50", business[37]);
        Assert.Equal("012-34-5678", person[20]); // the leading zero survives the number mask
        Assert.Equal("I", person[21]);
        Assert.Equal("Smith", person[26]);
        Assert.Equal("600.00", person[37]);
    }

    [Fact]
    public void A_recipient_without_a_tin_still_gives_a_whole_row_and_amounts_keep_a_full_stop_under_a_comma_culture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, which would add a field to the split row if amounts
        // followed the current culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            var withTin = NecRow(Form1099MISCEFile.TINRequestTypeCodeType.EIN, "12-3456789", Form1099MISCEFile.NameType.B, "Acme Paving", 1234.5m).ToString().Split(',');
            // An empty TIN still has to keep field 20 in place, so both rows split to the same
            // length.
            var noTin = NecRow(Form1099MISCEFile.TINRequestTypeCodeType.EIN, string.Empty, Form1099MISCEFile.NameType.B, "Acme Paving", 1234.5m).ToString().Split(',');
            var misc = new Form1099MISCEFile { RecipientEin = string.Empty, Box1 = 600m }.ToString();

            Assert.Equal(withTin.Length, noTin.Length);
            Assert.Equal(string.Empty, noTin[20]);
            Assert.Equal("Acme Paving", noTin[22]);
            Assert.Equal("1234.50", noTin[37]);
            Assert.Contains(",600.00,", misc);
        }
        finally
        {
            // The culture is restored in finally, so a failing assert doesn't leave de-DE set on
            // the thread for later tests.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }
}
