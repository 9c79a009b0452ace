/*
 * Routes error reports to up to three places: the attached debugger, an optional message box shown
 * through IMessageBoxService, and a log4net logger named after the type argument T. Each public
 * overload picks its targets. The message-only overload never writes to the log, and the
 * exception-only overload never shows a box. The log calls first check whether their level is
 * enabled.
 */
using DravelorReportViewer.Interfaces;
using System;
using System.Diagnostics;

using log4net;

namespace DravelorReportViewer.Helpers
{
    public class ExceptionLogger
    {
        #region Initialization
        private static ILog GetLog<T>()
        {
            return LogManager.GetLogger(typeof(T));
        }
        #endregion

        // Show custom error message to user if exceptions occur.
        private static void LogNewException(IMessageBoxService msgBoxService = null, object ownerWindow = null, string errorMessage = null, string errorTitle = null, Exception err = null, bool onlyShowMessageOnDebug = false)
        {
            // With a debugger attached, every call writes the exception to debug output and
            // breaks, even when err is null or no message will be shown.
            if (Debugger.IsAttached)
            {
                Debug.WriteLine(err?.Message + err?.StackTrace);
                Debugger.Break();
            }

            // If flag is TRUE, break at message showing and show only on debugger attached.
            if (!onlyShowMessageOnDebug)
            {
                // When onlyShowMessageOnDebug is true no box is shown at all; a null service also
                // skips the box.
                if (msgBoxService == null)
                    return;

                msgBoxService.ShowWithResult(ownerWindow, errorMessage, errorTitle, MsgBoxButton.OK, MsgBoxImage.Hand);
            }
        }

        public static void LogException(IMessageBoxService msgBoxService, object ownerWindow, string errorMessage, string errorTitle)
        {
            LogNewException(msgBoxService, ownerWindow, errorMessage, errorTitle);
        }

        /// <summary>
        /// Never shows a message box; it logs at Error level under T's logger when that level is
        /// enabled.
        /// </summary>
        public static void LogException<T>(Exception err)
        {
            LogNewException(err: err, onlyShowMessageOnDebug: true);
            ILog log = GetLog<T>();
            if (log.IsErrorEnabled) log.Error(err.Message, err);
        }

        public static void LogException<T>(IMessageBoxService msgBoxService, object ownerWindow, string errorMessage, string errorTitle, Exception err, bool onlyShowMessageOnDebug = false)
        {
            LogNewException(msgBoxService, ownerWindow, errorMessage, errorTitle, err, onlyShowMessageOnDebug);
            ILog log = GetLog<T>();
            if (log.IsErrorEnabled) log.Error(err.Message, err);
        }

        /// <summary>
        /// Logs only the text, with no exception, debugger break or message box.
        /// </summary>
        public static void LogError<T>(string message)
        {
            ILog log = GetLog<T>();
            if (log.IsErrorEnabled) log.Error(message);
        }

        public static void LogWarningMessage<T>(string message)
        {
            ILog log = GetLog<T>();

            if (log.IsWarnEnabled)
                log.Warn(message);
        }

        public static void LogInfoMessage<T>(string message)
        {
            ILog log = GetLog<T>();

            if (log.IsInfoEnabled)
                log.Info(message);
        }
    }
}
