using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;
/// <summary>
/// Information about the date time picker buttons that allow for time range based reports and what they do.
/// </summary>
public partial class SavedParameterDetail : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int ParamDetailId { get; set; }
    /// <summary>
    /// Links this detail to its saved parameter header record.
    /// </summary>
    public int SavedParamHeaderId { get; set; }
    public string ParameterName { get; set; } = string.Empty;
    public string? StartText { get; set; }
    public string? EndText { get; set; }
    public int Count { get; set; }
    /// <summary>
    /// NoStartCheck and NoEndCheck are observable for UI binding, unlike the plain text and count
    /// properties.
    /// </summary>
    [ObservableProperty]
    private bool _noStartCheck;
    [ObservableProperty]
    private bool _noEndCheck;
    public SavedParameterDetail() : base()
    {
    }
}
