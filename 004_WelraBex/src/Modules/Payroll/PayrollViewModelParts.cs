namespace WelraBex.Modules.Payroll;

public partial class DirectDepositViewModel
{
    /// <summary>
    /// The logger constructor chains here; the window can also be built without a logger.
    /// </summary>
    public DirectDepositViewModel()
    {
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
