// The 1099-MISC row of the IRS e-file CSV (the column order of Form1099ViewModel.MiscHeader), the
// MISC twin of Form1099NECEFile; its enums give both files' coded columns.
using System.Linq;
using Galteza.Data.CustomData;
// Its columns are cleaned and formatted as the NEC row's are (FormatField, FormatDecimal).
using static WelraBex.Modules.Payables.Form1099NECEFile;

namespace WelraBex.Modules.Payables;

/// <summary>
/// ToString writes every property as one column in declaration order, except Box13a, Box13b and
/// Box14. Columns passed straight through, such as Form, TaxYear, OfficeCode, Box7 and
/// SpecialData1, come out empty when null, because string.Join writes a null as empty.
/// </summary>
public class Form1099MISCEFile
{
    /// <summary>
    /// TIN type of the payer or recipient. EIN, SSN and I (ITIN) have the values of
    /// VendFile.TaxIdType (1, 2, 3), which the e-file casts to this type.
    /// </summary>
    public enum TINRequestTypeCodeType
    {
        /// <summary>
        /// No member has the value 0, which an unset property holds, so ToString writes "0" in the
        /// TIN type column. For the recipient, TaxTypeEditMask then falls to its default EIN mask.
        /// </summary>
        EIN = 1,
        SSN = 2,
        I = 3,
        /// <summary>
        /// No VendFile.TaxIdType value maps to TCC; as the recipient's type it takes the same 3-2-4
        /// mask as SSN.
        /// </summary>
        TCC = 4,
    }

    /// <summary>B a business or entity name, I an individual's name.</summary>
    public enum NameType
    {
        /// <summary>
        /// B is member 0, so an unset PayerType or RecipientNameType writes "B".
        /// </summary>
        B,
        I,
    }

    public enum CountryType
    {
        /// <summary>
        /// As the only member, US is also the unset value of both country properties.
        /// </summary>
        US,
    }

    /// <summary>D a domestic phone number.</summary>
    public enum PhoneType
    {
        /// <summary>
        /// D is also the value of an unset PhoneTypeCode.
        /// </summary>
        D,
    }

    /// <summary>US state and territory codes, parsed from the stored two-letter state.</summary>
    public enum StateType
    {
        /// <summary>
        /// Member order sets only the numeric values, since the columns get the names; AL, as
        /// member 0, is what an unset USStateCd or RecipientUSStateCd writes.
        /// </summary>
        AL, AK, AZ, AR, CA, CO, CT, DE, DC, FL, GA, HI, ID, IL, IN, IA, KS, KY, LA, ME, MD, MA, MI,
        MN, MS, MO, MT, NE, NV, NH, NJ, NM, NY, NC, ND, OH, OK, OR, PA, RI, SC, SD, TN, TX, UT, VT,
        VA, WA, WV, WI, WY, AS, GU, MP, PR, VI,
    }

    public string Form { get; set; }
    public string TaxYear { get; set; }
    public TINRequestTypeCodeType PayerTINRequestTypeCd { get; set; }
    public string PayerEin { get; set; }
    public NameType PayerType { get; set; }
    public string PayerBusinessNameLine1 { get; set; }
    public string PayerBusinessNameLine2 { get; set; }
    public string PayerFirstNmField { get; set; }
    public string PayerMiddleNmField { get; set; }
    public string PayerLastNmField { get; set; }
    /// <summary>
    /// Written in the payer block right after PayerLastNmField, despite having no Payer prefix;
    /// RecipientSuffixNmField is the recipient's.
    /// </summary>
    public string SuffixNmField { get; set; }
    public CountryType PayerCountry { get; set; }
    public string PayerAddressLine1 { get; set; }
    public string PayerAddressLine2 { get; set; }
    public string PayerCity { get; set; }
    public StateType USStateCd { get; set; }
    public string ZIPCode { get; set; }
    public PhoneType PhoneTypeCode { get; set; }
    public string PayerPhone { get; set; }
    public TINRequestTypeCodeType RecipientTINRequestTypeCd { get; set; }
    /// <summary>
    /// Written as FixSsn's result parsed to an int and laid out with TaxTypeEditMask. For example,
    /// 123456789 as an EIN gives 12-3456789 and as an SSN gives 123-45-6789, while 012345678 as an
    /// EIN gives 01-2345678 because each 0 placeholder pads. An empty FixSsn result writes an empty
    /// column, and one that is not an int makes int.Parse throw.
    /// </summary>
    public string RecipientEin { get; set; }
    public NameType RecipientNameType { get; set; }
    public string RecipientBusinessNameLine1 { get; set; }
    public string RecipientBusinessNameLine2 { get; set; }
    public string RecipientFirstNmField { get; set; }
    public string RecipientMiddleNmField { get; set; }
    public string RecipientLastNmField { get; set; }
    public string RecipientSuffixNmField { get; set; }
    public CountryType RecipientCountry { get; set; }
    public string RecipientAddressLine1 { get; set; }
    public string RecipientAddressLine2 { get; set; }
    public string RecipientCity { get; set; }
    public StateType RecipientUSStateCd { get; set; }
    public string RecipientZIPCode { get; set; }
    public string OfficeCode { get; set; }
    public string FormAccountNumber { get; set; }
    public string FatcaFilingRequirement { get; set; }
    public string SecondTINNotice { get; set; }
    /// <summary>
    /// Money boxes go through FormatDecimal, which is shared with the NEC row.
    /// </summary>
    public decimal? Box1 { get; set; }
    public decimal? Box2 { get; set; }
    public decimal? Box3 { get; set; }
    public decimal? Box4 { get; set; }
    public decimal? Box5 { get; set; }
    public decimal? Box6 { get; set; }
    /// <summary>
    /// Box7 is the only box written as a string, without FormatDecimal.
    /// </summary>
    public string Box7 { get; set; }
    public decimal? Box8 { get; set; }
    public decimal? Box9 { get; set; }
    public decimal? Box10 { get; set; }
    public decimal? Box11 { get; set; }
    public decimal? Box12 { get; set; }
    public decimal? Box13a { get; set; }
    public decimal? Box13b { get; set; }
    public decimal? Box14 { get; set; }
    /// <summary>
    /// Box15 is column 51, straight after Box12's.
    /// </summary>
    public decimal? Box15 { get; set; }
    public string CombinedFederalState { get; set; }
    /// <summary>
    /// A null State1 writes an empty column, because Nullable's ToString returns an empty string
    /// when there is no value.
    /// </summary>
    public StateType? State1 { get; set; }
    public decimal? StateTaxWithheld1 { get; set; }
    /// <summary>
    /// Passed to FormatField with an empty character string, 24 and allowNum: true, unlike the name
    /// and address fields.
    /// </summary>
    public string StatePayerNumber1 { get; set; }
    public decimal? StateIncome1 { get; set; }
    public decimal? StateLocalIncome1 { get; set; }
    public string SpecialData1 { get; set; }
    public StateType? State2 { get; set; }
    public decimal? StateTaxWithheld2 { get; set; }
    public string StatePayerNumber2 { get; set; }
    public decimal? StateIncome2 { get; set; }
    public decimal? StateLocalIncome2 { get; set; }
    public string SpecialData2 { get; set; }

