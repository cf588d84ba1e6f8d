/*
 * Static wrapper that sends every log call to one shared NLog logger, so callers need no logger of
 * their own. Each method maps to the NLog level of the same meaning, and Warning maps to Warn.
 */
using System;
using NLog;

namespace com.draravo.mobile.gastracker.Util
{
    public class DraravoLogger
    {
        #region Fields
        /// <summary>
        /// GetCurrentClassLogger names the logger after this class, so every entry carries that
        /// name rather than the caller's.
        /// </summary>
        private static readonly Logger sLogger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Public Methods
        public static void Debug(string message)
        {
            sLogger.Debug(message);
        }

        public static void Error(string message)
        {
            sLogger.Error(message);
        }

        /// <summary>
        /// Writes the exception into the text as "message - exc.Message exc.StackTrace" and does
        /// not pass it to NLog as an exception object; exc must not be null.
        /// </summary>
        public static void Error(string message, Exception exc)
        {
            sLogger.Error(string.Format("{0} - {1} {2}", message, exc.Message, exc.StackTrace));
        }

        public static void Info(string message)
        {
            sLogger.Info(message);
        }

        public static void Warning(string message)
        {
            sLogger.Warn(message);
        }
        #endregion
    }
}
