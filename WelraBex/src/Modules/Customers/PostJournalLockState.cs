using Galteza.Data.Common;
using WelraBex.Common;

namespace WelraBex.Modules.Customers;

/// <summary>
/// Lock state of a posting journal as the invoice posting screen asks for it: whether a journal
/// is loaded (and so locked by the screen), and whether the journal's locks are held by this user
/// on this machine, so this user may keep adding to it.
/// </summary>
public static class PostJournalLockState
{
    extension(PostJournal journal)
    {
        public bool IsLocked => journal.JournalNbr > 0;

        /// <summary>Only the locks of the screen's own SOE count: another SOE's journal of the same number is not this one.</summary>
        public async Task<bool> CanAccessLockedJournal(string? soe)
        {
            var locks = await journal.JournalLock.ListLocksAsync(false, soe, journal.JournalNbr);
            var machine = SecurityRepository.GetMachineName();
            return locks.All(l => l.UserId == StaticData.GaltezaUserId &&
                                  string.Equals(l.MachineName, machine, StringComparison.OrdinalIgnoreCase));
        }
    }
}
