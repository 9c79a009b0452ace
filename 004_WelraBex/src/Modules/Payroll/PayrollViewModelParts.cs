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
    /// The logger constructor chains here; the window can also be built without a logger.
    /// </summary>
    public MersExportViewModel()
    {
    }
}
