/*
 * Defines the logging contract: levels ordered from Trace = 0 up to FatalError, and a logger
 * interface with one method per level plus one for exceptions.
 */
using System;
using System.Runtime.CompilerServices;

namespace FenleVik.Core.Loggers
{
    public enum LogLevel
    {
        Trace = 0,
        Debug,
        Info,
        Warning,
        Error,
        FatalError
    }

    public interface ILog
    {
        void SetName(string loggerName);
        /// <summary>
        /// At each call site, C# fills the optional caller parameters with the calling member's
        /// name and source line, so callers pass only the message.
        /// </summary>
        void Trace(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0);
        void Debug(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0);
        void Info(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0);
        void Warning(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0);
        void Error(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0);
        /// <summary>
        /// Takes the exception object itself instead of message text.
        /// </summary>
        void Exception(Exception exception, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0);
        void Fatal(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0);
    }
}
