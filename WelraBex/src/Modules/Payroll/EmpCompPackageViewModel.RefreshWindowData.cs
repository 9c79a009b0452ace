/*
 * Reloads one employee's pay record with its bank, benefit and deduction rows, then works out the
 * balances and year-to-date totals shown for them. The child rows and the employee row are
 * refreshed first. Three aggregate queries then fill short-lived EmpItemTotals tables, and their
 * results are matched back onto the employee's rows by employee number and code, ignoring case.
 * The record's lists are then rebuilt from the refreshed tables, the first row of each becomes the
 * selection, and the reload is announced. Any exception is logged and shown to the user rather
 * than rethrown.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Galteza.Data.Extensions;
using WelraBex.Common;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using MimeKit.Tnef;
using Galteza.Data.Tables;
using Syncfusion.XlsIO;
using WahooORM;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Extensions.Options;

namespace WelraBex.Modules.Payroll
{
    public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
    {
        private async Task RefreshWindowData(PrFile param)
        {
            // The reload is skipped while the employee record or any selected bank, benefit or
            // deduction row is still new, so those rows are left as they are.
            if (param is null || param.IsNewRecord() ||
                SelectedPrBank?.IsNewRecord() == true || SelectedPrBenefit?.IsNewRecord() == true || SelectedPrDed?.IsNewRecord() == true)
                return;

            try
            {
                // Rows are refreshed one at a time, each awaited before the next, and a null list
                // is simply skipped.
                if (param.BanksList is not null)
                {
                    foreach (var each in param.BanksList)
                    {
                        await _prBanksTable.RefreshRow(each, $"SELECT * FROM PrBanks");
                    }
                }

                if (param.BenefitsList is not null)
                {
                    foreach (var each in param.BenefitsList)
                    {
                        await _prBenefitsTable.RefreshRow(each, $"SELECT * FROM PrBenefits");
                    }
                }

                if (param.DedsList is not null)
                {
                    foreach (var each in param.DedsList)
                    {
                        await _prDedsTable.RefreshRow(each, $"SELECT * FROM PrDeds");
                    }
                }
                await PrFileTable.RefreshRow(param, $"select * from PrFile");
                //Workaround for the toggle switch.
                param.IsFullTime ??= false;
                // The record is flagged as model-modified after the refresh, and again once its
                // lists are rebuilt below.
                param.WahooModified = WahooRecordStatus.ModelModified;

                // Each of the three aggregate queries gets its own table, and these tables are
                // used only within this call.
                var _bankBalanceTable = new WahooTable<EmpItemTotals>();
                var _benefitsTable = new WahooTable<EmpItemTotals>();
                var _deductionsTable = new WahooTable<EmpItemTotals>();
  
                WahooTableConfiguration(_bankBalanceTable);
                WahooTableConfiguration(_benefitsTable);
                WahooTableConfiguration(_deductionsTable);

                var toDay = DateTime.Today;
                // Doubling single quotes keeps the employee number inside its SQL string literal.
                // A null number stays null and is interpolated as empty text.
                var empNbr = param.EmpNbr?.Replace("'", "''");
                // t1 sums all bank history per bank code for the employee as TotalBalance, and t2
                // sums only entries dated up to today as YtdTotal. The left join keeps codes with
                // no such entries, and ISNULL turns their missing sum into 0. Example: 100 dated
                // last month and 50 dated next month give TotalBalance 150 and YtdTotal 100.
                await _bankBalanceTable.PrepareWahooQueryAndReadResults(
                    $"SELECT t1.*, ISNULL(t2.YtdTotal, 0) AS YtdTotal " +
                    $"FROM (" +
                    $"SELECT EmpNbr, BankCode AS Code, ISNULL(SUM(Amount), 0) AS TotalBalance " +
                    $"FROM BankHist " +
                    $"WHERE EmpNbr='{empNbr}' " +
                    $"GROUP BY BankCode, EmpNbr) t1 " +
                    $"LEFT JOIN (" +
                    $"SELECT EmpNbr, BankCode, ISNULL(SUM(Amount), 0) AS YtdTotal " +
                    $"FROM BankHist " +
                    $"WHERE EffDate <= '{toDay.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EmpNbr='{empNbr}' " +
                    $"GROUP BY BankCode, EmpNbr) t2 ON t1.EmpNbr = t2.EmpNbr AND t1.Code = t2.BankCode");
                // Sums GL transactions with SOE and SOEType 'PR' whose ReferenceId is a benefit
                // type id found in PrBenefits, from 1 January of the current year to today, per
                // reference id.
                await _benefitsTable.PrepareWahooQueryAndReadResults(
                    $"SELECT ISNULL(EmpNbr, '') AS EmpNbr, ReferenceId, ISNULL(SUM(Amount), 0) AS YtdTotal " +
                    $"FROM GLTrans " +
                    $"WHERE SOE = 'PR' AND SOEType = 'PR' " +
                    $"AND ReferenceId IN (SELECT DISTINCT(BenefitTypesId) FROM PrBenefits) " +
                    $"AND EffDate >= '01/01/{toDay.Year}' AND EffDate <= '{toDay.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EmpNbr='{empNbr}' " +
                    $"GROUP BY ReferenceId, EmpNbr");
                // Sums deduction history per deduction code over the same current-year window.
                await _deductionsTable.PrepareWahooQueryAndReadResults(
                    $"SELECT ISNULL(EmpNbr, '') AS EmpNbr, DedCode AS Code, ISNULL(SUM(Amount), 0) AS YtdTotal " +
                    $"FROM DedHist " +
                    $"WHERE EffDate >= '01/01/{toDay.Year}' AND EffDate <= '{toDay.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EmpNbr='{empNbr}' " +
                    $"GROUP BY DedCode, EmpNbr");


                foreach (var prBank in _prBanksTable.Rows.Where(fd => fd.EmpNbr.Equals(param.EmpNbr, StringComparison.OrdinalIgnoreCase)))
                {
                    var item = _bankBalanceTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(prBank.EmpNbr, StringComparison.OrdinalIgnoreCase) && fd.Code.Equals(prBank.BankCode, StringComparison.OrdinalIgnoreCase));
                    // A bank code with no history gets 0 for both balances, through the null item.
                    prBank.CurrentBankBalance = item?.YtdTotal ?? 0.0m;
                    prBank.TotalBankBalance = item?.TotalBalance ?? 0.0m;

                    // BankInfo changes only when a matching bank type exists; otherwise the
                    // earlier value stays.
                    var bankTypes = BankTypesTable.Rows.FirstOrDefault(fd => fd.BankCode.Equals(prBank.BankCode, StringComparison.OrdinalIgnoreCase));
                    if (bankTypes is not null)
                        prBank.BankInfo = bankTypes;
                }

                foreach (var prBenefit in _prBenefitsTable.Rows.Where(fd => fd.EmpNbr.Equals(param.EmpNbr, StringComparison.OrdinalIgnoreCase)))
                {
                    // Benefit totals are matched by benefit type id, not by a text code.
                    var item = _benefitsTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(prBenefit.EmpNbr, StringComparison.OrdinalIgnoreCase) && fd.ReferenceId == prBenefit.BenefitTypesId);

                    prBenefit.YtdBenefitReceived = item?.YtdTotal ?? 0.0m;

                    var benefitTypes = BenefitTypesTable.Rows.FirstOrDefault(fd => fd.BenefitTypesId == prBenefit.BenefitTypesId);
                    if (benefitTypes is not null)
                        prBenefit.BenefitInfo = benefitTypes;
                }

                foreach (var prDed in _prDedsTable.Rows.Where(fd => fd.EmpNbr.Equals(param.EmpNbr, StringComparison.OrdinalIgnoreCase)))
                {
                    var item = _deductionsTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(prDed.EmpNbr, StringComparison.OrdinalIgnoreCase) && fd.Code.Equals(prDed.DedCode, StringComparison.OrdinalIgnoreCase));
                    prDed.YtdDeduction = item?.YtdTotal ?? 0.0m;

                    var dedTypes = DedTypesTable.Rows.FirstOrDefault(fd => fd.DedCode.Equals(prDed.DedCode, StringComparison.OrdinalIgnoreCase));
                    if (dedTypes is not null)
                        prDed.DeductionInfo = dedTypes;
                }

                // The lists are rebuilt from all refreshed table rows with the same employee
                // number, so they pick up the totals set above.
                param.BanksList = _prBanksTable.Rows.Where(fd => fd.EmpNbr == param.EmpNbr).ToObservableCollection();
                param.BenefitsList = _prBenefitsTable.Rows.Where(fd => fd.EmpNbr == param.EmpNbr).ToObservableCollection();
                param.DedsList = _prDedsTable.Rows.Where(fd => fd.EmpNbr == param.EmpNbr).ToObservableCollection();
                param.WahooModified = WahooRecordStatus.ModelModified;

                // The selection moves to the first row of each list on CurrentItem, and an empty
                // or missing list leaves it null.
                SelectedPrBank = CurrentItem?.BanksList?.FirstOrDefault();
                SelectedPrBenefit = CurrentItem?.BenefitsList?.FirstOrDefault();
                SelectedPrDed = CurrentItem?.DedsList?.FirstOrDefault();

                // Listeners are notified only after every list, total and selection has been set.
                await NotifyRecordReloadedAsync(param);
            }
            catch(Exception e)
            {
                // The logger may be absent, and the user still sees the error box with the
                // exception attached.
                _logger?.LogError(e, "There was an issue reloading the Employee record.");
                WpfMessageBox.Show(WpfWindow, "There was an issue reloading the Employee record.", "Reload Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }
        }
    }
}
