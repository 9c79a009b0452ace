using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

// Members the MyWork timecard import (WelraBex Modules/Payroll/ImportMyWorkViewModel*) reads on the
// tables; none of them is a column of its table.

public partial class BnkTypes
{
    /// <summary>The bank's code, as the payroll types name it in BankType.</summary>
    [WahooIgnore]
    public string BankTypes
    {
        get => BankCode;
        set => BankCode = value;
    }
}

public partial class TCTemplates
{
    /// <summary>The template's key.</summary>
    [WahooIgnore]
    public int TcTemplatesId
    {
        get => Id;
        set => Id = value;
    }

    /// <summary>The job type the template charges.</summary>
    [WahooIgnore]
    public int? JobType
    {
        get => JobTypeId;
        set => JobTypeId = value;
    }
}

public partial class WorkOrde
{
    /// <summary>The job type of the work order's first line.</summary>
    [WahooIgnore]
    public int? JobTypeCode => LinesList?.FirstOrDefault()?.JobTypeId;
}

public partial class WOLines
{
    [ObservableProperty]
    [property: WahooIgnore]
    private int? _jobTypeId;

    /// <summary>The job a property line is kept under; a line without one gives its WOLinesId.</summary>
    [WahooIgnore]
    public int? PropertyJobId => WOLinesId;
}

public partial class TimeCardItem
{
    /// <summary>The employee number the item is grouped under.</summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private int _empNbr;

    [ObservableProperty]
    [property: WahooIgnore]
    private bool _filterB;

    [ObservableProperty]
    [property: WahooIgnore]
    private EmpTcInfo? _empTcInfo;

    /// <summary>The work order the item charges.</summary>
    [WahooIgnore]
    public WorkOrde WorkOrder => SelectedWorkOrder;

    /// <summary>The project template the item's RefData1 names.</summary>
    [ObservableProperty]
    [property: WahooIgnore]
    private TCTemplates? _tcRefDataProject;

    /// <summary>The project phase (template) the item charges.</summary>
    [WahooIgnore]
    public TCTemplates? ProjectPhase => TcRefDataProject ?? SelectedTemplate1;

    [WahooIgnore]
    public ObservableCollection<WOLines> TempWorkLinesList { get; } = new();

    [WahooIgnore]
    public ObservableCollection<WorkOrde> TempWorkOrderList { get; } = new();
}

/// <summary>
/// Timecard information of one employee during a MyWork import: name, department and the
/// work lines the employee's items touch.
/// </summary>
public partial class EmpTcInfo : ObservableObject
{
    [ObservableProperty] private int _empNbr;
    [ObservableProperty] private string? _empName;
    [ObservableProperty] private string? _empDepartment;
    [ObservableProperty] private bool _filterB;
    [ObservableProperty] private bool _hasWarningsEmp;

    public ObservableCollection<WOLines> TempWorkLinesList { get; } = new();

    /// <summary>Gives the employee's record: a new one, as nothing of it is stored apart from the items.</summary>
    public static Task<EmpTcInfo?> CreateOrSeekRecord(int empNbr, int transactionId)
        => Task.FromResult<EmpTcInfo?>(new EmpTcInfo { EmpNbr = empNbr });
}
