namespace WelraBex.Modules.HumanResources;

public partial class HealthcareTaxReportingViewModel
{
    /// <summary>
    /// The IRS offer-of-coverage and safe-harbor code lists the plan screen picks from start as
    /// the program's ACA code lists (AcaCodes), as in ACA corrections; without them a plan's
    /// chosen code would write no code to its months. The plan start months are the ones the
    /// 1095-C prints: "00" (none) and "01" to "12".
    /// </summary>
    public HealthcareTaxReportingViewModel()
    {
        IrsOfferCodes = AcaCodes.AcaOfferCodes;
        IrsSafeHarborCodes = AcaCodes.SafeHarborCodes;
        PlanMonthList = Enumerable.Range(0, 13).Select(month => new PlanStartMonthInfo
        {
            MonthCode = month.ToString("00"),
            DisplayName = month == 0 ? "00 - None" : $"{month:00} - {System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month)}"
        }).ToList();
    }
}
