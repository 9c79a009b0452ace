/*
 * Loads a payables journal into the view model after checking the chosen journal number, the
 * user's permissions and, when duplicating, the source journal and effective date. Each failed
 * check shows an error box and returns false before anything is loaded. Once the base class load
 * succeeds, posting rows are grouped by control number into PayablesPostInvoice objects, which are
 * sorted into Invoices. Payments and prepayments tied to the loaded control numbers are then read,
 * the journal is marked loaded and a current item is picked. Any exception is logged, shown to the
 * user and returns false.
 */
#pragma warning disable CA2007

using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Converters;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace WelraBex.Modules.Payables
{
    public partial class PayablesPostViewModel : CogPostBaseViewModel
    {
        protected async Task<bool> CreateNewJournal(string soeToLoad, bool isDuplicate = false, bool isPending = false)
        {
            try
            {
                // An empty journal number or SOE returns false with no message to the user.
                if (string.IsNullOrEmpty(SelectedJournalNumber) || string.IsNullOrEmpty(soeToLoad)) { return false; }

                // "Next Journal" is the only non-numeric value accepted; any other entry must be
                // made up of digits alone.
                if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase))
                {
                    if (SelectedJournalNumber.Any((c) => !char.IsDigit(c)))
                    {
                        WpfMessageBox.Show(WpfWindow, "The journal number given is not valid. Enter a valid journal number and try again.",
                            "Journal Number Invalid", MessageBoxButton.OK, MessageBoxImage.Error);

                        return false;
                    }
                }

                //check journal numbers
                if (!AppSettings.SysAllowNonSequentialJournals)
                {
                    // Single quotes in the SOE are doubled so the value fits inside the quoted SQL
                    // literal.
                    int next = await WahooConnection.ExecuteScalerAsync<int>($"SELECT MAX(JrnlNbr) + 1 FROM {TransData.DatabaseCore} WHERE SOE='{soeToLoad.Replace("'", "''")}'");
                    int current = SelectedJournalNumber.SafeConvertStringToInt();
                    if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) && current != next)
                    {
                        // With a maximum of 41, next is 42: entering 43 is refused, and entering
                        // 40 passes only if 40 is already listed in JournalNumberTable. A lower
                        // number therefore opens an existing journal, while a new one must be
                        // exactly the next number.
                        if (current > next || (current < next && JournalNumberTable.Rows.All((al) => !string.Equals(al.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase))))
                        {
                            WpfMessageBox.Show(WpfWindow, "You have entered a new journal number that is not next sequentially. Enter a valid journal number and try again.",
                                "Journal Number Invalid", MessageBoxButton.OK, MessageBoxImage.Error);

                            return false;
                        }
                    }
                }

                // These checks apply only when duplicating an existing journal into the selected
                // number.
                if (isDuplicate)
                {
                    //check that user selected a journal to duplicate
                    if (string.IsNullOrEmpty(SelectedSourceJournal))
                    {
                        WpfMessageBox.Show(WpfWindow, "No journal number selected to duplicate. Enter a valid journal number and try again.",
                            "No Source Journal Number", MessageBoxButton.OK, MessageBoxImage.Error);

                        return false;
                    }

                    //check if the selected journal number already exists
                    if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase))
                    {
                        // Looks up the target number under SelectedSoe rather than soeToLoad. The
                        // digit check above means the journal number is inserted into the SQL as a
                        // bare number.
                        int? duplicateJournalNumber = await WahooConnection.ExecuteScalerAsync<int?>($"SELECT TOP 1 TransactionId FROM {TransData.DatabaseCore} WHERE SOE='{SelectedSoe?.Replace("'", "''")}' AND JrnlNbr={SelectedJournalNumber}");
                        if (duplicateJournalNumber != null)
                        {
                            WpfMessageBox.Show(WpfWindow, "The duplicate journal number already exists. Enter a valid journal number that is not in use and try again.",
                                "Duplicate Journal Number In Use", MessageBoxButton.OK, MessageBoxImage.Error);

                            return false;
                        }
                    }

                    if (EffDate.HasValue)
                    {
                        // Only runs when an effective date is set; with no date, the duplicate
                        // goes ahead without a date check.
                        switch (StaticCode.ValidateEffDate(EffDate.Value))
                        {
                            case StaticCode.DateCheckResult.BeforeFiscalYear:
                            case StaticCode.DateCheckResult.BeforeLastReconciliation:
                            case StaticCode.DateCheckResult.Error:
                                WpfMessageBox.Show(WpfWindow,"The given effective date is set before the current fiscal start date. New journals must be dated after the fiscal start date.",
                                    "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);

                                // Unlike the earlier failures, this path also clears the busy
                                // state before returning.
                                HideBusy();
                                return false;

                            default:
                            // A date in range sits with default and lets the duplicate go ahead
                            // (DateCheckResult has no Failed; its failure value, Error, is refused above).
                            case StaticCode.DateCheckResult.InRange:
                                break;
                        }
                    }
                }

                // Without edit rights, the user can only open a journal number that is already
                // listed in JournalNumberTable; "Next Journal" and unlisted numbers are refused.
                if (!UserCanEdit)
                {
                    if (string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) ||
                        JournalNumberTable.Rows.All((al) => !string.Equals(al.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase)))
                    {
                        WpfMessageBox.Show(WpfWindow, "You do not have permission to create a new journal. You may only view existing journals.",
                            "Missing Permissions", MessageBoxButton.OK, MessageBoxImage.Error);

                        return false;
                    }
                }

                // The base load fills PostingJournal, which the grouping below reads, so it must
                // succeed first.
                if (!await base.OnLoadJournalAsync(isDuplicate, isPending, soeToLoad)) { return false; }

                // Rows are grouped by control number divided by 100; for example, 12345 and 12301
                // both go into group 123. Rows with no control number share a single null-keyed
                // group.
                var groups = PostingJournal?.PostJournalTable.Rows.GroupBy(gb => gb.SOEControlNbr.HasValue ? (gb.SOEControlNbr.GetValueOrDefault() / 100) : (int?)null);
                if (groups != null)
                {
                    foreach (var group in groups)
                    {
                        PayablesPostInvoice single = new PayablesPostInvoice(PurchaseOrderTable)
                        {
                            BaseSoeControlNbr = group.Key,
                            SOE = soeToLoad
                        };

                        Post? starter = group.FirstOrDefault();
                        // The fund part is the control number modulo 100, taken from the first row
                        // only and applied to every distribution in the group; for example, 12345
                        // gives 45.
                        int? fundSoeNbr = starter?.SOEControlNbr.HasValue == true ? (starter.SOEControlNbr.GetValueOrDefault() % 100) : null;

                        foreach (Post item in group)
                        {
                            if (string.Equals(item.SOEType, "DST", StringComparison.OrdinalIgnoreCase))
                            {
                                PayablesPostDistribution dist = new PayablesPostDistribution(_glAcctData, ShowWorkOrders, WorkOrderLinesTable, InventoryTable)
                                {
                                    DistTrans = item,
                                    FundSoeControlNbrExt = fundSoeNbr
                                };

                                dist.LoadFromTransaction(JobTypesTable);
                                // Records the amount, quantity and inventory as they stood right
                                // after LoadFromTransaction.
                                dist.AmountAtLoad = dist.Amount;
                                dist.QuantityAtLoad = dist.Quantity;
                                dist.InventoryAtLoad = dist.SelectedInventory;

                                single.Distributions.Add(dist);
                            }
                            else if (string.Equals(item.SOEType, "INV", StringComparison.OrdinalIgnoreCase))
                            {
                                single.ApTransByFund.Add(item);
                            }
                            else
                            {
                                // A single row of any type other than DST or INV stops the whole
                                // load. The journal is unloaded and false is returned, even if
                                // earlier groups were already added to Invoices.
                                WpfMessageBox.Show(WpfWindow, "A transaction with an unknown SOE Type was found. Unable to load journal.", 
                                    "Journal Load Error", MessageBoxButton.OK, MessageBoxImage.Error);

                                await OnUnloadJournalAsync(false, true);
                                HideBusy(true);

                                return false;
                            }
                        }

                        // Runs after every row in the group has been placed, so the invoice is
                        // rebuilt from its complete set of distributions and fund transactions.
                        single.ReloadInvoice(VendorsTable);
                        Invoices.Add(single);
                    }

                    //resort
                    Invoices.Sort(s => s.BaseSoeControlNbr.GetValueOrDefault(), Comparer<int>.Default);
                }

                //get the distinct control list
                List<int?>? controlNumbers = PostingJournal?.PostJournalTable.Rows.Select((s) => s.SOEControlNbr).Where((w) => w.HasValue).Distinct().ToList();
                // A null result happens when PostingJournal is null.
                if (controlNumbers == null) { controlNumbers = new List<int?>(); }
                // Adding 0 keeps the IN clause from being empty, which would be invalid SQL. Rows
                // with a null control number are left out of the list.
                if (controlNumbers.Count == 0) { controlNumbers.Add(0); }

                // Matches on full control numbers rather than the divided group keys, and reads
                // only AP rows of type PAY.
                await PaymentTransactions.PrepareWahooQueryAndReadResults($"SELECT * FROM {TransData.DatabaseCore} WHERE SOE='AP' AND SOEType='PAY' AND SOEControlNbr IN ({string.Join(',', controlNumbers)})");
                await ApPrepayTable.PrepareWahooQueryAndReadResults($"SELECT * FROM APPrepay WHERE SOEControlNbr IN ({string.Join(',', controlNumbers)})");

                // The journal is marked loaded before a current item is chosen or OnAddAsync is
                // called.
                IsJournalLoaded = true;

                // When no invoices were built, OnAddAsync is called instead of leaving the current
                // item empty.
                if (Invoices.Any()) { CurrentItem = Invoices.FirstOrDefault(); }
                else { await OnAddAsync(); }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and also passed to the message box, and false is
                // returned the same way as for a failed check.
                _logger?.LogError(ex, "There was an issue loading the selected journal.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the selected journal. Please try again.",
                    "Journal Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                    MessageBoxOptions.None, default, ex);

                HideBusy(true);
                return false;
            }
        }
    }
}
