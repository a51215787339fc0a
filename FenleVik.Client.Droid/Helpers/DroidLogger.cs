/*
 * Passes the app's ILog calls to NLog under the name given through SetName. The NLog logger is
 * created on the first log call and cached. Caller member name and line number are accepted but
 * not forwarded. Warning is mapped to NLog's Warn level and Exception to its Error level.
 */
using System;
using System.Runtime.CompilerServices;
using FenleVik.Core.Loggers;
using NLog;
using Logger = NLog.Logger;
using LogManager = NLog.LogManager;

namespace FenleVik.Client.Droid.Helpers
{
    public class DroidLogger : ILog
    {
        private string name;
        private Logger logger;
        /// <summary>
        /// Created once from the current name and then reused, so calling SetName after the first
        /// log call does not change the logger.
        /// </summary>
        private Logger Logger => logger ?? (logger = LogManager.GetLogger(name));

        /// <summary>
        /// Has to be called before the first log call to take effect.
        /// </summary>
        public void SetName(string loggerName)
        {
            name = loggerName;
        }

        /// <summary>
        /// The compiler fills memberName and sourceLineNumber at each call site; only the message
        /// reaches NLog.
        /// </summary>
        public void Trace(string message, [CallerMemberName] string memberName = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger.Trace(message);
        }

        public void Debug(string message, [CallerMemberName] string memberName = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger.Debug(message);
        }

        public void Info(string message, [CallerMemberName] string memberName = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger.Info(message);
        }

        public void Warning(string message, [CallerMemberName] string memberName = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger.Warn(message);
        }

        public void Error(string message, [CallerMemberName] string memberName = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger.Error(message);
        }

        public void Exception(Exception exception, [CallerMemberName] string memberName = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger.Error(exception);
        }

        public void Fatal(string message, [CallerMemberName] string memberName = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger.Fatal(message);
        }
    }
}
