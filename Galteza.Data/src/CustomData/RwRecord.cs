/*
 * Holds identity, address and federal wage and tax figures for one "RW" line and writes them as a
 * 512-character fixed-width record plus a line terminator. Amounts share one 11-character,
 * zero-padded format. The three indicators become "1" or "0", and the two occupation codes become
 * three digits or three spaces. Each instance also carries one RoRecord and a collection of
 * RsRecord objects. ToString writes only this record's own line, so whoever serializes the file
 * must write those attached records separately.
 */
using Galteza.Data.Extensions;
using System.Text;

namespace Galteza.Data.CustomData;

public class RwRecord
{
    public string RecordIdentifier { get; } = "RW";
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
    public decimal WagesTipsAndOtherCompensation { get; set; }
    public decimal FederalIncomeTaxWithheld { get; set; }
    public decimal SocialSecurityWages { get; set; }
    public decimal SocialSecurityTaxWithheld { get; set; }
    public decimal MedicareWagesAndTips { get; set; }
    public decimal MedicareTaxWithheld { get; set; }
    public decimal SocialSecurityTips { get; set; }
    public decimal DependentCareBenefits { get; set; }
    public decimal DeferredCompensationContributionsToSection401K { get; set; }
    public decimal DeferredCompensationContributionsToSection403B { get; set; }
    public decimal DeferredCompensationContributionsToSection408K { get; set; }
    public decimal DeferredCompensationContributionsToSection457B { get; set; }
    public decimal DeferredCompensationContributionsToSection501C { get; set; }
    public decimal NonqualifiedPlanSection457DistributionsOrContributions { get; set; }
    public decimal EmployerContributionsToHealthSavingsAccount { get; set; }
    public decimal NonqualifiedPlanNotSection457DistributionsOrContributions { get; set; }
    public decimal NontaxableCombatPay { get; set; }
    public decimal EmployerCostOfPremiumsForGroupTermLifeInsuranceOver50000 { get; set; }
    public decimal IncomeFromTheExcerciseOfNonstatutoryStockOptions { get; set; }
    public decimal DeferralsUnderASection409ANonqualifiedDeferredCompensationPlan { get; set; }
    public decimal DesignatedRothContributionsToASection401KPlan { get; set; }
    public decimal DesignatedRothContributionsUnderASection403BSalaryReductionAgreement { get; set; }
    public decimal CostOfEmployerSponsoredHealthCoverage { get; set; }
    public decimal PermittedBenefitsUnderAQualifiedSmallEmployerHealthReimbursementArrangement { get; set; }
    public bool StatutoryEmployeeIndicator { get; set; }
    public bool RetirementPlanIndicator { get; set; }
    public bool ThirdPartySickPayIndicator { get; set; }
    public int? PrimaryTreasuryTippedOccupationCode { get; set; }
    public int? SecondaryTreasuryTippedOccupationCode { get; set; }

    /// <summary>
    /// The constructor creates both the RO record and the RS list, so callers can fill them without
    /// null checks unless they replace them with null.
    /// </summary>
    public RoRecord EmployeeRoRecord { get; set; }
    public ICollection<RsRecord> EmployeeRsRecords { get; set; }

    /// <summary>
    /// A fresh instance starts with an empty RsRecord list and an RoRecord whose amounts are all
    /// zero.
    /// </summary>
    public RwRecord()
    {
        EmployeeRsRecords = new List<RsRecord>();
        EmployeeRoRecord = new RoRecord();
    }

    /// <summary>
    /// Widths sum to 512. The identity and address fields take 187 characters, ending with
    /// CountryCode. After that come seven amounts, then 11 blank, six amounts, 11 blank, four
    /// amounts, 11 blank and seven amounts (24 amounts of 11 in total). The tail is five
    /// single-character slots, two 3-character codes and 17 blank.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new(512);

