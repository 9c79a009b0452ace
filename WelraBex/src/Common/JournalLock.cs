/*
 * Runs journal locking through the GaltezaJournalLocking stored procedure, covering locking,
 * marking pending, unlocking and listing locks. Each action method builds an EXEC string whose
 * @Action value comes from JournalLockingAction, runs it through a WahooTable, and branches on the
 * Success code in the first result row, showing a message box on failure. LockAsync and
 * MakeJournalPendingAsync store the soe and journal number in fields, and UnlockAsync falls back
 * on them when called without arguments, so one instance can lock and later unlock the same
 * journal. The three action methods catch exceptions and return a failure result, while
 * ListLocksAsync lets them propagate.
 */
namespace WelraBex.Common;

using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

public class JournalLock
{
    public enum JournalLockingAction { MakePending, Lock, Unlock, ListLocks }
    private ISqlInterfaceCalls _wahooConnection;
    private Window _msgOwner;
    private MenuId _menuItem;
    /// <summary>
    /// Together with _journalNbr, this holds the last target given to LockAsync or
    /// MakeJournalPendingAsync and is read by UnlockAsync when its own arguments are omitted.
    /// </summary>
    private string? _soe;
    private int? _journalNbr;
    public int UserId;
    public JournalLock(ISqlInterfaceCalls wahooConnection, Window? messageOwner = null, MenuId menuItem = default)
    {
        _wahooConnection = wahooConnection;
        // The owner may be null here and is passed unchanged to every WpfMessageBox.Show call.
        _msgOwner = messageOwner!;
        _menuItem = menuItem;
        // Captured once at construction. The WahooTable instances below read StaticData.GaltezaUserId
        // again on each call, so the two can differ if it changes.
        UserId = StaticData.GaltezaUserId;
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, so O'Neil becomes
    /// O''Neil, and null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string? value) => value?.Replace("'", "''") ?? string.Empty;

    /// <summary>
    /// Success code 0 shows the error and fails, and codes 1 and 3 succeed. Code 2 means another
    /// journal (row.JrnlNbr) is pending for this soe. In that case, with dopending set, the user
    /// may choose to lock that journal instead, and its number is returned.
    /// </summary>
    public async Task<(bool success, int rtnjournalNbr)> LockAsync(string soe, int journalNbr, bool dopending = false)
    {
        try
        {
            _soe = soe;
            _journalNbr = journalNbr;
            using (WahooTable<JrnlLockResults> journalResultsTable = new(_wahooConnection) { UserId = StaticData.GaltezaUserId })
            {
                var sql = $"EXEC GaltezaJournalLocking @Action={(int)JournalLockingAction.Lock}, " + $"@UserId={UserId}, @MenuId={(int)_menuItem}, @Soe='{EscapeSql(soe)}', @JournalNbr={journalNbr}, @MachineName='{EscapeSql(SecurityRepository.GetMachineName())}'";
                await journalResultsTable.PrepareWahooQueryAndReadResults(sql);
                // If the procedure returns no rows, indexing throws and the catch returns false
                // without any message.
                var row = journalResultsTable.Rows[0];
                if (row.Success == 0)
                {
                    _ = WpfMessageBox.Show(_msgOwner, !string.IsNullOrEmpty(row.ErrorMessage) ? row.ErrorMessage : $"There was an issue locking Journal {journalNbr}", "Unable to Lock Journal");
                    return (false, journalNbr);
                }
                else if (row.Success == 1)
                {
                    return (true, journalNbr);
                }
                else if (row.Success == 2)
                {
                    if (dopending)
                    {
                        var process = WpfMessageBox.Show(_msgOwner, $"Journal {row.JrnlNbr} is pending for {soe}, click yes to load Journal {row.JrnlNbr}.",
                            "Pending Journal Found", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No);
                        if (process == System.Windows.MessageBoxResult.Yes)
                        {
                            // The nested call passes dopending as false, so a second code 2 cannot
                            // prompt again and recursion stops after one level.
                            var item = await LockAsync(soe, row.JrnlNbr);
                            if (item.success)
                            {
                                return (true, item.rtnjournalNbr);
                            }
                        }
                    }
                }
                else if (row.Success == 3)
                {
                    return (true, journalNbr);
                }
            }
            // Reached on code 2 when dopending is off, when the user answers No, or when the
            // nested lock fails, and on any code outside 0 to 3, with no message shown.
            return (false, journalNbr);
        }
        catch
        {
            return (false, journalNbr);
        }
    }
    public async Task<(bool success, int rtnjournalNbr)> MakeJournalPendingAsync(string soe, int journalNbr, string? machineName = null)
    {
        try
        {
            _soe = soe;
            _journalNbr = journalNbr;
            using (WahooTable<JrnlLockResults> journalResultsTable = new(_wahooConnection) { UserId = StaticData.GaltezaUserId })
            {
                // Defaults to this machine's name, but a caller may pass another machine's name to
                // act on its behalf.
                if (string.IsNullOrEmpty(machineName)) { machineName = SecurityRepository.GetMachineName(); }
                var sql = $"EXEC GaltezaJournalLocking @Action={(int)JournalLockingAction.MakePending}, " + $"@UserId={UserId}, @MenuId={(int)_menuItem}, @Soe='{EscapeSql(soe)}', @JournalNbr={journalNbr}, @MachineName='{EscapeSql(machineName)}'";
                await journalResultsTable.PrepareWahooQueryAndReadResults(sql);
                var row = journalResultsTable.Rows[0];
                if (row.Success == 0)
                {
                    _ = WpfMessageBox.Show(_msgOwner, !string.IsNullOrEmpty(row.ErrorMessage) ? row.ErrorMessage : $"There was an issue making Journal {journalNbr} pending.", "Unable To Make Journal Pending");
                    return (false, journalNbr);
                }
                else if (row.Success == 1)
                {
                    return (true, journalNbr);
                }
                else if (row.Success == 2)
                {
                    // The Yes/No answer is discarded, and the returned number is the pending
                    // journal that blocked the request rather than the one asked for.
                    _ = WpfMessageBox.Show(_msgOwner, $"Journal {row.JrnlNbr} is pending for {soe}. Could not set Journal {journalNbr} to pending.",
                       "Pending Journal Found", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No);
                    return (false, row.JrnlNbr);
                }
                else if (row.Success == 3)
                {
                    return (true, journalNbr);
                }
                else
                {
                    // Covers any Success code outside 0 to 3, showing the procedure's own error
                    // message.
                    _ = WpfMessageBox.Show(_msgOwner, row.ErrorMessage, "Unable to set journal status to pending");
                    return (false, journalNbr);
                }
            }
        }
        catch
        {
            return (false, journalNbr);
        }
    }
    public async Task<bool> UnlockAsync(string? soe = null, int? journalNbr = null, string? machineName = null)
    {
        try
        {
            // Arguments overwrite the stored target only when supplied, so a bare UnlockAsync()
            // targets the journal from the last lock or pending call on this instance.
            if (!string.IsNullOrEmpty(soe)) { _soe = soe; }
            if (journalNbr.HasValue) { _journalNbr = journalNbr.Value; }

            using (WahooTable<JrnlLockResults> journalResultsTable = new(_wahooConnection) { UserId = StaticData.GaltezaUserId })
            {
                if (string.IsNullOrEmpty(machineName)) { machineName = SecurityRepository.GetMachineName(); }

                var sql = $"EXEC GaltezaJournalLocking @Action={(int)JournalLockingAction.Unlock}, " + $"@UserId={UserId}, @MenuId={(int)_menuItem}, @Soe='{EscapeSql(_soe)}', @JournalNbr={_journalNbr}, @MachineName='{EscapeSql(machineName)}'";

                await journalResultsTable.PrepareWahooQueryAndReadResults(sql);
                var row = journalResultsTable.Rows[0];
                // Only code 1 counts as success here, so code 3, which LockAsync treats as
                // success, is reported as an unlock failure.
                if (row.Success == 1)
                {
                    return true;
                }
                else
                {
                    _ = WpfMessageBox.Show(_msgOwner, row.ErrorMessage, "Unable to unlock journal");
                    return false;
                }
            }
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Only the machine, user and journal filters are sent to the procedure. The soe filter is
    /// applied afterward in memory. The user filter reads StaticData.GaltezaUserId at call time
    /// rather than the UserId field.
    /// </summary>
    public async Task<List<JournalLocks>> ListLocksAsync(bool currentUserOnly = true, string? soe = null, int? journalNbr = null, bool currentMachineOnly = false)
    {
        using var journalLocksTable = new WahooTable<JournalLocks>(_wahooConnection) { UserId = StaticData.GaltezaUserId };
        StringBuilder sbSql = new($"EXEC GaltezaJournalLocking @Action={(int)JournalLockingAction.ListLocks}");
        if (currentMachineOnly) { sbSql.Append($", @MachineName='{EscapeSql(SecurityRepository.GetMachineName())}'"); }
        if (currentUserOnly) { sbSql.Append($", @UserId={StaticData.GaltezaUserId}"); }
        if (journalNbr.HasValue) { sbSql.Append($", @JournalNbr={journalNbr}"); }

        await journalLocksTable.PrepareWahooQueryAndReadResults(sbSql.ToString());
        IEnumerable<JournalLocks> rows = journalLocksTable.Rows;
        if (!string.IsNullOrEmpty(soe))
        {
            // Compares soe case-insensitively, so "ab1" matches "AB1".
            rows = rows.Where(wh => wh.Soe.Equals(soe, System.StringComparison.OrdinalIgnoreCase));
        }

        // ToList materializes the lazy Where before the using declaration disposes
        // journalLocksTable on return.
        return rows.ToList();
    }
}
