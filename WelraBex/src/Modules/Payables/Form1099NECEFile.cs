/*
 * Builds one comma-separated filing record from payer, recipient, box-amount and state values held
 * in settable properties. ToString writes these values in a fixed column order. Names, addresses
 * and state payer numbers go through FormatField, which keeps only permitted characters and caps
 * their length. Amounts go through FormatDecimal, which writes two decimals and leaves zero or
 * missing amounts blank. The recipient TIN is parsed and re-dashed with a mask chosen from
 * RecipientTINRequestTypeCd.
 */
using System.Globalization;
using System.Linq;
using Galteza.Data.CustomData;

namespace WelraBex.Modules.Payables;

public class Form1099NECEFile
{
    public string Form { get; set; }
    public string TaxYear { get; set; }
    /// <summary>
    /// The code-valued properties reuse the types nested in Form1099MISCEFile. Their ToString text
    /// is what appears in the record, so changes to those types change the output here too.
    /// </summary>
    public Form1099MISCEFile.TINRequestTypeCodeType PayerTINType { get; set; }
    public string PayerEin { get; set; }
    public Form1099MISCEFile.NameType PayerType { get; set; }
    public string PayerBusinessNameLine1 { get; set; }
    public string PayerBusinessNameLine2 { get; set; }
    public string PayerFirstNmField { get; set; }
    public string PayerMiddleNmField { get; set; }
    public string PayerLastNmField { get; set; }
    public string SuffixNmField { get; set; }
    public Form1099MISCEFile.CountryType PayerCountry { get; set; }
    public string PayerAddressLine1 { get; set; }
    public string PayerAddressLine2 { get; set; }
    public string PayerCity { get; set; }

    public Form1099MISCEFile.StateType PayerState { get; set; }
    public string PayerForeignLocation { get; set; }
    public string PayerZIPCode { get; set; }
    public Form1099MISCEFile.PhoneType PayerPhoneType { get; set; }
    public string PayerPhone { get; set; }
    public Form1099MISCEFile.TINRequestTypeCodeType RecipientTINRequestTypeCd { get; set; }
    public string RecipientTIN { get; set; }
    public Form1099MISCEFile.NameType RecipientNameType { get; set; }
    public string RecipientBusinessNameLine1 { get; set; }
    public string RecipientBusinessNameLine2 { get; set; }
    public string RecipientFirstNameField { get; set; }
    public string RecipientMiddleNameField { get; set; }
    public string RecipientLastNameField { get; set; }
    public string RecipientSuffixNameField { get; set; }
    public Form1099MISCEFile.CountryType RecipientCountry { get; set; }
    public string RecipientAddressLine1 { get; set; }
    public string RecipientAddressLine2 { get; set; }
    public string RecipientCity { get; set; }
    public Form1099MISCEFile.StateType RecipientUSState { get; set; }
    public string RecipientForeignLocation { get; set; }
    public string RecipientZIPCode { get; set; }
    public string OfficeCode { get; set; }
    public string FormAccountNumber { get; set; }
    public string SecondTINNotice { get; set; }
    public decimal? Box1a { get; set; }
    public decimal? Box1b { get; set; }
    public decimal? Box1cttoc1 { get; set; }
    public decimal? Box1cttoc2 { get; set; }
    public decimal? Box1d { get; set; }
    public string Box2 { get; set; }
    public decimal? Box3 { get; set; }
    public decimal? Box4 { get; set; }
    public string CombinedFederalState { get; set; }
    /// <summary>
    /// Nullable, so a missing state writes an empty column: ToString on a null nullable gives an
    /// empty string.
    /// </summary>
    public Form1099MISCEFile.StateType? State1 { get; set; }
    public decimal? StateTaxWithheld1 { get; set; }
    public string StatePayerNumber1 { get; set; }
    public decimal? StateIncome1 { get; set; }
    public decimal? StateLocalIncome1 { get; set; }
    public string SpecialData1 { get; set; }
    public Form1099MISCEFile.StateType? State2 { get; set; }
    public decimal? StateTaxWithheld2 { get; set; }
    public string StatePayerNumber2 { get; set; }
    public decimal? StateIncome2 { get; set; }
    public decimal? StateLocalIncome2 { get; set; }
    public string SpecialData2 { get; set; }

    private string TaxTypeEditMask => RecipientTINRequestTypeCd switch
    {
        Form1099MISCEFile.TINRequestTypeCodeType.EIN => "00-0000000",
        Form1099MISCEFile.TINRequestTypeCodeType.TCC => "000-00-0000",
        Form1099MISCEFile.TINRequestTypeCodeType.SSN => "000-00-0000",
        Form1099MISCEFile.TINRequestTypeCodeType.I => "00-0000000",
        _ => "00-0000000"
    };

