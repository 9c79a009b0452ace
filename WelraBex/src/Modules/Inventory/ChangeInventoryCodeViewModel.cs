/*
 * Drives a window that renames an inventory code: it fills InventorTable with Inventor rows for a
 * drop-down, checks the selected old code and the typed new code, asks for confirmation, then runs
 * the ChangeInventoryCode stored procedure and reloads the rows. OnLoadedAsync has to run first,
 * because it configures and fills the table that the change command later reloads and searches.
 * SelectedComboItem and TextBoxText are the bound inputs, and both are reset after every confirmed
 * change attempt that completes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Linq;
using WahooORM;
using Microsoft.Extensions.Logging;

namespace WelraBex.Modules.Inventory
{
    public partial class ChangeInventoryCodeViewModel : GaltezaBaseViewModel
    {
        //--- declarations
        private readonly ILogger<ChangeInventoryCodeViewModel>? _logger;

        //--- constructor
        public ChangeInventoryCodeViewModel(ILogger<ChangeInventoryCodeViewModel> logger) : this()
        {
            // The logger stays null when the parameterless constructor is used, which is why each
            // log call goes through ?.
            _logger = logger;
        }

        //--- properties
        public WahooTable<Inventor> InventorTable { get; } = new();

        [ObservableProperty]
        private Inventor? _selectedComboItem;

        [ObservableProperty]
        private string? _textBoxText;

        //--- methods
        public ChangeInventoryCodeViewModel() { }
        /// <summary>
        /// Closes the window without touching the database.
        /// </summary>
        [RelayCommand]
        private void Cancel()
        {
            WpfWindow.Close();
        }

        /// <summary>
        /// Checks run in order: selection, blank text, characters, old code exists, new code is
        /// unused, then user confirmation. Any failure shows a message and returns before the
        /// stored procedure runs.
        /// </summary>
        [RelayCommand]
        private async Task ChangeInventoryCodeAsync(CancellationToken token)
        {
            if (SelectedComboItem is null)
            {
                WpfMessageBox.Show(WpfWindow, "Please select an old inventory code.", "No Inventory Code", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var newInvCode = TextBoxText;
            if (string.IsNullOrEmpty(newInvCode))
            {
                WpfMessageBox.Show(WpfWindow, "The new inventory code is blank. Please enter a new inventory code.", "Inventory Code Is Blank", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (!Validators.IsValidCode(newInvCode))
            {
                WpfMessageBox.Show(WpfWindow, "The new inventory code contains an invalid character." + Environment.NewLine + "Please make sure that the new inventory code does not contain either an apostrophe (') or a double quote (\").", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // The old code is checked again through the connection even though it came from the
            // loaded list.
            if (!await CogMsdbHelpers.CheckIfInventoryCodeExists(SelectedComboItem.Code, WahooConnection))
            {
                WpfMessageBox.Show(WpfWindow, "The old inventory code does not exist.", "Parameter validation error", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (await CogMsdbHelpers.CheckIfInventoryCodeExists(newInvCode, WahooConnection))
            {
                WpfMessageBox.Show(WpfWindow, "The new inventory code already exists.", "Inventory Code Exists", MessageBoxButton.OK, MessageBoxImage.Information);
                TextBoxText = string.Empty; // prevent an overwrite of an existing inventory code.
                return;
            }
            if (WpfMessageBox.Show(WpfWindow, $"Change inventory code from {SelectedComboItem.Code} to {newInvCode} now?", "Change inventory code", MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                return;
            try
            {
                // The token is checked once, before the busy indicator is shown, so an early
                // return here leaves no busy state to clear.
                if (token.IsCancellationRequested)
                {
                    WpfMessageBox.Show(WpfWindow, "The change inventory code task has been canceled.", "Update canceled", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                ShowBusy("Changing inventory code");
                // The batch runs the procedure, keeps its integer return value and selects it as
                // the single result, so ExecuteScalerAsync can read it. Both codes pass through
                // ValidateSqlValue before being placed inside the quoted literals.
                var sqlCmd = $"DECLARE @return_value int EXEC @return_value = [ChangeInventoryCode] '{WahooORM.AntiSqlInjection.ValidateSqlValue(SelectedComboItem.Code)}', '{WahooORM.AntiSqlInjection.ValidateSqlValue(newInvCode)}' SELECT 'Return Value'=@return_value";
                var returnValue = await WahooConnection.ExecuteScalerAsync<int?>(sqlCmd);
                // Only a return value of exactly 0 counts as success; null or any other number is
                // reported as a failure.
                if (returnValue == 0)
                {
                    SelectedComboItem.Code = newInvCode;
                    WpfMessageBox.Show(WpfWindow, "The inventory code has been successfully changed.", "Update successful", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    WpfMessageBox.Show(WpfWindow, "The inventory code change has failed.", "Update failed", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                // The reload runs on both success and failure. After a failed change the new code
                // is not in the rows, so the lookup below returns null and clears the selection.
                await LoadInventoryTableAsync();
                // update drop down, selected item has changed
                SelectedComboItem = InventorTable.Rows.FirstOrDefault(fd => fd.Code.Equals(newInvCode, StringComparison.OrdinalIgnoreCase));
                // clear text box
                TextBoxText = null;
                // Reached only when nothing above throws; an exception is handled by the catch,
                // which calls HideBusy(true) instead.
                HideBusy();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "An error occurred when changing the inventory code.");
                WpfMessageBox.Show(
                    owner: WpfWindow,
                    message: "An error occurred when changing the inventory code. Please try again.",
                    caption: "Error Changing Inventory Code",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Error,
                    exception: ex
                );
                HideBusy(true);
            }
        }

        private async Task LoadInventoryTableAsync()
        {
            // Reloads every Inventor row sorted by Code, with only the Code, Name and Description
            // columns.
            await InventorTable.PrepareWahooQueryAndReadResults("SELECT Code, Name, Description FROM Inventor ORDER BY Code");

            foreach (var item in InventorTable.Rows)
            {
                // A row with an empty Description takes its Name. For example, Description "" and
                // Name "Bolt" gives Description "Bolt", while an empty Name leaves the row
                // unchanged.
                if (string.IsNullOrEmpty(item.Description) && !string.IsNullOrEmpty(item.Name))
                {
                    item.Description = item.Name;
                }
            }
        }

        /// <summary>
        /// Runs the base load first, then applies the security rights for this menu and configures
        /// the table before the first query fills it.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading Inventory Data");
                await base.OnLoadedAsync(passed);
                RefreshUserSecurityRights(MenuId.ChangeInventoryCode);
                WahooTableConfiguration(InventorTable);

                await LoadInventoryTableAsync();
                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Change Inventory Code.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Change Inventory Code.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                // On a load failure the flag is set before the window closes.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
