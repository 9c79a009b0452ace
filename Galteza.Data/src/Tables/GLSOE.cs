using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// this is the definition of a subledger.
/// It represents every setup value for the subledger.
/// </summary>
[WahooTable("GLSOE")]
public partial class GLSOE : WahooRecord
{
    [PrimaryKey, AutoGen] public int GLSOEId { get ; set; }
    /// <summary>
    /// Starts empty rather than null, so the subledger code is never null.
    /// </summary>
    [ObservableProperty] string _sOE = string.Empty;
    [ObservableProperty] string? _sOEName;
    [ObservableProperty] string? _sOEDescription;
    [ObservableProperty] int? _lastJrnlNbrUsed;
    [ObservableProperty] int? _sOEControlNbr;

    /// <summary>
    /// Not stored as a column, because WahooIgnore is applied to the generated property; holds this
    /// subledger's GLsoeRf field rows.
    /// </summary>
    [ObservableProperty][property: WahooIgnore] WahooTable<GLsoeRf> _referenceTable;

}
