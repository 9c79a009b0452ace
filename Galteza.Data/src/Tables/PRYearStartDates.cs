using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// The first day of each payroll year.
/// </summary>
public partial class PRYearStartDates : WahooRecord
{
    [ObservableProperty]
    [property: PrimaryKey]
    private int _pRYear;

    [ObservableProperty] private DateTime? _pRStartDate;
}
