/*
 * Renders the RU record from amounts inherited from RoRecord, plus the RO-record count declared
 * here. ToString writes "RU", then the count requested as 7 zero-filled characters. It follows
 * with 32 fields of 15 characters (30 amounts and two blank fillers) and 23 trailing spaces: 2 + 7
 * + 480 + 23 = 512 characters, then a newline. The amounts pass through ToElectronicFormat, so
 * they appear in whole cents.
 */
using System.Text;
using Galteza.Data.Extensions;

namespace Galteza.Data.CustomData;

/// <summary>
/// Every amount property written in ToString comes from RoRecord; this class declares only the
/// identifier, the count and its own ToString.
/// </summary>
public class RuRecord : RoRecord
{
    /// <summary>
    /// These two letters are written as the first two characters of the line.
    /// </summary>
    public const string RecordIdentifier = "RU";
    // 1 MaxSeq 2-8 -------------------------------------------------
    public int NumberOfRoRecords { get; set; }
    // 2 AT      9-23 -------------------------------------------------
    // from RoRecord
    // 3 UETT    24-38 ------------------------------------------------
    // from RoRecord
    // 4 MSA     39-53 ------------------------------------------------
    // from RoRecord
    // 5 SRA     54-68 ------------------------------------------------
    // from RoRecord
    // 6 QAE     69-83 ------------------------------------------------
    // from RoRecord
    // 7 USST50  84-98 ------------------------------------------------
    // from RoRecord
    // 8 UMC50   99-113 ------------------------------------------------
    // from RoRecord
    // 9 NQP409  114-128 ------------------------------------------------
    // from RoRecord
    // 10 blank  129-143 ------------------------------------------------
    // 11 DRC457 144-158 ------------------------------------------------
    // from RoRecord
    // 12 IQEG83 159-173 ------------------------------------------------
    // from RoRecord
    // 13 DUE83  174-188 ------------------------------------------------
    // from RoRecord
    // 14 ITEMA  189-203 ------------------------------------------------
    // from RoRecord
    // 15 UST    204-218 ------------------------------------------------
    // from RoRecord
    // 16 UMT    219-233 ------------------------------------------------
    // from RoRecord
    // 17 NST    234-248 ------------------------------------------------
    // from RoRecord
    // 18 ETI    249-263 ------------------------------------------------
    // from RoRecord
    // 19 SMES   264-278 ------------------------------------------------
    // from RoRecord
    // 20 ERC125 279-293 ------------------------------------------------
    // from RoRecord
    // 21 CTR    294-308 ------------------------------------------------
    // from RoRecord
    // 22 QOC    309-323 ------------------------------------------------
    // from RoRecord
    // 23 EIC    324-338 ------------------------------------------------
    // from RoRecord
    // 24 blank  339-353 ------------------------------------------------
    // 25 WSP438 354-368 ------------------------------------------------
    // from RoRecord
    // 26 CSP438 369-383 ------------------------------------------------
    // from RoRecord
    // 27 ASP438 384-398 ------------------------------------------------
    // from RoRecord
    // 28 TSP438 399-413 ------------------------------------------------
    // from RoRecord
    // 29 TWC438 414-428 ------------------------------------------------
    // from RoRecord
    // 30 PRT438 429-443 ------------------------------------------------
    // from RoRecord
    // 31 PRA    444-458 ------------------------------------------------
    // from RoRecord
    // 32 VWAL   459-473 ------------------------------------------------
    // from RoRecord
    // 33 VWT    474-488 ------------------------------------------------
    // from RoRecord

    public override string ToString()
    {
        // Positions come only from the order of the Append calls. The field comments above give
        // 0-based offsets, so the count sits at 2–8 and the last amount at 474–488. Moving, adding
        // or dropping a call shifts every field after it.
        var builder = new StringBuilder(512);

        builder.Append(RecordIdentifier); // fixed value
        // The count is set by the caller and not derived here; 3, for example, is requested as 7
        // zero-filled characters, 0000003.
        builder.Append(NumberOfRoRecords.ToString().TrimAndPadLeft(7, '0'));
        // An amount of 250.00 becomes "25000" and is zero-filled to 15 characters at offsets 9–23.
        builder.Append(AllocatedTips.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(UncollectedEmployeeTaxOnTips.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(MedicalSavingsAccount.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(SimpleRetirementAccount.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(QualifiedAdoptionExpenses.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(UncollectedSocialSecurityOrRrrtaTaxOnCostOfGroupTermLifeInsuranceOver50000.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(UncollectedMedicareTaxOnCostOfGroupTermLifeInsuranceOver50000.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // This ends the first run of eight amounts, at offsets 114–128.
        builder.Append(IncomeUnderANonqualifiedDeferredCompensationPlanThatFailsToSatisfySection409A.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // Fifteen spaces at offsets 129–143 hold the next amounts at their fixed positions.
        builder.Append(" ".PadLeft(15)); // blank filler
        // Thirteen consecutive amounts follow, at offsets 144–338.
        builder.Append(DesignatedRothContributionsUnderAGovernmentalSection457BPlan.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(IncomeFromQualifiedEquityGrantsUnderSection83I.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(AggregateDeferralsUnderSection83IElectionsAsOfTheClostOfTheCalendarYear.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(TotalIncomeFromExclusionOfMedicaidWaverPayments.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(UncollectedSocialSecurityOrRrtaTaxOnTips.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(UncollectedMedicareTaxOnTips.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // A zero amount renders as "0" and is filled to fifteen zeros, so every slot is written
        // whether or not it applies.
        builder.Append(NontaxableSickPay.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(ExciseTaxOnExcessGoldenParachutePayments.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(SubstantiatedEmployeeBusinessExpenseReimbursements.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(ExcludableMovingExpenseReimbursementsPaidDirectlyToAMemberOfTheArmedServices.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(EmployerContributionsUnderASection128TrumpAccountContributionProgram.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(CashTipsReportedToTheEmployer.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(QualifiedOvertimeCompensation.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // This second 15-space filler covers offsets 339–353.
        builder.Append(" ".PadLeft(15)); // blank filler ""
        // Nine amounts follow at offsets 354–488, the last one being the income tax withheld.
        builder.Append(WagesSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(CommissionsSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(AllowancesSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(TipsSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(TotalWagesCommissionsTipsAndAllowancesSubjectToPuertoRicoTax.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(PuertoRicoTaxWithheld.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(RetirementFundAnnualContributions.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(TotalWagesTipsAndOtherCompensationSubjectToVirginIslandsGuamAmericanSamoaOrNothernMarianaIslandsIncomeTax.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        builder.Append(VirginIslandsGuamAmericanSamoaOrNothernMarianaIslandsIncomeTaxWithheld.ToElectronicFormat().TrimAndPadLeft(15, '0'));
        // The 23 spaces fill offsets 489–511 and bring the line to 512 characters.
        builder.Append(" ".PadLeft(23));
        // AppendLine adds the platform newline, so the returned string is longer than 512
        // characters and concatenated records each start a new line.
        builder.AppendLine();
        return builder.ToString();
    }
}
