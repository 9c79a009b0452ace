/*
 * Holds address, wage, tax and free-text values for one "RS" line and writes them as a fixed-width
 * record. Text values are fitted with space padding on the right, and amounts with '0' padding on
 * the left. Dates, a week count and a one-letter tax type code each have their own formatting
 * rule. RwRecord keeps a collection of these records, but its own ToString does not write them.
 */
using Galteza.Data.Extensions;
using System.Text;

using static Galteza.Data.CustomData.RsRecord;

namespace Galteza.Data.CustomData;

public class RsRecord
{
    public string RecordIdentifier { get; } = "RS";
    public string StateCode { get; set; }
    public string TaxingEntityCode { get; set; }
    public string SocialSecurityNumber { get; set; }
    public string EmployeeFirstName { get; set; }
    public string EmployeeMiddleNameOrInitial { get; set; }
    public string EmployeeLastName { get; set; }
    public string Suffix { get; set; }
    public string LocationAddress { get; set; }
    public string DeliveryAddress { get; set; }
    public string City { get; set; }
    public string StateAbbreviation { get; set; }
    public string ZipCode { get; set; }
    public string ZipCodeExtension { get; set; }
    public string ForeignStateProvince { get; set; }
    public string ForeignPostalCode { get; set; }
    public string CountryCode { get; set; }
    public string OptionalCode { get; set; }
    public string ReportingPeriod { get; set; }
    public decimal StateQuarterlyUnemploymentInsuranceTotalWages { get; set; }
    public decimal StateQuarterlyUnemploymentInsuranceTotalTaxableWages { get; set; }
    public int NumberOfWeeksWorked { get; set; }
    public DateTime? DateFirstEmployed { get; set; }
    public DateTime? DateOfSeparation { get; set; }
    public string StateEmployerAccountNumber { get; set; }
    public string StateCode1 { get; set; }
    public decimal StateTaxableWages { get; set; }
    public decimal StateIncomeTaxWithheld { get; set; }
    public string OtherStateData { get; set; }
    /// <summary>
    /// Written as a single character. The enum's names C–F are one letter each, which is why
    /// ToString on those values fits.
    /// </summary>
    public TaxTypeCodeEnum TaxTypeCode { get; set; }
    public decimal LocalTaxableWages { get; set; }
    public decimal LocalIncomeTaxWithheld { get; set; }
    public string StateControlNumber { get; set; }
    public string SupplementalData1 { get; set; }
    public string SupplementalData2 { get; set; }
    /// <summary>
    /// Widths sum to 512: 2+2+5+9+15+15+20+4+22+22+22+2+5+4, then 5 blank, then
    /// 23+15+2+2+6+11+11+2+8+8, then 5 blank, then 20, then 6 blank, then
    /// 2+11+11+10+1+11+11+7+75+75, then 25 blank. Each helper must return exactly its stated width,
    /// or every later column shifts.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new(512);

        sb.Append(RecordIdentifier);
        sb.Append(StateCode.TrimAndPadRight(2, ' '));
        sb.Append(TaxingEntityCode.TrimAndPadRight(5, ' '));
        sb.Append(SocialSecurityNumber.TrimAndPadRight(9, ' '));
        sb.Append(EmployeeFirstName.TrimAndPadRight(15, ' '));
        sb.Append(EmployeeMiddleNameOrInitial.TrimAndPadRight(15, ' '));
        sb.Append(EmployeeLastName.TrimAndPadRight(20, ' '));
        sb.Append(Suffix.TrimAndPadRight(4, ' '));
        sb.Append(LocationAddress.TrimAndPadRight(22, ' '));
        sb.Append(DeliveryAddress.TrimAndPadRight(22, ' '));
        sb.Append(City.TrimAndPadRight(22, ' '));
        sb.Append(StateAbbreviation.TrimAndPadRight(2, ' '));
        // Postal code and extension are separate properties. Each is run through its own helper,
        // ZipBase or ZipExtension, before being fitted to 5 and 4 characters.
        sb.Append(ZipCode.ZipBase().TrimAndPadRight(5, ' '));
        sb.Append(ZipCodeExtension.ZipExtension().TrimAndPadRight(4, ' '));
        // Five spaces at positions 150–154.
        sb.Append(" ".PadLeft(5));
        sb.Append(ForeignStateProvince.TrimAndPadRight(23, ' '));
        sb.Append(ForeignPostalCode.TrimAndPadRight(15, ' '));
        sb.Append(CountryCode.TrimAndPadRight(2, ' '));
        sb.Append(OptionalCode.TrimAndPadRight(2, ' '));
        sb.Append(ReportingPeriod.TrimAndPadRight(6, ' '));
        sb.Append(StateQuarterlyUnemploymentInsuranceTotalWages.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(StateQuarterlyUnemploymentInsuranceTotalTaxableWages.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // The count is turned into plain digits first, for example 7 becomes "7". It is then given
        // to TrimAndPadLeft with width 2 and fill '0'.
        sb.Append(NumberOfWeeksWorked.ToString().TrimAndPadLeft(2, '0'));
        // A non-null date formats as two-digit month, two-digit day and four-digit year, which is
        // 8 characters. A null date leaves the 8-character field blank.
        sb.Append(DateFirstEmployed != null ? DateFirstEmployed.GetValueOrDefault().ToString("MMddyyyy").TrimAndPadRight(8, ' ') : " ".PadLeft(8));
        sb.Append(DateOfSeparation != null ? DateOfSeparation.GetValueOrDefault().ToString("MMddyyyy").TrimAndPadRight(8, ' ') : " ".PadLeft(8));
        // Five spaces at positions 243–247; the six spaces two lines below occupy positions
        // 268–273.
        sb.Append(" ".PadLeft(5));
        sb.Append(StateEmployerAccountNumber.TrimAndPadRight(20, ' '));
        sb.Append(" ".PadLeft(6));
        sb.Append(StateCode1.TrimAndPadRight(2, ' '));
        sb.Append(StateTaxableWages.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(StateIncomeTaxWithheld.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(OtherStateData.TrimAndPadRight(10, ' '));
        // Only a value equal to None, or its alias State, is written as a space. Any other value
        // writes its name through ToString, which yields one character for C–F.
        sb.Append(TaxTypeCode != TaxTypeCodeEnum.None ? TaxTypeCode.ToString() : " ");
        sb.Append(LocalTaxableWages.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(LocalIncomeTaxWithheld.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(StateControlNumber.TrimAndPadRight(7, ' '));
        sb.Append(SupplementalData1.TrimAndPadRight(75, ' '));
        sb.Append(SupplementalData2.TrimAndPadRight(75, ' '));
        // The 25 trailing spaces fill positions 488–512.
        sb.Append(" ".PadLeft(25));
        sb.AppendLine();

        return sb.ToString();
    }

    /// <summary>
    /// None takes the character code of a space, which is 32, so C–F become 33–36. State is an
    /// alias with the same value as None.
    /// </summary>
    public enum TaxTypeCodeEnum
    {
        None = ' ', C, D, E, F,
        State = None
    }
}