        sb.Append(RecordIdentifier);
        // Unlike RsRecord, which pads the same value on the right with spaces, this field is
        // left-padded with '0' to 9 characters.
        sb.Append(SocialSecurityNumber.TrimAndPadLeft(9, '0'));
        sb.Append(EmployeeFirstName.TrimAndPadRight(15, ' '));
        sb.Append(EmployeeMiddleNameOrInitial.TrimAndPadRight(15, ' '));
        sb.Append(EmployeeLastName.TrimAndPadRight(20, ' '));
        sb.Append(Suffix.TrimAndPadRight(4, ' '));
        sb.Append(LocationAddress.TrimAndPadRight(22, ' '));
        sb.Append(DeliveryAddress.TrimAndPadRight(22, ' '));
        sb.Append(City.TrimAndPadRight(22, ' '));
        sb.Append(StateAbbreviation.TrimAndPadRight(2, ' '));
        sb.Append(ZipCode.ZipBase().TrimAndPadRight(5, ' '));
        sb.Append(ZipCodeExtension.ZipExtension().TrimAndPadRight(4, ' '));
        sb.Append(" ".PadLeft(5));
        sb.Append(ForeignStateProvince.TrimAndPadRight(23, ' '));
        sb.Append(ForeignPostalCode.TrimAndPadRight(15, ' '));
        sb.Append(CountryCode.TrimAndPadRight(2, ' '));
        sb.Append(WagesTipsAndOtherCompensation.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(FederalIncomeTaxWithheld.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(SocialSecurityWages.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(SocialSecurityTaxWithheld.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(MedicareWagesAndTips.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(MedicareTaxWithheld.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(SocialSecurityTips.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // Eleven spaces at positions 265–275 follow the seventh amount.
        sb.Append(" ".PadLeft(11));
        sb.Append(DependentCareBenefits.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(DeferredCompensationContributionsToSection401K.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(DeferredCompensationContributionsToSection403B.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(DeferredCompensationContributionsToSection408K.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(DeferredCompensationContributionsToSection457B.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(DeferredCompensationContributionsToSection501C.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // Eleven spaces at positions 342–352.
        sb.Append(" ".PadLeft(11));
        sb.Append(NonqualifiedPlanSection457DistributionsOrContributions.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(EmployerContributionsToHealthSavingsAccount.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(NonqualifiedPlanNotSection457DistributionsOrContributions.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(NontaxableCombatPay.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // Eleven spaces at positions 397–407.
        sb.Append(" ".PadLeft(11));
        sb.Append(EmployerCostOfPremiumsForGroupTermLifeInsuranceOver50000.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(IncomeFromTheExcerciseOfNonstatutoryStockOptions.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(DeferralsUnderASection409ANonqualifiedDeferredCompensationPlan.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(DesignatedRothContributionsToASection401KPlan.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(DesignatedRothContributionsUnderASection403BSalaryReductionAgreement.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(CostOfEmployerSponsoredHealthCoverage.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(PermittedBenefitsUnderAQualifiedSmallEmployerHealthReimbursementArrangement.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // A one-space gap at position 485 precedes the statutory employee flag at 486. Another gap
        // at 487 follows it.
        sb.Append(" ".PadLeft(1));
        // Each flag is exactly one character, "1" for true and "0" for false, so an unset flag
        // still writes "0".
        sb.Append(StatutoryEmployeeIndicator ? "1" : "0");
        sb.Append(" ".PadLeft(1));
        sb.Append(RetirementPlanIndicator ? "1" : "0");
        sb.Append(ThirdPartySickPayIndicator ? "1" : "0");
        // The "000" format zero-fills to at least three digits, so 7 becomes "007" and null
        // becomes three spaces. A value above 999 or below zero gives more than three characters
        // and shifts every later column.
        sb.Append(PrimaryTreasuryTippedOccupationCode != null ? PrimaryTreasuryTippedOccupationCode.Value.ToString("000") : " ".PadLeft(3));
        sb.Append(SecondaryTreasuryTippedOccupationCode != null ? SecondaryTreasuryTippedOccupationCode.Value.ToString("000") : " ".PadLeft(3));
        // The 17 trailing spaces fill positions 496–512.
        sb.Append(" ".PadLeft(17));
        // AppendLine adds Environment.NewLine after the 512-character body, so the result is 513
        // or 514 characters depending on the platform's line ending.
        sb.AppendLine();

        return sb.ToString();
    }
}
