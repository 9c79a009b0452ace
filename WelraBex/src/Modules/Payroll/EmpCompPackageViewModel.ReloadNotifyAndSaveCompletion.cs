using Galteza.Data.Tables;
using WelraBex.Common;

namespace WelraBex.Modules.Payroll;

public partial class EmpCompPackageViewModel
{
    /// <summary>
    /// Last step of the window reload (RefreshWindowData): the employee's bank, benefit and
    /// deduction lists were replaced, so the bindings that read them are told to read again.
    /// </summary>
    private Task NotifyRecordReloadedAsync(PrFile param)
    {
        if (ReferenceEquals(param, CurrentItem))
        {
            OnPropertyChanged(nameof(CurrentItem));
        }
        OnPropertyChanged(nameof(CanDeleteItem));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Ends the package save (QuickSavePackageAsync) once the tables are written and the record
    /// reloaded: the window goes back to editing, and stays on the saved employee when asked.
    /// The success message was already shown by the package save.
    /// </summary>
    private async Task CompleteSaveAsync(PrFile param, bool showSuccessMessage, bool stayOnRecord)
    {
        State = "Modify";
        if (stayOnRecord && param is not null)
        {
            await SetCurrentItem(param);
        }
        await base.OnSaveChangesAsync(param, showSuccessMessage, stayOnRecord);
    }
}
