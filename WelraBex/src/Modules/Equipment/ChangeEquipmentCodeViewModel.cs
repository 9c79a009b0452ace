/*
 * Lets the user pick an existing equipment record and give it a new code through the
 * ChangeEquipmentCode stored procedure, after a chain of checks. OnLoadedAsync configures EquTable
 * and calls ReloadData to fill the list. ChangeCodeAsync validates the input, checks that the new
 * code is unused and that no journal posting is in progress, and asks for confirmation. It then
 * runs the procedure and reloads, reselecting the same record by its id. Once the procedure has
 * run, closing the window also shuts the program down through OnClosingAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Equipment
{
    public partial class ChangeEquipmentCodeViewModel : GaltezaBaseViewModel
    {
        readonly ILogger<ChangeEquipmentCodeViewModel> _logger;
        /// <summary>
        /// Set once the stored procedure call has returned, whether or not it reported success, and
        /// read only by OnClosingAsync.
        /// </summary>
        private bool _exitApplication = false;
        /// <summary>
        /// Filled by ReloadData; its rows are the records that OrigEquItem is matched against after
        /// a reload.
        /// </summary>
        public WahooTable<Galteza.Data.Tables.Equipmen> EquTable { get; } = new WahooTable<Galteza.Data.Tables.Equipmen>();

        public ChangeEquipmentCodeViewModel()
        {
        }

        [ObservableProperty]
        private Galteza.Data.Tables.Equipmen? _origEquItem;

        [ObservableProperty]
        private string? _newEquCode;

        /// <summary>
        /// The logger is left null when the parameterless constructor is used, which is why every
        /// log call goes through _logger?.
        /// </summary>
        public ChangeEquipmentCodeViewModel(ILogger<ChangeEquipmentCodeViewModel> logger)
        : this()
        {
            _logger = logger;
        }

        [RelayCommand]
        private async Task ChangeCodeAsync()
        {
            try
            {
                // Each failed check shows a warning and returns from the whole method, so nothing
                // is written, the busy indicator never appears and the reload block below is
                // skipped.
                if (OrigEquItem == null)
                {
                    WpfMessageBox.Show("Please select an equipment code you wish to change.", "Current Code Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (String.IsNullOrEmpty(NewEquCode))
                {
                    WpfMessageBox.Show("Please enter the new code you wish to use.", "New Code Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (!Validators.IsValidCode(NewEquCode))
                {
                    WpfMessageBox.Show(WpfWindow, "The new equipment code contains an invalid character." + Environment.NewLine + "Please make sure that the new equipment code does not contain either an apostrophe (') or a double quote (\").", "Invalid Character", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Returns the id of any row already holding the new code, and null when none does.
                // Apostrophes are doubled to stay inside the quoted literal, so O'Neil is sent as
                // 'O''Neil'.
                int? isUsed = await WahooConnection.ExecuteScalerAsync<int?>("SELECT TOP(1) EquipmenId FROM " + Equipmen.TableName + " WHERE Code='" + NewEquCode.Replace("'", "''") + "'");
                if (isUsed.HasValue)
                {
                    WpfMessageBox.Show("The new equipment code is already in use. Please enter a code that is not in use and try again.", "New Code In Use", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                //Check if posting in process.
                if (await WahooConnection.ExecuteScalerAsync("SELECT LockId FROM JournalLocks WHERE JrnlStatus=1") != null)
                {
                    WpfMessageBox.Show("Someone is currently posting transactions. " + Environment.NewLine + "Ensure that no one is actively posting transactions and try again.", "Posting in Process", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                // Any answer other than Yes returns before the busy indicator is shown or anything
                // is changed.
                if (WpfMessageBox.Show("Are you sure you wish to change the specified equipment code and any related DEE, DFE, ECO, or FA Accounts using the specified criteria?", "Equipment Code Change Confirmation", MessageBoxButton.YesNo,MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
                
                ShowBusy("Updating equipment code");
                // The procedure's return code is selected as the single scalar result, with both
                // the old and new codes quoted and their apostrophes doubled.
                string sccmd = $"DECLARE @return_value int EXEC @return_value = [ChangeEquipmentCode] '{OrigEquItem.Code?.Replace("'", "''")}', '{NewEquCode.Replace("'", "''")}' SELECT 'Return Value'=@return_value";
                var returnValue = await WahooConnection.ExecuteScalerAsync<int?>(sccmd);
                // Only a return value of exactly 0 counts as success; null or any other value
                // shows the failure message.
                if (returnValue == 0)
                    WpfMessageBox.Show(WpfWindow, "The equipment code has been updated successfully.", "Equipment Code Updated Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
                else
                    WpfMessageBox.Show(WpfWindow, "The equipment code change has failed.", "Update failed", MessageBoxButton.OK, MessageBoxImage.Information);
                _exitApplication = true;
            }
            catch (Exception ex1)
            {
                // Execution falls through to the reload block after this, so the list is refreshed
                // even when the change threw.
                HideBusy(true);
                _logger?.LogError(ex1, "There was an issue changing the equipment code.");
                WpfMessageBox.Show(WpfWindow, "There was an issue changing the equipment code. Please try again.", "Issue Changing Equipment Code", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex1);
            }

            // Reached after the procedure call or after an exception in the block above, but not
            // after an early return from a failed check.
            try
            {
                // The id is captured before ReloadData replaces the selection; it is unchanged by
                // the code change, so the same record is found again.
                var equId = OrigEquItem?.EquipmenId;
                await ReloadData(equId);
                HideBusy();
            }
            catch (Exception ex2)
            {
                HideBusy(true);
                _logger?.LogError(ex2, "There was an issue reloading equipment information.");
                WpfMessageBox.Show(WpfWindow, "There was an issue reloading equipment information. Please try again.", "Issue Reloading Data", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex2);
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            WpfWindow.Close();
        }

        private async Task ReloadData(int? holdId)
        {
            await EquTable.PrepareWahooQueryAndReadResults("SELECT Code, Name, EquipmenId, DisposalDate FROM Equipmen ORDER BY Code");
            // With no id, or an id no longer in the table, the selection becomes null.
            OrigEquItem = (holdId.HasValue ? EquTable.Rows.FirstOrDefault(fd => fd.EquipmenId == holdId) : null);
            NewEquCode = string.Empty;
        }

        public override async Task<bool> OnClosingAsync()
        {
            var canClose = await base.OnClosingAsync();
            // The shutdown runs whenever a change was attempted, whatever the base class returned
            // for canClose.
            if (_exitApplication)
                await Task.Run(() => ShutdownProgram(WpfWindow));
            return canClose;
        }

        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.mnuChangeEquipmentCode);
                ShowBusy("Loading equipment data");

                GaltezaBaseViewModel.SingleUserWarning(WpfWindow);

                // The table must be configured before ReloadData fills it.
                WahooTableConfiguration(EquTable);

                await ReloadData(null);

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Change Equipment Code.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Change Equipment Code.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                // Marked complete before closing so the window can close after a failed load.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
