/*
 * Adds a login-history record for a user when logging is on. The row is stamped with the current
 * local time and the user name from StaticData, and the table is opened under StaticData's user
 * ID. Any failure comes back as ActivityLoggingFailedException.
 */
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Common;

public static class ActivityLogger
{
    public static async Task WriteLoginHistory(int userId, int activity, ISqlInterfaceCalls wahooConnection)
    {
        if (EnableActivityLogging)
        {
            try
            {
                using WahooTable<ReadLoginHistory> loginHistory = new(wahooConnection)
                {
                    UserId = StaticData.GaltezaUserId
                };
                await loginHistory.PrepareWahooQueryOnly("select * from LoginHistory where LoginId = 99999999", "LoginHistory");
                ReadLoginHistory history = loginHistory.NewRow(true);
                history.Activity = activity;
                history.UserId = userId;
                history.Username = StaticData.GaltezaUserName;
                history.LoginDate = DateTime.Now;
                await loginHistory.UpdateAsync();
            }
            catch (Exception e)
            {
                // Keeps the outer message but attaches the innermost exception, so any wrapping
                // exceptions in between are dropped.
                throw new ActivityLoggingFailedException(e.Message, e.GetBaseException());
            }
        }
    }

    /// <summary>
    /// Static and shared by every caller in the process; it starts out enabled.
    /// </summary>
    public static bool EnableActivityLogging { get; set; } = true;
}
