/*
 * Maintains an employee's payroll record (PrFile) together with its child bank, deduction and
 * benefit rows, on top of the generic add, cancel, reload and save flow of the base maintenance
 * view model. New records get address fields from the matching employee and are inserted directly
 * with some columns excluded, while existing records use the base save. The delete commands first
 * run a scalar SQL query against history or GL tables and refuse while a matching row exists.
 * Otherwise they delete through the child table, drop the row from CurrentItem's list and move the
 * selection. The manual bank adjustment commands add a bank row to the in-memory list, work out GL
 * amounts for it, or delete it along with GL transactions that reference its bank code.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
    {
        /// <summary>
        /// Sets the dropdown source to null and registers the custom validation rules once per
        /// instance, before any add or save can run.
        /// </summary>
        public EmpCompPackageViewModel()
        {
            PrFileDropDownItemsSource = null;

            AddCustomValidations();
        }

        /// <summary>
        /// Each predicate matches a child row whose own id column equals _holdPreviousSelectedId,
        /// so one held id serves deductions, banks and benefits alike.
        /// </summary>
        private bool PrDedBySelectedRecord(PrDeds fd) => fd.PrDedsId == _holdPreviousSelectedId;
        private bool PrBankBySelectedRecord(PrBanks fd) => fd.PrBanksId == _holdPreviousSelectedId;
        private bool PrBenefitBySelectedRecord(PrBenefits fd) => fd.PRBenefitsId == _holdPreviousSelectedId;

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null and interpolates as an empty string.
        /// </summary>
        private static string? EscapeSqlLiteral(string? value) => value?.Replace("'", "''");

        protected override async Task OnAddNewAsync()
        {
            // The base creates CurrentItem first; the address prefill below only runs when that
            // produced a record.
            await base.OnAddNewAsync();

            if (CurrentItem == null)
                return;

            // Matches the employee by number ignoring case; the pattern variable always binds, so
            // the null test does the real check, and each employee's EmpNbr must be non-null
            // because Equals is called on it.
            if (EmployeesList.FirstOrDefault(fd => fd.EmpNbr!.Equals(CurrentItem.EmpNbr, StringComparison.OrdinalIgnoreCase)) is var employee && employee != null)
            {
                // Only non-empty employee fields are copied, so a blank street, city, state or zip
                // leaves the new record's existing value in place.
                if (!string.IsNullOrEmpty(employee.Street1))
                    CurrentItem.Address = employee.Street1;
                if (!string.IsNullOrEmpty(employee.Street2))
                    CurrentItem.Address2 = employee.Street2;
                if (!string.IsNullOrEmpty(employee.City))
                    CurrentItem.City = employee.City;
                if (!string.IsNullOrEmpty(employee.State))
                    CurrentItem.State = employee.State;
                if (!string.IsNullOrEmpty(employee.Zip))
                    CurrentItem.Zip = employee.Zip;
            }
        }

        protected override async Task OnCancelAddAsync(PrFile item)
        {
            await base.OnCancelAddAsync(item);

            // Dropdown data is rebuilt only after the base cancel has finished, so it reflects the
            // record state the cancel left behind.
            RefreshDDLData();
        }

        protected override async Task OnReloadRecordAsync(PrFile item)
        {
            await base.OnReloadRecordAsync(item);

            // Same ordering as the cancel path: reload through the base first, then refresh the
            // dropdown data against the reloaded record.
            RefreshDDLData();
        }

        protected override async Task<bool> OnSaveChangesAsync(PrFile item, bool showSuccessMessage = true, bool stayOnRecord = false)
        {
            var result = false;

            // A null item returns false, an existing record goes through the base save with the
            // caller's flags, and only a new record takes the direct insert below.
            if (item == null)
                result = false;
            else if (!item.IsNewRecord())
                result = await base.OnSaveChangesAsync(item, showSuccessMessage, stayOnRecord);
            else
            {
                await Task.Run(() =>
                {
                    ShowBusy("Saving new record");
                });

                // These wage total, balance and year-to-date columns are passed with the item to
                // DefaultExcludeColumns before the insert.
                var columnsToExclude = new List<string>()
                {
                    PrFileTable.Instance!.ColumnPrEmpFile,
                    PrFileTable.Instance!.ColumnTotalWages,
                    PrFileTable.Instance!.ColumnBalForfwrd,
                    PrFileTable.Instance!.ColumnYtdOthPay,
                    PrFileTable.Instance!.ColumnYtdTips,
                    PrFileTable.Instance!.ColumnLux,
                    PrFileTable.Instance!.ColumnYtdLux,
                    PrFileTable.Instance!.ColumnPrEmpFile
                };

                _prFileTable!.DefaultExcludeColumns(columnsToExclude, item);

                await Task.Run(() => { ShowBusy("Saving record"); });

                // A failed insert shows an error and returns false at once; success sets the
                // result to true without calling the base save.
                if (!(await _prFileTable!.InsertAsync(item)))
                {
                    WpfMessageBox.Show(WpfWindow!, $"There was an issue with saving this record, Unable to insert this record.", "SAVE ISSUE", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                result = true;
            }

            return result;
        }

        [RelayCommand]
        private void AddManualBankAdjustment()
        {
            //Add New Bank Record to Employee
            if (CurrentItem == null)
                return;

            // Creates the bank list on first use so the Add below has a target.
            CurrentItem.BanksList ??= [];

            // The new row is stamped with the current user and time and status "A";
            // WpfGlobal.CurrentUser must be set. Nothing here writes it to the database, it only
            // joins BanksList.
            var newPrBank = new PrBanks()
            {
                EmpNbr = CurrentItem.EmpNbr!,
                RecordAdd = DateTime.Now,
                RecordChange = DateTime.Now,
                AddUserId = WpfGlobal.CurrentUser!.UserId,
                AnlUpDte = DateTime.Now,
                Status = "A",
                AnlUpUser = WpfGlobal.CurrentUser!.UserId
            };

            CurrentItem.BanksList.Add(newPrBank);

            // Selecting the new row makes it the one the bank detail bindings work on.
            SelectedPrBank = newPrBank;
        }

        [RelayCommand]
        private async Task DeleteBankAsync(PrBanks param)
        {
            if (CurrentItem == null)
                return;

            // ShowBusy sits before the try, so the finally hides it on every path, including the
            // in-use and declined-delete returns.
            ShowBusy("Verifying bank is not in use");

            try
            {
                // Any BankHist row for this bank code and employee blocks the delete; TOP(1)
                // returns one id and a result above zero counts as in use.
                if (await WahooConnection.ExecuteScalerAsync<int>($"SELECT TOP(1) BankHistId FROM BankHist WHERE BankCode='{EscapeSqlLiteral(param.BankCode)}' AND empnbr='{EscapeSqlLiteral(CurrentItem.EmpNbr)}'") > 0)
                {
                    WpfMessageBox.Show(WpfWindow!, "Unable to delete, the bank you are deleting is in use.", "Issue Deleting Bank", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // When DeleteAsync reports false the method stops before UpdateAsync and before
                // touching BanksList, so the list keeps the row.
                if (!DeleteAsync(_prBanksTable!, param, WpfWindow!, false))
                    return;

                await _prBanksTable!.UpdateAsync();
                CurrentItem.BanksList?.Remove(param);
                // Selection moves to the first remaining bank, or null when the list is now empty.
                SelectedPrBank = CurrentItem?.BanksList?.FirstOrDefault();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with deleting this bank.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue with deleting this bank. Please try again.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
            finally
            {
                HideBusy();
            }
        }

        [RelayCommand]
        private async Task DeleteBenefitAsync(PrBenefits param)
        {
            if (CurrentItem == null)
                return;
            ShowBusy("Verifying benefit is not in use");

            try
            {
                // In use means a GL transaction with SOE and SOEType both 'PR' for the benefit's
                // own EmpNbr whose ReferenceId equals the benefit type id; the id is numeric, so
                // it is not quoted.
                if (await WahooConnection.ExecuteScalerAsync<int>($"SELECT TOP(1) TransactionId FROM {nameof(GLTrans)} WHERE SOE='PR' AND SOEType='PR' AND EmpNbr='{EscapeSqlLiteral(param.EmpNbr)}' AND ReferenceId={param.BenefitTypesId}") > 0)
                {
                    WpfMessageBox.Show(WpfWindow!, "Unable to delete, the benefit you are deleting is in use.", "Issue Deleting Benefit", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!DeleteAsync(_prBenefitsTable!, param, WpfWindow!, false))
                    return;

                await _prBenefitsTable!.UpdateAsync();
                CurrentItem.BenefitsList?.Remove(param);
                // Selection falls back to the first remaining benefit, or null once none are left.
                SelectedPrBenefit = CurrentItem?.BenefitsList?.FirstOrDefault();

            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with deleting this benefit.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue with deleting this benefit. Please try again.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
            finally
            {
                HideBusy();
            }

        }

        [RelayCommand]
        private async Task DeleteDeductionAsync(PrDeds param)
        {
            if (CurrentItem == null)
                return;

            ShowBusy("Verifying deduction is not in use");

            try
            {
                // A deduction is in use when DedHist holds any row with its DedCode for the
                // current employee.
                if (await WahooConnection.ExecuteScalerAsync<int>($"SELECT TOP(1) DedHistId FROM {nameof(DedHist)} WHERE DedCode='{EscapeSqlLiteral(param.DedCode)}' AND EmpNbr='{EscapeSqlLiteral(CurrentItem.EmpNbr)}'") > 0)
                {
                    WpfMessageBox.Show(WpfWindow!, "Unable to delete, the deduction you are deleting is in use.", "Issue Deleting Deduction", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!DeleteAsync(_prDedsTable!, param, WpfWindow!, false))
                    return;

                await _prDedsTable!.UpdateAsync();
                CurrentItem.DedsList?.Remove(param);
                // Selection falls back to the first remaining deduction, or null once none are
                // left.
                SelectedPrDed = CurrentItem?.DedsList?.FirstOrDefault();

            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with deleting this deduction.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue with deleting this deduction. Please try again.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
            finally
            {
                HideBusy();
            }
        }


        [RelayCommand]
        private async Task SubmitManualBankAdjustment(PrBanks prBank)
        {
            // A bank code is required because every lookup below keys on it.
            if (string.IsNullOrEmpty(prBank.BankCode))
            {
                WpfMessageBox.Show(WpfWindow!, "Please select a bank type on this record.", "Missing Bank Code", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Totals are loaded only on first use; the list is set to empty before
            // LoadItemTotalsAsync runs.
            if (DedsAndBenefitsTotalsList == null)
            {
                DedsAndBenefitsTotalsList = [];
                await LoadItemTotalsAsync();
            }


            //Gl Balance

            var getBankDifferenceData = DedsAndBenefitsTotalsList.FirstOrDefault(fd => fd.EmpNbr.Equals(prBank.EmpNbr, StringComparison.OrdinalIgnoreCase) && fd.Code.Equals(prBank.BankCode, StringComparison.OrdinalIgnoreCase));


            // These checks return before ShowBusy, so no busy indicator is left showing.
            if (LookupData == null || LookupData.BankTypesList == null || string.IsNullOrEmpty(prBank.BankCode))
                return;

            // Bank and deduction accounts are loaded lazily, only when none are cached yet.
            if (BanksAndDedsAccts == null)
                await LoadBankAndDedAccounts();

            ShowBusy("Tying Off Bank...");
            try
            {
                var usePrBank = LookupData.BankTypesList.FirstOrDefault(fd => fd.BankCode.Equals(prBank.BankCode, StringComparison.OrdinalIgnoreCase));

                var prBankNetAmt = prBank.BankAmt ?? 0.00m;

                // Finds the account row for this employee and bank code, skipping rows with a null
                // EmpNbr or HashKeyType.
                var lookUpBankData = BanksAndDedsAccts?.FirstOrDefault(fd => fd.EmpNbr != null && fd.HashKeyType != null && fd.EmpNbr.Equals(prBank.EmpNbr, StringComparison.OrdinalIgnoreCase) && fd.HashKeyType.Equals(prBank.BankCode, StringComparison.OrdinalIgnoreCase));

                // Net minus the account amount minus the adjustment, each null taken as 0; e.g.
                // BankAmt 500, Amount 450, AdjustValue 20 gives 500 - 450 - 20 = 30.
                var finalBankAmt = prBankNetAmt - (lookUpBankData == null ? 0.00m : lookUpBankData.Amount) - (prBank.AdjustValue ?? 0.00m);

                var glTransList = new List<GLTrans>();

                // Without a bank type that has a bank account no entries are built; this return is
                // inside the try, so the finally still hides the busy indicator.
                if (usePrBank == null || usePrBank.BankAcct == null)
                    return;

                //Sum Of Transactions

                if (prBankNetAmt != 0)
                    glTransList.Add(CreateGlTransaction(prBankNetAmt, $"Amount for Bank# {prBank.BankCode}.", usePrBank.BankAcct));

                // The difference from the calculation above goes to the credit account, and only
                // when an account row with a credit account was found.
                if (lookUpBankData != null && !string.IsNullOrEmpty(lookUpBankData.CreditAcct))
                    glTransList.Add(CreateGlTransaction(finalBankAmt, $"Adjustment for Bank# {prBank.BankCode}.", lookUpBankData.CreditAcct));

                // A null AdjustValue also passes the != 0 test and yields an entry for 0.
                if (prBank.AdjustValue != 0 && lookUpBankData != null && !string.IsNullOrEmpty(lookUpBankData.CreditAcct))
                    glTransList.Add(CreateGlTransaction(prBank.AdjustValue ?? 0.00m, $"Adjustment For Benefit#{prBank.BankCode}.", lookUpBankData.CreditAcct));

                if (WpfWindow == null)
                    return;

                WpfMessageBox.Show(WpfWindow, $"This record has been made! Changes will take affect the next time this paycheck has changed.", "Bank Adjustment Saved", MessageBoxButton.OK, MessageBoxImage.Information);
                // After the message the page navigates back when a navigation service is present.
                WpfWindow.NavigationService?.GoBack();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with submitting this bank adjustment.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue with submtting this bank adjustment. Please try again.", "Bank Adjustment Submission Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
            finally
            {
                HideBusy();
            }
        }

        [RelayCommand]
        private async Task DeleteManualBankAdjustment(object param)
        {
            if (param == null)
                return;

            // The command parameter arrives as object and must convert to a PrBanks; a null result
            // ends the command quietly.
            var selectedBank = WpfGlobal.ConvertTo<PrBanks>(param);

            if (selectedBank == null)
                return;

            try
            {
                // Nothing is deleted unless the user answers Yes.
                var answer = WpfMessageBox.Show(WpfWindow!, "Are you sure you want to remove this manual adjustment?", "Confirm Deletion", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (answer != MessageBoxResult.Yes)
                    return;

                ShowBusy("Deleting Adjustment");

                // The bank row's delete runs before the GL lookup, so an exception in the GL step
                // is reported after this call has already run.
                await _prBanksTable!.DeleteAsync(selectedBank);

                // GL rows are matched on the enum names of PR for SOE and SOEType plus the bank
                // code as ReferenceId and the employee number, and each match is deleted one by
                // one.
                var lookUpGlData = await _glTransTable!.GetWhereAsync($"SOE = '{PayrollTransactionType.PR.ToString()}' AND SOEType = '{EmployeeAcctTransType.PR.ToString()}' AND ReferenceId = '{EscapeSqlLiteral(selectedBank.BankCode)}' AND EmpNbr = '{EscapeSqlLiteral(selectedBank.EmpNbr)}'");

                if (lookUpGlData != null && lookUpGlData.Count > 0)
                {
                    foreach (var item in lookUpGlData)
                        await _glTransTable!.DeleteAsync(item);
                }

                HideBusy(true);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue with deleting this manual bank entry.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue with deleting this manual bank entry. Please try again.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
            finally
            {
                HideBusy();
            }
        }
    }
}
