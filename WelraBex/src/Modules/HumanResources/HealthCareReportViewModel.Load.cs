using CommunityToolkit.Mvvm.Input;

namespace WelraBex.Modules.HumanResources;

public partial class HealthCareReportViewModel
{
    /// <summary>
    /// The report years the screen offers: the year just ended (the one filed each spring) first,
    /// then the four before it.
    /// </summary>
    public List<int> ReportYears { get; } = Enumerable.Range(1, 5).Select(back => DateTime.Today.Year - back).ToList();

    /// <summary>Loads the employees of the chosen form and year (LoadEmployeeData).</summary>
    [RelayCommand]
    private Task LoadEmployees() => LoadEmployeeData();
}
