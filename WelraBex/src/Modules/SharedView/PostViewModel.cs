/*
 * Runs the window for entering and posting journal transactions. It checks the chosen journal
 * number, the user's edit rights and effective dates, then passes each load, save, commit, unload
 * and print request to the CogPostBaseViewModel base class. A message box appears whenever a step
 * is refused or throws. OnLoadedAsync has to run first: it builds PostingJournal on
 * WahooConnection, loads account settings and security rights, and attaches the transaction grid
 * that the other overrides work against. Keyboard shortcuts arrive as strings and run the same
 * commands the buttons use. The three bool-returning overrides catch every exception and return
 * false instead of rethrowing.
 */
using System;
using System.Linq;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.Logging.Abstractions;
using WahooORM;
using static WelraBex.Common.StaticCode;

namespace WelraBex.Modules.SharedView
{
    public partial class PostViewModel : CogPostBaseViewModel
    {
        #region Variables
        /// <summary>
        /// Null when the parameterless constructor is used on its own, which is why every log call
        /// goes through ?. below.
        /// </summary>
        private readonly ILogger<PostViewModel>? _logger;
        #endregion

        #region Binding Attributes
        /// <summary>
        /// Stays null until OnLoadedAsync loads _glAcctData. The generated property raises change
        /// notification, so bound controls see the value once it is set.
        /// </summary>
        [ObservableProperty]
        public partial AccountControlSettings? AccountControlSet { get; set; }
        /// <summary>
        /// Set in the parameterless constructor, so it is present whichever constructor is used.
        /// </summary>
        [ObservableProperty]
        public partial FilterSettings? FilteredSettings { get; set; }
        [ObservableProperty]
        public partial int? AcctId { get; set; }

        #endregion Binding Attributes

        #region Construction / Loaded
        /// <summary>
        /// Chains to the parameterless constructor first, so the default filter and the document
        /// button flag are set before the logger and account data are stored. _glAcctData is what
        /// OnLoadedAsync loads later.
        /// </summary>
        public PostViewModel(ILogger<PostViewModel> logger, GlAcctData pglAcctData) : this()
        {
            _logger = logger;
            _glAcctData = pglAcctData;
        }

        /// <summary>
        /// When called directly, this leaves _logger and _glAcctData unset. Logging is then
        /// silently skipped, and OnLoadedAsync leaves AccountControlSet null.
        /// </summary>
        public PostViewModel()
        {
            // Default account filter: retired accounts are left out, and account types are limited
            // to the literal code string as given.
            FilteredSettings = new FilterSettings()
            {
                ExcludeRetired = true, ValidAccountTypes = "RELAXF",
            };

            // Read once here, so the button's visibility does not follow later changes to the
            // global setting.
            ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;

        }
        
        /// <summary>
        /// [RelayCommand] generates KeyboardShortcutCommand, which the view binds its key gestures
        /// to with the shortcut text as the parameter.
        /// </summary>
        [RelayCommand]
        public void KeyboardShortcut(string command) 
        {
           (WpfWindow as PostWindow)?.AcctControl.ForceRecordUpdate();
            // When the window is a PostWindow, ForceRecordUpdate is called on its account control
            // before any command runs. Matching is case-insensitive through ToUpper: "alt+s"
            // becomes "ALT+S" and runs SaveChangesCommand. Unknown strings do nothing, and a null
            // command throws on ToUpper.
            switch (command.ToUpper()) 
            {
                case "ALT+I":
                    CommitCommand.Execute(null);
                    break;
                case "ALT+S":
                    SaveChangesCommand.Execute(null);
                    break;
                case "ALT+N":
                    AddCommand.Execute(null);
                    break;
                case "ALT+C":
                    CancelAddCommand.Execute(null);
                    break;
                case "ALT+D":
                    DeleteCommand.Execute(null);
                    break;
                case "ALT+U" :
                    UnloadJournalCommand.Execute(null);
                    break;
                case "ALT+P":
                    PrintReportCommand.Execute(null);
                    break;
                // ALT+T runs DeleteAllCommand, not a single-row delete.
                case "ALT+T" :
                    DeleteAllCommand.Execute(null);
                    break;
                case "ALT+O" :
                    DocManagementCommand.Execute(null);
                    break;
                // The four navigation shortcuts move through records in the same way as the First,
                // Previous, Next and Last buttons.
                case "ALT+HOME" :
                    FirstCommand.Execute(null);
                    break;
                case "ALT+LEFT" :
                    PreviousCommand.Execute(null);
                    break;
                case "ALT+RIGHT" :
                    NextCommand.Execute(null);
                    break;
                case "ALT+END" :
                    LastCommand.Execute(null);
                    break;
            }

        }

