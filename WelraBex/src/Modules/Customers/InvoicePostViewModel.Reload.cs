using CommunityToolkit.Mvvm.Input;

namespace WelraBex.Modules.Customers
{
    public partial class InvoicePostViewModel
    {
        /// <summary>Loads the selected journal again (used when its lock was lost to another user).</summary>
        [RelayCommand]
        private Task ReloadJournal() => OnLoadJournalAsync(false, false, SelectedSoe);
    }
}
