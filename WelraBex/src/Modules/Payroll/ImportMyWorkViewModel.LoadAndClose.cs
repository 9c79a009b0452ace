/*
 * Loads the reference data that the timecard import window needs, and releases repository state
 * when the window closes. OnLoadedAsync runs the base load and security check, then initializes
 * the timecard repository into _tcRepoData. It then reads lookup tables and general ledger
 * accounts, and builds the equipment, inventory and ECO account lists. Any failure along the way
 * is logged and shown to the user, and the window is closed. OnClosingAsync disposes _tcRepoData
 * only when the base class allows the close.
 */
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class ImportMyWorkViewModel : GaltezaBaseViewModel
{
    #region Methods

    /// <summary>
    /// Called when the window has finished loading
    /// </summary>
    /// <param name="passed"></param>
    public override async Task OnLoadedAsync(object passed)
    {
        // Any exception in the load sequence lands in the catch below, which closes the window
        // rather than leaving it half filled.
        try
        {
            await base.OnLoadedAsync(passed);
            ShowBusy("Loading Accounts");
            RefreshUserSecurityRights(MenuId.ImportMyWork);
            // Fills _tcRepoData, which OnClosingAsync disposes when the window closes.
            await TimecardRepository.InitializeState(WahooConnection, _tcRepoData);
            
            // Passed as the level argument to every GetLevelChildren call below.
            var acctLevelUsed = Galteza.Data.AppSettings.SysNumberOfAccountLevelsUsed;

            WahooTableConfiguration(FundTable);
            WahooTableConfiguration(WorkLinesTable);
            WahooTableConfiguration(JobTypeTable);
            // Change notifications are suppressed while the rows are read in bulk.
            FundTable.Rows.SuppressChangeNotifications = true;
            WorkLinesTable.Rows.SuppressChangeNotifications = true;
            JobTypeTable.Rows.SuppressChangeNotifications = true;

            await WorkLinesTable.PrepareWahooQueryAndReadResults("select * from WOLines");
            await FundTable.PrepareWahooQueryAndReadResults("select * from Funds");
            await JobTypeTable.PrepareWahooQueryAndReadResults("select * from JobTypes");
            WorkLinesTable.Rows.SuppressChangeNotifications = false;

            #region load accounts
            // A null here throws into the catch, so the window closes instead of loading.
            if (_glAcctsData == null)
                throw new Exception("_glAcctsData is null");
            await _glAcctsData.LoadDataAsync(WahooConnection);

            // Keeps only accounts that are not retired and have a non-empty Acct7; a null
            // RetiredAccount counts as not retired.
            GlAccounts.AddRange(_glAcctsData.AccountTable.Rows.Where(wh => wh.RetiredAccount.GetValueOrDefault() == false && string.IsNullOrEmpty(wh.Acct7) == false));

            // Each fund takes its FundNumber from Acct1 of the account its AccountLink resolves
            // to; when no account resolves, the fund keeps its existing FundNumber.
            foreach (var fund in FundTable.Rows)
            {
                var fundAcct = _glAcctsData.GetGlAcctsFromId(fund.AccountLink);

                if (fundAcct != null)
                    fund.FundNumber = fundAcct.Acct1;
            }

            // The content code is matched ignoring case, so "dee" matches as well as "DEE".
            var dirEquipAccts = _glAcctsData.AccountTable.Rows.Where(fd => string.Equals(fd.AcctContent, "DEE", StringComparison.OrdinalIgnoreCase) && fd.RetiredAccount.GetValueOrDefault() == false);
            // One list is reused for all three account groups: it is passed by ref into each
            // group's GetLevelChildren calls, then cleared before the next group.
            var collectExpAccts = new List<GLAccts>();

            foreach (var equipmentAccount in dirEquipAccts)
            {
                _glAcctsData.GetLevelChildren(equipmentAccount, acctLevelUsed, ref collectExpAccts, false);
            }

            DirectEquipmentAccounts.Clear();
            // Items are added here, before collectExpAccts is cleared and reused for the inventory
            // accounts.
            DirectEquipmentAccounts.AddRange(collectExpAccts);

            var dirInvAccts = _glAcctsData.AccountTable.Rows.Where(fd => string.Equals(fd.AcctContent, "INV", StringComparison.OrdinalIgnoreCase) && fd.RetiredAccount.GetValueOrDefault() == false);
            collectExpAccts.Clear();

            foreach (var inventoryAccount in dirInvAccts)
            {
                _glAcctsData.GetLevelChildren(inventoryAccount, acctLevelUsed, ref collectExpAccts, false);
            }

            DirectInventoryAccounts.Clear();
            DirectInventoryAccounts.AddRange(collectExpAccts);

            var ecoAccts = _glAcctsData.AccountTable.Rows.Where(fd => string.Equals(fd.AcctContent, "ECO", StringComparison.OrdinalIgnoreCase) && fd.RetiredAccount.GetValueOrDefault() == false);
            collectExpAccts.Clear();

            foreach (var ecoAcct in ecoAccts)
            {
                _glAcctsData.GetLevelChildren(ecoAcct, acctLevelUsed, ref collectExpAccts, false);
            }

            EcoAccounts.Clear();
            EcoAccounts.AddRange(collectExpAccts);
            #endregion load accounts

            #region load Pr Types
            _allPrTypes = await CogMsdbHelpers.GetPrTypeList(WahooConnection, true);
            // Takes the first pay type whose CompTimeFlag is true, counting null as false;
            // _compTimePrType is null when no type matches.
            _compTimePrType = _allPrTypes.FirstOrDefault(fd => fd.CompTimeFlag.GetValueOrDefault());
            #endregion load Pr Types

            #region Create classes and repository classes
            // To mimic Desk Top
            WahooTableConfiguration(EquipmentTable);
            EquipmentTable.Rows.SuppressChangeNotifications = true;
            await EquipmentTable.PrepareWahooQueryAndReadResults("select * from Equipmen");
            EquipmentTable.Rows.SuppressChangeNotifications = false;

            WahooTableConfiguration(InventoryTable);
            EquipmentTable.Rows.SuppressChangeNotifications = true;
            await InventoryTable.PrepareWahooQueryAndReadResults("select * from Inventor");
            EquipmentTable.Rows.SuppressChangeNotifications = false;

            WahooTableConfiguration(TcTemplatesTable);
            TcTemplatesTable.Rows.SuppressChangeNotifications = true;
            await TcTemplatesTable.PrepareWahooQueryAndReadResults("select * from TCTemplates");
            TcTemplatesTable.Rows.SuppressChangeNotifications = false;

            WahooTableConfiguration(_bankTypesTable);
            // Only the BankCode and AssociatedBank columns are read.
            await _bankTypesTable.PrepareWahooQueryAndReadResults("select BankCode, AssociatedBank from BnkTypes");

            // Current employee deduction rate to fill in Amount col
            WahooTableConfiguration(EmpBenefitRates);
            EmpBenefitRates.Rows.SuppressChangeNotifications = true;
            // Gives one row per employee, summing over active (Status 'A') benefits whose type has
            // CalcType 2. Each benefit uses its own Param1, or the benefit type's Param1 when that
            // is null. For example, one benefit with a null Param1 whose type has 10, plus another
            // with 5, gives a TotAmount of 15.
            await EmpBenefitRates.PrepareWahooQueryAndReadResults("SELECT PrBenefits.EmpNbr, SUM(COALESCE(PrBenefits.Param1, BenefitTypes.Param1)) as TotAmount from PrBenefits " +
                "left join BenefitTypes on PrBenefits.BenefitTypesId = BenefitTypes.BenefitTypesId " +
                "where PrBenefits.Status = 'A' and BenefitTypes.CalcType = 2 group by PrBenefits.EmpNbr");
            EmpBenefitRates.Rows.SuppressChangeNotifications = false;

            #endregion Create classes and repository classes

            WahooTableConfiguration(ImportDates);
            // Runs last, after every table above has been loaded.
            await ResetTimecardInfo();
            // The busy indicator is cleared here only on success; the failure path calls
            // HideBusy(true) instead.
            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Import Timecards.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Import Timecards.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
    /// <inheritdoc/>
    public override async Task<bool> OnClosingAsync()
    {
        // _tcRepoData is disposed only when the close goes ahead, so a cancelled close leaves the
        // repository usable.
        var canClose = await base.OnClosingAsync();

        if(canClose)
        {
            _tcRepoData.Dispose();
        }

        return canClose;
    }
    #endregion Methods
}