        #endregion Construction / Loaded

        #region Load / Unload / Commit / Save / Print Overrides
        /// <summary>
        /// Checks run in a fixed order: required values, journal number format, duplicate-specific
        /// checks, then edit rights. Only then does the base class load the journal. Each refusal
        /// returns false, and every refusal except the first shows a message explaining why.
        /// </summary>
        public override async Task<bool> OnLoadJournalAsync(bool isDuplicate, bool isPending, string soeToLoad)
        {
           
            try
            {
                // Both the selected number and the SOE to load are required. If either is empty,
                // the method returns false with no message.
                if (string.IsNullOrEmpty(SelectedJournalNumber) || string.IsNullOrEmpty(soeToLoad))
                {
                    return false;
                }
                
                
                // The literal "Next Journal", compared ignoring case, skips the format check. Any
                // other value must be all digits: "1042" passes, while "10A2" or "-5" fails.
                if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase))
                {
                    if (SelectedJournalNumber.Any(c => !char.IsDigit(c)))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "The journal number given is not valid. Enter a valid journal number and try again.",
                            "Journal Number Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                        
                        return false;
                    }

                }

                if (isDuplicate)
                {
                    // Duplicating needs a source journal to copy from, in addition to the target
                    // number.
                    if (string.IsNullOrEmpty(SelectedSourceJournal))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "No journal number selected to duplicate. Enter a valid journal number and try again.",
                            "No Source Journal Number", MessageBoxButton.OK, MessageBoxImage.Error);
                        
