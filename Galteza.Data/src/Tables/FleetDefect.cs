using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// A defect from a driver's vehicle inspection report, one row per equipment, type and
/// description; WoNbr is the work order raised for it.
/// </summary>
public partial class FleetDefect : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int DefectId { get; set; }

    [ObservableProperty] private int _equId;
    [ObservableProperty] private string _code;
    [ObservableProperty] private string _description;
    [ObservableProperty] private DateTime _date;
    [ObservableProperty] private string _type;
    [ObservableProperty] private int? _woNbr;
}
