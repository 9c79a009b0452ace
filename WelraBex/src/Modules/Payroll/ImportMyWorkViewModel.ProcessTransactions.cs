/*
 * Imports the selected employees' time-card items into general-ledger journals for one effective
 * date. It checks its preconditions and offers existing PR and INV journals to merge into through
 * a JournalImportWindow bound to this view model, then locks the journals it will write. Each
 * valid item becomes one PR line with a computed rate and amount, and equipment notes and
 * work-order line notes are updated along the way. Per-fund credit lines are added next, and the
 * PR and EQU journals must each net to zero before everything is saved in one database
 * transaction. Bank history is written after the commit, and each return after the journal dialog
 * first calls UnlockAllJournals.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using WahooORM;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using Syncfusion.Windows.Shared;
using Galteza.Data.Extensions;
using Galteza.Data.SqlViews;
using SharedCode;

namespace WelraBex.Modules.Payroll;
#nullable enable
public partial class ImportMyWorkViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// effDate becomes the EffDate of every PR line and credit line built here, and it is written
    /// into the SQL filters in the sortable "s" format. Equipment notes use each item's own EffDate
    /// instead.
    /// </summary>
    private async Task ProcessTransactions(DateTime effDate)
    {
        // Nothing is locked or loaded before these two checks, so they can return without any
        // cleanup.
        if (!SelectedTransactions.Any())
        {
            WpfMessageBox.Show(WpfWindow, "You need to select at least one employee", "No employee Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Credit lines are created only from these links, so without any link no credit would
        // offset the PR lines and the balancing check would fail.
        if (_accruedPayrollLinks.Rows.Count == 0)
        {
            WpfMessageBox.Show(WpfWindow,
                "There are no funds with the accrued payroll account setup." + Environment.NewLine + "Please setup at least one fund with an accrued payroll account.",
                "Missing accrued payroll account",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        // Locks left from an earlier run are dropped from the list; every lock taken below is
        // added to it, and only after it succeeds.
        _lockedJournalList.Clear();
        ShowBusy("Importing Timecards");
        // The scalar result is later passed to ProcessEquipment through "as string", so a missing
        // or non-string result arrives there as null.
        var compTimePrType = await WahooConnection.ExecuteScalerAsync("select Acct3 from glaccts where AcctContent='STL' and acct1='201'");

        // The first account row whose AcctContent equals "FEM", ignoring case, or null when there
        // is no match or _glAcctsData is null.
        var vendor = _glAcctsData?.AccountTable.Rows.FirstOrDefault(fd => string.Equals(fd.AcctContent, "FEM", StringComparison.OrdinalIgnoreCase));
        // These three are working journals loaded with -1 rather than a real journal number; new
        // lines go into them and are merged into existing journals later if the user picked any.
        GlTransJournal prJournal = new GlTransJournal("PR", WahooConnection, StaticData.GaltezaUserId)
        {
            Payrollid = SelectedPri?.PayrollID
        };
        GlTransJournal equJournal = new GlTransJournal("EQU", WahooConnection, StaticData.GaltezaUserId);
        GlTransJournal invJournal = new GlTransJournal("INV", WahooConnection, StaticData.GaltezaUserId);
        await prJournal.LoadAsync(-1, "PR");
        await equJournal.LoadAsync(-1, "EQU");
        await invJournal.LoadAsync(-1, "INV");
        // The try/finally blocks dispose both query tables on every path out, including the early
        // returns.
        var table = new WahooTable<JrnlDscr>();
        try
        {
            WahooTableConfiguration(table);
            // Reads the description of each journal that has PR or INV lines of SOEType PR or CHG
            // on effDate; these are the candidates the user may merge into.
            await table.PrepareWahooQueryAndReadResults($"""
                                                         select distinct jrdsc.JrnlNbr, jrdsc.JrnlDescription, jrdsc.SOE from JrnlDscr jrdsc left outer join Gltrans prjrnl on jrdsc.JrnlNbr=prjrnl.JrnlNbr and prjrnl.SOE = jrdsc.SOE  where prjrnl.effdate ='{effDate:s}' and (prjrnl.SOE='PR' or prjrnl.SOE='INV') and (prjrnl.SOEType='PR' or prjrnl.SOEType='CHG');
                                                         """);

            // invDescriptions is a deferred query and is only evaluated when BuildMergeJournalList
            // enumerates it. The removal loop below touches PR rows only, so it does not affect
            // this query.
            var invDescriptions = table.Rows.Where(row => row.SOE == "INV");
            var tableOfExistingTransactions = new WahooTable<GLTransPaidPRs>();
            try
            {
                WahooTableConfiguration(tableOfExistingTransactions);
                // Journal numbers that already appear in GLTransPaidPRs on effDate are not offered
                // for merging. For example, if journals 12 and 15 both have PR lines that day and
                // 15 is in GLTransPaidPRs, only 12 remains.
                await tableOfExistingTransactions.PrepareWahooQueryAndReadResults($"select Distinct JrnlNbr from GLTransPaidPRs where EffDate='{effDate:s}'");
                foreach (var prJrnl in table.Rows)
                {
                    if (prJrnl.SOE == "PR" && tableOfExistingTransactions.Rows.Any(fd => fd.JrnlNbr == prJrnl.JrnlNbr))
                        table.Rows.Remove(prJrnl);
                }

                IEnumerable<JrnlDscr> prDescriptions = table.Rows.Where(wh => wh.SOE == "PR");
                // After the dialog closes, SelectedPrJournal and SelectedInvJournal decide which
                // journals are merged into; a null selection or a number of 0 means a new journal.
                BuildMergeJournalList(prDescriptions, JournalTypes.PR);
                BuildMergeJournalList(invDescriptions, JournalTypes.INV);
                HideBusy();

                // If the container does not supply the window, the dialog is skipped and the
                // import continues with the current selections. Cancelling the dialog returns
                // before any lock is taken, and busy has already been hidden.
                if (App.GetIoC().GetService(typeof(JournalImportWindow)) is JournalImportWindow journalImportWindow)
                {
                    journalImportWindow.DataContext = this;
                    journalImportWindow.ShowMainWindowButton = Visibility.Collapsed;
                    journalImportWindow.Owner = WpfWindow;
                    journalImportWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    journalImportWindow.SaveWindowPosition = false;
                    journalImportWindow.ShowMinimizeButton = false;
                    if (journalImportWindow.ShowDialog() != true) return;
                }

                ShowBusy("Importing Timecards");

                // The inner checks exclude both 0 and null, so a lock is taken only for a real
                // chosen journal number.
                if (SelectedPrJournal?.JrnlNbr != 0 || SelectedInvJournal?.JrnlNbr != 0)
                {
                    if (SelectedPrJournal?.JrnlNbr != 0 && SelectedPrJournal?.JrnlNbr != null)
                    {
                        // A chosen PR journal is locked as both PR and EQU under the same number,
                        // because the EQU journal is later saved under the PR journal's number.
                        JournalLock lockPr = new(WahooConnection, WpfWindow, MenuId.PROfficeInput);
                        if (!(await lockPr.LockAsync("PR", SelectedPrJournal.JrnlNbr)).Item1)
                        {
                            HideBusy();
                            WpfMessageBox.Show(WpfWindow, $"PR Journal {SelectedPrJournal.JrnlNbr} is currently in use.{Environment.NewLine}Unable to load journal, canceling import.", "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
                            await UnlockAllJournals();
                            return;
                        }

                        _lockedJournalList.Add(lockPr);

                        JournalLock lockEqu = new(WahooConnection, WpfWindow, MenuId.PROfficeInput);
                        if (!(await lockEqu.LockAsync("EQU", SelectedPrJournal.JrnlNbr)).Item1)
                        {
                            HideBusy();
                            WpfMessageBox.Show(WpfWindow, $"Journal {SelectedPrJournal.JrnlNbr} is currently in use.{Environment.NewLine}Unable to load journal, canceling import.", "Journal in Us", MessageBoxButton.OK, MessageBoxImage.Error);
                            await UnlockAllJournals();
                            return;
                        }

                        _lockedJournalList.Add(lockEqu);
                    }

                    // The INV journal has its own number, so it gets its own lock independent of
                    // the PR selection.
                    if (SelectedInvJournal?.JrnlNbr != 0 && SelectedInvJournal?.JrnlNbr != null)
                    {
                        var invlock = new JournalLock(WahooConnection, WpfWindow, MenuId.PROfficeInput);
                        if (!(await invlock.LockAsync("INV", SelectedInvJournal.JrnlNbr)).Item1)
                        {
                            HideBusy();
                            WpfMessageBox.Show(WpfWindow, $"Journal {SelectedInvJournal.JrnlNbr} is currently in use.{Environment.NewLine}Unable to load journal, canceling import.", "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
                            await UnlockAllJournals();
                            return;
                        }

                        _lockedJournalList.Add(invlock);
                    }
                }

                // Either reuses the chosen journal number or draws a new one. For example, a
                // selection of 42 gives 42, while 0 or no selection gives the next number from
                // GetNextJrnlNbrUpdateLocked.
                prJournal._jrnlnbr = SelectedPrJournal?.JrnlNbr == 0 || SelectedPrJournal?.JrnlNbr == null
                                         ? await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(WahooConnection, "PR")
                                         : SelectedPrJournal.JrnlNbr;
                // When the user explicitly chose a new journal (number 0), the number just drawn
                // is locked as PR and EQU, matching the locks taken for an existing journal above.
                if (SelectedPrJournal?.JrnlNbr == 0)
                {
                    JournalLock lockPr = new(WahooConnection, WpfWindow, MenuId.PROfficeInput);
                    if (!(await lockPr.LockAsync("PR", prJournal._jrnlnbr)).Item1)
                    {
                        HideBusy();
                        WpfMessageBox.Show(WpfWindow, $"PR Journal {prJournal._jrnlnbr} is currently in use{Environment.NewLine}Unable to load journal, canceling import", "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
                        await UnlockAllJournals();
                        return;
                    }

                    _lockedJournalList.Add(lockPr);

                    JournalLock lockEqu = new(WahooConnection, WpfWindow, MenuId.PROfficeInput);
                    if (!(await lockEqu.LockAsync("EQU", prJournal._jrnlnbr)).Item1)
                    {
                        HideBusy();
                        WpfMessageBox.Show(WpfWindow, $"Journal {prJournal._jrnlnbr} is currently in use{Environment.NewLine}Unable to load journal, Canceling import", "Journal in Us", MessageBoxButton.OK, MessageBoxImage.Error);
                        await UnlockAllJournals();
                        return;
                    }

                    _lockedJournalList.Add(lockEqu);
                }

                // Holds one notes table per (equipment id, day) for the whole run. Every table in
                // it is saved inside the database transaction, so a later item on the same day
                // adds to the same row.
                var equNotesTables = new Dictionary<(int?, DateTime), WahooTable<EquNotes>>();
                foreach (var list in SelectedTransactions.Cast<EmployeeTimeCardList>())
                {
                    if (list?.TimeCardItems == null)
                        continue;

                    // When partial import is off, any item that is unapproved or rejected excludes
                    // the employee's whole list. SkipImporting also keeps that list out of the
                    // "imported" marking done after the save.
                    if (!Galteza.Data.AppSettings.SysMyWorkAllowPartialImport)
                    {
                        var tcItemsToImport = list.TimeCardItems;
                        if (tcItemsToImport.Any(tci => !tci.ApprovedDate.HasValue || tci.Rejected))
                        {
                            list.SkipImporting = true;
                            continue;
                        }
                    }

                    foreach (TimeCardItem tci in list.TimeCardItems)
                    {
                        // Items with HasErrors or NeedExtraRateAmt set after validation get no
                        // line; the marking loop after the save applies the same test, so those
                        // items are not stamped as imported.
                        await ValidateTimecardItem(tci);
                        if (tci.HasErrors || tci.NeedExtraRateAmt)
                            continue;

                        // An empty GLAccts stands in when no account is shown, so later reads of
                        // Acct1 and Acct6 do not need null checks.
                        GLAccts selectedAccount = new();
                        if (tci.DisplayAccount != null)
                            selectedAccount = tci.DisplayAccount;

                        // The line is created in the working PR journal; the "no valid
                        // transactions" check later counts these rows.
                        var glTrans = prJournal.NewTransaction();
                        CogMsdbHelpers.SetAccount(glTrans, selectedAccount);
                        glTrans.JrnlNbr = prJournal._jrnlnbr;
                        // Comp-time items get Flag2 = 1 only while _compTimePrType is set.
                        var isCompTime = tci.CompTime && _compTimePrType != null;
                        glTrans.EffDate = effDate;
                        glTrans.TimecardTransId = tci.TimeCardItemId;
                        glTrans.Qty = tci.Hours;
                        if (tci.Notes != null)
                            glTrans.Memo = tci.Notes;
                        glTrans.EmpNbr = list.EmpNbr;
                        glTrans.Description = tci.Employee?.FullName;
                        // Description is cut to 46 characters and PostBy to 24; SafeSubstring is
                        // used for both, and a null name leaves Description null.
                        glTrans.Description = glTrans.Description.SafeSubstring(0, 46);
                        // Flag3 is 1 for a seasonal employee and 0 otherwise, including when there
                        // is no employee.
                        glTrans.Flag3 = tci.Employee?.SeasonalFlag is true ? 1 : 0;
                        glTrans.PostDate = DateTime.Now;
                        glTrans.PostBy = $"Import {StaticData.GaltezaUserName}".SafeSubstring(0, 24);
                        glTrans.Flag4 = SelectedPri?.PayrollID;
                        glTrans.SOEType = "PR";
                        // Each line draws its own SOE control number as it is built.
                        glTrans.SOEControlNbr = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "PR");
                        // The first switch resolves equipment and work-order records; the second
                        // switch below sets the accounts.
                        switch (tci.EntryType)
                        {
                            case EntryOptions.DirectEquipment:
                            case EntryOptions.DirectVehicle:
                                // For vehicles, if the record's code differs from Acct6 as set by
                                // SetAccount, the record is looked up again in EquipmentTable by
                                // the selected account's Acct6, and RefData1 takes its id, or null
                                // when nothing matches.
                                if (tci.EntryType == EntryOptions.DirectVehicle)
                                {
                                    if (!string.Equals(glTrans.Acct6, tci.DirectEquipmentRecord?.Code, StringComparison.OrdinalIgnoreCase))
                                    {
                                        tci.DirectEquipmentRecord = EquipmentTable?.Rows.FirstOrDefault(x => x?.Code == selectedAccount.Acct6);
                                    }
                                    tci.RefData1 = tci.DirectEquipmentRecord?.EquipmenId;
                                }

                                glTrans.EquNbr = tci.DirectEquipmentRecord?.Code;
                                // Equipment notes are touched only for a note that is not blank
                                // after trimming.
                                if (!string.IsNullOrEmpty(tci.Notes?.Trim()))
                                {
                                    try
                                    {
                                        // A fresh table is queried every time, but TryAdd keeps
                                        // the first table stored for a key. On a repeat key the
                                        // fresh result is dropped and the stored table is used, so
                                        // unsaved text from earlier items is kept.
                                        EquNotesTable = new WahooTable<EquNotes>();
                                        WahooTableConfiguration(EquNotesTable);
                                        EquNotesTable.Rows.SuppressChangeNotifications = true;
                                        // Notes are looked up by equipment id and the item's day.
                                        // One table is kept for each equipment and day, so a later
                                        // item on the same day adds to the note the earlier one
                                        // read or made, and every table is saved.
                                        await EquNotesTable.PrepareWahooQueryAndReadResults(
                                                                $"select * from {nameof(EquNotes)} where equid = {tci.DirectEquipmentRecord?.EquipmenId} and Date='{tci.EffDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'");
                                        EquNotesTable.Rows.SuppressChangeNotifications = false;
                                        // The key holds a nullable equipment id, so items without
                                        // an equipment record on the same day share one table.
                                        if (!equNotesTables.TryAdd((tci.DirectEquipmentRecord?.EquipmenId, tci.EffDate.Date), EquNotesTable))
                                            EquNotesTable = equNotesTables[(tci.DirectEquipmentRecord?.EquipmenId, tci.EffDate.Date)];
                                        var newNote = $"{list.EmpNbr}  {tci.Notes}";// adds the time sheet note with the employee number.
                                       
                                        // Only the first existing row is extended, and the new
                                        // text is placed in front of the old comments.
                                        if (EquNotesTable.Rows.Any())
                                        {
                                            var firstNote = EquNotesTable.Rows.FirstOrDefault();
                                            if (firstNote != null)
                                            {
                                                // If Comments is null the total is null, the
                                                // comparison is false and no limit applies. Example:
                                                // 1990 existing characters plus a 15-character note
                                                // is 2005, which is over 2000, so the whole import
                                                // stops before any journal is saved.
                                                int? totalNoteLength = firstNote.Comments?.Length + newNote.Length;
                                                const int maxNoteLength = 2000;
                                                if (totalNoteLength > maxNoteLength)
                                                {
                                                    HideBusy();
                                                    WpfMessageBox.Show(WpfWindow,
                                                                       $"The length of the notes for direct equipment {tci.DirectEquipmentRecord?.Code} will exceed the maximum of {maxNoteLength} characters.",
                                                                       "Unable To Add a New Item",
                                                                       MessageBoxButton.OK,
                                                                       MessageBoxImage.Error);

                                                    await UnlockAllJournals();
                                                    return;
                                                }

                                                firstNote.Comments = newNote + "  " + (firstNote.Comments ?? string.Empty);// adds the time sheet note with the employee number.
                                            }
                                        }
                                        else
                                        {
                                            // A new notes row is created only when the item has an
                                            // equipment record to give it an EquId.
                                            if (tci.DirectEquipmentRecord != null)
                                            {
                                                var note = EquNotesTable.NewRow(true);
                                                note.EquId = tci.DirectEquipmentRecord.EquipmenId;
                                                note.Comments = newNote;// adds the time sheet note with the employee number.
                                                note.Date = tci.EffDate.Date;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        HideBusy();
                                        _logger?.LogError(e,
                                                          $"An error occurred while trying to update the notes on direct equipment {tci.DirectEquipmentRecord?.Code}.");
                                        WpfMessageBox.Show(WpfWindow,
                                                           $"An error occurred while trying to update the notes on direct equipment {tci.DirectEquipmentRecord?.Code}.",
                                                           "Unable To Add a New Item",
                                                           MessageBoxButton.OK,
                                                           MessageBoxImage.Error,
                                                           exception: e);
                                        await UnlockAllJournals();
                                        return;
                                    }
                                }

                                break;
                            // Picks the first work order whose JobTypeCode matches the item's work
                            // order; EquNbr and Acct6 are null when none matches.
                            case EntryOptions.WorkOrderLine:
                                tci.SelectedWorkOrder = WorkOrderTable.Rows.FirstOrDefault(x => x!.JobTypeCode == tci.WorkOrder?.JobTypeCode);
                                glTrans.Acct6 = tci.SelectedWorkOrder?.EquNbr;
                                glTrans.EquNbr = tci.SelectedWorkOrder?.EquNbr;
                                break;
                        }

                        if (tci.EntryType == EntryOptions.WorkOrderLine)
                        {
                            // The line is matched by the project phase's JobTypeId, and WOLineNbr
                            // falls back to RefData2 when no line matches.
                            tci.WorkOrderLine = tci.SelectedWorkOrder?.LinesList?.FirstOrDefault(x => x?.JobTypeId == tci.ProjectPhase?.JobTypeId);
                            glTrans.WOLineNbr = tci.WorkOrderLine?.WOLineNbr ?? tci.RefData2;
                            glTrans.WONbr = tci.SelectedWorkOrder?.WONbr;
                            // Acct6 is set from the work order only when there is a positive
                            // work-order number.
                            if (glTrans.WONbr > 0)
                            {
                                glTrans.Acct6 = tci.SelectedWorkOrder?.EquNbr;
                            }

                            if (!string.IsNullOrEmpty(tci.Notes?.Trim()))
                            {
                                try
                                {
                                    // The note is prefixed with the item's day and the employee
                                    // number, and it is put in front of the line's existing notes.
                                    string newNote = $"{tci.EffDate.Date:MM/dd/yyyy}  {list.EmpNbr}  {tci.Notes}";
                                    if (tci.WorkOrderLine != null)
                                    {
                                        tci.WorkOrderLine.Notes = newNote + "  " + (tci.WorkOrderLine?.Notes ?? string.Empty);
                                        // The 8000-character limit is checked after the note has
                                        // been prepended; going over it ends the import before
                                        // anything is saved.
                                        if (tci.WorkOrderLine?.Notes?.Length > 8000)
                                        {
                                            HideBusy();
                                            WpfMessageBox.Show(WpfWindow,
                                                               $"The length of the Notes for work order Line {tci.WorkOrderLine?.WOLineNbr} in work order {tci.SelectedWorkOrder?.WONbr} will exceed the maximum of 8000 characters.",
                                                               "Unable To Add a New Item",
                                                               MessageBoxButton.OK,
                                                               MessageBoxImage.Error);

                                            await UnlockAllJournals();
                                            return;
                                        }
                                    }

                                    // The combined note is copied to the WorkLinesTable row with
                                    // the same PropertyJobId, because that table is saved inside
                                    // the transaction.
                                    var woLine = WorkLinesTable.Rows.FirstOrDefault(x => x!.PropertyJobId == tci.WorkOrderLine?.PropertyJobId);
                                    if (woLine != null)
                                    {
                                        woLine.Notes = tci.WorkOrderLine?.Notes;
                                    }
                                }
                                catch (Exception e)
                                {
                                    HideBusy();
                                    _logger?.LogError(e,
                                                      $"An error occurred while trying to update the Notes for work order line {tci.WorkOrderLine?.WOLineNbr} in work order {tci.SelectedWorkOrder?.WONbr}.");
                                    WpfMessageBox.Show(WpfWindow,
                                                       $"An error occurred while trying to update the Notes for work order line {tci.WorkOrderLine?.WOLineNbr} in work order {tci.SelectedWorkOrder?.WONbr}.",
                                                       "Unable To Add a New Item",
                                                       MessageBoxButton.OK,
                                                       MessageBoxImage.Error,
                                                       exception: e);
                                    await UnlockAllJournals();
                                    return;
                                }
                            }
                        }

                        switch (tci.EntryType)
                        {
                            // A personal entry whose code has no payroll type stops the whole
                            // import rather than skipping the item.
                            case EntryOptions.PersonalType when tci.PayrollType == null:
                                HideBusy();
                                WpfMessageBox.Show(WpfWindow, "Personal Type Code not in Payroll Types table.", "No Personal Type Code", MessageBoxButton.OK, MessageBoxImage.Error);
                                await UnlockAllJournals();
                                return;
                            case EntryOptions.PersonalType:
                                {
                                    // Payroll-type accounts replace those from SetAccount only
                                    // when the type has an Acct1.
                                    if (tci.PayrollType.Acct1 != null)
                                    {
                                        glTrans.Acct1 = tci.PayrollType.Acct1;
                                        glTrans.Acct2 = tci.PayrollType.Acct2;
                                        glTrans.Acct3 = tci.PayrollType.Acct3;
                                        glTrans.Acct4 = tci.PayrollType.Acct4;
                                        glTrans.Acct5 = tci.PayrollType.Acct5;
                                        glTrans.Acct6 = tci.PayrollType.Acct6;
                                        glTrans.Acct7 = tci.PayrollType.Acct7;
                                    }

                                    break;
                                }
                            // Accounts are taken from the selected account when it has an Acct1.
                            // Otherwise they come from the inventory record's credit accounts, and
                            // if neither applies the accounts from SetAccount stay.
                            case EntryOptions.DirectInventory:
                                {
                                    var inventory = tci.DirectInventoryRecord;
                                    if (!string.IsNullOrEmpty(selectedAccount.Acct1))
                                    {
                                        glTrans.Acct1 = selectedAccount.Acct1;
                                        glTrans.Acct2 = selectedAccount.Acct2;
                                        glTrans.Acct3 = selectedAccount.Acct3;
                                        glTrans.Acct4 = selectedAccount.Acct4;
                                        glTrans.Acct5 = selectedAccount.Acct5;
                                        glTrans.Acct6 = selectedAccount.Acct6;
                                        glTrans.Acct7 = selectedAccount.Acct7;
                                        glTrans.InvCode = tci.DirectInventoryRecord?.Code;
                                        if (tci.DirectInventoryRecord?.Type != null)
                                            glTrans.InvenType = tci.DirectInventoryRecord.Type;
                                    }
                                    else if (inventory?.CreditAcct1 != null)
                                    {
                                        glTrans.Acct1 = inventory.CreditAcct1;
                                        glTrans.Acct2 = inventory.CreditAcct2;
                                        glTrans.Acct3 = inventory.CreditAcct3;
                                        glTrans.Acct4 = inventory.CreditAcct4;
                                        glTrans.Acct5 = inventory.CreditAcct5;
                                        glTrans.Acct6 = inventory.CreditAcct6;
                                        glTrans.Acct7 = inventory.CreditAcct7;
                                        glTrans.InvCode = tci.DirectInventoryRecord?.Code;
                                        if (inventory.Type != null)
                                            glTrans.InvenType = inventory.Type;
                                    }

                                    break;
                                }
                            case EntryOptions.DirectEquipment:
                            case EntryOptions.DirectVehicle:
                                {
                                    glTrans.EquNbr = tci.DirectEquipmentRecord?.Code;
                                    // When the record's code differs from the selected Acct6,
                                    // EquNbr follows Acct6. EquipmentTable is then reloaded with
                                    // records that have no disposal date, and RefData1 takes the
                                    // matching id or null.
                                    if (!string.Equals(tci.DirectEquipmentRecord?.Code, selectedAccount.Acct6, StringComparison.OrdinalIgnoreCase))
                                    {
                                        glTrans.EquNbr = selectedAccount.Acct6;

                                        EquipmentTable = new WahooTable<Equipmen>();
                                        WahooTableConfiguration(EquipmentTable);
                                        EquipmentTable.Rows.SuppressChangeNotifications = true;

                                        await EquipmentTable.PrepareWahooQueryAndReadResults("select * from Equipmen where DisposalDate is null");

                                        EquipmentTable.Rows.SuppressChangeNotifications = false;
                                        tci.RefData1 = EquipmentTable.Rows.FirstOrDefault(x => x != null && x.Code == selectedAccount.Acct6)?.EquipmenId;
                                    }

                                    break;
                                }
                            // A project-phase item gets a job type through its template's
                            // JobTypeId, and JobTypeQty is set to the item's hours.
                            case EntryOptions.ProjectPhase:
                                {
                                    var currTemplate = TcTemplatesTable.Rows.FirstOrDefault(x => x?.TcTemplatesId == tci.TcRefDataProject?.TcTemplatesId);
                                    if (currTemplate?.JobTypeId is not null)
                                    {
                                        var jobType = JobTypeTable.Rows.FirstOrDefault(fd => fd.JobTypesId == currTemplate.JobTypeId);
                                        if (jobType != null)
                                        {
                                            tci.JobType = jobType;
                                            glTrans.JobTypeCode = jobType.JobTypeCode;
                                            glTrans.JobTypeQty = tci.Hours;
                                        }
                                    }

                                    break;
                                }
                        }

                        glTrans.Qty2 = tci.PayrollType?.PRFactor;
                        glTrans.Taxable = tci.PayrollType?.Taxable;
                        glTrans.MersExempt = tci.PayrollType?.MersExempt;
                        glTrans.HrsType = tci.PayrollType?.PRCode;
                        // A null PayCode is not "H", so such employees also get BankHours when the
                        // payroll type has a BankType.
                        if (tci.Employee?.PayCode?.ToUpper() != "H")
                        {
                            if (!string.IsNullOrEmpty(tci.PayrollType?.BankType))
                                glTrans.BankHours = tci.Hours;
                        }

                        if (tci.ExtraRate)
                            glTrans.Misc2Qty = tci.ExtraRateAmount;

                        // Rate is (employee rate + PRRateAddAmount + extra rate) × PRFactor.
                        // Example: (20 + 1.50 + 0.50) × 1.5 = 33.00. Equipment attachment rates of
                        // 2 give (22 + 2) × 1.5 = 36 when factored, or 33 + 2 = 35 when not.
                        glTrans.MiscQty = tci.PayrollType?.PRRateAddAmount;
                        // A fixed-rate payroll type replaces the employee rate, and a missing rate
                        // counts as 0.
                        decimal? empRateCalc = tci.Employee?.Rate ?? 0;
                        if (tci.PayrollType?.FixedRateFlag == true)
                            empRateCalc = tci.PayrollType.FixedRate ?? 0;

                        decimal? extraRateTotal = 0;
                        if (tci.Attachments != null)
                        {
                            // Only equipment attachments contribute; their ExtraPRRate values are
                            // summed, with null counted as 0.
                            foreach (var tciAttachment in tci.Attachments.Where(wh => wh.RefType == (int)TciAttachRef.Equipment))
                            {
                                extraRateTotal += tciAttachment.EquipmentRecord?.ExtraPRRate ?? 0;
                            }
                        }

                        if (Galteza.Data.AppSettings.SysFactorEquipmentIncentiveRate)
                        {
                            if (extraRateTotal > 0)
                                empRateCalc += extraRateTotal;
                        }

                        var totalQty = (empRateCalc + (glTrans.MiscQty ?? 0m)) + (glTrans.Misc2Qty ?? 0m);
                        // A null PRFactor makes totalQty null, so ratePr starts at 0 and only an
                        // unfactored equipment rate can raise it.
                        totalQty *= tci.PayrollType?.PRFactor;
                        decimal ratePr = totalQty ?? 0;
                        if (!Galteza.Data.AppSettings.SysFactorEquipmentIncentiveRate)
                        {
                            if (extraRateTotal > 0)
                                ratePr += extraRateTotal ?? 0;
                        }

                        // Rounded to 4 places, away from zero on a midpoint; for example 12.34565
                        // becomes 12.3457.
                        glTrans.Rate = Math.Round(ratePr, 4, MidpointRounding.AwayFromZero);
                        if (extraRateTotal > 0)
                            glTrans.ExtraCurrency1 = extraRateTotal;

                        // Amount-type items keep the item's own amount and carry no rate. Other
                        // items use Qty × Rate rounded to 2 places, so 8 hours at 33.00 give
                        // 264.00, and a null product gives 0.
                        if (tci.PayrollType?.IsAmount == true)
                        {
                            glTrans.Amount = tci.Amount;
                            glTrans.Rate = null;
                        }
                        else
                        {
                            glTrans.Amount = Math.Round((glTrans.Qty * glTrans.Rate) ?? 0, 2, MidpointRounding.AwayFromZero);
                        }

                        if (isCompTime)
                        {
                            glTrans.Flag2 = 1;
                        }

                        // Both helpers receive the finished PR line, together with the EQU and INV
                        // working journals and effDate.
                        ProcessEquipment(equJournal, tci, glTrans, compTimePrType as string, vendor, effDate);
                        ProcessInventory(invJournal, tci, glTrans, effDate);

                        // PayTypeId is aligned with the payroll type's id, or 0 when the item has
                        // none.
                        if (tci.PayTypeId != tci.PayrollType?.PRTypesId)
                            tci.PayTypeId = tci.PayrollType?.PRTypesId ?? 0;
                    }
                }

	            await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "PR");
				// This checks only the working journals, so merging into an existing journal still
				// requires at least one new line.
				if(prJournal._journalTable.Rows.Count == 0 && equJournal._journalTable.Rows.Count == 0 && invJournal._journalTable.Rows.Count == 0)
				{
					HideBusy();
					WpfMessageBox.Show(WpfWindow, "No valid transactions were found.", "Import Results", MessageBoxButton.OK, MessageBoxImage.Information);
					await UnlockAllJournals();
					return;
                }
				// This runs before the merge, so prJournal still holds only this import's lines.
				if (_compTimePrType != null)
				{
                	CogMsdbHelpers.CreateCompTimeReversalEntries(ref prJournal, _compTimePrType);
                }
				
				//Merge into the existing PR journal and remove its credit records, they are rebuilt below
                if (SelectedPrJournal != null && SelectedPrJournal.JrnlNbr != 0)
				{
                    GlTransJournal existingPrJournal = new ("PR", WahooConnection, StaticData.GaltezaUserId);
                    await existingPrJournal.LoadAsync(SelectedPrJournal.JrnlNbr, "PR");
                    foreach (GLTrans glTrans in prJournal._journalTable.Rows)
                    {
                        existingPrJournal._journalTable.Rows.Add(glTrans);
                    }
                
                    prJournal = existingPrJournal;
                    // ToList takes a snapshot so credit rows can be deleted without changing the
                    // collection being enumerated.
                    foreach (GLTrans glTrans in prJournal._journalTable.Rows.Where(tt => tt.SOEType == "PCR").ToList())
                    {
                        prJournal.DeleteTransaction(glTrans);
                    }
                }
				
				//Merge into the existing EQU journal and remove its credit records, they are rebuilt below
                if(SelectedPrJournal != null && SelectedPrJournal.JrnlNbr != 0 )
				{
                    // The EQU journal is loaded under the PR journal number, the same number it
                    // was locked and will be saved under.
                    GlTransJournal existingEquJournal =new ("EQU", WahooConnection, StaticData.GaltezaUserId);
                    await existingEquJournal.LoadAsync(SelectedPrJournal.JrnlNbr, "EQU");
                    foreach (GLTrans glTrans in equJournal._journalTable.Rows)
                    {
                        existingEquJournal._journalTable.Rows.Add(glTrans);
                    }

                    equJournal = existingEquJournal;
                    foreach (GLTrans glTrans in equJournal._journalTable.Rows.Where(tt => tt.SOEType == "ECR").ToList())
                    {
                        equJournal.DeleteTransaction(glTrans);
                    }
                }
				
				//Merge into the existing INV journal
				if (SelectedInvJournal != null && SelectedInvJournal.JrnlNbr != 0)
				{
                    // INV lines get no credit lines and are not part of the balancing check.
                    GlTransJournal existingInvJournal = new ("INV", WahooConnection, StaticData.GaltezaUserId);
                    await existingInvJournal.LoadAsync(SelectedInvJournal.JrnlNbr, "INV");
                    foreach (GLTrans glTrans in invJournal._journalTable.Rows)
                    {
                        existingInvJournal._journalTable.Rows.Add(glTrans);
                    }

                    invJournal = existingInvJournal;
                }

                //  INSERT ACCRUED PAYROLL HERE
                foreach (GlAccrued glAccrued in _accruedPayrollLinks.Rows)
                {
                    // One credit line is created per accrued payroll link and effective date,
                    // equal to the negated sum of that group's amounts. Example: two lines of
                    // 100.00 and 50.25 dated the same day produce one PCR credit of -150.25. A line
                    // belongs to the link of its fund (the link row's Acct1).
                    var sortedItems = prJournal._journalTable.Rows.Where(x => x.Acct1 == glAccrued.Acct1).GroupBy(gb => gb.EffDate).ToObservableCollection();
                    // Because the merge ran first, existing lines are included in both groupings,
                    // so the rebuilt credits cover old and new lines. For example, an existing
                    // 300.00 plus a new 150.25 give one credit of -450.25.
                    var equAccrued = equJournal._journalTable.Rows.Where(x => x.Acct1 == glAccrued.Acct1).GroupBy(gb => gb.EffDate).ToObservableCollection();
                    if (sortedItems.Count != 0)
                    {
                        foreach (var effDateGrp in sortedItems)
                        {
                            var computedTotal = effDateGrp.Sum(sm => sm.Amount);
                            // A null link is passed as 0.
                            var accruedPayrollAccount = _glAcctsData?.GetGlAcctsFromId(glAccrued.AccrudePayrollLink ?? 0);
                            var glCreditTrans = prJournal.NewTransaction();
                            CogMsdbHelpers.SetAccount(glCreditTrans, accruedPayrollAccount);
                            glCreditTrans.EffDate = effDateGrp.Key;
                            glCreditTrans.SOEType = "PCR";
                            glCreditTrans.Description = "Credit";
                            glCreditTrans.Amount = computedTotal != null ? 0m - computedTotal : null;
                            glCreditTrans.PostDate = DateTime.Now;
                            glCreditTrans.PostBy = $"Import {StaticData.GaltezaUserName}".SafeSubstring(0, 24);
                            glCreditTrans.MiscQty = 0.00m;
                        }
                    }

                    if (equAccrued.Count != 0)
                    {
                        foreach (var effDateGrp in equAccrued)
                        {
                            var computedTotal = effDateGrp.Sum(sm => sm.Amount);
                            var equCreditTrans = equJournal.NewTransaction();
                            // The equipment credit account is the EquipmentRentalLink of the fund
                            // whose AccountLink is the id of the account built from Acct1 alone;
                            // if it is missing the import stops.
                            var fundId = _glAcctsData?.GetAccountId(glAccrued.Acct1, null, null, null, null, null, null, null);
                            var fund = FundTable.Rows.FirstOrDefault(fd => fd.AccountLink == fundId);
                            var accountToAssemble = _glAcctsData?.GetGlAcctsFromId(fund?.EquipmentRentalLink);
                          
                            if (accountToAssemble == null)
                            {
                                HideBusy();
                                WpfMessageBox.Show(WpfWindow, "Fund has no equipment accrued rental account set", "No EQR Content Code", MessageBoxButton.OK, MessageBoxImage.Error);
                                await UnlockAllJournals();
                                return;
                            }

                            CogMsdbHelpers.SetAccount(equCreditTrans, accountToAssemble);
                            equCreditTrans.EffDate = effDateGrp.Key;
                            equCreditTrans.SOEType = "ECR";
                            equCreditTrans.Description = "Credit";
                            equCreditTrans.Amount = computedTotal != null ? 0m - computedTotal : null;
                            equCreditTrans.PostDate = DateTime.Now;
                            equCreditTrans.PostBy = $"Import {StaticData.GaltezaUserName}".SafeSubstring(0, 24);
                            equCreditTrans.MiscQty = 0.00m;
                        }
                    }
                }

                //BALANCING
                decimal prTotal = prJournal._journalTable.Rows.Where(tra => tra.SOEType != "PCR").Sum(pr => pr.Amount ?? 0);
                decimal prCredTotal = prJournal._journalTable.Rows.Where(tra => string.Equals(tra.SOEType, "PCR")).Sum(pr => pr.Amount ?? 0);
                // A PR line whose Acct1 matches no accrued link gets no credit, so it makes this
                // comparison fail. Example: debits of 450.25 need credits of exactly -450.25.
                bool prBalanced = prTotal.Equals(prCredTotal * -1);

                decimal equTotal = equJournal._journalTable.Rows.Where(tra => tra.SOEType != "ECR").Sum(equ => equ.Amount ?? 0);
                decimal equCredTotal = equJournal._journalTable.Rows.Where(tra => string.Equals(tra.SOEType, "ECR")).Sum(equ => equ.Amount ?? 0);
                var equBalanced = equTotal.Equals(equCredTotal * -1);

                // Both messages can be shown before the import stops, and nothing has been written
                // to the journals.
                if (!prBalanced || !equBalanced)
                {
                    HideBusy();
                    if (!equBalanced)
                    {
                        WpfMessageBox.Show(WpfWindow, "The equipment journal is not valid, cannot continue saving the journal.", "Import Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    if (!prBalanced)
                    {
                        WpfMessageBox.Show(WpfWindow, "The payroll journal is not valid, cannot continue saving the journal.", "Import Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    await UnlockAllJournals();
                    return;
                }

                // The lines are sorted before renumbering, so the new JrnlLine values follow the
                // sort order.
                prJournal._journalTable.Rows.Sort(GetSortString, StringComparer.OrdinalIgnoreCase);

                // Every write until the commit uses this transaction handle; on any exception it
                // is rolled back and the exception is rethrown.
                WahooTrans = await WahooConnection.TransactionMaintAsync(0);
                int errNum;
                try
                {
                    await prJournal._journalTable.DeleteRecords(WahooTrans);

                    int num = prJournal._journalTable.Rows.Max(mx => mx.JrnlLine) + 1000;
                    foreach (var j in prJournal._journalTable.Rows.Where(wh => wh.TransactionId != 0))
                    {
                        j.JrnlLine += num; //Move existing lines out of the way to avoid issues with COGMSDB updating the wrong journal lines
                        await prJournal._journalTable.UpdateAsync(j, WahooTrans);
                    }

                    // Lines are numbered 1..n in sorted order. Only saved lines are updated here;
                    // new lines keep their numbers for Save.
                    errNum = 1;
                    foreach (var prJournalTrans in prJournal._journalTable.Rows)
                    {
                        prJournalTrans.JrnlLine = errNum;
                        errNum++;
                        if (prJournalTrans.TransactionId == 0)
                            continue;

                        await prJournal._journalTable.UpdateAsync(prJournalTrans, WahooTrans);
                    }

                    // This uses the same filters as the import loop, so only items that produced a
                    // line are stamped as imported.
                    foreach (EmployeeTimeCardList list in SelectedTransactions.Cast<EmployeeTimeCardList>())
                    {
                        if (list?.TimeCardItems == null || list.SkipImporting)
                            continue;
                        
                        foreach (TimeCardItem tci in list.TimeCardItems)
                        {
                            if (tci.HasErrors || tci.NeedExtraRateAmt)
                                continue;

                            tci.ImportedDate = DateTime.Today;
                            tci.ImportedBy = StaticData.GaltezaUserId;
                            if (tci.Attachments != null)
                            {
                                foreach (var attachment in tci.Attachments)
                                {
                                    attachment.Imported = true;
                                }
                            }
                        }
                    }

                    await _empTciAttachments.UpdateAsync(WahooTrans);
                    await EmpTimeCards.UpdateAsync(WahooTrans);
                    foreach (var equNotes in equNotesTables.Values)
                        await equNotes.UpdateAsync(WahooTrans);
                    await WorkLinesTable.UpdateAsync(WahooTrans);

                    string desc = $"MW {SelectedPri?.PayDate.ToShortDateString()} Eff {effDate.Month}/{effDate.Day} On {DateTime.Now.ToShortDateString()}";
                    // The description is set only when it is empty, so a journal chosen for
                    // merging keeps its own description.
                    if (string.IsNullOrEmpty(prJournal.Description))
                        prJournal.Description = desc;
                    if (string.IsNullOrEmpty(invJournal.Description))
                        invJournal.Description = desc;

                    await prJournal.Save(WahooTrans);

                    // EQU takes the PR journal's number and has no description; EQU and INV are
                    // saved only when they have lines.
                    equJournal.Description = string.Empty;
                    equJournal._jrnlnbr = prJournal._jrnlnbr;
                    if (equJournal._journalTable.Rows.Count != 0)
                        await equJournal.Save(WahooTrans);
                    if (invJournal._journalTable.Rows.Count != 0)
                        await invJournal.Save(WahooTrans);

                    // Bank history for this journal number is cleared inside the transaction;
                    // after the commit it is rebuilt from the full merged journal, so merged lines
                    // are not counted twice.
                    await WahooConnection.ExecuteNonQueryAsync($"delete from bankhist where jrnlnbr={prJournal._jrnlnbr}", WahooTrans);
                    await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.TMCommit);
                }
                catch (Exception)
                {
                    await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.TMRollback);
                    throw;
                }

                //now updated bank history
                WahooTrans = 0;
                foreach (GLTrans prj in prJournal._journalTable.Rows)
                {
                    // A line gets bank entries only when a payroll type matches all seven account
                    // segments, has a BankType, and that bank type exists.
                    PRTypes? postPrType = _allPrTypes.FirstOrDefault(prType => prType.Acct1 == prj.Acct1 && prType.Acct2 == prj.Acct2 && prType.Acct3 == prj.Acct3 && prType.Acct4 == prj.Acct4 && prType.Acct5 == prj.Acct5 && prType.Acct6 == prj.Acct6 && prType.Acct7 == prj.Acct7);
                    if (string.IsNullOrEmpty(postPrType?.BankType))
                        continue;

                    BnkTypes? bankToPost = _bankTypesTable.Rows.FirstOrDefault(bank => bank?.BankTypes == postPrType.BankType);
                    if (bankToPost == null)
                        continue;

                    var adjustedQty = prj.Qty ?? 0;
                    // For comp-time reversal lines the bank quantity is Qty × Qty2 rounded to 2
                    // places; for example 8 × 1.5 gives 12.00.
                    if (string.Equals(prj.Description, "CompTime Reversal"))
                        adjustedQty = decimal.Round((prj.Qty * prj.Qty2) ?? 0, 2, MidpointRounding.AwayFromZero);

                    await CogMsdbHelpers.CreateBankEntry(WahooConnection, prj.EmpNbr ?? string.Empty, effDate, adjustedQty, prj.PostBy ?? string.Empty, bankToPost,
                                                         prJournal._jrnlnbr, prj.JrnlLine);

                    // An associated bank gets a second entry with the same quantity and journal
                    // line.
                    if (string.IsNullOrEmpty(bankToPost.AssociatedBank)) continue;

                    BnkTypes? bankToAssociate = _bankTypesTable.Rows.FirstOrDefault(bank => bank.BankTypes == bankToPost.AssociatedBank);
                    if (bankToAssociate == null) continue;
                    await CogMsdbHelpers.CreateBankEntry(WahooConnection, prj.EmpNbr ?? string.Empty, effDate, adjustedQty, prj.PostBy ?? string.Empty, bankToAssociate,
                                                         prJournal._jrnlnbr, prj.JrnlLine);
                }

                //report results
                StringBuilder msg = new StringBuilder();
                // The counts include lines from a merged existing journal, not only this import's
                // lines.
                msg.Append($"PR Journal: {prJournal._jrnlnbr} with {prJournal._journalTable.Rows.Count} PR entries and {equJournal._journalTable.Rows.Count} EQU entries.");
                if (invJournal._journalTable.Rows.Count != 0)
                    msg.Append($" INV Journal {invJournal._jrnlnbr} and with {invJournal._journalTable.Rows.Count} INV entries.");
                // The journals are disposed, then the locks are released and the time-card data is
                // reset before the result is shown.
                prJournal.Dispose();
                equJournal.Dispose();
                invJournal.Dispose();

                await UnlockAllJournals();

                await ResetTimecardInfo();

                HideBusy();
                WpfMessageBox.Show(WpfWindow, msg.ToString(), "Import Results", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            finally
            {
                // Disposed on every path out of the inner block, including the early returns.
                tableOfExistingTransactions.Dispose();
            }
        }
        finally
        {
            // Disposed on every path out, after the inner table.
            table.Dispose();
        }
    }
}
