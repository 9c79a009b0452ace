/*
 * Lets a user rename a fixed asset's code. OnLoadedAsync loads the asset list into FixedAssTable.
 * The user then picks an old asset and types a new code. The change command validates the input,
 * asks for confirmation and calls a stored procedure. After each attempt the table is reloaded and
 * the selection is found again by code, so the selected item and the text box value are the state
 * the view and the command share.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;


namespace WelraBex.Modules.FixedAssets
{
  public partial class ChangeFixedAssetCodeViewModel : Common.GaltezaBaseViewModel
  {
    /// <summary>
    /// Null when the parameterless constructor is used, which is why every call goes through ?.
    /// </summary>
    private readonly ILogger<ChangeFixedAssetCodeViewModel>? _logger;

    /// <summary>
    /// Reloaded after every change attempt, which replaces the row objects, so earlier references
    /// to rows go stale.
    /// </summary>
    public WahooTable<FixedAss> FixedAssTable { get; } = new WahooTable<FixedAss>();


    /// <summary>
    /// Can be null despite the initializer: the command checks for it, and the reselection after a
    /// refresh yields null if no row has the wanted code.
    /// </summary>
    [ObservableProperty]
    private FixedAss selectedComboItem = null!;

    [ObservableProperty]
    private string? textBoxText = null!;

    #region Constructors
    public ChangeFixedAssetCodeViewModel() { }

    public ChangeFixedAssetCodeViewModel(ILogger<ChangeFixedAssetCodeViewModel> logger) : this()
    {
      _logger = logger;

    }
    #endregion Constructors

    #region Methods
    [RelayCommand]
    private void Cancel() => WpfWindow.Close();

    [RelayCommand]
    private async Task ChangeFixedAssetCodeAsync()
    {
      // Checks run in order: selection, blank text, invalid characters, an existing code in the
      // database, then confirmation. The first check that fails shows a message and stops, and
      // only the duplicate check clears the typed text.
      if (SelectedComboItem == null)
      {
        _ = WpfMessageBox.Show(WpfWindow, "No old fixed asset code selected. Please select an old fixed asset code.", "No Fixed Asset Code Selected");
        return;
      }

      // The null-forgiving operator is harmless here because IsNullOrEmpty also catches null.
      string newFaCode = TextBoxText!;
      if (string.IsNullOrEmpty(newFaCode))
      {
        _ = WpfMessageBox.Show(WpfWindow, "The new fixed asset code is blank. Please enter a new fixed asset code.", "Fixed Asset Code Already Is Blank");
        return;
      }
      else if (!Common.Validators.IsValidCode(newFaCode))
      {
        _ = WpfMessageBox.Show(WpfWindow, "The new fixed asset code contains an invalid character." + Environment.NewLine + "Please make sure that the new fixed asset code does not contain either an apostrophe (') or a double quote (\").", "Cannot save");
        return;
      }
      else if (await Common.CogMsdbHelpers.CheckIfFixedAssetCodeExists(newFaCode, WahooConnection))
      {
        _ = WpfMessageBox.Show(WpfWindow, $"The fixed asset code {newFaCode} already exists. Please enter a code that does not already exist.", "Fixed Asset Code Already Exists");
        TextBoxText = string.Empty;
        return;
      }
      else if (WpfMessageBox.Show(WpfWindow, $"Change fixed asset code from {SelectedComboItem.Code} to {newFaCode} now?", "Change Fixed Asset Code",
                              MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
      {
        try
        {
          ShowBusy("Changing Fixed Asset Code");

          // The batch stores the procedure's return value and selects it, so the single scalar
          // read is that value. Zero means success; any other value, or null, is reported as
          // failure.
          int? result = await WahooConnection.ExecuteScalerAsync<int?>("DECLARE @return_value int " +
                                                                       $"EXEC @return_value = [ChangeFixedAssetCode] '{WahooORM.AntiSqlInjection.ValidateSqlValue(SelectedComboItem.Code!)}', " +
                                                                       $"'{WahooORM.AntiSqlInjection.ValidateSqlValue(newFaCode)}' " +
                                                                       "SELECT 'Return Value'=@return_value");

          HideBusy();

          if (result == 0)
          {
            SelectedComboItem.Code = newFaCode;
            _ = WpfMessageBox.Show(WpfWindow, "The fixed asset code has been successfully changed.", "Update Successful", MessageBoxButton.OK, MessageBoxImage.Information);
          }
          else
          {
            _ = WpfMessageBox.Show(WpfWindow, "The fixed asset code change has failed.", "Update Failed", MessageBoxButton.OK, MessageBoxImage.Error);
          }

          // Captured before the refresh because the reload replaces the row objects; after a
          // successful change from A100 to B200, for example, this holds B200.
          string codeToSelect = SelectedComboItem.Code!;
          await FixedAssTable.RefreshTable();
          // Make sure the combo box refreshes with either the new code if changed, otherwise the original code
          SelectedComboItem = FixedAssTable.Rows.FirstOrDefault(fd => fd.Code!.Equals(codeToSelect, StringComparison.OrdinalIgnoreCase));
          TextBoxText = null;
        }
        catch (Exception err)
        {
          _logger?.LogError(err, message: "An error occurred when changing the fixed asset code.");
          _ = WpfMessageBox.Show(WpfWindow, "An error occurred when changing the fixed asset code. Please try again.",
                                  "Error Changing Fixed Asset Code", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
          // Reloaded here too so the list reflects the database after an exception of unknown
          // effect.
          await FixedAssTable.RefreshTable();
        }
      }
    }
    #endregion Methods

    #region Loaded
    /// <summary>
    /// The base load runs first, the table is configured before it is queried, and rights for this
    /// menu are applied before the rows are read.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
      try
      {
        await base.OnLoadedAsync(passed);

        WahooTableConfiguration(FixedAssTable);

        RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.ChangeFixedAssetCode);

        await FixedAssTable.PrepareWahooQueryAndReadResults(@"SELECT Code, GroupName, Name1, Name2 FROM FixedAss ORDER BY Code");

      }

      catch (Exception err)
      {
        _logger?.LogError(err, "Unable to load Change Fixed Asset Code.");
        _ = WpfMessageBox.Show(WpfWindow, "Unable to load Change Fixed Asset Code.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, err);
        IsLoadedCompleted = true;
        WpfWindow.Close();
      }
    }

    #endregion Loaded

  }
}
