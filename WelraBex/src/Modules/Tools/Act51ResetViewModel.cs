/*
 * Fills or clears the Act51LineId column of the GLAccts table from a WPF tool window, through two
 * relay commands and a load override. Each command asks for Yes/No confirmation, shows the busy
 * indicator and awaits one ExecuteNonQueryAsync call on WahooConnection. On failure it hides the
 * indicator with HideBusy(true), logs through the optional _logger, shows an error box carrying
 * the exception and returns. On success it calls HideBusy() and shows an information box.
 * OnLoadedAsync runs the base load first, then applies the ChangeAct51Assignments rights, and
 * closes WpfWindow if either step throws. The commands, the load path and the message boxes all
 * share the base class's busy indicator and WpfWindow.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging;



namespace WelraBex.Modules.Tools
{
    public partial class Act51ResetViewModel : GaltezaBaseViewModel
    {

        /// <summary>
        /// Stays null when the parameterless constructor is used, so every log call below goes
        /// through ?. and skips logging rather than throwing.
        /// </summary>
        readonly ILogger<Act51ResetViewModel> _logger;

        /// <summary>
        /// Parameterless constructor. It leaves _logger unset, so logging is skipped for instances
        /// built this way.
        /// </summary>
        public Act51ResetViewModel()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then keeps the logger for the error paths in
        /// the commands and in OnLoadedAsync.
        /// </summary>
        public Act51ResetViewModel(ILogger<Act51ResetViewModel> logger) : this()
        {
            // The field is readonly, so it can be set only in a constructor. The chained this()
            // runs first and leaves the field null, so this assignment sets the logger's value. A
            // null argument gives the same behaviour as the parameterless constructor, because
            // every log call uses ?. and skips logging when _logger is null.
            _logger = logger;
        }

        #region Commands

        /// <summary>
        /// Generates a ClearAccountsCommand for the view. It wipes every Act 51 assignment in
        /// GLAccts, and only after the user answers Yes.
        /// </summary>
        [RelayCommand]
        async Task ClearAccountsAsync()
        {
            // Any answer other than Yes, including closing the box, leaves the table untouched.
            // This is the only guard before an UPDATE with no WHERE clause.
            if (CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, " This will remove all Act 51 lines assigned in your chart of accounts." + Environment.NewLine
                                + " Are you sure you want to clear all the Act 51 assignments?", "Clear Confirmation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != System.Windows.MessageBoxResult.Yes)
                return;

            // The busy indicator stays up for the whole database call. Each exit path below hides
            // it before showing a message box.
            ShowBusy("Updating Accounts");
            // Only the database call sits inside the try; the confirmation and ShowBusy come
            // before it. The catch block always ends in return, so the code after this block runs
            // only when the UPDATE finished without throwing. That makes HideBusy(true) and
            // HideBusy() the two ways this command removes the busy indicator. The 0 and false
            // arguments are passed to ExecuteNonQueryAsync unchanged.
            try
            {
                // Has no WHERE clause, so it nulls Act51LineId on every row, including rows that
                // are not in fund 201. Running it twice has the same result as running it once.
                await WahooConnection.ExecuteNonQueryAsync(
                    "UPDATE GLAccts SET Act51LineId = NULL",
                    0,
                    false);
            }
            catch (Exception ex)
            {
                // Hides the busy indicator before the error box appears, so the user is not left
                // facing a busy overlay behind a modal dialog.
                HideBusy(true);

                // Logs before the modal box, so the error is recorded even if the user leaves the
                // dialog open.
                _logger?.LogError(ex, "An error occurred when clearing the assigned accounts.");
                // Passes the exception to the box so the user can see the details. The text is
                // kept in step with the log message above.
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                    WpfWindow,
                    " An error occurred when clearing the assigned accounts.",
                    "Error Clearing Accounts",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    exception: ex);
                // Returns so the success message below is never shown after a failure.
                return;
            }

            // Reached only when the UPDATE completed without throwing.
            HideBusy();

            // The value returned by ExecuteNonQueryAsync is not read, so this box appears whenever
            // no exception was thrown. That includes a table with no rows and a table where every
            // Act51LineId was already null. In each of those cases the same "cleared successfully"
            // message is shown.
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Accounts cleared successfully.", "Accounts cleared successfully", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// Generates an UpdateAccountsCommand. It fills only rows whose Act51LineId is still null
        /// and never overwrites an existing assignment, so it can be run repeatedly. A second run
        /// changes only rows that were added or cleared since the first.
        /// </summary>
        [RelayCommand]
        async Task UpdateAccountsAsync()
        {
            // Any answer other than Yes returns before the batch runs.
            if (CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Are you sure you want fill missing Act 51 assignments with default values? " + Environment.NewLine
                                + " This will not overwrite accounts that already have an Act 51 line assigned.",
                "Fill Confirmation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != System.Windows.MessageBoxResult.Yes)
                return;

            // The busy indicator covers the whole batch below, which is a single round trip made
            // of many UPDATE statements.
            ShowBusy("Filling in Missing Act 51 assignments");
            // The try covers the single batch call and nothing else. Any exception thrown while
            // that call runs, whichever statement it comes from, goes to the one catch block
            // below. No transaction is opened in this method around the batch.
            try
            {
                // The statements run top to bottom. Each one also requires Act51LineId is null, so
                // when two statements match the same row, the earlier one wins. For example, a row
                // with Acct3='110' and acct4 null gets 12 from an early statement, so the later
                // 275 statements for '110' skip it; only an 'A110' row would get 275. Likewise, a
                // 513 row with Acct6='709' and acct7 null gets 284, and the later 290 and 296
                // statements with the same filter find it already set. Account segments are
                // compared as strings, so between '552' and '579' is a text range, and acct4='552'
                // rows take 107 before that range is reached.
                await WahooConnection.ExecuteNonQueryAsync(
                    @"update GLAccts set Act51LineId=1 where acct1='201' and acct2='0' and Acct3='001' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=2
                where acct1='201' and acct2='0' and Acct3='002' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=1
                where acct1='201' and acct2='0' and Acct3='004' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=1
                where acct1='201' and acct2='0' and Acct3='007' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=1
                where acct1='201' and acct2='0' and Acct3='008' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='020' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=9
                where acct1='201' and acct2='0' and Acct3='040' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=9
                where acct1='201' and acct2='0' and Acct3='044' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=8
                where acct1='201' and acct2='0' and Acct3='045' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=8
                where acct1='201' and acct2='0' and Acct3='046' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=8
                where acct1='201' and acct2='0' and Acct3='047' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=8
                where acct1='201' and acct2='0' and Acct3='048' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=8
                where acct1='201' and acct2='0' and Acct3='049' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=9
                where acct1='201' and acct2='0' and Acct3='072' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=9
                where acct1='201' and acct2='0' and Acct3='076' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=9
                where acct1='201' and acct2='0' and Acct3='077' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=4
                where acct1='201' and acct2='0' and Acct3='078' and Acct4='078' and Acct5='04' and Acct6='0' and Acct7='0' and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='078' and Acct4='078' and Acct5='01B' and Acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='078' and Acct4='078' and Acct5='03' and Acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='078' and Acct4='078' and Acct5='05' and Acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='078' and Acct4='078' and Acct5='06' and Acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='078' and Acct4='078' and Acct5='07' and Acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='079' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=7
                where acct1='201' and acct2='0' and Acct3='080' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=9
                where acct1='201' and acct2='0' and Acct3='081' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=11
                where acct1='201' and acct2='0' and Acct3='109' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=12
                where acct1='201' and acct2='0' and Acct3='110' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=12
                where acct1='201' and acct2='0' and Acct3='111' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=13
                where acct1='201' and acct2='0' and Acct3='123' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='127' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=15
                where acct1='201' and acct2='0' and Acct3='158' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=56
                where acct1='201' and acct2='0' and Acct3='300' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=55
                where acct1='201' and acct2='0' and Acct3='195' and acct4 is null and Act51LineId is null

                update GLAccts
                set Act51LineId=16
                where acct1='201' and acct2='0' and Acct3='202' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=23
                where acct1='201' and acct2='0' and Acct3='227' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=23
                where acct1='201' and acct2='0' and Acct3='228' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=23
                where acct1='201' and acct2='0' and Acct3='230' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=23
                where acct1='201' and acct2='0' and Acct3='234' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=19
                where acct1='201' and acct2='0' and Acct3='246' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=19
                where acct1='201' and acct2='0' and Acct3='249' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=19
                where acct1='201' and acct2='0' and Acct3='255' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=18
                where acct1='201' and acct2='0' and Acct3='257' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=23
                where acct1='201' and acct2='0' and Acct3='260' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=22
                where acct1='201' and acct2='0' and Acct3='283' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=22
                where acct1='201' and acct2='0' and Acct3='284' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=19
                where acct1='201' and acct2='0' and Acct3='328' and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=22
                where acct1='201' and acct2='0' and Acct3='339' and acct4 is null and Act51LineId is null

                update GLAccts
                set Act51LineId=51
                where acct1='201' and acct2='0' and Acct3='399' and acct4 ='399' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='F' and Act51LineId is null
                update GLAccts
                set Act51LineId=24
                where acct1='201' and acct2='0' and Acct3='390' and acct4 ='390' and acct5 ='01' and acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=25
                where acct1='201' and acct2='0' and Acct3='390' and acct4 ='390' and acct5 ='02' and acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=26
                where acct1='201' and acct2='0' and Acct3='390' and acct4 ='390' and acct5 ='03' and acct6 is null and Act51LineId is null

                update GLAccts
                set Act51LineId=27
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='130' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=27
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='130' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=30
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='134' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=31
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='135' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=32
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='136' and acct5 ='01' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=32
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='136' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=32
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='136' and acct5 ='03' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=33
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='137' and acct5 ='01' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=33
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='137' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=33
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='137' and acct5 ='03' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=34
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='138' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=35
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='139' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=36
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='140' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=37
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='141' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=38
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='142' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=39
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='143' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=42
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='146' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null
                update GLAccts
                set Act51LineId=43
                where acct1='201' and acct2='0' and Acct3='130' and acct4 ='147' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType='A' and Act51LineId is null


                update GLAccts
                set Act51LineId=59
                where acct1='201' and acct2='0' and Acct3='403' and acct4 ='403' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=65
                where acct1='201' and acct2='0' and Acct3='450' and acct4 ='451' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=68
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='510' and acct5 ='071' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=69
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='511' and acct5 ='071' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=71
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='510' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=72
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='511' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=74
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='510' and acct5 ='091' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=75
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='511' and acct5 ='091' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=77
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='510' and acct5 ='05' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=78
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='511' and acct5 ='05' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=80
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='510' and acct5 ='14' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=81
                where acct1='201' and acct2='0' and Acct3='501' and acct4 ='511' and acct5 ='14' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=86
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='546' and acct5 ='01' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=88
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='546' and acct5 ='06' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=90
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='546' and acct5 ='04' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=91
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='546' and acct5 ='05' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=92
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='546' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=93
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='546' and acct5 ='03' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=94
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='547' and acct5 ='01' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=95
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='547' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=99
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='549' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=100
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='549' and acct5 ='03' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=101
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='550' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=102
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='550' and acct5 ='03' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=103
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='551' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=105
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='548' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=106
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='548' and acct5 ='03' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=106
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='548' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=107
                where acct1='201' and acct2='0' and Acct3='539' and acct4 ='552' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=109
                where acct1='201' and acct2='0' and Acct3='539' and acct4  between '552' and '579' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null


                update GLAccts
                set Act51LineId=114
                where acct1='201' and acct2='0' and Acct3='580' and acct4 ='583' and acct5 in ('01P','02P','03P','04P','05P','06P','07P','08P','09P','10P','11P',
                '12P','13P','14P','15P','16P') and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=115
                where acct1='201' and acct2='0' and Acct3='580' and acct4 ='583' and acct5 in ('01L','02L','03L','04L','05L','06L','07L','08L','09L','10L','11L',
                '12L','13L','14L','15L','16L')  and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=116
                where acct1='201' and acct2='0' and Acct3='580' and acct4 ='583' and acct5 in ('01M','02M','03M','04M','05M','06M','07M','08M','09M','10M','11M',
                '12M','13M','14M','15M','16M')  and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=119
                where acct1='201' and acct2='0' and Acct3='580' and acct4 ='584' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=121
                where acct1='201' and acct2='0' and Acct3='627' and acct4 ='627' and acct5 ='01' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=123
                where acct1='201' and acct2='0' and Acct3='627' and acct4 ='627' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=126
                where acct1='201' and acct2='0' and Acct3='600' and acct4 ='643' and acct5  between '0' and '02'  and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=129
                where acct1='201' and acct2='0' and Acct3='628' and acct4 ='628' and acct5  between '01' and '02'  and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=130
                where acct1='201' and acct2='0' and Acct3='664' and acct4 ='665' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=135
                where acct1='201' and acct2='0' and Acct3='664' and acct4 ='667' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=135
                where acct1='201' and acct2='0' and Acct3='671' and acct4 ='677' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=136
                where acct1='201' and acct2='0' and Acct3='671' and acct4 ='672' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=139
                where acct1='201' and acct2='0' and Acct3='671' and acct4 ='673' and acct5 ='01' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=139
                where acct1='201' and acct2='0' and Acct3='671' and acct4 ='673' and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=144
                where acct1='201' and acct2='0' and Acct3='671' and acct4 ='687' and acct5 ='0' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=147
                where acct1='201' and acct2='0' and Acct3='671' and acct4 ='693' and acct5 ='01' and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=162
                where acct1='201' and acct2='0' and Acct3='671' and acct4 ='675' and acct5  between '0' and '02'  and acct6 ='0' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=171
                where acct1='201' and acct2='0' and Acct3='695' and acct4 ='697' and acct5='0' and acct6 ='0' and acct7 between '0' and '01' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=174
                where acct1='201' and acct2='0' and Acct3='695' and acct4 ='697' and acct5='0' and acct6 ='0' and acct7 ='02' and acct8 is null and Act51LineId is null


                update GLAccts
                set Act51LineId=176
                where acct1='201' and acct2='0' and Acct3='480' and acct4 ='481' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=177
                where acct1='201' and acct2='0' and Acct3='450' and acct4 ='452' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=178
                where acct1='201' and acct2='0' and Acct3='480' and acct4 ='482' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=179
                where acct1='201' and acct2='0' and Acct3='450' and acct4 ='453' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=180
                where acct1='201' and acct2='0' and Acct3='480' and acct4 ='483' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=181
                where acct1='201' and acct2='0' and Acct3='450' and acct4 ='456' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=182
                where acct1='201' and acct2='0' and Acct3='480' and acct4 ='486' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=183
                where acct1='201' and acct2='0' and Acct3='450' and acct4 ='454' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=184
                where acct1='201' and acct2='0' and Acct3='480' and acct4 ='484' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=183
                where acct1='201' and acct2='0' and Acct3='450' and acct4 ='455' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=184
                where acct1='201' and acct2='0' and Acct3='480' and acct4 ='485' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=183
                where acct1='201' and acct2='0' and Acct3='450' and acct4 ='457' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=184
                where acct1='201' and acct2='0' and Acct3='480' and acct4 ='487' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=185
                where acct1='201' and acct2='0' and Acct3='458' and acct4 ='459' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=186
                where acct1='201' and acct2='0' and Acct3='488' and acct4 ='489' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=187
                where acct1='201' and acct2='0' and Acct3='458' and acct4 ='460' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=188
                where acct1='201' and acct2='0' and Acct3='488' and acct4 ='490' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=189
                where acct1='201' and acct2='0' and Acct3='458' and acct4 ='463' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=190
                where acct1='201' and acct2='0' and Acct3='488' and acct4 ='493' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=191
                where acct1='201' and acct2='0' and Acct3='458' and acct4 ='461' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=192
                where acct1='201' and acct2='0' and Acct3='488' and acct4 ='491' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=193
                where acct1='201' and acct2='0' and Acct3='458' and acct4 ='464' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=194
                where acct1='201' and acct2='0' and Acct3='488' and acct4 ='494' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=195
                where acct1='201' and acct2='0' and Acct3='458' and acct4 ='462' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=196
                where acct1='201' and acct2='0' and Acct3='488' and acct4 ='492' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=195
                where acct1='201' and acct2='0' and Acct3='458' and acct4 ='465' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=196
                where acct1='201' and acct2='0' and Acct3='488' and acct4 ='495' and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=208
                where acct1='201' and acct2='0' and Acct3 in ('517','A517') and acct4 in ('517','A517') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=210
                where acct1='201' and acct2='0' and Acct3 in ('518','A518') and acct4 in ('518','A518') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=221
                where acct1='201' and acct2='0' and Acct3='905' and acct4 ='905' and acct5='0' and acct6 ='992' and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=224
                where acct1='201' and acct2='0' and Acct3='905' and acct4 ='905' and acct5='0' and acct6 ='996' and acct7 is null and Act51LineId is null

                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0100' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0100' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0109' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0109' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0119' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0119' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0121' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0121' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0122' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0122' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0124' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0124' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0126' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0126' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0132' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0132' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0139' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0139' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0185' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0185' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0186' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0186' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0197' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0197' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=197
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0199' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=198
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0199' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=199
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0130' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=200
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0130' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=199
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0151' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=200
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0151' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=201
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0138' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=202
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0138' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=203
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0141' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=204
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0141' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=203
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0144' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=204
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0144' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=203
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 ='0149' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=204
                where acct1='201' and acct2='0' and Acct3='496' and acct4 ='497'  and acct6 ='0149' and acct7 ='0' and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=205
                where acct1='201' and acct2='0' and Acct3='466' and acct4 ='467'  and acct6 between '0160'and '0169' and acct7 in ('0','01') and acct8 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=206
                where acct1='201' and acct2='0' and Acct3 in ('496','A496') and acct4 in ('497','A497') and acct6 between '0160'and '0169' and acct7 in ('0','01') and acct8 is null and Act51LineId is null

                update GLAccts
                set Act51LineId=231
                where acct1='201' and acct2='0' and Acct3 in ('390','A390') and acct4 in ('390','A390') and acct5 ='01' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType in ('F','E') and Act51LineId is null
                update GLAccts
                set Act51LineId=232
                where acct1='201' and acct2='0' and Acct3 in ('390','A390') and acct4 in ('390','A390') and acct5 ='02' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType in ('F','E') and Act51LineId is null
                update GLAccts
                set Act51LineId=233
                where acct1='201' and acct2='0' and Acct3 in ('390','A390')  and acct4 in ('390','A390') and acct5 ='03' and acct6 ='0' and acct7 ='0' and acct8 is null 
                and AcctType in ('F','E') and Act51LineId is null


                update GLAccts
                set Act51LineId=240
                where acct1='201' and acct2='0' and Acct3 in ('510','A510') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=241
                where acct1='201' and acct2='0' and Acct3 in ('511','A511') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=242
                where acct1='201' and acct2='0' and Acct3 in ('512','A512') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=246
                where acct1='201' and acct2='0' and Acct3 in ('458','A458') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=247
                where acct1='201' and acct2='0' and Acct3 in ('488','A488') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=249
                where acct1='201' and acct2='0' and Acct3 in ('466','A466') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=250
                where acct1='201' and acct2='0' and Acct3 in ('496','A496') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=254
                where acct1='201' and acct2='0' and Acct3='109' and acct4 ='109' and acct5 ='0' and acct6 ='001' and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=257
                where acct1='201' and acct2='0' and Acct3 in ('517','A517') and acct4 in ('517','A517') and acct5 ='0' and acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=257
                where acct1='201' and acct2='0' and Acct3 in ('518','A518') and acct4 in ('518','A518') and acct5 ='0' and acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=263
                where acct1='201' and acct2='0' and Acct3 in ('511','A511') and acct4 in ('511','A511') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=263
                where acct1='201' and acct2='0' and Acct3 in ('510','A510') and acct4 in ('510','A510') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=263
                where acct1='201' and acct2='0' and Acct3 in ('514','A514') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=263
                where acct1='201' and acct2='0' and Acct3 in ('515','A515') and acct4 in ('515','A515') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=263
                where acct1='201' and acct2='0' and Acct3 in ('900','A900') and acct4 in ('900','A900') and acct5 is null and Act51LineId is null


                update GLAccts
                set Act51LineId=269
                where acct1='201' and acct2='0' and Acct3 in ('451','A451') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=272
                where acct1='201' and acct2='0' and Acct3 in ('480','A480') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=275
                where acct1='201' and acct2='0' and Acct3 in ('109','A109') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=275
                where acct1='201' and acct2='0' and Acct3 in ('110','A110') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=275
                where acct1='201' and acct2='0' and Acct3 in ('110','A110') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=279
                where acct1='201' and acct2='0' and Acct3 in ('515','A515') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=280
                where acct1='201' and acct2='0' and Acct3 in ('517','A517') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=282
                where acct1='201' and acct2='0' and Acct3 in ('900','A900') and acct4 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=283
                where acct1='201' and acct2='0' and Acct3 in ('514','A514') and Acct4 in ('514','A514') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=283
                where acct1='201' and acct2='0' and Acct3 in ('518','A518') and Acct4 in ('518','A518') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=283
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct4 in ('513','A513') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=284
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('709','A709','710','A710','711','A711','712','A712'
                ,'713','A713','714','A714') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=285
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('719','A719') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=286
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('715','A715','718','A718') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=287
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('716','A716') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=288
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('717','A717') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=289
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and (Acct6 > '719' or Acct6>'A719') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=290
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('709','A709','710','A710','711','A711','712','A712'
                ,'713','A713','714','A714') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=291
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('719','A719') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=292
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('715','A715','718','A718') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=293
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('716','A716') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=294
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('717','A717') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=295
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and (Acct6 > '719' or Acct6>'A719') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=296
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('709','A709','710','A710','711','A711','712','A712'
                ,'713','A713','714','A714') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=297
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('719','A719') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=298
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('715','A715','718','A718') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=299
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('716','A716') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=300
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and Acct6 in ('717','A717') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=301
                where acct1='201' and acct2='0' and Acct3 in ('513','A513') and (Acct6 > '719' or Acct6>'A719') and acct7 is null and Act51LineId is null


                update GLAccts
                set Act51LineId=306
                where acct1='201' and acct2='0' and Acct3 in ('514','A514') and Acct6 in ('790','A790') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=307
                where acct1='201' and acct2='0' and Acct3 in ('514','A514') and Acct6 in ('791','A791') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=308
                where acct1='201' and acct2='0' and Acct3 in ('514','A514') and Acct6 in ('882','A882') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=309
                where acct1='201' and acct2='0' and Acct3 in ('514','A514') and Acct6 in ('716','A716') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=310
                where acct1='201' and acct2='0' and Acct3 in ('514','A514') and Acct6 not in ('790','A790','791','A791','882','A882','716','A716') and acct7 is null and Act51LineId is null


                update GLAccts
                set Act51LineId=5
                where acct1='201' and acct2='0' and Acct3 in ('078','A078') and Acct4 in ('078','A078') and Acct5 in ('01','01A') and acct6 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=6
                where acct1='201' and acct2='0' and Acct3 in ('078','A078') and Acct4 in ('078','A078') and Acct5 in ('02','02A') and acct6 is null and Act51LineId is null

                update GLAccts
                set Act51LineId=355
                where acct1='201' and acct2='0' and Acct3 in ('671','A671') and Acct4 in ('689','A689') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=358
                where acct1='201' and acct2='0' and Acct3 in ('671','A671') and Acct4 in ('690','A690') and acct5 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=361
                where acct1='201' and acct2='0' and Acct3 in ('130','A130') and Acct4  is null and Act51LineId is null
                update GLAccts
                set Act51LineId=364
                where acct1='201' and acct2='0' and Acct3 in ('671','A671') and Acct4 in ('693','A693') and  Acct5  is null and Act51LineId is null

                update GLAccts
                set Act51LineId=365
                where acct1='201' and acct2='0' and Acct3 in ('539') and Acct4 in ('546') and Acct5 in ('01') and Acct6 in ('0','00') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=365
                where acct1='201' and acct2='0' and Acct3 in ('539') and Acct4 in ('546') and Acct5 in ('02') and Acct6 in ('0','00') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=365
                where acct1='201' and acct2='0' and Acct3 in ('539') and Acct4 in ('546') and Acct5 in ('03') and Acct6 in ('0','00') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=365
                where acct1='201' and acct2='0' and Acct3 in ('539') and Acct4 in ('546') and Acct5 in ('04') and Acct6 in ('0','00') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=365
                where acct1='201' and acct2='0' and Acct3 in ('539') and Acct4 in ('546') and Acct5 in ('05') and Acct6 in ('0','00') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=365
                where acct1='201' and acct2='0' and Acct3 in ('539') and Acct4 in ('546') and Acct5 in ('06') and Acct6 in ('0','00') and acct7 is null and Act51LineId is null
                update GLAccts
                set Act51LineId=366
                where acct1='201' and acct2='0' and Acct3 in ('501') and Acct4 is null and Act51LineId is null

                update GLAccts
                set Act51LineId=373
                where acct1='201' and acct2='0' and Acct3 in ('600','A600') and Acct4 in ('646','A646') and Acct5  is null and Act51LineId is null
                update GLAccts
                set Act51LineId=374
                where acct1='201' and acct2='0' and Acct3 in ('600','A600') and Acct4 in ('629','A629') and Acct5  is null and Act51LineId is null
                update GLAccts
                set Act51LineId=375
                where acct1='201' and acct2='0' and Acct3 in ('600','A600') and Acct4 in ('691','A691' ) and Acct5  is null and Act51LineId is null
                update GLAccts
                set Act51LineId=376
                where acct1='201' and acct2='0' and Acct3 in ('600','A600') and Acct4 in ('630','A630') and Acct5  is null and Act51LineId is null",
                    0,
                    false);
            }
            catch (Exception ex)
            {
                // Hides the busy indicator before the error box, so the modal dialog is not shown
                // under the busy overlay.
                HideBusy(true);

                // Logged before the modal dialog, so the failure is recorded regardless of how
                // long the box stays open.
                _logger?.LogError(ex, "An error occurred when filling in the missing Act 51 assignments.");
                // Carries the exception into the box for the user. The wording matches the log
                // entry so the two can be matched up.
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(
                    WpfWindow,
                    " An error occurred when filling in the missing Act 51 assignments.",
                    "Error Assigning Act 51 Lines",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    exception: ex);
                // Returns so the success box is shown only when the whole batch call completed
                // without throwing.
                return;
            }

            // Reached only when ExecuteNonQueryAsync returned normally.
            HideBusy();

            // Like the clear command, this box depends only on the call returning without an
            // exception; the row count is not checked. A second run in which every matching row is
            // already assigned changes nothing, yet still shows this same success message.
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Missing Act 51 assignments filled successfully.", "Success", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }



        #endregion

        #region Methods

        /// <summary>
        /// Loads the window and then applies the ChangeAct51Assignments security rights. On any
        /// failure it reports the error and closes the window instead of leaving a half-loaded tool
        /// open.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            // A single try covers both the base load and the rights refresh, so a failure in
            // either takes the same close path.
            try
            {
                // Shown before the base load, so the indicator also covers whatever the base class
                // loads.
                ShowBusy("Loading Window");

                // Must finish before the rights refresh, which runs only after the base class has
                // completed its own loading.
                await base.OnLoadedAsync(passed);

                // Rights are tied to the ChangeAct51Assignments menu id. Access to the tool
                // depends on the current user's rights for that entry.
                RefreshUserSecurityRights(MenuId.ChangeAct51Assignments);

                // Reached only if both the base load and the rights refresh succeeded.
                HideBusy();
            }
            catch (Exception ex)
            {
                // Hides the busy indicator before the error box so the modal dialog is not
                // covered.
                HideBusy(true);

                // Logged before the dialog, so the failure is recorded even if the window is then
                // closed.
                _logger?.LogError(ex, "Unable to load Change Act 51 Assignments.");
                // Shows the exception to the user before the window is closed below.
                CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(WpfWindow, "Unable to load Change Act 51 Assignments.", "Load Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, exception: ex);
                // Set before Close, so it is already true when the window closes on this failure
                // path, just as on a normal load.
                IsLoadedCompleted = true;
                // Closes the window so the user cannot run either command when loading or the
                // rights check failed.
                WpfWindow.Close();
                // Returns right after Close so nothing else in this method runs against a closed
                // window.
                return;
            }
        }

        #endregion
    }
}
