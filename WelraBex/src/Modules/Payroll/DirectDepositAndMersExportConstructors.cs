namespace WelraBex.Modules.Payroll;

public partial class DirectDepositViewModel
{
    /// <summary>
    /// The logger constructor chains here; the window can also be built without a logger. The
    /// lists the loaders add to and the grids bind start empty.
    /// </summary>
    public DirectDepositViewModel()
    {
        DirectDepositInfoList = new();
        PrenoteInfoList = new();
        SelectedEmpsForDirectDeposit = new();
        SelectedEmpsForPrenote = new();
    }
}

public partial class MersExportViewModel
{
    /// <summary>
    /// The logger constructor chains here; the window can also be built without a logger. It makes
    /// the tables the load configures and the year (this year first, the load's default) and month
    /// lists the window picks from.
    /// </summary>
    public MersExportViewModel()
    {
        DeductionsTable = new();
        PayrollListTable = new();
        _employeeTable = new();
        _paidPrsTable = new();
        _payrollEarningsTable = new();
        _deductionHistoryPreTaxTable = new();
        _deductionHistoryPostTaxTable = new();
        _periodsWorkedTable = new();
        _employeeDeductionListTable = new();
        YearList = Enumerable.Range(0, 5).Select(i => DateTime.Today.Year - i).Select(y => new MonthType(y.ToString(), y)).ToList();
        MonthList = Enumerable.Range(1, 12).Select(m => new MonthType(System.Globalization.DateTimeFormatInfo.CurrentInfo.GetMonthName(m), m)).ToList();
    }
}
