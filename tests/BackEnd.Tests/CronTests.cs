using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using logger;
using NetworkLayer.Utilitaires;
using norroZo.Utilitaire;
using RepGestionBase;
using RepGestionBase.Replication;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// A scheduled task of a plug-in.
    /// </summary>
    public class TacheTest : CronTache
    {
        protected override void Run(ContexteReplicateur ctx, CronTacheRunOutArgs OutArgs)
        {
            OutArgs.Message = "exécutée";
        }
    }

    public class CronTests
    {
        private const string Plugin = "BackEnd.Tests|BackEnd.Tests.TacheTest";

        [Fact]
        public void SchedulesGiveTheNextExecution()
        {
            var t = new CronTache();
            t.SetDateString("0,30 8,14 * * * *");
            Assert.Equal("0,30 8,14 * * * *", t.GetDateString());
            Assert.Equal(new DateTime(2026, 3, 2, 8, 30, 0), t.GetNextExecution(new DateTime(2026, 3, 2, 8, 10, 0)));
            Assert.Equal(new DateTime(2026, 3, 2, 14, 0, 0), t.GetNextExecution(new DateTime(2026, 3, 2, 8, 30, 0)));
            Assert.Equal(new DateTime(2026, 3, 3, 8, 0, 0), t.GetNextExecution(new DateTime(2026, 3, 2, 14, 45, 0)));
            Assert.True(t.NeedExecute(new DateTime(2026, 3, 2, 14, 30, 0)));
            Assert.False(t.NeedExecute(new DateTime(2026, 3, 2, 14, 31, 0)));
            Assert.True(t.NeedExecute(new DateTime(2026, 3, 2, 8, 0, 0), new DateTime(2026, 3, 2, 8, 30, 0)));
            Assert.False(t.NeedExecute(new DateTime(2026, 3, 2, 8, 30, 0), new DateTime(2026, 3, 2, 13, 59, 0)));

            // Six parts: minute, hour, day of month, day of week, month, year. Mondays at 06:15.
            t.SetDateString("15", "6", "*", "1", "*", "*");
            Assert.Equal("15 6 * * * 1", t.GetDateString());
            Assert.Equal(new DateTime(2026, 12, 21, 6, 15, 0), t.GetNextExecution(new DateTime(2026, 12, 14, 7, 0, 0)));
            t.SetDateString("0 0 1 6 * *");
            Assert.Equal(new DateTime(2027, 6, 1, 0, 0, 0), t.GetNextExecution(new DateTime(2026, 12, 14, 7, 0, 0)));
            t.SetDateString("0 12 * * " + (DateTime.Now.Year + 2) + " *");
            Assert.Equal(new DateTime(DateTime.Now.Year + 2, 1, 1, 12, 0, 0), t.GetNextExecution(DateTime.Now));
            t.SetDateString("0 0 31 2 * *");
            Assert.Equal(new DateTime(2000, 1, 1), t.GetNextExecution(DateTime.Now));

            t.NextExecution = DateTime.Now.AddHours(-2);
            Assert.True(t.InLate);
            t.NextExecution = DateTime.Now.AddMinutes(-30);
            Assert.False(t.InLate);
        }

        private static CronTache Store(Replicateur rep, CronTabOptions flags)
        {
            var task = new CronTache { Libelle = "Export Ventes", NoProfil = "16384", NoReplicateur = "1", SendReportTo = "imsg://16384", Config = "<args jour=\"1\"/>", Flags = flags };
            task.PluginEntryName = Plugin;
            task.SetDateString("0 6 * * * *");
            using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(rep.Traitment, rep.Daemon))
            {
                var op = new Operation();
                op.Instructions.Add(task.InstructionSave());
                op.TraitementOperation(ctx);
                return CronTache.LoadFromNo(rep.Traitment, ctx.SqlConnection, rep.Sql("SELECT MAX(no_crontab) FROM crontab")[0]).Single();
            }
        }

        private static void Apply(Replicateur rep, params Instruction[] instructions)
        {
            using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(rep.Traitment, rep.Daemon))
            {
                var op = new Operation();
                foreach (Instruction i in instructions) op.Instructions.Add(i);
                op.TraitementOperation(ctx);
            }
        }

        [Fact]
        public void TasksAreStoredLoadedUpdatedAndQuarantined()
        {
            using (var rep = new Replicateur())
            {
                CronTache loaded = Store(rep, CronTabOptions.OSDInform | CronTabOptions.DeleteAfterExecution);
                Assert.IsType<TacheTest>(loaded);
                Assert.Equal("export ventes", loaded.Libelle);
                Assert.Equal("0 6 * * * *", loaded.GetDateString());
                Assert.Equal(CronTabOptions.OSDInform | CronTabOptions.DeleteAfterExecution, loaded.Flags);
                Assert.Equal("imsg://16384", loaded.SendReportTo);
                Assert.Equal("<args jour=\"1\"/>", loaded.Config);
                Assert.Equal(Plugin, loaded.PluginEntryName);

                loaded.Libelle = "Autre";
                Apply(rep, loaded.InstructionSave());
                Assert.Equal(new[] { loaded.NoTache + " autre" }, rep.Sql("SELECT no_crontab || ' ' || libelle FROM crontab"));
                Apply(rep, loaded.InstructionDelete());
                Assert.Equal(new[] { "1" }, rep.Sql("SELECT quarantaine FROM crontab"));
                Apply(rep, CronTache.InstructionDelete(loaded.NoTache, "1"));
                Assert.Equal(new[] { "0" }, rep.Sql("SELECT quarantaine FROM crontab"));

                Assert.Equal(4, CronTache.CreateCronTaskForNewRep("16384", "imsg://16384", true).Count);
                Assert.Equal(3, CronTache.CreateCronTaskForNewRep("16384", "imsg://16384", false).Count);
                Apply(rep, CronTache.CreateCronTaskForNewRep("16384", "imsg://16384", true).ToArray());
                Assert.Contains("remise en exploitation des opérations râtées", rep.Sql("SELECT libelle FROM crontab"));
            }
        }

        [Fact]
        public void RunIsRefusedByTheLicenceAndReported()
        {
            using (var rep = new Replicateur())
            {
                CronTache task = Store(rep, CronTabOptions.None);
                rep.Sql("UPDATE crontab SET nextexecution = '2000-01-01 00:00:00' WHERE no_crontab = @p0", task.NoTache);
                string result = Assert.Single(global::Replicateur.Hote.RunDueCronTasks(rep.Daemon, rep.Traitment, "Service test"));
                Assert.Contains(typeof(UEG_Exception).FullName + ": 0x02000095", result);
                Assert.DoesNotContain("exécutée", result);
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                Assert.StartsWith(today, rep.Sql("SELECT lastexecution FROM crontab WHERE no_crontab = @p0", task.NoTache)[0]);
                Assert.Equal(task.GetNextExecution(DateTime.Now).ToString("yyyy-MM-dd HH:mm"), rep.Sql("SELECT substr(nextexecution, 1, 16) FROM crontab WHERE no_crontab = @p0", task.NoTache)[0]);
                string report = Assert.Single(rep.Sql("SELECT corps FROM imessage WHERE sujet = 'Tâche «export ventes» finie !'"));
                Assert.Contains("la tâche «export ventes» a été exécutée sur Service test.", report);
                Assert.Contains("La tâche a renvoyé les erreurs suivantes :", report);
                Assert.Empty(global::Replicateur.Hote.RunDueCronTasks(rep.Daemon, rep.Traitment, "Service test"));

                using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(rep.Traitment, rep.Daemon))
                {
                    var unknown = new CronTache { PluginEntryName = "Aucun|Aucun.Type" };
                    Assert.Contains("Le plugin «Aucun|Aucun.Type» pour la tâche CRON souhaitée est introuvable !", unknown.Run(ctx, "Service test"));
                    var late = new CronTache { PluginEntryName = Plugin, Flags = CronTabOptions.DoNotIfInLate, NextExecution = DateTime.Now.AddHours(-2) };
                    Assert.True(late.InLate);
                    Assert.Contains("0x02000095", late.Run(ctx, "Service test"));
                }
            }
        }

        [Fact]
        public void SendFilesDeliversToEachSupport()
        {
            using (var rep = new Replicateur())
            using (var smtp = new LocalSmtpServer())
            {
                rep.Daemon.Config.RemoteConfiguration.SmtpHost = "127.0.0.1";
                rep.Daemon.Config.RemoteConfiguration.SmtpPort = smtp.Port;
                string work = Directory.CreateDirectory(Path.Combine(rep.Dir, "work")).FullName;
                string target = Directory.CreateDirectory(Path.Combine(rep.Dir, "cible")).FullName;
                string ftpRoot = Directory.CreateDirectory(Path.Combine(rep.Dir, "ftp")).FullName;
                int ftpPort = LocalServers.FreePort();
                Process ftp = LocalServers.StartFtp(ftpRoot, ftpPort);
                Func<string, string> make = name => { string p = Path.Combine(work, name); File.WriteAllText(p, name); return p; };
                var task = new CronTache();
                try
                {
                    using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(rep.Traitment, rep.Daemon))
                    {
                        task.SendFiles(ctx, VNWURL.FromString("file://" + target + "/"), null, null, null, "", "", new[] { make("a.tmp"), "" }, new[] { "a.csv", "x" }, true, false);
                        Assert.Equal("a.tmp", File.ReadAllText(Path.Combine(target, "a.csv")));
                        task.SendFiles(ctx, VNWURL.FromString("file://" + target), null, null, null, "", "", new[] { make("b.tmp") }, new[] { "b.final.csv" }, true, true);
                        Assert.True(File.Exists(Path.Combine(target, "b.zip")));
                        Assert.Empty(Directory.GetFiles(work));

                        task.SendFiles(ctx, VNWURL.FromString("ftp://bob:secret@127.0.0.1:" + ftpPort + "/"), null, null, null, "", "", new[] { make("c.tmp") }, new[] { "c.csv" }, false, true);
                        Assert.True(File.Exists(Path.Combine(ftpRoot, "c.zip")));
                        Assert.True(File.Exists(Path.Combine(work, "c.zip")));

                        task.SendFiles(ctx, VNWURL.FromString("imsg://16384"), null, "16384", "administrateur", "Rapport", "<p>ci-joint</p>", new[] { make("d.tmp"), "" }, new[] { "d.csv", "" }, true, false);
                        Assert.Equal(new[] { "d.csv" }, rep.Sql("SELECT nom FROM piece_jointe_imessage"));
                        Assert.Equal(new[] { "Rapports de tâches" }, rep.Sql("SELECT dossier FROM imessage_destinataire"));

                        task.SendFiles(ctx, VNWURL.FromString("email://rapports"), "client@exemple.com; autre@exemple.com; sans arobase@exemple.com", null, null, "Rapport", "<p>ci-joint</p>", new[] { make("e.tmp"), "" }, new[] { "e.csv", "" }, false, false);
                        rep.Daemon.RunDueWorks(rep.Traitment);
                        Assert.Contains("e.csv", Assert.Single(smtp.Messages));
                        Assert.Contains("autre@exemple.com", smtp.Messages[0]);

                        Exception e = Assert.ThrowsAny<Exception>(() => task.SendFiles(ctx, VNWURL.FromString("ftp://h/"), null, null, null, "", "", new[] { "a", "b" }, new[] { "a" }, false, false));
                        Assert.Contains("(ftp)", e.Message);
                        Assert.Equal(16777344, Assert.IsType<UEG_Exception>(e.InnerException).Code);
                    }
                }
                finally { ftp.Kill(); }
            }
        }
    }
}
