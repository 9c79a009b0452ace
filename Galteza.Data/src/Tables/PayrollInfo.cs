/*
 * Holds one payroll record: its key, pay date, description, bank and department fields, and
 * earnings effective dates. Fields marked ObservableProperty become change-notifying properties
 * generated by the MVVM toolkit.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using WahooORM;
namespace Galteza.Data.Tables
{
  public partial class PayrollInfo : WahooRecord
  {
    #region ********  PROPERTIES
    /// <summary>
    /// PayrollID starts at -1 until a value is assigned.
    /// </summary>
    [PrimaryKey, AutoGen]
    public int PayrollID { get; set; } = -1;
    [ObservableProperty]
    private DateTime _payDate = DateTime.Today;
    [ObservableProperty]
    private string _description = string.Empty;
    [ObservableProperty]
    private int? _bankAccountId;
    [ObservableProperty]
    private DateTime? _lowEarningsEffDate = DateTime.Today;
    [ObservableProperty]
    private DateTime? _highEarningsEffDate = DateTime.Today;
    [ObservableProperty]
    private short? _deptNbr;
    [ObservableProperty]
    private string _bankAcctNbr;
    /// <summary>
    /// Is this row are calculated this session or a stored one
    /// </summary>
    [property: WahooIgnore]
    [ObservableProperty]
    private bool _canEdit;
    /// <summary>
    /// CanEdit needs the property: target so its WahooIgnore reaches the generated property; here
    /// the attribute sits on a hand-written property.
    /// </summary>
    [WahooIgnore]
    public bool CalculatedFlag { get; set; }
    #endregion ********  PROPERTIES
  }

} // eof namespace
