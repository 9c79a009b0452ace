/*
 * Holds a set of decimal amounts and renders them as one fixed-width text line that starts with
 * "RO", followed by a line terminator. Every amount goes through the same conversion and padding
 * chain into an 11-character field. Runs of spaces fill reserved gaps between groups of fields, so
 * each amount keeps a fixed position. RwRecord creates one instance per object and exposes it as
 * EmployeeRoRecord, but RwRecord's ToString does not write it.
 */
using Galteza.Data.Extensions;
using System.Text;

namespace Galteza.Data.CustomData;

public class RoRecord
{
    /// <summary>
    /// Written as the first two characters of the line. Because it is const, it is shared by every
    /// instance and cannot be set or changed.
    /// </summary>
    public const string RecordIdentifier = "RO";
    public decimal AllocatedTips { get; set; }
    public decimal UncollectedEmployeeTaxOnTips { get; set; }
    public decimal MedicalSavingsAccount { get; set; }
    public decimal SimpleRetirementAccount { get; set; }
    public decimal QualifiedAdoptionExpenses { get; set; }
    public decimal UncollectedSocialSecurityOrRrrtaTaxOnCostOfGroupTermLifeInsuranceOver50000 { get; set; }
    public decimal UncollectedMedicareTaxOnCostOfGroupTermLifeInsuranceOver50000 { get; set; }
    public decimal IncomeUnderANonqualifiedDeferredCompensationPlanThatFailsToSatisfySection409A { get; set; }
    public decimal DesignatedRothContributionsUnderAGovernmentalSection457BPlan { get; set; }
    public decimal IncomeFromQualifiedEquityGrantsUnderSection83I { get; set; }
    public decimal AggregateDeferralsUnderSection83IElectionsAsOfTheClostOfTheCalendarYear { get; set; }
    public decimal TotalIncomeFromExclusionOfMedicaidWaverPayments { get; set; }
    public decimal UncollectedSocialSecurityOrRrtaTaxOnTips { get; set; }
    public decimal UncollectedMedicareTaxOnTips { get; set; }
    public decimal NontaxableSickPay { get; set; }
    public decimal ExciseTaxOnExcessGoldenParachutePayments { get; set; }
    public decimal SubstantiatedEmployeeBusinessExpenseReimbursements { get; set; }
    public decimal ExcludableMovingExpenseReimbursementsPaidDirectlyToAMemberOfTheArmedServices { get; set; }
    public decimal EmployerContributionsUnderASection128TrumpAccountContributionProgram { get; set; }
    public decimal CashTipsReportedToTheEmployer { get; set; }
    public decimal QualifiedOvertimeCompensation { get; set; }
    public decimal WagesSubjectToPuertoRicoTax { get; set; }
    public decimal CommissionsSubjectToPuertoRicoTax { get; set; }
    public decimal AllowancesSubjectToPuertoRicoTax { get; set; }
    public decimal TipsSubjectToPuertoRicoTax { get; set; }
    public decimal TotalWagesCommissionsTipsAndAllowancesSubjectToPuertoRicoTax { get; set; }
    public decimal PuertoRicoTaxWithheld { get; set; }
    public decimal RetirementFundAnnualContributions { get; set; }
    public decimal TotalWagesTipsAndOtherCompensationSubjectToVirginIslandsGuamAmericanSamoaOrNothernMarianaIslandsIncomeTax { get; set; }
    public decimal VirginIslandsGuamAmericanSamoaOrNothernMarianaIslandsIncomeTaxWithheld { get; set; }

    /// <summary>
    /// The field widths sum to 512: identifier 2, blank 9, eight amounts of 11 (88), blank 11,
    /// thirteen amounts (143), blank 21, seven amounts (77), blank 11, two amounts (22) and blank
    /// 128. The total holds only if each padding helper returns exactly its requested width.
    /// Adding, removing or resizing a field moves every later position, so any change has to be
    /// offset against one of the blank runs.
    /// </summary>
    public override string ToString()
    {
        // The initial capacity equals the 512-character body. The newline appended at the end goes
        // past it, and the builder simply grows.
        StringBuilder sb = new(512);

        sb.Append(RecordIdentifier);
        // A one-space string padded on the left to a total width of 9 gives nine spaces, filling
        // positions 3–11.
        sb.Append(" ".PadLeft(9));
        // Every amount uses the same pattern. The text from ToElectronicFormat is passed to
        // TrimAndPadLeft with width 11 and fill '0', so any filler sits on the left of the digits.
        sb.Append(AllocatedTips.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(UncollectedEmployeeTaxOnTips.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(MedicalSavingsAccount.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(SimpleRetirementAccount.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(QualifiedAdoptionExpenses.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(UncollectedSocialSecurityOrRrrtaTaxOnCostOfGroupTermLifeInsuranceOver50000.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(UncollectedMedicareTaxOnCostOfGroupTermLifeInsuranceOver50000.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(IncomeUnderANonqualifiedDeferredCompensationPlanThatFailsToSatisfySection409A.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // Eleven reserved spaces at positions 100–110 separate the first eight amounts from the
        // next thirteen.
        sb.Append(" ".PadLeft(11));
        sb.Append(DesignatedRothContributionsUnderAGovernmentalSection457BPlan.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(IncomeFromQualifiedEquityGrantsUnderSection83I.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(AggregateDeferralsUnderSection83IElectionsAsOfTheClostOfTheCalendarYear.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(TotalIncomeFromExclusionOfMedicaidWaverPayments.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(UncollectedSocialSecurityOrRrtaTaxOnTips.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(UncollectedMedicareTaxOnTips.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(NontaxableSickPay.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(ExciseTaxOnExcessGoldenParachutePayments.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(SubstantiatedEmployeeBusinessExpenseReimbursements.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(ExcludableMovingExpenseReimbursementsPaidDirectlyToAMemberOfTheArmedServices.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(EmployerContributionsUnderASection128TrumpAccountContributionProgram.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(CashTipsReportedToTheEmployer.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(QualifiedOvertimeCompensation.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // Twenty-one spaces at positions 254–274 follow the thirteenth amount of the middle group.
        sb.Append(" ".PadLeft(21));
        sb.Append(WagesSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(CommissionsSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(AllowancesSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(TipsSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(TotalWagesCommissionsTipsAndAllowancesSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(PuertoRicoTaxWithheld.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(RetirementFundAnnualContributions.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // Eleven spaces at positions 352–362 separate the seven amounts in this group from the
        // final two.
        sb.Append(" ".PadLeft(11));
        sb.Append(TotalWagesTipsAndOtherCompensationSubjectToVirginIslandsGuamAmericanSamoaOrNothernMarianaIslandsIncomeTax.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        sb.Append(VirginIslandsGuamAmericanSamoaOrNothernMarianaIslandsIncomeTaxWithheld.ToElectronicFormat().TrimAndPadLeft(11, '0'));
        // The 128 trailing spaces fill positions 385–512 and bring the body to its full width.
        sb.Append(" ".PadLeft(128));
        // AppendLine adds Environment.NewLine, so the returned string is 513 characters long where
        // that is "\n" and 514 where it is "\r\n".
        sb.AppendLine();

        return sb.ToString();
    }
}
