using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.BZip2;
using logger;
using Xunit;

namespace BackEnd.Tests
{
    public class LoggerTests
    {
        private static string Capture(Action action)
        {
            TextWriter old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { action(); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }

        [Fact]
        public void EntriesGoToConsolesFileAndCallback()
        {
            string file = Path.GetTempFileName();
            var system = new ULogSystem();
            var lines = new List<LogLine>();
            system.LogsCallback += l => lines.Add(l);
            system.RecordOnFile(file);
            ULog log = system.CreateLog("essai");

            system.RecordOnConsole(1);
            string plain = Capture(() => log.Info("Bonjour {0}", "monde"));
            Assert.Contains("essai INFO", plain);
            Assert.EndsWith(": Bonjour monde" + Environment.NewLine, plain);
            Assert.DoesNotContain("\u001b[", plain);

            system.RecordOnConsole(2);
            string colour = Capture(() => log.Warning("Alerte"));
            Assert.Contains("\u001b[0;33m", colour);
            Assert.Contains("\u001b[1;33mAlerte", colour);

            system.RecordOnConsole(0);
            Assert.Equal("", Capture(() => log.Error("Silence")));
            log.Debug("invisible hors mode debug");
            system.RecordOnFile(null);

            string[] written = File.ReadAllLines(file);
            Assert.Equal(3, written.Length);
            Assert.EndsWith("\tBonjour monde", written[0]);
            Assert.Contains("\tWARN\t", written[1]);
            Assert.Equal(new[] { "Bonjour monde", "Alerte", "Silence" }, lines.ConvertAll(l => l.Text));
            Assert.Equal(LogLevel.ERR, lines[2].Level);
            File.Delete(file);
        }

        [Fact]
        public void FileIsRotatedPastItsLimit()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string file = Path.Combine(dir, "app.log");
            var system = new ULogSystem();
            typeof(ULogSystem).GetField("_MaxLogFileSize", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(system, 200L);
            system.RecordOnFile(file);
            ULog log = system.CreateLog("rotation");
            log.Info("premiere ligne assez longue pour remplir une bonne partie du fichier de log");
            log.Info("seconde ligne assez longue pour remplir une bonne partie du fichier de log");
            system.RecordOnFile(null);
            string[] files = Directory.GetFiles(dir);
            Assert.Equal(2, files.Length);
            Assert.Contains("seconde", File.ReadAllText(file));
            Assert.DoesNotContain("premiere", File.ReadAllText(file));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CompactLogFileLeavesAValidBzip2AndRemovesTheSource()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "ligne 1\nligne 2\n");
            ULogSystem.CompactLogFile(file);
            Assert.False(File.Exists(file));
            using (var input = new BZip2InputStream(File.OpenRead(file + ".bz2")))
            using (var reader = new StreamReader(input))
                Assert.Equal("ligne 1\nligne 2\n", reader.ReadToEnd());
            File.Delete(file + ".bz2");
        }

        [Fact]
        public void DoAndDoStepNestAndUnwind()
        {
            var system = new ULogSystem();
            var lines = new List<string>();
            system.LogsCallback += l => lines.Add(l.Text);
            system.DebugMode = true;
            ULog log = system.CreateLog("process");
            ULog.LogProcessStack stack = Array.Find(ULog.DrainProcesses(), s => s.ThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId);
            int depth = stack == null ? 0 : stack.Depth;
            LogProcess outer = log.DoAndLog("Externe {0}", 1);
            stack = Array.Find(ULog.DrainProcesses(), s => s.ThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId);
            using (LogProcess inner = log.Do("Interne"))
            {
                log.DoStep("étape", 7);
                Assert.Equal("étape", inner.Step);
                Assert.Equal(7, inner.StepArgs);
                Assert.Equal(depth + 2, stack.Depth);
                Assert.Same(log, ULog.ThreadLog);
                Assert.Same(inner, log.TimeSinceLastDo());
            }
            Assert.Equal(depth + 1, stack.Depth);
            Assert.Same(outer, log.TimeSinceLastDo());
            outer.Dispose();
            outer.Dispose();
            Assert.Equal(depth, stack.Depth);
            Assert.Contains("Fin : Interne", lines);
            Assert.Contains("Début : Externe 1", lines);
        }

        [Fact]
        public void FormatExceptionChainsInnerExceptions()
        {
            ULog log = new ULogSystem().CreateLog("x");
            var ex = new InvalidOperationException("externe", new ArgumentException("interne"));
            Assert.StartsWith("Titre : interne => externe", log.FormatException(ex, "Titre"));
        }
    }
}
