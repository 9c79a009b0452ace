using Galteza.Data.Tables;
using WelraBex.Common;

namespace WelraBex.Modules.Payroll;

public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
{
    /// <summary>
    /// The toolbar's save runs the package save, which checks and writes the employee's banks,
    /// benefits and deductions.
    /// </summary>
    public override Task<bool> OnSaveChangesAsync(PrFile item, bool showSuccessMessage, bool stayOnRecord)
    {
        return QuickSavePackageAsync(item, showSuccessMessage, stayOnRecord);
    }
}
