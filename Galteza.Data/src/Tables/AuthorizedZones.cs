/*
 * Observable record of a named zone bounded by top, bottom, left and right decimal edges. The
 * class stores these values as given and never compares them.
 */
namespace Galteza.Data.Tables;

using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

public partial class AuthorizedZones : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int AuthorizedZoneId { get; set; }

    [ObservableProperty]
    private string? _azName;

    [ObservableProperty]
    private decimal _azTop;

    [ObservableProperty]
    private decimal _azBottom;

    [ObservableProperty]
    private decimal _azLeft;

    [ObservableProperty]
    private decimal _azRight;

    [ObservableProperty]
    private int? _extraInt;
}
