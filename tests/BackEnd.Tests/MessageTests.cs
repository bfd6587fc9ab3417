using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using norroZo.IMail;
using RepGestionBase;
using TemplateObjet;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// A stand-in replicator in a folder of its own, with the processors of norroZo registered as
    /// the host program does.
    /// </summary>
    public sealed class Replicateur : IDisposable
    {
        public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        public readonly ReplicationDaemon Daemon;
        public readonly ProgressTraitment Traitment = new ProgressTraitment();

        public Replicateur()
        {
            Daemon = new ReplicationDaemon(Path.Combine(Dir, "rep.db"), Path.Combine(Dir, "zone"));
            foreach (Type t in typeof(UMessageProcessor).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(UMessageProcessor)) && !t.IsAbstract))
                UMessage.RegisterProcessingHandler((UMessageProcessor)Activator.CreateInstance(t, true));
            Sql("UPDATE profil SET email = 'admin@exemple.com' WHERE no_profil = '16384'");
        }

        public List<string> Sql(string sql, params object[] values)
        {
            IDbConnection c = Daemon.SqlPool.GetConnection(Traitment);
            try
            {
                if (sql.StartsWith("SELECT")) return ReplicationDaemon.ReadColumn(c, sql, values);
                ReplicationDaemon.Execute(c, sql, values);
                return null;
            }
            finally { Daemon.SqlPool.Delock(c); }
        }

        public void Send(UMessage msg)
        {
            using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(Traitment, Daemon))
                msg.Send(ctx);
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }

    public class MessageTests
    {
        [Fact]
        public void MessageReachesEverySchemeWithItsAttachment()
        {
            using (var rep = new Replicateur())
            using (var smtp = new LocalSmtpServer())
            {
                string ftpRoot = Directory.CreateDirectory(Path.Combine(rep.Dir, "ftp")).FullName;
                string outDir = Directory.CreateDirectory(Path.Combine(rep.Dir, "out")).FullName;
                int ftpPort = LocalServers.FreePort();
                Process ftp = LocalServers.StartFtp(ftpRoot, ftpPort);
                try
                {
                    rep.Daemon.Config.RemoteConfiguration.SmtpHost = "127.0.0.1";
                    rep.Daemon.Config.RemoteConfiguration.SmtpPort = smtp.Port;
                    com.ovh.www.managerService.SmsFolder = Path.Combine(rep.Dir, "sms");
                    foreach (var kv in new[] { "PasserelleType=ovh", "Username=compte", "Password=pw", "ServiceName=sms-1", "SenderName=Boutique" })
                        rep.Sql("INSERT INTO profil_param (no_profil, cle, valeur) VALUES ('16384', @p0, @p1)", "Network.SMS." + kv.Split('=')[0], kv.Split('=')[1]);

                    string data = Path.Combine(rep.Dir, "data.csv");
                    File.WriteAllText(data, "a;b\n1;2\n");
                    var msg = new UMessage();
                    msg.AddRecipients("file://" + outDir + "; client@exemple.com; ftp://bob:secret@127.0.0.1:" + ftpPort + "/; sms://06 12 34 56 78; imsg://16384");
                    msg.Subject = "Rapport {y}-{m}-{d}";
                    msg.SmallBody = "Rapport du {d}/{m}";
                    msg.BigBody = "<p>Licence «{licence}»</p>";
                    msg.AddAttachment(UMessageAttachment.CreateFromFile(data, "rapport.csv"), "", UMessageAttachmentZipMethod.Zip);
                    rep.Send(msg);

                    string today = DateTime.Now.ToString("yyyy-MM-dd");
                    Assert.Equal(new[] { "Rapport " + today }, rep.Sql("SELECT i.sujet FROM imessage i JOIN imessage_destinataire d ON d.no_imessage = i.no_imessage WHERE d.no_profil = '16384' AND d.dossier = 'reception'"));
                    Assert.Equal(new[] { "rapport.csv.zip" }, rep.Sql("SELECT nom FROM piece_jointe_imessage"));
                    Assert.Equal(1, rep.Daemon.RunDueWorks(rep.Traitment));

                    Assert.True(File.Exists(Path.Combine(outDir, "rapport.csv.zip")));
                    Assert.True(File.Exists(Path.Combine(ftpRoot, "rapport.csv.zip")));
                    string mail = Assert.Single(smtp.Messages);
                    Assert.Contains("rapport.csv.zip", mail);
                    Assert.Contains("client@exemple.com", mail);
                    Assert.Contains("admin@exemple.com", mail);
                    string sms = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(rep.Dir, "sms"))));
                    Assert.Contains("to: +33612345678", sms);
                    Assert.EndsWith("Rapport du " + DateTime.Now.ToString("dd/MM"), sms);
                    Assert.Equal(new[] { "<p>Licence «»</p><br/><br/>Rapport du " + DateTime.Now.ToString("dd/MM") }, rep.Sql("SELECT i.corps FROM imessage i JOIN imessage_destinataire d ON d.no_imessage = i.no_imessage WHERE d.dossier = 'envoyes' AND d.no_profil = '16384'"));
                    Assert.Empty(Directory.GetFiles(Path.Combine(rep.Dir, "zone", "spool", "umessage")));
                }
                finally { ftp.Kill(); }
            }
        }
    }
}
