/*
 * Loads the email profiles a user may use and writes a profile back only when it has changed.
 * GetEmailProfilesAsync fills a WahooTable with every profile row that is shared or owned by the
 * given user id. SaveEmailProfileAsync updates a profile through such a table, so the table
 * returned by the load is the one to pass when saving.
 */
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Common
{
    public static class EmailController
    {
        public const string ConfidentialNotice = $"This message contains confidential information and is intended only for the email recipient."
            + $" If you are not the named addressee, you should not disseminate, distribute or copy this email."
            + $" Please notify the sender immediately if you have received this email by mistake and delete this email from your system."
            + $" Finally, the recipient should check this email and any attachments for the presence of viruses."
            + $" Dravelor Incorporated accepts no liability for any damage caused by any virus transmitted by this email.";

        public static async Task<WahooTable<EmailProfiles>?> GetEmailProfilesAsync(ISqlInterfaceCalls wahooConnection, int userId)
        {
            const string profileTable = nameof(EmailProfiles);

            var emailProfileTable = new WahooTable<EmailProfiles>(wahooConnection);

            // The result rows are read into the table object itself, which is then returned as the
            // result.
            await emailProfileTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {profileTable} WHERE Shared = 1 OR UserId = {userId}");

            return emailProfileTable;
        }

        public static async Task SaveEmailProfileAsync(WahooTable<EmailProfiles>? table, EmailProfiles profile)
        {
            // A null table or a profile with no pending changes makes this a no-op, so no update
            // is issued.
            if (table == null || !profile.HasPendingChanges())
                return;

            await table.UpdateAsync(profile);
        }
    }
}