                        return false;
                    }

                    if (!string.Equals(SelectedJournalNumber, "Next Journal",
                            StringComparison.OrdinalIgnoreCase))
                    {
                        // Looks for any GLTrans row already using the target number under the
                        // selected SOE. Single quotes in SelectedSoe are doubled for the SQL
                        // literal. The journal number holds only digits at this point, so it is
                        // written as a bare number. Any returned id means the number is taken.
                        var existingTransactionId = await WahooConnection!.ExecuteScalerAsync<int?>(
                            $"SELECT TOP 1 TransactionId FROM {"GLTrans"} WHERE SOE='{SelectedSoe?.Replace("'", "''")}' " +
                            $"AND JrnlNbr={SelectedJournalNumber}");

                        if (existingTransactionId != null)
                        {
                            WpfMessageBox.Show(WpfWindow,
                                "The duplicate journal number already exists. Enter a valid journal number that is not in use and try again.",
                                "Duplicate Journal Number In Use", MessageBoxButton.OK, MessageBoxImage.Error);
                         

                            return false;
                        }
                    
                    }
                    
                    // EffDate is validated here only on the duplicate path and only when it has a
                    // value. Three results refuse the load: BeforeFiscalYear,
                    // BeforeLastReconciliation and Error. All three show the same fiscal-start
                    // message.
                    if (EffDate != null)
                    {
                        DateCheckResult dateResult = StaticCode.ValidateEffDate((DateTime)EffDate);
                        if (dateResult == DateCheckResult.BeforeFiscalYear || dateResult == DateCheckResult.BeforeLastReconciliation || dateResult == DateCheckResult.Error)
                        {
                            WpfMessageBox.Show(WpfWindow, "The given effective date is set before the current fiscal start date. New journals must be dated after the fiscal start date.", "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }
                    }
                                         
                }

                // Users without edit rights may only open journals already listed in
                // JournalNumberTable. Choosing "Next Journal", or a number that matches no
                // DisplayJournalNbr (ignoring case), is refused.
                if(!UserCanEdit)
                {
                    if (string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase)
                        || JournalNumberTable.Rows.All(al => !string.Equals(al.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase)))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "You do not have permission to create a new journal. You may only view existing journals.",
                            "Missing Permissions", MessageBoxButton.OK, MessageBoxImage.Error);
                        
                        return false;
                    }
                }

                // The base class does the actual load. Only after it succeeds does the first row
                // become CurrentItem and IsJournalLoaded get set. CurrentItem is null when there
                // are no rows or PostingJournal is null.
                if (!await base.OnLoadJournalAsync(isDuplicate, isPending, soeToLoad))
                {
                    return false;
                }
                
                CurrentItem = PostingJournal?.PostJournalTable.Rows.FirstOrDefault();
                IsJournalLoaded = true;
                return true;

            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue loading the selected journal.");
                WpfMessageBox.Show(WpfWindow,
                    "There was an issue loading the selected journal. Please try again.", "Journal Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                // HideBusy(true) is used here and in the other catch blocks, while the normal
                // refusal paths call HideBusy().
                HideBusy(true);
                
                return false;
            }
        }

        /// <summary>
        /// Once the base has added the new record, focus moves to the account control. Exceptions
        /// from the base are not caught here.
        /// </summary>
        public override async Task OnAddAsync()
        {
            await base.OnAddAsync();
            if (WpfWindow is PostWindow wpfWindow)
            {
                wpfWindow.AcctControl.CogSetFocus();
            }
        }

        /// <summary>
        /// Attempts to save changes and show an appropriate message if it fails
        /// </summary>
        /// <param name="item">The item to be saved</param>
        /// <param name="showSuccessMessage">Determines whether to display a window on successful save</param>
        /// <param name="stayOnRecord">Determines whether to stay on the record at the end of the save</param>
        /// <param name="isLoad">Determines if the save function is run from the load method</param>
        /// <returns>true/false</returns>
        public override async Task<bool> OnSaveChangesAsync(Post? item, bool showSuccessMessage, bool stayOnRecord, bool isLoad = false)
        {
            try
            {
                ShowBusy("Saving Transaction");
                // With isLoad true, the date checks and the success message are both skipped, and
                // only the base save runs.
                if (!isLoad)
                {
                    // For an existing record, EffDate is read from the table's original values. If
                    // that date is missing or fails validation, the record cannot be saved
                    // whatever its new date is, so an edit cannot move a closed-period transaction
                    // into an open period. A null item yields null here, which is not false, so it
                    // passes on to the next check.
                    if (item?.WahooModified.HasFlag(WahooRecordStatus.New) == false)
                    {
                        DateTime? originalDate = PostingJournal?.PostJournalTable.GetColumnOriginalValue(item, "EffDate") as DateTime?;
                        if (originalDate is not DateTime originalEffDate
                            || StaticCode.ValidateEffDate(originalEffDate) is DateCheckResult.BeforeFiscalYear or DateCheckResult.BeforeLastReconciliation or DateCheckResult.Error)
                        {
                            WpfMessageBox.Show(WpfWindow, "The original effective date of the selected transaction is before the current fiscal start date and cannot be modified.", "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            return false;
                        }
                    }

                    // The current EffDate must also pass validation. A null item lands here too,
                    // and because the New test below then gives null rather than true, it gets the
                    // "selected transaction" wording.
                    if (item == null
                        || StaticCode.ValidateEffDate(item.EffDate) is DateCheckResult.BeforeFiscalYear or DateCheckResult.BeforeLastReconciliation or DateCheckResult.Error)
                    {
                        if (item?.WahooModified.HasFlag(WahooRecordStatus.New) == true)
                        {
                            WpfMessageBox.Show(WpfWindow, "You may not add a transaction with an effective date before your fiscal year start date.", "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            WpfMessageBox.Show(WpfWindow, "The effective date of the selected transaction is before the current fiscal start date and cannot be modified.", "Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        HideBusy();
                        return false;
                    }
                }

                // A base failure returns false without a message from this override.
                if (!await base.OnSaveChangesAsync(item, showSuccessMessage, stayOnRecord, isLoad))
                {
                    HideBusy();
                    return false;
                }

                // Here the success message depends only on isLoad. showSuccessMessage is only
                // passed on to the base save.
                if (!isLoad)
                {
                    WpfMessageBox.Show(WpfWindow, "The transaction has saved successfully.", "Save Successful", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                HideBusy();
                return true;
            }
            catch (Exception e)
            {
                HideBusy(true);
                _logger?.LogError(e, "There was an issue saving the journal.");
                WpfMessageBox.Show(WpfWindow, "There was an issue saving the journal. Please try again.",
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: e);
                return false;
            }
        }

        /// <summary>
        /// Attempts to commit a journal and show an appropriate message if it fails
        /// </summary>
        /// <param name="showSuccessMessage">Determines whether to display a window on successful commit</param>
        /// <param name="reloadJrnlNbrs">Determines whether to reload the journal numbers upon commit</param>
        /// <returns>true/false</returns>
        public override async Task<bool> OnCommitAsync(bool showSuccessMessage, bool reloadJrnlNbrs = true)
        {
            // Without a journal object, nothing is shown and the busy indicator is never started.
            if (PostingJournal == null)
            {
                return false;
            }
            
            try
            {
                ShowBusy("Committing Journal");
                // Copied to a local, so the description and the commit call use the same SOE
                // value.
                var loadedSoeText = LoadedJournalSoe;
                // These early returns clear the busy indicator from the line above, like the
                // later checks.
                if (string.IsNullOrEmpty(loadedSoeText))
                {
                    HideBusy();
                    return false;
                }

                if (LoadedJournalNumber == null)
                {
                    HideBusy();
                    return false;
                }

                // If no description was entered, one is built from the SOE, a space and the latest
                // row EffDate in short date form. When there are no rows, the window's EffDate is
                // used instead.
                if (string.IsNullOrEmpty(LoadedJournalDescription))
                {
                    var effDate = PostingJournal.PostJournalTable.Rows.Any()? PostingJournal.PostJournalTable.Rows.Max(mx => mx.EffDate).ToShortDateString() : EffDate?.ToString("d");
                    LoadedJournalDescription = loadedSoeText + ' ' + effDate;
                }

                // Every row is checked for pending changes before any balance check. The first row
                // that reports pending changes stops the commit.
                foreach (var currentItem in PostingJournal.PostJournalTable.Rows)
                {
                    if (await DoCheckIfWahooRecordHasPendingChanges(currentItem))
                    {
                        HideBusy();
                        return false;
                    }
                }

                // An empty journal is refused only after the description step above, so an
                // auto-built description may already have been stored.
                if (!PostingJournal.PostJournalTable.Rows.Any())
                {
                    WpfMessageBox.Show(WpfWindow, "No transactions entered. Enter one or more transactions to commit this journal, otherwise click Unload.", "No Transactions", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy();
                    return false;
                }

                // The code is read as 1 when the journal as a whole is out of balance and 2 when
                // at least one fund is. Any other value, including null, counts as balanced.
                var checkResult = PostingJournal?.VerifyPostJournalBalance();

                if (checkResult == 1)
                {
                    WpfMessageBox.Show(WpfWindow, "Unable to commit the journal because it is out of balance. Adjust the journal to balance and try again.", "Journal Out of Balance", MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy();
                    return false;
                }

                if (checkResult == 2)
                {
                    WpfMessageBox.Show(WpfWindow, "Unable to commit the journal because one or more funds are out of balance. Ensure all funds referenced in the journal balance and try again.", "Fund Out of Balance",  MessageBoxButton.OK, MessageBoxImage.Error);
                    HideBusy();
                    return false;
                }

                // Commits using the loaded SOE, number, description and payroll id. A false result
                // ends the commit with no message from this method.
                if (!await CommitJournal(loadedSoeText, LoadedJournalNumber.Value, LoadedJournalDescription, LoadedJournalPayrollId))
                {
                    HideBusy();
                    return false;
                }

                if (showSuccessMessage)
                {
                    WpfMessageBox.Show(WpfWindow,
                        "The journal has been committed successfully.", "Journal committed successfully",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // The journal is unloaded without a prompt before base.OnCommitAsync runs, so the
                // base commit runs on an unloaded window. reloadJrnlNbrs is passed to both calls.
                await OnUnloadJournalAsync(false, reloadJrnlNbrs);

                if (!await base.OnCommitAsync(showSuccessMessage, reloadJrnlNbrs))
                {
                    HideBusy();
                    return false;
                }
                
                HideBusy();
                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "There was an issue committing the journal.");
                
                WpfMessageBox.Show(WpfWindow, "There was an issue committing the journal. Please try again.", "Commit Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                
                HideBusy(true);
                return false;
            }
        }

        /// <summary>
        /// Attempts to Unload a journal and show an appropriate message if it fails
        /// </summary>
        /// <param name="showDialog">Determines whether to ask for confirmation before unloading</param>
        /// <param name="reloadJrnlNbrs">Determines whether to reload the journal numbers upon unload</param>
        /// <param name="isPending">Determines whether to save the journal as a pending journal upon unload</param>
        public override async Task OnUnloadJournalAsync(bool showDialog, bool reloadJrnlNbrs = true, bool isPending = false)
        {
            try
            {
                // Only when showDialog is true is the user asked. Any answer other than Yes
                // returns early and leaves the journal loaded.
                if (showDialog && WpfMessageBox.Show(WpfWindow,
                        "Unloading the journal will cause any changes to be lost. Would you like to continue unloading the journal?",
                        "Unload Journal Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }

                // showDialog is passed on as well, so the base sees whether a prompt was
                // requested.
                await base.OnUnloadJournalAsync(showDialog, reloadJrnlNbrs, isPending);
            }
            catch (Exception ex)
            {
                // Errors are logged and shown but not rethrown, so a caller such as OnCommitAsync
                // carries on after a failed unload.
                _logger?.LogError(ex, "There was an issue unloading the journal");
                WpfMessageBox.Show(WpfWindow, "There was an issue unloading the journal. Please try again.", "Unload Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }

        /// <summary>
        /// Attempts to load the posting report for the Post window and show an appropriate message if it fails
        /// </summary>
        public override async Task OnPrintReportAsync()
        {
            // Printing goes ahead only when CurrentItem has no pending changes. Otherwise the
            // method returns without printing and without calling the base.
            if (!await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            {

            

                    // The report covers the span from the earliest to the latest effective date in
                    // the journal. With no rows loaded, both dates are null and the range is left
                    // empty.
                    var (minEffDate, maxEffDate) = (PostingJournal?.PostJournalTable.Rows.Select(mn => (DateTime?)mn.EffDate).Min(),
                        PostingJournal?.PostJournalTable.Rows.Select(mx => (DateTime?)mx.EffDate).Max());

                    // Parameters are name=value pairs separated by '|'. The date range is the two
                    // dates in their default string form joined by ", ", and the SOE and journal
                    // number come from the loaded journal.
                    var parameters = $"p_ReportTableS={"PST"}|" +
                                     $"p_EffDateR={minEffDate}, {maxEffDate}|" +
                                     $"p_SOEMR={LoadedJournalSoe}|" +
                                     $"p_JrnlNbrMR={LoadedJournalNumber}";
                    try
                    {
                        // If loading the report throws, the error is logged and shown, and
                        // base.OnPrintReportAsync still runs afterwards.
                        ReportLoader.LoadReportAutomatically(143, WpfWindow, parameters, true);
                    }
                    catch (Exception ex)
                    {
                        _logger?.LogError(ex, "There was an issue loading the report.");
                        WpfMessageBox.Show(WpfWindow, "There was an issue loading the report. Please try again.",
                            "Report Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                    }

                    await base.OnPrintReportAsync();
                
            }
        }

        #endregion Load / Unload / Commit / Print Overrides

        #region Loaded Event Handler
        /// <summary>
        /// Sets up the state that the other overrides rely on.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading Post");
                await base.OnLoadedAsync(passed);


                // Built after the base load, from the current user id, WahooConnection and
                // WpfWindow, and tagged with MenuId.Post.
                PostingJournal = new PostJournal(StaticData.GaltezaUserId, WahooConnection, WpfWindow, MenuId.Post);
                
                // Header and button widths scale with the system message font size: a size of 12
                // gives 78 and 96.
                WpfWindow.Resources["TextHeaderWidth"] = SystemFonts.MessageFontSize * 6.5;

                WpfWindow.Resources["JLGButtonWidth"] = SystemFonts.MessageFontSize * 8;

                // Account control settings are loaded only when account data was supplied through
                // the constructor.
                if (_glAcctData != null)
                {
                    await _glAcctData.LoadDataAsync(WahooConnection);
                    AccountControlSet = _glAcctData.AccountCtrlSettings;
                }

                // Rights are refreshed first, then CanDeleteAllItems raises change notification so
                // bound controls read the refreshed value.
                RefreshUserSecurityRights(MenuId.Post);
                OnPropertyChanged(nameof(CanDeleteAllItems));

                SoeList.Add("GLJ");
                // TransactionGrid is set only when the window is a PostWindow. Otherwise it keeps
                // whatever value it already had.
                if (WpfWindow is PostWindow wpfWindow)
                {
                    TransactionGrid = wpfWindow.TransactionsGrid;
                }

                HideBusy();

            }
            catch (Exception ex)
            {
                // A failure partway through leaves the later steps undone, for example
                // PostingJournal built but the account settings not loaded.
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Post.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Post.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                
            }
        }
        #endregion

    }
}
