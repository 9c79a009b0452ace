/*
 * Test screen for journal locking. Loading the window creates a shared JournalLock, and the lock
 * and unlock commands act on it using the entered SoeString and JrnlNbr. The stress test starts
 * 990 attempts, each with its own connection and lock. All of them wait on one event so they
 * contend at once, and the test then lists in DisplayMessage which ones got the lock.
 */
namespace WelraBex.Modules.Tools
{
    using CogUiFramework.CogUiBase.CogWindow;
    using CogUiFramework.CogUiBase.WpfMessageBox;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using Common;
    using Microsoft.Extensions.Logging;
    using Galteza.Data;
    using Galteza.Data.Common;
    using Galteza.Data.Tables;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using WahooORM;

    public partial class LockJournalViewModel : GaltezaBaseViewModel
    {
        private readonly ILogger<LockJournalViewModel>? _logger;
        [ObservableProperty]
        private int _jrnlNbr;
        [ObservableProperty]
        private string? _displayMessage;
        [ObservableProperty]
        private string? _soeString;
        /// <summary>
        /// Starts unsignalled and is never reset here, so only the first test run holds the
        /// attempts back until all have been created.
        /// </summary>
        ManualResetEvent waitHandle = new ManualResetEvent(false);
        /// <summary>
        /// Indexed by attempt number. Only slots 0 to 989 are written; the report still reads all
        /// 1000.
        /// </summary>
        readonly bool[] threadresults = new bool[1000];
        readonly bool[] threadfinish = new bool[1000];
        private JournalLock? _journalLock; 
        public LockJournalViewModel(ILogger<LockJournalViewModel> logger) : this()
        {
            _logger = logger;
        }
        
        public LockJournalViewModel()
        {
        }

        [RelayCommand]
        public async Task LoadJournalAsync()
        {
            DisplayMessage = string.Empty;
            // _journalLock is set only in OnLoadedAsync; before that, or after a load failure, the command
            // does nothing.
            if (_journalLock == null) { return; }
            (bool Found, int RecordId) r = await _journalLock.LockAsync(SoeString ?? string.Empty, JrnlNbr, false);

            // A false Found is reported as the journal already being locked.
            if (!r.Found)
            {
                DisplayMessage = "Journal already locked";
            }
        } // LoadJournalAsync

        [RelayCommand]
        public async Task UnlockJournalAsync()
        {
            if (_journalLock == null) { return; }
            bool unlocked = await _journalLock.UnlockAsync();
            if (!unlocked)
            {
                DisplayMessage = "Unable to unlock Jorunal ";
            }
        } // UnlockJournalAsync


        [RelayCommand]
        public async Task LockJournalTestAsync()
        {
            Task[] tasks = new Task[990];
            for (int i = 0; i < 990; i++)
            {
                int currentIndex = i; // Copy the current index
                // Resets the flag before the task starts, so the polling loop cannot see a true
                // value left over from an earlier run.
                threadfinish[currentIndex] = false;
                // The Task wraps an async lambda, so it completes when the lambda first suspends,
                // not when the attempt ends. The finally block sets the finish flag even if the
                // attempt throws, and the polling loop below relies on that flag.
                tasks[currentIndex] = new Task(async () => { try { await AttemptLockAsync(currentIndex); } catch (Exception e) { _logger?.LogError(e, "Lock journal test attempt failed."); } finally { threadfinish[currentIndex] = true; } });
                tasks[currentIndex].Start();
            }
            waitHandle.Set(); // Signal all threads to start.
            await Task.Yield(); // yield.
            // Waits only until every lambda has suspended; the actual completion is tracked by
            // threadfinish.
            Task.WaitAll(tasks);
            bool alldone = false;
            while (!alldone)
            {
                int i = 0;
                // Stops at the first unfinished attempt, so i reaches 990 only when every flag is
                // true. The loop yields between scans.
                for (; i < 990; i++) { if (!threadfinish[i]) { break; } }
                if (i == 990) { alldone = true; }
                await Task.Yield();
            } //while(!alldone)
            DisplayMessage = string.Empty;
            int attemptIndex = 0;
            // If attempts 0 and 7 got the lock, the message becomes " thread 0  thread 7
            // Finished".
            foreach (bool gotLock in threadresults) { if (gotLock) { DisplayMessage += $" thread {attemptIndex} "; } attemptIndex++; }
            DisplayMessage += " Finished";
        } // LockJournalTestAsync

        [RelayCommand]
        public async Task UnlockTestAsync()
        {
            if (_journalLock == null) { return; }
            // Deletes every row in JournalLocks, not just this screen's lock, then releases _journalLock's
            // own hold.
            await WahooConnection.ExecuteNonQueryAsync("delete from JournalLocks") ;
            await _journalLock.UnlockAsync();
            DisplayMessage ="cleared all locks";
        } // UnlockTestAsync

        private async Task AttemptLockAsync(int i)
        {
            if (_journalLock == null) { return; }
            
            // Each attempt gets its own connection and JournalLock so the attempts compete as
            // separate callers rather than sharing _journalLock.
            JournalLock attemptLock = new JournalLock(new DirectSqlCalls(StaticData.GetConnectionString(false)), WpfWindow, MenuId.DailyTransactions);
            // Blocks a pool thread until LockJournalTestAsync sets the event.
            waitHandle.WaitOne();
            (bool Found, int RecordId) lockResult = await attemptLock.LockAsync(SoeString ?? string.Empty, JrnlNbr, false);
            // Results are stored by index, so the report follows attempt order, not completion
            // order.
            threadresults[i] = lockResult.Found;
            threadfinish[i] = true;
        } // AttemptLockAsync


        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                // If the base load throws, this line is skipped and _journalLock stays null, so
                // every command except the stress test returns without doing anything.
                _journalLock = new JournalLock(WahooConnection, WpfWindow, MenuId.DailyTransactions);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Unable to load Test Lock Journals.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Test Lock Journals.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, e);
            }

        } // OnLoadedAsync 
    } // LockJournalViewModel class
} // WelraBex.Modules.Tools namespace
