using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// A fault code a vehicle reported through the telematics service, one row per equipment, code
/// and description; WoNbr is the work order raised for it.
/// </summary>
public partial class FleetFault : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int FaultId { get; set; }

    [ObservableProperty] private int _equId;
    [ObservableProperty] private string _code;
    [ObservableProperty] private string _description;
    [ObservableProperty] private DateTime _date;

    /// <summary>
    /// Confirmed, Permanent or Pending.
    /// </summary>
    [ObservableProperty] private string _type;

    [ObservableProperty] private int? _woNbr;
}
