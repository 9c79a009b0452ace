/*
 * Lets the user pick an inventory item and write its original start date, value and quantity back
 * to the Inventor table in one UPDATE statement. Loading shows a single-user warning, refreshes
 * security rights for the inventory maintenance menu, configures InventorTable and reads every
 * item ordered by code. The set command builds the UPDATE from SelectedComboItem, runs it and then
 * marks the view model, so that closing the window shuts down the program. Cancel only closes the
 * window.
 */
using System.Threading;
using System;
using System.Globalization;
using WelraBex.Common;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Tables;
using CogUiFramework.CogUiBase.WpfMessageBox;
using System.Windows;
using System.Threading.Tasks;
using Syncfusion.Data;
using MailKit;
using WahooORM;
using Microsoft.Extensions.Logging;

namespace WelraBex.Modules.Inventory;

public partial class SetInventoryStartInformationViewModel : GaltezaBaseViewModel
{
    private readonly ILogger<SetInventoryStartInformationViewModel> _logger;
    /// <summary>
    /// Set only after a successful update; OnClosingAsync reads it to decide whether to shut down
    /// the program.
    /// </summary>
    private bool _exitApplication = false;
    [ObservableProperty]
    private Inventor selectedComboItem;

    /// <summary>
    /// Chains to the parameterless constructor. If that constructor is used on its own, _logger
    /// stays null, which is why every log call uses ?.
    /// </summary>
    public SetInventoryStartInformationViewModel(ILogger<SetInventoryStartInformationViewModel> logger)
        : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// Filled by LoadInventoryTableAsync; its row objects are changed in place when descriptions
    /// are filled in.
    /// </summary>
    public WahooTable<Inventor> InventorTable { get; } = new WahooTable<Inventor>();
    #region Constructor(s)

    /// <summary>
    /// Default constructor; will only be called if unable to construct with logger.
    /// </summary>
    public SetInventoryStartInformationViewModel()
    {
    }

    #endregion



    [RelayCommand]
    void Cancel()
    {
        WpfWindow.Close();
    }

    #region Methods

    [RelayCommand]
    private async Task SetInventoryStartAsync(object param, CancellationToken token)
    {
        try
        {
            // Without a selection there is no code for the WHERE clause, so the command warns and
            // stops before showing the busy indicator.
            if (SelectedComboItem == null)
            {
                WpfMessageBox.Show(WpfWindow, "No inventory item selected." + Environment.NewLine + "Please select an inventory item.",
                    "No Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ShowBusy("Updating Inventory Start Information");

            await base.OnLoadedAsync(param);

            //Query to update the inventor table with the start information

            string inventorUpdateStatement = "update inventor set OrigStartDate='" + SelectedComboItem.OrigStartDate.GetValueOrDefault(DateTime.Now).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "', ";

            // FormattableString.Invariant keeps the decimal point culture-free, so a value of 12.5
            // is written as 12.5 and not 12,5. A null value is written as SQL null. A null start
            // date is replaced above by the current date, formatted as eight digits in year,
            // month, day order.
            if (SelectedComboItem.OrigValue != null)
                inventorUpdateStatement += FormattableString.Invariant($"origvalue={SelectedComboItem.OrigValue}, ");
            else
                inventorUpdateStatement += $"origvalue=null, ";

            if (SelectedComboItem.OrigQty != null)
                inventorUpdateStatement += FormattableString.Invariant($"OrigQty={SelectedComboItem.OrigQty} ");
            else
                inventorUpdateStatement += $"OrigQty=null ";

            // Single quotes in the code are doubled, so a code of A'1 becomes 'A''1'. A null Code
            // gives an empty string literal.
            inventorUpdateStatement += " where code = '" + SelectedComboItem.Code?.Replace("'", "''") + "'";

            await WahooConnection.ExecuteNonQueryAsync(inventorUpdateStatement);

            // Set before the success message, so closing the window now shuts down the program.
            _exitApplication = true;

            WpfMessageBox.Show(WpfWindow, $" The start information for the inventory item {SelectedComboItem.Code} was successfully updated.", "Update successful", MessageBoxButton.OK, MessageBoxImage.Information);
            HideBusy();
        }
        catch (Exception ex)
        {
            // Hides the busy indicator on failure too, because the HideBusy call in the try block
            // is skipped.
            HideBusy();
            _logger?.LogError(ex, "There was an issue with setting the inventory start information.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with setting the inventory start information. Please try again.", "Setting Inventory Start Information Failed",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    /// <summary>
    /// Loads all inventory items; items without a description get their name as description.
    /// </summary>
    private async Task LoadInventoryTableAsync()
    {
        await InventorTable.PrepareWahooQueryAndReadResults("SELECT Code, Name, Description, OrigQty, OrigValue, OrigStartDate FROM Inventor ORDER BY Code");
        foreach (var item in InventorTable.Rows)
        {
            // Only items with an empty description and a non-empty name change.
            if (string.IsNullOrEmpty(item.Description) && !string.IsNullOrEmpty(item.Name))
            {
                item.Description = item.Name;
            }
        }
    }

    public override async Task<bool> OnClosingAsync()
    {
        if (_exitApplication)
        {
            // Shuts down the program on a worker thread, then lets the base class finish closing.
            await Task.Run(() => { ShutdownProgram(WpfWindow); });
        }

        return await base.OnClosingAsync();
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            SingleUserWarning(WpfWindow);

            base.ShowBusy("Loading Inventory Data");

            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(Galteza.Data.Tables.MenuId._0112_InventorMaint);

            this.WahooTableConfiguration(InventorTable);

            await LoadInventoryTableAsync();
            //--------------------
            // all finished
            HideBusy();
        }
        catch (Exception ex)
        {
            // On load failure, hides the busy indicator, logs and reports the error, marks loading
            // complete and closes the window.
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Set Inventory Start Information.");
            WpfMessageBox.Show(WpfWindow, $"Unable to load Set Inventory Start Information.",
                    "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }

    #endregion

}
