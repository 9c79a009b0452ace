using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class IrsHealthDetails :WahooRecord
{
    [ObservableProperty] private string _empNbr= string.Empty;
    [PrimaryKey, AutoGen]public int HealthDetailsId {get; set;}
    [ObservableProperty] private string _offerCode;
    /// <summary>
    /// Nullable, so a missing amount stays distinct from zero.
    /// </summary>
    [ObservableProperty] private decimal? _monthlyShareAmt;
    [ObservableProperty] private string _safeHarborCode;
    [ObservableProperty] private string _monthCode;
}
