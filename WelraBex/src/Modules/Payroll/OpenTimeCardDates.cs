/*
 * Represents one effective date that has open time cards, with its employee count; DisplayDate
 * refreshes whenever EffDate changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class OpenTimeCardDates : WahooRecord
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayDate))] 
    private DateTime _effDate;

    [ObservableProperty]
    private int _numofEmployees;

    public string DisplayDate => EffDate.ToString("MM/dd/yyyy");
}
