using System;
using System.Runtime.CompilerServices;

namespace FenleVik.Core.Loggers
{
    /// <summary>
    ///     ILog writing to the debug output.
    /// </summary>
    public class DebugLog : ILog
    {
        private string name;

        public void SetName(string loggerName) => name = loggerName;
        public void Trace(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0) => Write(LogLevel.Trace, message, memberName, sourceLineNumber);
        public void Debug(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0) => Write(LogLevel.Debug, message, memberName, sourceLineNumber);
        public void Info(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0) => Write(LogLevel.Info, message, memberName, sourceLineNumber);
        public void Warning(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0) => Write(LogLevel.Warning, message, memberName, sourceLineNumber);
        public void Error(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0) => Write(LogLevel.Error, message, memberName, sourceLineNumber);
        public void Exception(Exception exception, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0) => Write(LogLevel.Error, exception.ToString(), memberName, sourceLineNumber);
        public void Fatal(string message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0) => Write(LogLevel.FatalError, message, memberName, sourceLineNumber);

        private void Write(LogLevel level, string message, string memberName, int sourceLineNumber)
        {
            System.Diagnostics.Debug.WriteLine($"{level} {name}.{memberName}:{sourceLineNumber} {message}");
        }
    }
}