    /// <summary>
    /// Only the recipient TIN is laid out with this mask; the payer's goes through ToEin. SSN and
    /// TCC give the 3-2-4 layout, and every other value gives the 2-7 layout.
    /// </summary>
    private string TaxTypeEditMask => RecipientTINRequestTypeCd switch
    {
        TINRequestTypeCodeType.EIN => "00-0000000",
        TINRequestTypeCodeType.TCC => "000-00-0000",
        TINRequestTypeCodeType.SSN => "000-00-0000",
        TINRequestTypeCodeType.I => "00-0000000",
        _ => "00-0000000"
    };

    /// <summary>
    /// One CSV row in the order of the MISC header. Boxes 13a, 13b and 14 have no column in that
    /// header and are not written.
    /// </summary>
    public override string ToString()
    {
        // string.Join takes the 64 values in a fixed order and writes null ones as empty, so a row
        // keeps every column's separator however many are empty. Trim strips whitespace only at
        // the ends of the whole row, such as leading spaces in Form or trailing ones in
        // SpecialData2.
        return string.Join(',',
                [
                    Form,
                    TaxYear,
                    PayerTINRequestTypeCd.ToString(),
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
                    USStateCd.ToString(),
                    ZIPCode.FixSsn(),
                    PhoneTypeCode.ToString(),
                    PayerPhone.FixPhone(),
                    RecipientTINRequestTypeCd.ToString(),
                    string.IsNullOrEmpty(RecipientEin.FixSsn())
                        ? string.Empty
                        : string.Format("{0:" + TaxTypeEditMask + "}", int.Parse(RecipientEin.FixSsn())),
                    RecipientNameType.ToString(),
                    FormatField(RecipientBusinessNameLine1, "#-()&' ", 40),
                    FormatField(RecipientBusinessNameLine2, "#-()&/%' ", 40),
                    FormatField(RecipientFirstNmField, "- ", 20),
                    FormatField(RecipientMiddleNmField, "- ", 20),
                    FormatField(RecipientLastNmField, "- ", 20),
                    FormatField(RecipientSuffixNmField, "- ", 20),
                    RecipientCountry.ToString(),
                    FormatField(RecipientAddressLine1, "-/ ", 40),
                    FormatField(RecipientAddressLine2, "-/ ", 40),
                    FormatField(RecipientCity, " ", 40),
                    RecipientUSStateCd.ToString(),
                    RecipientZIPCode.FixSsn(),
                    OfficeCode,
                    FormAccountNumber,
                    FatcaFilingRequirement,
                    SecondTINNotice,
                    FormatDecimal(Box1),
                    FormatDecimal(Box2),
                    FormatDecimal(Box3),
                    FormatDecimal(Box4),
                    FormatDecimal(Box5),
                    FormatDecimal(Box6),
                    Box7,
                    FormatDecimal(Box8),
                    FormatDecimal(Box9),
                    FormatDecimal(Box10),
                    FormatDecimal(Box11),
                    FormatDecimal(Box12),
                    FormatDecimal(Box15),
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
}
