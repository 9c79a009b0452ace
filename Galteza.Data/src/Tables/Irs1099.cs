/*
 * Holds one 1099 record: payer and recipient identity and address fields, status flags, tax-year
 * and form-type numbers, and a long run of money fields for income categories. It has no logic, so
 * nothing ties the fields to each other or checks them. The key is the one plain property. Every
 * other member is a partial property under the CommunityToolkit ObservableProperty generator,
 * which supplies its body and raises change notifications on each set, so bound views and
 * listeners see edits.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class Irs1099 : WahooRecord
{
    /// <summary>
    /// Starts at -1 rather than zero until a real key is assigned. Being a plain auto-property, it
    /// raises no change notification when set.
    /// </summary>
    [PrimaryKey, AutoGen]
    public int Irs1099Id { get; set; } = -1;

    /// <summary>
    /// With no initializer this starts at 0, unlike FormType below, which starts at -1.
    /// </summary>
    [ObservableProperty]
    public partial int VendFileId { get; set; }

    [ObservableProperty]
    public partial int Year { get; set; }

    /// <summary>
    /// Starts at -1, so a record whose form type was never chosen can be told apart from one set to
    /// 0.
    /// </summary>
    [ObservableProperty]
    public partial int FormType { get; set; } = -1;

    /// <summary>
    /// These three flags default to false. Nothing in this class sets them when other fields
    /// change.
    /// </summary>
    [ObservableProperty]
    public partial bool UserModified { get; set; }

    [ObservableProperty]
    public partial bool Corrected { get; set; }

    [ObservableProperty]
    public partial bool Void { get; set; }

    /// <summary>
    /// Most text fields start as an empty string, so code reading them gets "" instead of null
    /// until they are filled in.
    /// </summary>
    [ObservableProperty]
    public partial string PayerName { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string PayerStreetAddr { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string PayerSuiteNo { get; set; }

    [ObservableProperty]
    public partial string PayerCity { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string PayerState { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string PayerZip { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string PayerCountry { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string PayerPhone { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string PayerTIN { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string RecipientName { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string RecipientStreetAddr { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string RecipientAptNo { get; set; }

    [ObservableProperty]
    public partial string RecipientCity { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string RecipientState { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string RecipientZip { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string RecipientCountry { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string RecipientTIN { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string AccountNumber { get; set; }

    /// <summary>
    /// These flags are nullable and start null, which keeps "not answered" apart from an explicit
    /// false.
    /// </summary>
    [ObservableProperty]
    public partial bool? SecondTINNo { get; set; } = null;

    [ObservableProperty]
    public partial bool? FATCA { get; set; } = null;

    /// <summary>
    /// Federal income tax is a non-nullable decimal that starts at 0. Unlike the nullable amounts
    /// below, it cannot record "not entered" separately from zero.
    /// </summary>
    [ObservableProperty]
    public partial decimal FedIncomeTax { get; set; } = 0;

    [ObservableProperty]
    public partial bool? DirectSalesOverLimit { get; set; } = null;

    /// <summary>
    /// The nullable amount fields start null, so a blank entry and an entered 0.00 stay different
    /// values.
    /// </summary>
    [ObservableProperty]
    public partial decimal? CashTips { get; set; } = null;

    /// <summary>
    /// Ttoc and Ttoc2 form a nullable pair that starts null. No code here reads them.
    /// </summary>
    [ObservableProperty]
    public partial int? Ttoc { get; set; } = null;

    [ObservableProperty]
    public partial int? Ttoc2 { get; set; } = null;

    /// <summary>
    /// These three fields form the first state group: tax withheld, state number and state income.
    /// The fields ending in 2 repeat the group for a second state.
    /// </summary>
    [ObservableProperty]
    public partial decimal? StateTaxWithheld { get; set; } = null;

    [ObservableProperty]
    public partial string? StateNumber { get; set; } = null;

    [ObservableProperty]
    public partial decimal? StateIncome { get; set; } = null;

    /// <summary>
    /// These hold the second state group, matching the three fields above. Either group can be left
    /// null on its own.
    /// </summary>
    [ObservableProperty]
    public partial decimal? StateTaxWithheld2 { get; set; } = null;

    [ObservableProperty]
    public partial string? StateNumber2 { get; set; } = null;

    [ObservableProperty]
    public partial decimal? StateIncome2 { get; set; } = null;

    /// <summary>
    /// From here to TaxExemptOID, each income category is a nullable decimal that starts null, so
    /// only the categories that were filled in carry a value.
    /// </summary>
    [ObservableProperty]
    public partial decimal? Rents { get; set; } = null;

    [ObservableProperty]
    public partial decimal? Royalties { get; set; } = null;

    [ObservableProperty]
    public partial decimal? OtherIncome { get; set; } = null;

    [ObservableProperty]
    public partial decimal? FishingBoatProceeds { get; set; } = null;

    [ObservableProperty]
    public partial decimal? MedicalAndHealthCarePayments { get; set; } = null;

    [ObservableProperty]
    public partial decimal? PaymentsInLieu { get; set; } = null;

    [ObservableProperty]
    public partial decimal? CropInsurance { get; set; } = null;

    [ObservableProperty]
    public partial decimal? AttorneyPayments { get; set; } = null;

    [ObservableProperty]
    public partial decimal? FishResale { get; set; } = null;

    [ObservableProperty]
    public partial decimal? Section409Deferrals { get; set; } = null;

    [ObservableProperty]
    public partial decimal? OvertimeComp { get; set; } = null;

    [ObservableProperty]
    public partial decimal? DeferredComp { get; set; } = null;

    [ObservableProperty]
    public partial decimal? NonEmployeeComp { get; set; } = null;

    [ObservableProperty]
    public partial decimal? ExcessGoldenParachutePayments { get; set; } = null;

    [ObservableProperty]
    public partial decimal? OriginalIssueDiscount { get; set; } = null;

    [ObservableProperty]
    public partial decimal? PeriodicInterest { get; set; } = null;

    [ObservableProperty]
    public partial decimal? EarlyWithdrawalPenalty { get; set; } = null;

    [ObservableProperty]
    public partial decimal? MarketDiscount { get; set; } = null;

    [ObservableProperty]
    public partial decimal? AcquisitionPremium { get; set; } = null;

    /// <summary>
    /// Free text that starts null, like the state numbers, unlike the payer and recipient text
    /// fields, which start empty.
    /// </summary>
    [ObservableProperty]
    public partial string? Description { get; set; } = null;

    [ObservableProperty]
    public partial decimal? OriginalIssueDiscountOnTreasury { get; set; } = null;

    [ObservableProperty]
    public partial decimal? InvestmentExpenses { get; set; } = null;

    [ObservableProperty]
    public partial decimal? BondPremium { get; set; } = null;

    [ObservableProperty]
    public partial decimal? TaxExemptOID { get; set; } = null;

    /// <summary>
    /// This text field has no initializer. Its value stays separate from PayerState and
    /// RecipientState.
    /// </summary>
    [ObservableProperty]
    public partial string State { get; set; }
}
