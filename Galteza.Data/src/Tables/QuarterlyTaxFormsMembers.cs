using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables;

/// <summary>
/// The deduction type flags the quarterly tax forms read: 401(k) and section 125 deductions and
/// deductions that lower FICA wages, each counted only where an employee expense type is set.
/// </summary>
public partial class DedTypes
{
    [ObservableProperty]
    private bool _is401K;
    [ObservableProperty]
    private bool _isSec125;
    [ObservableProperty]
    private bool _isSecFicaLean;
    [ObservableProperty]
    private string _compEeExpenseType = null!;
}

/// <summary>
/// The deduction an employee's PrDeds row stands for, as the quarterly tax forms compare it with
/// the FICA and Medicare deduction codes.
/// </summary>
public partial class PrDeds
{
    [WahooORM.WahooIgnore]
    public string Deduction => DedCode;
}

/// <summary>
/// A PRTAX row written for one payroll or one earning code; the quarter's own totals leave both
/// empty.
/// </summary>
public partial class PRTAX
{
    [ObservableProperty]
    private int? _payrollId;
    [ObservableProperty]
    private string? _earnCode;
}
