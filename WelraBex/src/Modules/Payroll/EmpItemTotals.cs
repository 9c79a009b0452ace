using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;
namespace WelraBex.Modules.Payroll;

/// <summary>
/// Represents a record containing employee item totals, including employee number, payroll code, reference ID, and
/// balance information.
/// </summary>
/// <remarks>This class is typically used to encapsulate aggregate information about an employee's payroll or
/// compensation data.</remarks>
public partial class EmpItemTotals : WahooRecord
{
    /// <summary>
    /// Generated observable properties raise change notification, so bound totals refresh when the
    /// record is replaced after a reload.
    /// </summary>
    [ObservableProperty]
    private string empNbr = string.Empty;

    [ObservableProperty]
    private string code = string.Empty;

    [ObservableProperty]
    private int? referenceId;

    /// <summary>
    /// Year-to-date amount and overall balance are kept as decimal to avoid rounding in currency
    /// totals.
    /// </summary>
    [ObservableProperty]
    private decimal ytdTotal;

    [ObservableProperty]
    private decimal totalBalance;
}
