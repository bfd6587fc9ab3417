/*
 * Provides named log handles that tag each entry with user, session, endpoint and context ids and
 * pass it to a shared ULogSystem through RecordLogEntry. It also keeps a per-thread stack of timed
 * LogProcess records for nested operations. Do or DoAndLog pushes a record onto the calling
 * thread's stack and makes this log that thread's LastLog, DoStep and DoChange edit the innermost
 * record, and EndDo pops it, so these calls must nest in last-in, first-out order. Stacks live in
 * a static dictionary keyed by managed thread id, each ULog caches the last one it used, and
 * changes to a stack take a lock on it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LoadResources;

namespace logger
{
    public class ULog
    {
        public readonly ULogSystem LogSystem;
        /// <summary>
        /// Id fixed by the constructor for this instance; unlike _CtxId, nothing in this class
        /// clears it and CreateLog does not copy it.
        /// </summary>
        internal string _CtxLogId = "";


        /// <summary>
        /// Maximum number of open processes per thread; once Depth reaches it, Do and DoAndLog
        /// return null, so a 21st nested Do gets no slot.
        /// </summary>
        private const int __LOGPROCESS_MAX_DEPTH = 20;
        /// <summary>
        /// _CtxId stays null until StartLog and goes back to null after EndLog.
        /// </summary>
        internal string _LogName, _User, _SessionID, _RemoteEndPoint, _CtxId;

        /// <summary>
        /// Single counter behind both _CtxLogId and _CtxId; the lock makes each read-and-increment
        /// atomic, so no value is handed out twice.
        /// </summary>
        private static readonly object _IdSync = new object();
        private static long _GeneralId = 0L;

        /// <summary>
        /// Built at type initialisation with its own ULogSystem; ThreadLog falls back to it when
        /// the current thread has no LastLog.
        /// </summary>
        public static ULog AppLog = new ULogSystem().CreateLog("app");

        /// <summary>
        /// Stacks are added on a thread's first use and nothing in this class removes them.
        /// </summary>
        private static ConcurrentDictionary<int, LogProcessStack> _ProcessInfos =
            new ConcurrentDictionary<int, LogProcessStack>();

        public static ULog ThreadLog
        {
            get
            {
                // Even a read of ThreadLog registers an empty stack for the thread if none exists
                // yet.
                LogProcessStack processStack = _ProcessInfos.GetOrAdd(Thread.CurrentThread.ManagedThreadId,
                                                                      key => new LogProcessStack(key));

                // LastLog is set by Do and DoAndLog and is not reset by EndDo, so it is still
                // returned after the stack empties.
                ULog log = processStack.LastLog;
                if (log == null)
                    return AppLog;
                return log;
            }
        }

        /// <summary>
        /// Per-thread pool of process slots: Stack[0..Depth-1] are open, and higher slots hold
        /// cleared objects kept for reuse.
        /// </summary>
        public class LogProcessStack
        {
            public readonly int ThreadId;
            public LogProcess[] Stack = new LogProcess[__LOGPROCESS_MAX_DEPTH];
            /// <summary>
            /// Number of open processes, from 0 to __LOGPROCESS_MAX_DEPTH; Stack[Depth - 1] is the
            /// innermost.
            /// </summary>
            public int Depth;
            internal ULog LastLog;

            internal LogProcessStack(int threadId)
            {
                ThreadId = threadId;
            }
        }

        /// <summary>
        /// Every new log, including children made by CreateLog, takes a fresh value from the shared
        /// counter.
        /// </summary>
        internal ULog(ULogSystem systemLog, string logName)
        {
            LogSystem = systemLog;
            _LogName = logName;

            long curId;
            lock (_IdSync)
            {
                curId = _GeneralId++;
            }

            _CtxLogId = LogSystem.SystemCtxId + curId;
        }

        /// <summary>
        /// Read from the owning ULogSystem on each call, so changing the system flag affects every
        /// log that shares it.
        /// </summary>
        public bool DebugMode { get { return LogSystem._DebugMode; } }

        public string User
        {
            get { return _User; }
        }

        public string RemoteEndPoint
        {
            get { return _RemoteEndPoint; }
        }

        public string Name
        {
            get { return _LogName; }
        }

        public string CtxID
        {
            get { return _CtxId; }
        }

        #region EasyLog

        /// <summary>
        /// The child inherits user, endpoint, session and context id but gets its own _CtxLogId.
        /// </summary>
        public ULog CreateLog(string logName = null)
        {
            ULog log = new ULog(LogSystem, logName);
            log._User = _User;
            log._RemoteEndPoint = _RemoteEndPoint;
            log._SessionID = _SessionID;
            log._CtxId = _CtxId;
            // The constructor already stored logName; it is overwritten here so that a null name
            // falls back to this log's name.
            if (logName == null)
                log._LogName = _LogName;
            else
                log._LogName = logName;

            return log;
        }

        /// <summary>
        /// Renames the log, records an INFO entry that uses logName as its format text, then opens
        /// a new context id.
        /// </summary>
        public void StartLog(string logName, params object[] args)
        {
            _LogName = logName;
            // Recorded before the new _CtxId is assigned below.
            Info(logName, args);
            long curId;
            lock (_IdSync)
            {
                curId = _GeneralId++;
            }

            _CtxId = LogSystem.SystemCtxId + curId;
        }

        /// <summary>
        /// Returns the current context id and clears it, so a second call in a row returns null.
        /// </summary>
        public string EndLog()
        {
            string endCtx = _CtxId;
            if (endCtx != null)
                _CtxId = null;
            return endCtx;
        }

        /// <summary>
        /// Null arguments leave fields unchanged. The user identity is last-writer-wins in the
        /// order profile, service, device: for example, no_profil "12" with no_device "7" leaves
        /// _User as "device:7".
        /// </summary>
        public void SetInformation(
            string no_profil = null, string no_device = null, string no_service = null,
            string sessionID = null, IPEndPoint endPoint = null
            )
        {
            if (endPoint != null)
                _RemoteEndPoint = endPoint.ToString();

            if (no_profil != null)
                _User = "user:" + no_profil;

            if (no_service != null)
                _User = "rep:" + no_service;

            if (no_device != null)
                _User = "device:" + no_device;

            if (sessionID != null)
                _SessionID = sessionID;
        }

        /// <summary>
        /// Call sites are compiled only when DEBUG is defined, and even then the entry is recorded
        /// only in debug mode; no condition is tested, the text is just logged at DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public void Assert(string logTxt, params object[] args)
        {
            if (LogSystem._DebugMode)
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, (logTxt ?? "").StringFormat(args), null);
        }

        /// <summary>
        /// Exception-only entries pass a null message, and this overload uses ERR as the level.
        /// </summary>
        public void Log(Exception exception)
        {
            LogSystem.RecordLogEntry(LogLevel.ERR, this, null, exception);
        }

        public void Log(LogLevel logLevel, Exception exception)
        {
            LogSystem.RecordLogEntry(logLevel, this, null, exception);
        }

        /// <summary>
        /// Formatting and recording are skipped outside debug mode; a null logTxt is formatted as
        /// an empty string.
        /// </summary>
        public void Debug(string logTxt)
        {
            if (LogSystem._DebugMode)
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, (logTxt ?? "").StringFormat(), null);
        }

        public void Debug(string logTxt, object arg)
        {
            if (LogSystem._DebugMode)
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, (logTxt ?? "").StringFormat(arg), null);
        }

        public void Debug(string logTxt, object arg1, object arg2)
        {
            if (LogSystem._DebugMode)
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, (logTxt ?? "").StringFormat(arg1, arg2), null);
        }

        public void Debug(string logTxt, params object[] args)
        {
            if (LogSystem._DebugMode)
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, (logTxt ?? "").StringFormat(args), null);
        }

        /// <summary>
        /// WARN, ERR, CRITICAL and INFO entries are recorded whatever the debug flag is.
        /// </summary>
        public void Warning(string logTxt, params object[] args)
        {
            LogSystem.RecordLogEntry(LogLevel.WARN, this, (logTxt ?? "").StringFormat(args), null);
        }

        public void Error(string logTxt, params object[] args)
        {
            LogSystem.RecordLogEntry(LogLevel.ERR, this, (logTxt ?? "").StringFormat(args), null);
        }

        public void Critical(string logTxt, params object[] args)
        {
            LogSystem.RecordLogEntry(LogLevel.CRITICAL, this, (logTxt ?? "").StringFormat(args), null);
        }

        public void Warning(Exception ex)
        {
            LogSystem.RecordLogEntry(LogLevel.WARN, this, null, ex);
        }

        public void Error(Exception ex)
        {
            LogSystem.RecordLogEntry(LogLevel.ERR, this, null, ex);
        }

        public void Critical(Exception ex)
        {
            LogSystem.RecordLogEntry(LogLevel.CRITICAL, this, null, ex);
        }

        public void Warning(Exception ex, string logTxt, params object[] args)
        {
            LogSystem.RecordLogEntry(LogLevel.WARN, this, (logTxt ?? "").StringFormat(args), ex);
        }

        public void Error(Exception ex, string logTxt, params object[] args)
        {
            LogSystem.RecordLogEntry(LogLevel.ERR, this, (logTxt ?? "").StringFormat(args), ex);
        }

        public void Critical(Exception ex, string logTxt, params object[] args)
        {
            LogSystem.RecordLogEntry(LogLevel.CRITICAL, this, (logTxt ?? "").StringFormat(args), ex);
        }

        public void Info(string logTxt, params object[] args)
        {
            LogSystem.RecordLogEntry(LogLevel.INFO, this, (logTxt ?? "").StringFormat(args), null);
        }

        /// <summary>
        /// Only DEBUG is filtered by the flag; any other level passes straight through.
        /// </summary>
        public void Log(LogLevel typeLog, string logTxt)
        {
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode)
                LogSystem.RecordLogEntry(typeLog, this, (logTxt ?? "").StringFormat(), null);
        }

        public void Log(LogLevel typeLog, string logTxt, object arg)
        {
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode)
                LogSystem.RecordLogEntry(typeLog, this, (logTxt ?? "").StringFormat(arg), null);
        }

        public void Log(LogLevel typeLog, string logTxt, object arg1, object arg2)
        {
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode)
                LogSystem.RecordLogEntry(typeLog, this, (logTxt ?? "").StringFormat(arg1, arg2), null);
        }

        public void Log(LogLevel typeLog, string logTxt, params object[] args)
        {
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode)
                LogSystem.RecordLogEntry(typeLog, this, (logTxt ?? "").StringFormat(args), null);
        }

        public void Log(LogLevel typeLog, string logTxt, Exception exception, params object[] args)
        {
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode)
                LogSystem.RecordLogEntry(typeLog, this, (logTxt ?? "").StringFormat(args), exception);
        }

        #endregion

        #region LogPerformances

        /// <summary>
        /// ToArray copies the values but leaves them in the dictionary, and each stack returned is
        /// the live object its thread keeps changing.
        /// </summary>
        public static LogProcessStack[] DrainProcesses()
        {
            return _ProcessInfos.Values.ToArray();
        }

        /// <summary>
        /// Returns the calling thread's innermost open process, or null; Depth is read without
        /// taking the stack lock.
        /// </summary>
        public LogProcess TimeSinceLastDo()
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            // The cached stack is reused only if it belongs to the calling thread; a log used from
            // another thread fetches that thread's stack and replaces the cache.
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            // Stack[Depth - 1] is the innermost running process; null when none is open.
            return processStack.Depth > 0 ? processStack.Stack[processStack.Depth - 1] : null;
        }

        /// <summary>
        /// Labels the current step of the innermost process; with no open process the call does
        /// nothing.
        /// </summary>
        public void DoStep(string step)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            // The lock on the per-thread stack keeps the Depth check and the slot read together.
            lock (processStack)
            {
                if (processStack.Depth > 0)
                {
                    LogProcess curProc = processStack.Stack[processStack.Depth - 1];
                    if (curProc != null)
                        curProc.Step = step;
                }
            }
        }

        /// <summary>
        /// The single argument is stored as is, not wrapped in an array as the two-argument
        /// overload does.
        /// </summary>
        public void DoStep(string step, object arg)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            lock (processStack)
            {
                if (processStack.Depth > 0)
                {
                    LogProcess curProc = processStack.Stack[processStack.Depth - 1];
                    if (curProc != null)
                    {
                        curProc.Step = step;
                        curProc.StepArgs = arg;
                    }
                }
            }
        }

        public void DoStep(string step, object arg1, object arg2)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            lock (processStack)
            {
                if (processStack.Depth > 0)
                {
                    LogProcess curProc = processStack.Stack[processStack.Depth - 1];
                    if (curProc != null)
                    {
                        curProc.Step = step;
                        curProc.StepArgs = new object[] { arg1, arg2 };
                    }
                }
            }
        }

        public void DoStep(string step, params object[] args)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            lock (processStack)
            {
                if (processStack.Depth > 0)
                {
                    LogProcess curProc = processStack.Stack[processStack.Depth - 1];
                    if (curProc != null)
                    {
                        curProc.Step = step;
                        curProc.StepArgs = args;
                    }
                }
            }
        }

        /// <summary>
        /// Stack of the thread that last used this instance; it saves a dictionary lookup when one
        /// log is used repeatedly on the same thread.
        /// </summary>
        private LogProcessStack _LogProcessStackCache;

        /// <summary>
        /// Pushes a timed process and returns it, or returns null when the thread already has
        /// __LOGPROCESS_MAX_DEPTH open; a null result pushed nothing, so there is nothing to end.
        /// </summary>
        public LogProcess Do(string action, params object[] args)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            lock (processStack)
            {
                // Set even when the push is refused, so ThreadLog returns this log either way.
                processStack.LastLog = this;
                if (processStack.Depth < __LOGPROCESS_MAX_DEPTH)
                {
                    // Slot objects are reused across pushes; a new LogProcess is allocated only
                    // the first time a depth is reached.
                    LogProcess proc = processStack.Stack[processStack.Depth];
                    if (proc == null)
                    {
                        proc = new LogProcess();
                        processStack.Stack[processStack.Depth] = proc;
                    }

                    proc._Logs = this;
                    // Every field set by the previous occupant is overwritten here; Step and
                    // StepArgs were already emptied by EndDo when the slot was popped.
                    proc._Disposed = false;
                    proc.Args = args;
                    proc.Name = action;
                    // Start time in UTC ticks, which are 100-nanosecond units.
                    proc.StartTime = DateTime.UtcNow.Ticks;
                    processStack.Depth++;

                    // action is joined into the format text, so any placeholders in it are also
                    // filled from args.
                    if (LogSystem._DebugMode)
                        Log(LogLevel.DEBUG, "Début : " + action, args);
                    return proc;
                }
                else if (LogSystem._DebugMode)
                    Debug(action, args);
                return null;
            }
        }

        /// <summary>
        /// Same push as Do, but it always writes an INFO entry: prefixed with "Début : " in debug
        /// mode and bare otherwise, and still written when the depth limit refuses the push.
        /// </summary>
        public LogProcess DoAndLog(string action, params object[] args)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            lock (processStack)
            {
                processStack.LastLog = this;
                if (processStack.Depth < __LOGPROCESS_MAX_DEPTH)
                {
                    LogProcess proc = processStack.Stack[processStack.Depth];
                    if (proc == null)
                    {
                        proc = new LogProcess();
                        processStack.Stack[processStack.Depth] = proc;
                    }

                    proc._Logs = this;
                    proc._Disposed = false;
                    proc.Args = args;
                    proc.Name = action;
                    proc.StartTime = DateTime.UtcNow.Ticks;
                    processStack.Depth++;

                    if (LogSystem._DebugMode)
                        Info("Début : " + action, args);
                    else
                        Info(action, args);
                    return proc;
                }
                else
                    Info(action, args);
                return null;
            }
        }

        /// <summary>
        /// Renames the innermost process in place and moves it to this log; StartTime is kept, so
        /// elapsed time still counts from the original Do.
        /// </summary>
        public void DoChange(string action, params object[] args)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            lock (processStack)
            {
                if (processStack != null && processStack.Depth > 0)
                {
                    LogProcess proc = processStack.Stack[processStack.Depth - 1];
                    if (proc != null)
                    {
                        // Goes through Log, so this DEBUG entry is dropped unless debug mode is
                        // on.
                        Log(LogLevel.DEBUG, "Changement pour : " + action, args);
                        proc._Logs = this;
                        proc.Name = action;
                        proc.Args = args;
                    }
                }
            }
        }


        /// <summary>
        /// Does what DoChange does and also writes an INFO entry with the bare action.
        /// </summary>
        public void DoChangeAndLog(string action, params object[] args)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
                _LogProcessStackCache = processStack;
            }

            lock (processStack)
            {
                if (processStack != null && processStack.Depth > 0)
                {
                    LogProcess proc = processStack.Stack[processStack.Depth - 1];
                    if (proc != null)
                    {
                        Log(LogLevel.DEBUG, "Changement pour : " + action, args);
                        Info(action, args);
                        proc._Logs = this;
                        proc.Name = action;
                        proc.Args = args;
                    }
                }
            }
        }

        /// <summary>
        /// Pops the top slot of the calling thread's stack whatever processToEnd is, so processes
        /// must end in reverse order of their Do calls; ending an outer one first clears the inner
        /// slot instead.
        /// </summary>
        internal void EndDo(LogProcess processToEnd)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            LogProcessStack processStack = _LogProcessStackCache;
            // Unlike the other methods, this one does not write a fetched stack back to the cache.
            if (processStack == null || processStack.ThreadId != threadID)
            {
                processStack = _ProcessInfos.GetOrAdd(threadID, key => new LogProcessStack(threadID));
            }

            lock (processStack)
            {
                // In debug mode processToEnd is dereferenced here, before the pop, so it must not
                // be null.
                if (LogSystem._DebugMode)
                    Log(LogLevel.DEBUG, "Fin : " + processToEnd.Name, processToEnd.Args);
                if (processStack != null && processStack.Depth > 0)
                {
                    processStack.Depth--;
                    LogProcess proc = processStack.Stack[processStack.Depth];
                    if (proc != null)
                    {
                        // Fields are cleared, but the object stays in its slot for the next Do at
                        // this depth.
                        proc._Logs = null;
                        proc.Name = "";
                        proc.Args = null;
                        proc.Step = "";
                        proc.StepArgs = null;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Produces "title : " followed by the text ULogSystem writes for ex; for example, title
        /// "Load" gives "Load : " and then the exception text, and a null title gives no prefix.
        /// </summary>
        public string FormatException(Exception ex, string title = null)
        {
            var sb = new StringBuilder();
            if (title != null)
            {
                sb.Append(title);
                sb.Append(" : ");
            }

            LogSystem.FormatException(sb, ex);

            return sb.ToString();
        }
    }
}
