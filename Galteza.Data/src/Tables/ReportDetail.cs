using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;
/// <summary>
/// Details about what reports belong to which report sections and their user-assigned permission flags.
/// </summary>
public partial class ReportDetail : WahooRecord
{
    [PrimaryKey]
    public int ReportId { get; set; }
    public int ReportSectionId { get; set; }
    public string ReportName { get; set; } = string.Empty;
    /// <summary>
    /// The cloud report file name, not the full file path.
    /// </summary>
    public string ReportFileName { get; set; } = string.Empty;
    public int EngineType { get; set; }
    public string ReportDescription { get; set; }
    public byte[] ProtectedFields { get; set; } = Array.Empty<byte>();
    /// <summary>
    /// Hide starts true while Show starts false, so a new detail is hidden until Show is set.
    /// </summary>
    private bool _hide = true;
    [ObservableProperty]
    private bool _inheritedFromGroup = true;
    [ObservableProperty]
    private bool _groupPermissionValue = false;
    [ObservableProperty]
    private bool _effectivePermissionValue = false;
    /// <summary>
    /// Setting Hide to true forces EffectivePermissionValue to false; setting it to false leaves
    /// the effective value unchanged, so callers must set Show to move it back.
    /// </summary>
    public bool Hide
    {
        get => _hide;
        set
        {
            SetProperty(ref _hide, value);
            if (value == true)
            {
                EffectivePermissionValue = false;
            }
        }
    }
    private bool _show;
    /// <summary>
    /// Setting Show to true forces EffectivePermissionValue to true; false leaves it as it was, so
    /// the last true assignment of Show or Hide decides the effective value.
    /// </summary>
    public bool Show
    {
        get => _show;
        set
        {
            SetProperty(ref _show, value);
            if (value == true)
            {
                EffectivePermissionValue = true;
            }
        }
    }
    [ObservableProperty]
    private string _reportFilePath;
    [ObservableProperty]
    private string _databaseName;
    /// <summary>
    /// Indicates print only or not. False indicates print/display (show the viewer)
    /// </summary>
    public bool PrintOnly { get; set; }
    /// <summary>
    /// Indicates if the report should be exec when clicked or along with other reports in the same section.
    /// </summary>
    public bool ImmediateExec { get; set; }
    /// <summary>
    /// Determines if we will use the standard save/print process or get a special print routine if it exists.
    /// </summary>
    public bool UseSpecialPrint { get; set; }
    [ObservableProperty]
    private bool _hasParameters = false;
    /// <summary>
    /// Parameters passed from a button. This could be in the form of a Key=Value pair or as just a string (very unlikely) which would just add a report parameter with just the value.
    /// </summary>
    public List<string> PassedParams { get; set; }

    /// <summary>
    /// PassedParams starts as an empty list so callers can add to it without a null check.
    /// </summary>
    public ReportDetail() : base()
    {
        PassedParams = new();
    }
    /// <summary>
    /// The finalizer only empties PassedParams; it releases nothing else.
    /// </summary>
    ~ReportDetail()
    {
        PassedParams.Clear();
    }
}
