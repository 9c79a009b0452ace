/*
 * Saves the employee compensation package held in CurrentItem (bank, benefit and deduction rows)
 * after checking the employee number and every row. Each check shows a warning and returns false
 * at the first failure, before any write. Once all checks pass, the banks, benefits and deductions
 * tables are written in that order. The code then leaves adding mode and notes which row to
 * reselect on the current tab. It reloads the record, restores that selection and hands off to
 * CompleteSaveAsync. The busy indicator goes up at the start and is always taken down by the
 * finally block; an exception is logged, shown to the user and turns into a false result.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WahooORM;

namespace WelraBex.Modules.Payroll
{ 
    public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
    {
        #region Saving

        /// <summary>
        /// Returns true only after the writes, the reload and CompleteSaveAsync have all finished;
        /// any failed check or exception returns false. stayOnRecord is only passed on to
        /// CompleteSaveAsync.
        /// </summary>
        public async Task<bool> QuickSavePackageAsync(PrFile param, bool showSuccessMessage = false, bool stayOnRecord = false)
        {
            try
            {
                ShowBusy("Saving changes to Employee.");
                // A null param takes this branch too, because param?.EmpNbr is then null.
                if (string.IsNullOrEmpty(param?.EmpNbr))
                {
                    WpfMessageBox.Show(WpfWindow, "The Employee number was not entered." + Environment.NewLine +
                                             "Please make sure that the Employee number is entered.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }
                else if (!Validators.IsValidCode(param.EmpNbr))
                {
                    WpfMessageBox.Show(WpfWindow, "The Employee number contains an invalid character." + Environment.NewLine +
                                             "Please make sure that the Employee number does not contain either an apostrophe (\') or a double quote (\").", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                    HideBusy();
                    return false;
                }
                
                // A null list is skipped, so an item without banks passes this check. The status
                // test comes first, so a row missing both status and code gets the status message.
                var banks = CurrentItem?.BanksList;
                if (banks != null)
                {
                    foreach (var bank in banks)
                    {
                        if (string.IsNullOrEmpty(bank.Status))
                        {
                            WpfMessageBox.Show(WpfWindow, $"Bank {bank.BankCode} is missing a status. Please ensure all banks have statuses assigned and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }
                        if (string.IsNullOrEmpty(bank.BankCode))
                        {
                            WpfMessageBox.Show(WpfWindow, $"One or more banks assigned to this employee are missing a bank code. Please ensure all banks have bank codes assigned and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }
                    }
                }

                // A benefit's type is held as a nullable id, so a missing type is tested with
                // HasValue rather than a string check.
                var benefits = CurrentItem?.BenefitsList;
                if (benefits != null)
                {
                    foreach (var benefit in benefits)
                    {
                        if (string.IsNullOrEmpty(benefit.Status))
                        {
                            WpfMessageBox.Show(WpfWindow, $"Benefit {benefit.BenefitInfo?.BenefitTypesName} is missing a status. Please ensure all benefits have statuses assigned and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }
                        if (!benefit.BenefitTypesId.HasValue)
                        {
                            WpfMessageBox.Show(WpfWindow, $"One or more benefits assigned to this employee are missing a benefit type. Please ensure all benefits have benefit types assigned and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }                        
                    }
                }

                var deds = CurrentItem?.DedsList;
                if (deds != null)
                {
                    foreach (var ded in deds)
                    {
                        if (string.IsNullOrEmpty(ded.Status))
                        {
                            WpfMessageBox.Show(WpfWindow, $"Deduction {ded.DedCode} is missing a status. Please ensure all deductions have statuses assigned and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }
                        
                        // Rows whose status is "I" (any case) still need a status, but they skip
                        // the code and direct deposit checks below. Such rows can therefore have
                        // an empty DedCode.
                        if (!string.Equals(ded.Status, "I", StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(ded.DedCode))
                            {
                                WpfMessageBox.Show(WpfWindow, $"One or more deductions assigned to this employee are missing a deduction code. Please ensure all deductions have deduction codes assigned and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                                HideBusy();
                                return false;
                            }
                            
                            // The direct deposit check runs only when SParam2 holds a value.
                            if (!string.IsNullOrEmpty(ded.SParam2))
                            {
                                // If DeductionInfo is null, CalcType is null and matches none of
                                // the three excluded types, so the check still applies.
                                if ((ded.DeductionInfo?.CalcType != DedCalcTypes.dedCalcTypeFed) && (ded.DeductionInfo?.CalcType != DedCalcTypes.dedCalcTypeState) && (ded.DeductionInfo?.CalcType != DedCalcTypes.dedCalcTypeMani))
                                {
                                    // SParam2 must be exactly 10 characters and start with C or S
                                    // in either case. For example, "c123456789" passes and
                                    // "X123456789" fails. Indexing [0] is safe here because the
                                    // value is known to be non-empty. Only the length and the
                                    // first character are tested, not the other nine.
                                    if ((ded.SParam2.Length != 10) || !"CS".Contains(char.ToUpper(ded.SParam2[0])))
                                    {
                                        WpfMessageBox.Show(WpfWindow, $"Deduction {ded.DedCode} has an invalid Bank routing number for direct deposit. {Environment.NewLine}" +
                                                                 $"The Bank routing number for direct deposit must start with {Environment.NewLine}" +
                                                                 $"a C (for checking) or an S (for savings) account {Environment.NewLine}" +
                                                                 $"followed by a nine digit routing number.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        HideBusy();
                                        return false;
                                    }
                                    // An account number (SParam1) is required once a routing value
                                    // passed the format check.
                                    if (string.IsNullOrEmpty(ded.SParam1))
                                    {
                                        WpfMessageBox.Show(WpfWindow, $"Deduction {ded.DedCode} is missing a Bank account number for direct deposit. {Environment.NewLine}" +
                                                                 $"Please make sure there is a Bank account number for direct deposit {Environment.NewLine}" +
                                                                $"entered for deductions with a direct deposit routing number.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        HideBusy();
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }                

                // The three duplicate checks run after the per-row checks, so a row with a missing
                // value fails first with that message. Codes are grouped with default string
                // equality, so "ab" and "AB" count as different codes.
                var banknumberGrouped = CurrentItem?.BanksList?.GroupBy(gb => gb.BankCode);
                if (banknumberGrouped != null)
                {
                    foreach (var bkgrp in banknumberGrouped)
                    {
                        if (bkgrp.Count() > 1)
                        {
                            WpfMessageBox.Show(WpfWindow, $"Duplicate bank code '{bkgrp.Key}' found for this employee. Please correct and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }
                    }
                }                

                // Null ids cannot reach this point because benefits without a type were rejected
                // above. Equal ids are therefore real duplicates, and the message names the first
                // row's benefit type.
                var benefitGrouped = CurrentItem?.BenefitsList?.GroupBy(gb => gb.BenefitTypesId);
                if (benefitGrouped != null)
                {
                    foreach (var bnft in benefitGrouped)
                    {
                        if (bnft.Count() > 1)
                        {
                            WpfMessageBox.Show(WpfWindow, $"Duplicate benefit '{bnft.FirstOrDefault()?.BenefitInfo?.BenefitTypesName}' found for this employee. Please correct and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }
                    }
                }                

                // Inactive ("I") deductions may reach this point with a null or empty code. Two
                // such rows with the same missing code fall into one group and are reported as
                // duplicates.
                var dednumberGrouped = CurrentItem?.DedsList?.GroupBy(gb => gb.DedCode);
                if (dednumberGrouped != null)
                {
                    foreach (var dedgrp in dednumberGrouped)
                    {
                        if (dedgrp.Count() > 1)
                        {
                            WpfMessageBox.Show(WpfWindow, $"Duplicate deduction code '{dedgrp.Key}' found for this employee. Please correct and try again.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Warning);
                            HideBusy();
                            return false;
                        }
                    }
                }

                // The grid update starts only after validation, so the early returns above have no
                // grid state to undo.
                DataGridBeginUpdate();
                                
                // The table writes are awaited one after another. If one throws, the later ones
                // are not attempted and control goes to the catch block.
                await _prBanksTable.UpdateAsync();                
                await _prBenefitsTable.UpdateAsync();
                await _prDedsTable.UpdateAsync();

                // The confirmation is awaited, so adding mode is still set while it is on screen.
                if (showSuccessMessage)
                {
                    await GaltezaBaseViewModel.ShowSaveConfirmationAsync(WpfWindow, "The changes made to this Employee have been saved successfully.", "Changes saved successfully", MenuId.EmpCompPackage);
                }
                
                // This must happen after the saves and the optional confirmation, so the record
                // leaves adding mode only once the write has succeeded.
                // The adding state is read below to find the new row, so it is kept before it
                // is cleared.
                var wasAdding = IsAdding;
                IsAdding = false;
                
                IsBanksEnabled = true;
                IsBenefitsEnabled = true;
                IsDeductionsEnabled = true;

                _holdPreviousRecord = null;

                // SelectedTab 0, 1 and 2 map to deductions, banks and benefits. After an add, the
                // id of the last row flagged as new in that tab's list is kept. Otherwise the
                // currently selected row's id is kept. Any other tab value leaves the held id
                // unchanged.
                _holdPreviousSelectedId = SelectedTab switch
                {
                    0 => wasAdding ? CurrentItem?.DedsList?.LastOrDefault(fd => fd.IsNewRecord())?.PrDedsId : SelectedPrDed?.PrDedsId, // 0 = Deds
                    1 => wasAdding ? CurrentItem?.BanksList?.LastOrDefault(fd => fd.IsNewRecord())?.PrBanksId : SelectedPrBank?.PrBanksId, // 1 = Banks
                    2 => wasAdding ? CurrentItem?.BenefitsList?.LastOrDefault(fd => fd.IsNewRecord())?.PRBenefitsId : SelectedPrBenefit?.PRBenefitsId,  // 2 = Benefits
                    _ => _holdPreviousSelectedId
                };
                
                // The reload runs after the id is captured, because it replaces CurrentItem's
                // lists and the old selection objects would no longer match.
                await OnReloadRecordAsync(param);

                // Each case first looks for the row with the held id and otherwise falls back to
                // the list's first row. If a filter is on and still nothing is selected, it takes
                // the first row whose status is "A".
                switch (SelectedTab)
                { 
                    case 0: // 0 = deds
                        SelectedPrDed = CurrentItem?.DedsList?.FirstOrDefault(fd => fd.PrDedsId == _holdPreviousSelectedId) ?? CurrentItem?.DedsList?.FirstOrDefault();
                        if (IsFiltered && (SelectedPrDed == null))
                        {
                            SelectedPrDed = CurrentItem?.DedsList?.FirstOrDefault(fd => string.Equals(fd.Status, "A", StringComparison.OrdinalIgnoreCase));
                        }
                        break;

                    case 1: // 1 = banks
                        SelectedPrBank = CurrentItem?.BanksList?.FirstOrDefault(fd => fd.PrBanksId == _holdPreviousSelectedId) ?? CurrentItem?.BanksList?.FirstOrDefault();
                        if (IsFiltered && (SelectedPrBank == null))
                        {
                            SelectedPrBank = CurrentItem?.BanksList?.FirstOrDefault(fd => string.Equals(fd.Status, "A", StringComparison.OrdinalIgnoreCase));
                        }
                        break;

                    case 2: // 2 = benefits
                        SelectedPrBenefit = CurrentItem?.BenefitsList?.FirstOrDefault(fd => fd.PRBenefitsId == _holdPreviousSelectedId) ?? CurrentItem?.BenefitsList?.FirstOrDefault();
                        if (IsFiltered && (SelectedPrBenefit == null))
                        {
                            SelectedPrBenefit = CurrentItem?.BenefitsList?.FirstOrDefault(fd => string.Equals(fd.Status, "A", StringComparison.OrdinalIgnoreCase));
                        }
                        break;
                }

                // The held id is cleared so a later save does not inherit this selection.
                _holdPreviousSelectedId = null;

                DataGridEndUpdate();

                DataGridEndUpdate();


                // This step runs only after the reload and the restored selection, and receives
                // the same save options.
                await CompleteSaveAsync(param, showSuccessMessage, stayOnRecord);

                return true;
                
            }
            catch (Exception ex)
            {
                // This ends the grid update if the exception came after DataGridBeginUpdate. The
                // error message box is passed the exception itself as well as the text.
                DataGridEndUpdate();
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with saving the changes made to the Employee.");
                WpfMessageBox.Show(WpfWindow, "There was an issue with saving the changes made to the Employee. Please try again.", "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                return false;
            }
            finally
            {
                HideBusy(true);
            }
        }

        #endregion
    }
}
