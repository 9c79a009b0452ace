/*
 * Record mapped through WahooORM that gives a user id and report id a named header. Its key is
 * marked PrimaryKey and AutoGen, and it holds a table of detail rows.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class SavedParameterHeader : WahooRecord
{
    public int UserId { get; set; }
    public int ReportId { get; set; }

    [ObservableProperty]
    [property: PrimaryKey]
    [property: AutoGen]
    private int _savedParamHeaderId;

    public string Name { get; set; } = string.Empty;

    [ObservableProperty]
    private bool _isShared;

    [ObservableProperty]
    private bool _canDelete;

    [ObservableProperty]
    private bool _canShare;

    /// <summary>
    /// The WahooIgnore marker keeps this detail table apart from the header's own mapped columns,
    /// but setting it still raises change notifications.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private WahooTable<SavedParameterDetail> _parameterDetails;
}