    public override string ToString()
    {
        // A value's position is its only identity in the line, so inserting or reordering entries
        // shifts every later column. Null strings become empty columns, and the final Trim touches
        // only the ends of the whole line. The recipient TIN column is blank when FixSsn returns
        // null or empty. Otherwise int.Parse throws unless that result is an integer in Int32
        // range. Form, TaxYear, OfficeCode, FormAccountNumber, SecondTINNotice, Box2,
        // CombinedFederalState and the SpecialData values are written without any filtering.
        return string.Join(',',
                [
                    Form,
                    TaxYear,
                    PayerTINType.ToString(),
                    PayerEin.ToEin(),
                    PayerType.ToString(),
                    FormatField(PayerBusinessNameLine1, "#-()&' ", 40),
                    FormatField(PayerBusinessNameLine2, "#-()&/%' ", 40),
                    FormatField(PayerFirstNmField, "- ", 20),
                    FormatField(PayerMiddleNmField, "- ", 20),
                    FormatField(PayerLastNmField, "- ", 20),
                    FormatField(SuffixNmField, "- ", 20),
                    PayerCountry.ToString(),
                    FormatField(PayerAddressLine1, "-/ ", 40),
                    FormatField(PayerAddressLine2, "-/ ", 40),
                    FormatField(PayerCity, " ", 40),
                    PayerState.ToString(),
                    PayerZIPCode.FixSsn(),
                    PayerPhoneType.ToString(),
                    PayerPhone.FixPhone(),
                    RecipientTINRequestTypeCd.ToString(),
                    string.IsNullOrEmpty(RecipientTIN.FixSsn())
                        ? string.Empty
                        : string.Format("{0:" + TaxTypeEditMask + "}", int.Parse(RecipientTIN.FixSsn())),
                    RecipientNameType.ToString(),
                    FormatField(RecipientBusinessNameLine1, "#-()&' ", 40),
                    FormatField(RecipientBusinessNameLine2, "#-()&/%' ", 40),
                    FormatField(RecipientFirstNameField, "- ", 20),
                    FormatField(RecipientMiddleNameField, "- ", 20),
                    FormatField(RecipientLastNameField, "- ", 20),
                    FormatField(RecipientSuffixNameField, "- ", 20),
                    RecipientCountry.ToString(),
                    FormatField(RecipientAddressLine1, "-/ ", 40),
                    FormatField(RecipientAddressLine2, "-/ ", 40),
                    FormatField(RecipientCity, " ", 40),
                    RecipientUSState.ToString(),
                    RecipientZIPCode.FixSsn(),
                    OfficeCode,
                    FormAccountNumber,
                    SecondTINNotice,
                    FormatDecimal(Box1a),
                    Box2,
                    FormatDecimal(Box3),
                    FormatDecimal(Box4),
                    CombinedFederalState,
                    State1.ToString(),
                    FormatDecimal(StateTaxWithheld1),
                    FormatField(StatePayerNumber1, string.Empty, 24, allowNum: true),
                    FormatDecimal(StateIncome1),
                    FormatDecimal(StateLocalIncome1),
                    SpecialData1,
                    State2.ToString(),
                    FormatDecimal(StateTaxWithheld2),
                    FormatField(StatePayerNumber2, string.Empty, 24, allowNum: true),
                    FormatDecimal(StateIncome2),
                    FormatDecimal(StateLocalIncome2),
                    SpecialData2
                ])
            .Trim();
    }

    /// <summary>
    /// Null counts as zero. Any amount that rounds to 0.00, such as 0.004, returns an empty string
    /// so the column stays blank, while 1234.5 gives 1234.50.
    /// </summary>
    internal static string FormatDecimal(decimal? dec)
    {
        // F2 with the invariant culture always uses a period as the decimal separator, so no
        // column break is added.
        var str = dec.GetValueOrDefault().ToString("F2", CultureInfo.InvariantCulture);
        // Overlong text keeps only its first 18 characters. For example, 12345678901234567.25 is
        // 20 characters long and becomes 12345678901234567. with the decimals cut off.
        if (str.Length > 18) str = str[..18];

        return str != "0.00" ? str : string.Empty;
    }


    /// <summary>
    /// A character is kept only if it is a letter, a digit (when allowNum is true), or listed in
    /// allowedSymbols. With "#-()&amp;' " and 40, the input "  Acme,  Inc. " becomes "Acme Inc". An
    /// empty allowedSymbols, as used for the state payer numbers, keeps letters and digits only.
    /// </summary>
    internal static string FormatField(string str, string allowedSymbols, int maxLength, bool allowNum = true)
    {
        // Returning here first keeps Trim from being called on null.
        if (string.IsNullOrEmpty(str)) return string.Empty;

        str = str.Trim();

        // result[^1] reads the last kept character.
        var result = string.Empty;
        foreach (var x in str)
        {
            // Whitespace must also be listed in allowedSymbols, and it must follow a kept
            // non-whitespace character. This drops leading spaces and collapses runs of spaces to
            // one, and a tab is dropped because no symbol set lists it.
            if ((char.IsLetter(x) || (allowNum && char.IsDigit(x)) || allowedSymbols.Contains(x)) &&
                (!char.IsWhiteSpace(x) || (result.Length > 0 && !char.IsWhiteSpace(result[^1])))) result += x;

            // The check runs after each append, so the loop stops at exactly maxLength kept
            // characters. Dropped characters don't count toward the limit.
            if (result.Length == maxLength) break;
        }

        // This removes a space kept just before the cut, so the result can be shorter than
        // maxLength.
        return result.Trim();
    }
}
