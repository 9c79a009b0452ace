using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>Represents an employee's non-tax deduction configuration.  Mapped to PrDeds.</summary>
public partial class PrDeds : WahooRecord
{
    #region Fields

    [ObservableProperty]
    private string _empNbr = string.Empty;
    /// <summary>
    /// Unlike PrBenefits, these start as empty strings rather than null, so a new deduction never
    /// holds a null employee number or deduction code.
    /// </summary>
    [ObservableProperty]
    private string _dedCode = string.Empty;
    [ObservableProperty]
    private string _status;
    [ObservableProperty]
    private DateTime? _startDate;
    [ObservableProperty]
    private DateTime? _endDate;
    [ObservableProperty]
    private decimal? _param1;
    [ObservableProperty]
    private decimal? _param2;
    [ObservableProperty]
    private decimal? _param3;
    [ObservableProperty]
    private decimal? _param4;
    [ObservableProperty]
    private decimal? _param5;
    [ObservableProperty]
    private string _sParam1;
    [ObservableProperty]
    private string _sParam2;
    [ObservableProperty]
    private string _sParam3;
    [ObservableProperty]
    private string _notes;
    /// <summary>
    /// Display-only deduction type details; WahooIgnore keeps the generated property out of the
    /// PrDeds table, and DedCode is the stored link.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    DedTypes _deductionInfo;

    #endregion
    #region Properties

    /// <summary>
    /// Assigned on insert by AutoGen; until then IsNew is the reliable test for an unsaved record.
    /// </summary>
    [AutoGen]
    [PrimaryKey]
    public int PrDedsId { get; set; }

    /// <summary>
    /// True if this instance hasn't yet been persisted to the database.
    /// </summary>
    [WahooIgnore]
    public bool IsNew { get => IsNewRecord(); }
    
    /// <summary>
    /// YTD calculated result.
    /// This property is a temporary holding spot for the calculated value; 
    /// it is not saved to the database, initialized to null, and not subject to observable property notifications.
    /// </summary>
    [WahooIgnore]
    public decimal? YtdDeduction { get; set; }

    #endregion
}
