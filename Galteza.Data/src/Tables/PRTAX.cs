using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class PRTAX : WahooRecord
{
    /// <summary>
    /// The primary key is flagged AutoGen, so its value is generated rather than assigned by
    /// callers.
    /// </summary>
    [PrimaryKey, AutoGen]
    public int PrTaxId { get; set; }
    [Display(AutoGenerateField = false)]
    [ObservableProperty]
    public partial int PRYear { get; set; }
    [ObservableProperty]
    [Display(AutoGenerateField = false)]
    public partial int PRQtr { get; set; }
    /// <summary>
    /// Starts as an empty string rather than null, so an unfilled record binds to a blank value,
    /// and EmpType does the same.
    /// </summary>
    [ObservableProperty]
    [Display(Name = "Employee nbr")]
    public partial string? EmpNbr { get; set; } = string.Empty;
    [ObservableProperty]
    public partial string? EmpType { get; set; } = string.Empty;
    /// <summary>
    /// A plain auto-property with no change notification that WahooIgnore keeps out of the mapped
    /// columns, and it defaults to false.
    /// </summary>
    [WahooIgnore]
    public bool IsElectionWorker { get; set; }

    [ObservableProperty]
    public partial string? SSN { get; set; }
    [ObservableProperty]
    [Display(Name = "Last name")]
    public partial string? LastName { get; set; }
    [ObservableProperty]
    [Display(Name = "First name")]
    public partial string? FirstName { get; set; }
    [ObservableProperty]
    public partial string? MI { get; set; }
    [ObservableProperty]
    [Display(Name = "Address 1")]
    public partial string? Addr1 { get; set; }
    [ObservableProperty]
    [Display(Name = "Address 2")]
    public partial string? Addr2 { get; set; }
    [ObservableProperty]
    public partial string? City { get; set; }
    [ObservableProperty]
    public partial string? State { get; set; }
    [ObservableProperty]
    public partial string? Zip { get; set; }

    /// <summary>
    /// The currency amounts come in YTD and QTD pairs and are all nullable, so an unset amount
    /// stays null instead of reading as zero.
    /// </summary>
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDGrossWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDGrossWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDFedWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDFedWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDFicaWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDFicaWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDMedWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDMedWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDNonTaxWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDNonTaxWages { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDFicaTax { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDFicaTax { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDFedTax { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDFedTax { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDMedTax { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDMedTax { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? YTDDeferredTax { get; set; }
    [ObservableProperty]
    [DataType(DataType.Currency)]
    public partial decimal? QTDDeferredTax { get; set; }
    /// <summary>
    /// These exempt amounts, like the members below them, carry no Currency DataType hint, so
    /// display formatting can differ from the amounts above.
    /// </summary>
    [ObservableProperty]
    public partial decimal? YTDExemptTax { get; set; }
    [ObservableProperty]
    public partial decimal? QTDExemptTax { get; set; }
    [ObservableProperty]
    public partial DateTime? YTDHighEarnDate { get; set; }
    [ObservableProperty]
    public partial DateTime? QTDHighEarnDate { get; set; }
    [ObservableProperty]
    public partial DateTime? YTDLowEarnDate { get; set; }
    [ObservableProperty]
    public partial DateTime? QTDLowEarnDate { get; set; }
    /// <summary>
    /// State and local wages and income tax each have three numbered slots, with the year-to-date
    /// set first and the quarter-to-date set after it.
    /// </summary>
    [ObservableProperty]
    public partial decimal? YTDState1WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? YTDState2WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? YTDState3WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? YTDState1IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? YTDState2IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? YTDState3IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? YTDLocal1WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? YTDLocal2WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? YTDLocal3WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? YTDLocal1IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? YTDLocal2IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? YTDLocal3IncomeTaX { get; set; }
    [ObservableProperty]
    public partial decimal? QTDState1WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? QTDState2WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? QTDState3WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? QTDState1IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? QTDState2IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? QTDState3IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? QTDLocal1WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? QTDLocal2WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? QTDLocal3WagesTips { get; set; }
    [ObservableProperty]
    public partial decimal? QTDLocal1IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? QTDLocal2IncomeTax { get; set; }
    [ObservableProperty]
    public partial decimal? QTDLocal3IncomeTaX { get; set; }

    /// <summary>
    /// Expected and adjusted FICA and Medicare are run-time working figures outside change
    /// notification. The Expected values start null and the Adjusted values start at 0.00, so a sum
    /// of adjusted values on a fresh record gives a number rather than null.
    /// </summary>
    [WahooIgnore]
    public decimal? ExpectedFica { get; set; }

    [WahooIgnore]
    public decimal? AdjustedFica { get; set; } = 0.00m;

    [WahooIgnore]
    public decimal? ExpectedMedicare { get; set; }

    [WahooIgnore]
    public decimal? AdjustedMedicare { get; set; } = 0.00m;

    [ObservableProperty]
    public partial bool SickPay { get; set; }

    /// <summary>
    /// TaxableMedicare subtracts this value, and because it has no default it stays null until it
    /// is set.
    /// </summary>
    [ObservableProperty]
    public partial decimal? QTDMedExemptTax { get; set; }

    [ObservableProperty]
    public partial decimal? YTDMedExemptTax { get; set; }

    [ObservableProperty]
    public partial decimal? YTDBenefitWages { get; set; }

    [ObservableProperty]
    public partial decimal? QTDBenefitWages { get; set; }

    [ObservableProperty]
    public partial decimal? QTDTipsWages { get; set; }

    [ObservableProperty]
    public partial decimal? YTDTipsWages { get; set; }

    [ObservableProperty]
    public partial decimal? QTDAdditionalMedWages { get; set; }

    [ObservableProperty]
    public partial decimal? YTDAdditionalMedWages { get; set; }

    /// <summary>
    /// Recomputed on each read as the quarter's FICA wages less QTDExemptTax, so 5000.00 less
    /// 310.00 gives 4690.00. Lifted decimal subtraction returns null if either operand is null, so
    /// a record with no exempt amount set yields null rather than the full wages.
    /// </summary>
    [WahooIgnore]
    public decimal? TaxableFica => QTDFicaWages - QTDExemptTax;
    /// <summary>
    /// Subtracts QTDMedExemptTax and follows the same null rule as TaxableFica: 3000.00 less
    /// 150.00 gives 2850.00.
    /// </summary>
    [WahooIgnore]
    public decimal? TaxableMedicare => QTDMedWages - QTDMedExemptTax;
}
