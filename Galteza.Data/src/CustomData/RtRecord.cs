/*
 * Holds the totals for the RT record and renders them as one fixed-width line. ToString writes
 * "RT", then the RW-record count requested as 7 zero-filled characters. It follows with 27 fields
 * of 15 characters in a fixed order (25 amounts and two blank fillers) and a 98-space tail, so 2 +
 * 7 + 405 + 98 = 512 characters, then the newline. Each amount goes through ToElectronicFormat, so
 * it is written in whole cents, not dollars.
 */
using System.Text;
using Galteza.Data.Extensions;

namespace Galteza.Data.CustomData;

public class RtRecord
{
    /// <summary>
    /// These two letters fill the first two characters of every rendered line.
    /// </summary>
    public const string RecordIdentifier = "RT";
    // 1 MaxSeq 2-8 -------------------------------------------------
    public int NumberOfRwRecords { get; set; }
    // 2 WTC     9-23 -------------------------------------------------
    public decimal WagesTipsAndOtherCompensation { get; set; }
    // 3 ITW     24-38 ------------------------------------------------
    public decimal FederalIncomeTaxWithheld { get; set; }
    // 4 SSW     39-53 ------------------------------------------------
    public decimal SocialSecurityWages { get; set; }
    // 5 SST     54-68 ------------------------------------------------
    public decimal SocialSecurityTaxWithheld { get; set; }
    // 6 MTW     69-83 ------------------------------------------------
    public decimal MedicareWagesAndTips { get; set; }
    // 7 MT      84-98 ------------------------------------------------
    public decimal MedicareTaxWithheld { get; set; }
    // 8 SST     99-113 ------------------------------------------------
    public decimal SocialSecurityTips { get; set; }
    // 13 blank  114-128 ------------------------------------------------

    // 9 DCB     129-143 ------------------------------------------------
    public decimal DependentCareBenefits { get; set; }
    // 10 DC411  144-158 ------------------------------------------------
    public decimal DeferredCompensationContributionsToSection401K { get; set; }
    // 11 DC403  159-173 ------------------------------------------------
    public decimal DeferredCompensationContributionsToSection403B { get; set; }
    // 12 DC408  174-188 ------------------------------------------------
    public decimal DeferredCompensationContributionsToSection408K { get; set; }
    // 13 DC457  189-203 ------------------------------------------------
    public decimal DeferredCompensationContributionsToSection457B { get; set; }
    // 14 DC501  204-218 ------------------------------------------------
    public decimal DeferredCompensationContributionsToSection501C { get; set; }
    // blank     219-233 ------------------------------------------------
    // 15 NQ457  234-248 ------------------------------------------------
    public decimal NonqualifiedPlanSection457DistributionsOrContributions { get; set; }
    // 19 HSA    249-263 ------------------------------------------------
    public decimal EmployerContributionsToHealthSavingsAccount { get; set; }
    // 16 NQOTH  264-278 ------------------------------------------------
    public decimal NonqualifiedPlanNotSection457DistributionsOrContributions { get; set; }
    // 12Q NCP   279-293 ------------------------------------------------
    public decimal NontaxableCombatPay { get; set; }
    // 20 COEHC  294-308 ------------------------------------------------
    public decimal CostOfEmployerSponsoredHealthCoverage { get; set; }
    // 21 EC50   309-323 ------------------------------------------------
    public decimal EmployerCostOfPremiumsForGroupTermLifeInsuranceOver50000 { get; set; }
    // P STAX    324-338 ------------------------------------------------
    public decimal IncomeTaxWithheldByPayerOfThirdPartySickPay { get; set; }
    // 12V NSO   339-353 ------------------------------------------------
    public decimal IncomeFromTheExcerciseOfNonstatutoryStockOptions { get; set; }
    // 12Y 409A  354-368 ------------------------------------------------
    public decimal DeferralsUnderASection409ANonqualifiedDeferredCompensationPlan { get; set; }
    // 12AA      369-383 ------------------------------------------------
    public decimal DesignatedRothContributionsToASection401KPlan { get; set; }
    // 12BB      384-398 ------------------------------------------------
    public decimal DesignatedRothContributionsUnderASection403BSalaryReductionAgreement { get; set; }
    // BB HRA    399-413 ------------------------------------------------
    public decimal PermittedBenefitsUnderAQualifiedSmallEmployerHealthReimbursementArrangement { get; set; }
    /// <summary>
    /// Field position depends only on the order of these Append calls. The property comments give
    /// 0-based offsets, so the count sits at offsets 2–8 and the last amount at 399–413. Inserting,
    /// removing or reordering a call shifts every later field.
    /// </summary>
    public override string ToString()
    {
        // The initial capacity matches the 512-character record body.
        var builder = new StringBuilder(512);

        builder.Append(RecordIdentifier); // fixed value
        // The count is set by the caller, not computed here; 42, for example, is requested as the
        // 7-character zero-filled field 0000042.
        builder.Append(NumberOfRwRecords.ToString().TrimAndPadLeft(7,'0'));
        // An amount of 1234.56 becomes "123456" and is zero-filled to 15 characters,
        // "000000000123456", at offsets 9–23.
        builder.Append(WagesTipsAndOtherCompensation.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // A zero amount still takes its slot: 0 renders as "0" and is filled to fifteen zeros.
        builder.Append(FederalIncomeTaxWithheld.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(SocialSecurityWages.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(SocialSecurityTaxWithheld.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(MedicareWagesAndTips.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(MedicareTaxWithheld.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(SocialSecurityTips.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // Fifteen spaces at offsets 114–128 keep the following amounts at their positions,
        // although no value is written there.
        builder.Append(" ".PadLeft(15)); // blank filler ""
        // The amounts resume at offset 129 with six consecutive 15-character fields that end at
        // 218.
        builder.Append(DependentCareBenefits.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(DeferredCompensationContributionsToSection401K.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(DeferredCompensationContributionsToSection403B.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(DeferredCompensationContributionsToSection408K.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(DeferredCompensationContributionsToSection457B.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(DeferredCompensationContributionsToSection501C.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // This second 15-space filler covers offsets 219–233, between the Section 501(c) amount
        // and the Section 457 amount.
        builder.Append(" ".PadLeft(15)); // blank filler ""
        // Twelve consecutive amounts follow at offsets 234–413, in the same order as the property
        // declarations above.
        builder.Append(NonqualifiedPlanSection457DistributionsOrContributions.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(EmployerContributionsToHealthSavingsAccount.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(NonqualifiedPlanNotSection457DistributionsOrContributions.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(NontaxableCombatPay.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(CostOfEmployerSponsoredHealthCoverage.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(EmployerCostOfPremiumsForGroupTermLifeInsuranceOver50000.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(IncomeTaxWithheldByPayerOfThirdPartySickPay.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(IncomeFromTheExcerciseOfNonstatutoryStockOptions.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(DeferralsUnderASection409ANonqualifiedDeferredCompensationPlan.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(DesignatedRothContributionsToASection401KPlan.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(DesignatedRothContributionsUnderASection403BSalaryReductionAgreement.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(PermittedBenefitsUnderAQualifiedSmallEmployerHealthReimbursementArrangement.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // The 98 spaces fill offsets 414–511 and bring the line to 512 characters.
        builder.Append(" ".PadLeft(98));
        // AppendLine adds the platform newline, so the returned string is longer than 512
        // characters, and records that are concatenated each start on their own line.
        builder.AppendLine();
        return builder.ToString();
    }
}
