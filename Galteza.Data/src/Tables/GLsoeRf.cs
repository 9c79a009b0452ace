using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// there is one row for each field that should end up ond the grid for the subledger when it is active.
/// </summary>
[WahooTable("GLSOERF")]
public partial class GLsoeRf : WahooRecord
{

    [PrimaryKey, AutoGen] public int GlsoeRfId { get; set; }
    /// <summary>
    /// Subledger code this field row belongs to; starts empty rather than null.
    /// </summary>
    [ObservableProperty] string _sOE = string.Empty!;
    /// <summary>
    /// Sets the order of this field on the grid.
    /// </summary>
    [ObservableProperty] int _displaySeq;
    [ObservableProperty] string _relField = string.Empty!;
    [ObservableProperty] string? _caption;
    [ObservableProperty] bool? _required;
}
