using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

/// <summary>
/// Represents an employee's enrollment or coverage in a specific benefit plan (e.g. 401k, Health Insurance).
/// Mapped to table: PrBenefits
/// </summary>
public partial class PrBenefits : WahooRecord
{
    #region Fields

    /// <summary>
    /// Each of these fields becomes a public property through the toolkit's source generator, and
    /// setting it raises change notifications; assign through the generated property, not the
    /// field, or no notification is raised.
    /// </summary>
    [ObservableProperty]
    private string _empNbr;
    [ObservableProperty]
    private int? _benefitTypesId;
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
    /// Loaded plan details for display; WahooIgnore on the generated property keeps it out of the
    /// PrBenefits table, so BenefitTypesId is the only stored link.
    /// </summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private BenefitTypes _benefitInfo;

    #endregion
    #region Properties

    /// <summary>
    /// AutoGen means the key is assigned on insert, so it holds no meaningful value before the
    /// record is saved.
    /// </summary>
    [PrimaryKey]
    [AutoGen]
    public int PRBenefitsId { get; set; }

    [WahooIgnore]
    public bool IsNew { get => IsNewRecord(); }

    /// <summary>
    /// YTD total for this specific benefit type; not saved to the database.
    /// </summary>
    [WahooIgnore]
    public decimal? YtdBenefitReceived { get; set; }

    #endregion
}
