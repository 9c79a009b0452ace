/*
 * Pairs a journal number and SOE value with a description and payroll id that raise change
 * notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class JrnlDscr : WahooRecord
{
    [PrimaryKey, AutoGen]
    public int JrnlDscrId { get; set; }

    public int JrnlNbr { get; set; }
    public string SOE { get; set; } = string.Empty;

    [ObservableProperty]
    private string _jrnlDescription;

    /// <summary>
    /// Nullable, so a description may carry no payroll id.
    /// </summary>
    [ObservableProperty]
    private int? _payrollID;
}
