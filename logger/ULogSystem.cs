/*
 * Sends each log entry, under one shared lock, to up to three outputs: the console (plain or
 * coloured), a tab-separated UTF-8 file, and an optional callback. RecordLogEntry takes a ULog's
 * context fields and flattens the text and any exception chain into one line before writing.
 * Console and file output stay off until RecordOnConsole and RecordOnFile switch them on. The file
 * is renamed and reopened once a line would push it past a size limit. CompactLogFile can then
 * bzip2 a file.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using logger.ColorConsole;
using ICSharpCode.SharpZipLib.BZip2;

namespace logger
{
    /// <summary>
    /// The numeric order matters: RecordLogEntry flushes the file at once for any level greater
    /// than or equal to WARN, so WARN, ERR and CRITICAL must keep the highest values.
    /// </summary>
    public enum LogLevel {
        [System.ComponentModel.Description("Déboggage")]
        DEBUG = 0,
        [System.ComponentModel.Description("Information")]
        INFO = 1,
        [System.ComponentModel.Description("Alerte")]
        WARN = 2,
        [System.ComponentModel.Description("Erreur")]
        ERR = 3,
        [System.ComponentModel.Description("Critique")]
        CRITICAL = 4
    }

    public class ULogSystem {

        public delegate void ULogCallbackHandler(LogLine logLine);

        /// <summary>
        /// Static, so every ULogSystem instance shares this one lock and their output is serialised
        /// together; RecordOnFile may re-enter it from the rotation code because Monitor locks are
        /// reentrant.
        /// </summary>
        static Object _SyncLogObj = new Object();
        internal bool _DebugMode = false;

        private ExtConsole _ColorConsoleOut = null;
        private bool _ConsoleOut = false;
        private StreamWriter _LogOutput = null;
        private string _LogFilename;
        public bool AutoFlush = false;
        /// <summary>
        /// Running size of the log file: set to the file's position when it is opened in append
        /// mode, then increased by each written line's length plus the newline length, and checked
        /// before each write to decide rotation.
        /// </summary>
        private long _DiskLogSize = 0;

        public string LogFilename { get { return _LogFilename; } }

        public ULogCallbackHandler LogsCallback;

        internal string SystemCtxId = "";
        /// <summary>
        /// Rotation threshold, compared in RecordLogEntry against _DiskLogSize plus the pending
        /// line's length.
        /// </summary>
        private long _MaxLogFileSize = 104857600;     

        public ULogSystem()
        {
            // Gives SystemCtxId a value from construction, using zero as the extra number.
            SetSeed(0);
        }

        public ULog CreateLog(string logName)
        {
            return (new ULog(this, logName));
        }
        /// <summary>
        /// Builds SystemCtxId as base64 of twelve bytes: the 8-byte current UTC tick count followed
        /// by the 4-byte NUR, in the machine's byte order. Twelve bytes encode to exactly sixteen
        /// characters with no padding, and each call replaces the previous id.
        /// </summary>
        public void SetSeed(int NUR)
        {
            using (var ms = new MemoryStream())
            {
                using (CryptoStream base64Stream = new CryptoStream(ms, new ToBase64Transform(), CryptoStreamMode.Write))
                {
                    byte[] bytes = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
                    base64Stream.Write(bytes, 0, bytes.Length);
                    bytes = BitConverter.GetBytes(NUR);
                    base64Stream.Write(bytes, 0, bytes.Length);
                }
                // Read only after the CryptoStream is disposed, which pushes the final base64
                // block into ms; MemoryStream.ToArray still works once that stream is closed.
                this.SystemCtxId = Encoding.ASCII.GetString(ms.ToArray());
            }

        }

        public bool DebugMode
        {
            get
            {
                return (_DebugMode);
            }
            set
            {
                _DebugMode = value;
            }
        }

        // 0-None, 1-Standard, 2-Coloured
        public void RecordOnConsole(Int32 consoleMode) {

            // Any value other than 0, 1 or 2 leaves the current settings unchanged. Mode 2 picks
            // TermConsole on macOS and Unix and WindowsConsole elsewhere; RecordLogEntry takes the
            // plain path whenever _ColorConsoleOut is null.
            switch (consoleMode) {
                case 0:
                    _ConsoleOut = false;
                    _ColorConsoleOut = null;
                    break;
                case 1:
                    _ConsoleOut = true;
                    _ColorConsoleOut = null;
                    break;
                case 2:
                    _ConsoleOut = true;
                    if (Environment.OSVersion.Platform == PlatformID.MacOSX || Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        _ColorConsoleOut = new TermConsole(true);
                    }
                    else
                    {
                        _ColorConsoleOut = new WindowsConsole();
                    }
                    break;
            
            }
        }

        // File path = NULL => Stop Record
        public void RecordOnFile(String filename = null)
        {
            // Takes the same lock as RecordLogEntry, so the writer is never swapped while a line
            // is being written. Any previous writer is closed first, so calling with null only
            // stops file output.
            lock(_SyncLogObj)
            {
                if (_LogOutput != null)
                {
                    _LogOutput.Close();
                    _LogOutput = null;
                }

                // Stored before the file is opened, so if the FileStream constructor throws,
                // LogFilename reports the new name while file output stays off.
                _LogFilename = filename;

                if (filename != null)
                {
                    // Append mode puts Position at the existing length, which seeds _DiskLogSize;
                    // FileShare.Read lets other readers open the log while it is being written.
                    FileStream fs = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.Read);
                    try
                    {
                        _DiskLogSize = fs.Position;
                        _LogOutput = new StreamWriter(fs, Encoding.UTF8);
                        // Flushing is decided per entry in RecordLogEntry, by level or by the
                        // public AutoFlush field.
                        _LogOutput.AutoFlush = false;
                    }
                    catch
                    {
                        // Closes the raw stream if building the writer fails, then rethrows to the
                        // caller.
                        fs.Close();
                        _LogOutput = null;
                        throw;
                    }
                }
            }
        }

        // Force le vidage du buffer des logs quand on utilisé le record sur fichier
        public void Flush()
        {
            // Writes out buffered DEBUG and INFO lines, which RecordLogEntry leaves unflushed
            // unless AutoFlush is set.
            lock (_SyncLogObj)
            {
                if (_LogOutput != null)
                {
                    _LogOutput.Flush();
                }
            }
        }

        // compact le fichier log généré avec l'algorithme bzip2
        public static void CompactLogFile(string filename)
        {
            // Compresses filename into filename.bz2, replacing any existing .bz2 file. The source
            // is deleted only after both streams are closed, so if reading or compressing throws,
            // the original file remains.
            using (Stream source = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                using (BZip2OutputStream output = new BZip2OutputStream(new FileStream(filename + ".bz2", FileMode.Create, FileAccess.ReadWrite, FileShare.None)))
                {
                    source.CopyTo(output);
                }
            }
            File.Delete(filename);
        }


        internal void FormatException(StringBuilder result, Exception exception)
        {
            // Recurses into the innermost exception first, so causes come before their wrappers:
            // an outer A wrapping B yields B's message and stack trace, then " => ", then A's.
            // Message and stack trace are joined with no separator.
            if (exception.InnerException != null)
            {
                this.FormatException(result, exception.InnerException);
                result.Append(" => ");
            }

            // Only CRLF pairs are replaced here; lone line feeds are turned into spaces later in
            // RecordLogEntry.
            result.Append(exception.Message.Replace("\r\n", " "));
            if (exception.StackTrace != null)
            { 
                result.Append(exception.StackTrace.Replace("\r\n", " "));
            }
        }
        /// <summary>
        /// Formats one entry and, under the shared lock, sends it to the console, the file and
        /// LogsCallback in that order. A null user, session, remote endpoint or context id is shown
        /// as "-". Any exception raised on the way, including from rotation or the callback, is
        /// caught and printed rather than passed to the caller.
        /// </summary>
        internal void RecordLogEntry(LogLevel logLineLevel, ULog log, string logTxt, Exception exception = null)
        {
            try
            {
                // One UTC timestamp is taken per entry and shared by every output and the
                // callback.
                DateTime dtWhen = DateTime.UtcNow;

                String user = log._User == null ? "-" : log._User;
                String session = log._SessionID == null ? "-" : log._SessionID;
                String remote = log._RemoteEndPoint == null ? "-" : log._RemoteEndPoint;
                String ctx = log._CtxId == null ? "-" : log._CtxId;

                StringBuilder buff = new StringBuilder();

                if (logTxt != null)
                    buff.Append(logTxt);

                // The " : " separator is added only when both text and an exception are present;
                // with neither, the text is empty.
                if (exception != null)
                {
                    if (logTxt != null)
                        buff.Append(" : ");
                    this.FormatException(buff, exception);
                }

                // Removes carriage returns and turns line feeds into spaces so each entry fills
                // one console or file line: "a", CR, LF, "b" becomes "a b".
                string txt = buff.ToString().Replace("\r", "").Replace("\n", " ");

                // Ecriture des LOG
                lock (_SyncLogObj)
                {
                    // ************** Ecriture sur la console
                    if (_ConsoleOut)
                    {
                        // The coloured path writes the same space-separated fields as the plain
                        // path, changing colour per group: timestamp; log name; level; then
                        // remote, session, _CtxLogId and user; then ctx.
                        if (_ColorConsoleOut != null)
                        {
                            _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Yellow);
                            Console.Write(dtWhen);
                            Console.Write(" ");

                            _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Green);
                            Console.Write(log._LogName);
                            Console.Write(" ");

                            _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Red);
                            Console.Write(logLineLevel.ToString());
                            Console.Write(" ");

                            _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Magenta);
                            Console.Write(remote);
                            Console.Write(" ");
                            Console.Write(session);
                            Console.Write(" ");
                            Console.Write(log._CtxLogId);
                            Console.Write(" ");
                            Console.Write(user);
                            Console.Write(" ");

                            _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Cyan);
                            Console.Write(ctx);
                            _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Grey);
                            Console.Write(" : ");

                            // The message colour follows the level: ERR and CRITICAL are red and
                            // WARN is yellow, with the second argument true; DEBUG is green and
                            // INFO grey, with it false.
                            switch (logLineLevel)
                            {
                                case LogLevel.CRITICAL:
                                    _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Red, true);
                                    break;

                                case LogLevel.DEBUG:
                                    _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Green, false);
                                    break;

                                case LogLevel.ERR:
                                    _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Red, true);
                                    break;

                                case LogLevel.INFO:
                                    _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Grey, false);
                                    break;

                                case LogLevel.WARN:
                                    _ColorConsoleOut.SetForeGroundColour(AdConsoleColors.Yellow, true);
                                    break;
                            }

                            Console.Write(txt);
                            Console.WriteLine();

                            
                        }
                        else
                        {
                            // The fields come in order: timestamp, log name, level, remote
                            // endpoint, session, _CtxLogId, user, ctx, then " : " and the
                            // flattened text.
                            Console.Write(dtWhen);
                            Console.Write(" ");
                            Console.Write(log._LogName);
                            Console.Write(" ");
                            Console.Write(logLineLevel.ToString());
                            Console.Write(" ");
                            Console.Write(remote);
                            Console.Write(" ");
                            Console.Write(session);
                            Console.Write(" ");
                            Console.Write(log._CtxLogId);
                            Console.Write(" ");
                            Console.Write(user);
                            Console.Write(" ");
                            Console.Write(ctx);
                            Console.Write(" : ");
                            Console.Write(txt);
                            Console.WriteLine();
                        }
                    }

                    // ************** Ecriture sur un log file
                    if (_LogOutput != null)
                    {
                        // File lines put tabs between the same nine fields, with no " : " before
                        // the text, so each line splits into nine columns as long as no field
                        // holds a tab.
                        string SEP = "\t";

                        StringBuilder line = new StringBuilder();
                        line.Append(dtWhen);
                        line.Append(SEP);
                        line.Append(log._LogName);
                        line.Append(SEP);
                        line.Append(logLineLevel.ToString());
                        line.Append(SEP);
                        line.Append(remote);
                        line.Append(SEP);
                        line.Append(session);
                        line.Append(SEP);
                        line.Append(log._CtxLogId);
                        line.Append(SEP);
                        line.Append(user);
                        line.Append(SEP);
                        line.Append(ctx);
                        line.Append(SEP);
                        line.Append(txt);

                        // Gestion de la taille des fichiers LOG
                        if (_DiskLogSize + line.Length > _MaxLogFileSize)
                        {
                            // faire une rotation des fichiers log
                            try
                            {
                                _LogOutput.Close();
                                _LogOutput = null;
                                DateTime dt = DateTime.UtcNow;
                                // Appends a dot and a fourteen-digit UTC stamp of year, month,
                                // day, hour, minute and second to the log name. Any file already
                                // at that name is deleted first because File.Move fails when the
                                // destination exists.
                                string rotatedFilename = String.Format("{0}.{1:D4}{2:D2}{3:D2}{4:D2}{5:D2}{6:D2}", this._LogFilename, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                                File.Delete(rotatedFilename);
                                File.Move(this._LogFilename, rotatedFilename);
                            }
                            finally
                            {
                                // Reopens the original name even if closing or moving failed;
                                // after a successful move this creates a fresh file, so
                                // _DiskLogSize restarts at zero. If the move failed, the old file
                                // is reopened for appending and the exception reaches the outer
                                // catch, so this entry is not written.
                                this.RecordOnFile(this._LogFilename);
                            }
                        }
                        _LogOutput.WriteLine(line.ToString());
                        // Keeps the size count in step with what was written, including the
                        // platform newline that WriteLine adds.
                        _DiskLogSize += line.Length + Environment.NewLine.Length;

                        // WARN and higher reach the file at once; lower levels stay buffered
                        // unless AutoFlush is set or Flush is called.
                        if (logLineLevel >= LogLevel.WARN || this.AutoFlush)
                        {
                            _LogOutput.Flush();
                        }
                    }

                    // ************** Ecriture pour erreur diag
                    ULogCallbackHandler callback = LogsCallback;
                    // LogsCallback is copied to a local first because the public field is not
                    // guarded by the lock, so the null check and the call see the same delegate.
                    // The callback gets the original logTxt and exception, not the flattened text.
                    // It runs inside the lock, so it must not wait on another thread that logs.
                    if (callback != null)
                    {
                        callback(new LogLine(log, exception, dtWhen, log._LogName, logTxt, logLineLevel));
                    }

                }
            } catch(Exception e){
                    // Reports the failure on the console and drops the entry; the lock is already
                    // released, since this catch lies outside it.
                    Console.WriteLine("ERR LOG : " + e.Message);
            }
        }
    }
}
