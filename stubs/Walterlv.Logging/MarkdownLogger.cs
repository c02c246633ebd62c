// Small working replacement for the parts of Walterlv.Logging and Walterlv.Logging.Markdown that the
// programs call, which no registry serves: messages and errors appended to Markdown log files.
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Walterlv.Logging
{
    public interface ILogger
    {
        void Message(string text, [CallerMemberName] string callerMemberName = "");

        void Error(string text, Exception? exception, [CallerMemberName] string callerMemberName = "");

        void Error(Exception exception, string? text = null, [CallerMemberName] string callerMemberName = "");
    }
}

namespace Walterlv.Logging.Markdown
{
    /// <summary>
    /// Appends every message and error to the info log, and every error with its exception to the
    /// error log. Each entry ends with the separator string.
    /// </summary>
    public class MarkdownLogger : ILogger
    {
        private readonly object _locker = new object();
        private readonly FileInfo _infoLog;
        private readonly FileInfo _errorLog;
        private readonly string _separatorString;

        public MarkdownLogger(FileInfo infoLog, FileInfo errorLog, string separatorString)
        {
            _infoLog = infoLog;
            _errorLog = errorLog;
            _separatorString = separatorString;
        }

        public void Message(string text, string callerMemberName = "")
        {
            string entry = Format(text, callerMemberName);
            lock (_locker)
            {
                File.AppendAllText(_infoLog.FullName, entry);
            }
        }

        public void Error(string text, Exception? exception, string callerMemberName = "")
        {
            string entry = Format(text, callerMemberName);
            lock (_locker)
            {
                File.AppendAllText(_infoLog.FullName, entry);
                File.AppendAllText(_errorLog.FullName,
                    exception == null ? entry : entry + "```" + _separatorString + exception + _separatorString + "```" + _separatorString);
            }
        }

        public void Error(Exception exception, string? text = null, string callerMemberName = "")
        {
            Error(text ?? exception.Message, exception, callerMemberName);
        }

        private string Format(string text, string callerMemberName)
        {
            return $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{callerMemberName}] {text}{_separatorString}";
        }
    }
}
