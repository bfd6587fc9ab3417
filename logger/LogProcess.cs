using System;

namespace logger
{
    /// <summary>
    /// A timed process opened by ULog.Do; instances are pooled per thread and reused.
    /// </summary>
    public sealed class LogProcess : IDisposable
    {
        internal ULog _Logs;
        internal bool _Disposed;

        public object[] Args;
        public string Name;
        /// <summary>
        /// Start time in UTC ticks.
        /// </summary>
        public long StartTime;
        public string Step;
        public object StepArgs;

        /// <summary>
        /// Ends the process once; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_Disposed)
            {
                _Disposed = true;
                ULog logs = _Logs;
                if (logs != null) logs.EndDo(this);
            }
        }
    }

    /// <summary>
    /// One entry, as handed to the ULogSystem.LogsCallback listeners.
    /// </summary>
    public class LogLine
    {
        public readonly ULog Log;
        public readonly Exception Exception;
        public readonly DateTime When;
        public readonly string LogName;
        public readonly string Text;
        public readonly LogLevel Level;

        public LogLine(ULog log, Exception exception, DateTime whenUtc, string logName, string text, LogLevel level)
        {
            Log = log;
            Exception = exception;
            When = whenUtc;
            LogName = logName;
            Text = text;
            Level = level;
        }
    }
}
