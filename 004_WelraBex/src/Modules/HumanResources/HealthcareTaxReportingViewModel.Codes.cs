namespace WelraBex.Modules.HumanResources;

public partial class HealthcareTaxReportingViewModel
{
    /// <summary>
    /// The IRS offer-of-coverage and safe-harbor code lists the plan screen picks from start as
    /// the program's ACA code lists (AcaCodes), as in ACA corrections; without them a plan's
    /// chosen code would write no code to its months.
    /// </summary>
    public HealthcareTaxReportingViewModel()
    {
        IrsOfferCodes = AcaCodes.AcaOfferCodes;
        IrsSafeHarborCodes = AcaCodes.SafeHarborCodes;
    }
}
