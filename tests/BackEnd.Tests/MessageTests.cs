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
            global::Replicateur.Hote.RegisterProcessors();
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
                    msg.BigBody = "<p>Licence «{licence}» {j}</p>";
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
                    var noFrom = new System.Net.Mail.MailMessage();
                    noFrom.To.Add("client@exemple.com");
                    noFrom.Body = "Sans expéditeur";
                    UMessageMAIL.SendMail(rep.Traitment, rep.Daemon, noFrom);
                    Assert.Contains("From: client@exemple.com", smtp.Messages[1]);
                    string sms = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(rep.Dir, "sms"))));
                    Assert.Contains("to: +33612345678", sms);
                    Assert.EndsWith("Rapport du " + DateTime.Now.ToString("dd/MM"), sms);
                    Assert.Equal(new[] { "<p>Licence «» " + ((int)DateTime.Now.DayOfWeek).ToString("00") + "</p><br/><br/>Rapport du " + DateTime.Now.ToString("dd/MM") }, rep.Sql("SELECT i.corps FROM imessage i JOIN imessage_destinataire d ON d.no_imessage = i.no_imessage WHERE d.dossier = 'envoyes' AND d.no_profil = '16384'"));
                    Assert.Empty(Directory.GetFiles(Path.Combine(rep.Dir, "zone", "spool", "umessage")));
                }
                finally { ftp.Kill(); }
            }
        }
    
        private static int Count(Replicateur rep, string sujet)
        {
            return rep.Sql("SELECT i.no_imessage FROM imessage i JOIN imessage_destinataire d ON d.no_imessage = i.no_imessage WHERE d.no_profil = '16384' AND d.dossier = 'reception' AND i.sujet = @p0", sujet).Count;
        }

        [Fact]
        public void BouncesNotifyTheSenderAndRetryUntilTheLimit()
        {
            using (var rep = new Replicateur())
            {
                rep.Daemon.Config.RemoteConfiguration.SmtpHost = "127.0.0.1";
                rep.Daemon.Config.RemoteConfiguration.SmtpPort = LocalServers.FreePort();
                string data = Path.Combine(rep.Dir, "data.txt");
                File.WriteAllText(data, "x");

                var msg = new UMessage();
                msg.AddRecipient("inconnu:abc");
                msg.AddRecipients("file://" + Path.Combine(rep.Dir, "absent") + "; client@exemple.com");
                msg.Subject = "Envoi";
                msg.AddAttachment(UMessageAttachment.CreateFromFile(data, "data.txt"));
                rep.Send(msg);
                rep.Daemon.RunDueWorks(rep.Traitment);

                // Unknown scheme and missing folder: permanent, one error notice to the sender.
                Assert.Equal(1, Count(rep, "Erreur d'envoi"));
                // Gateway refusing the connection: retryable, one notice and a copy queued for later.
                Assert.Equal(1, Count(rep, "Problème temporaire d'envoi"));
                List<string> queued = rep.Sql("SELECT notbefore FROM repqueue");
                DateTime due = DateTime.Parse(Assert.Single(queued), System.Globalization.CultureInfo.InvariantCulture);
                Assert.InRange((due - DateTime.Now).TotalMinutes, 9, 10.1);
                string xml = rep.Sql("SELECT xml FROM repqueue")[0];
                Assert.Contains("<bounce>1</bounce>", xml);
                Assert.Contains("client@exemple.com", xml);
                Assert.DoesNotContain("absent", xml);
                string[] spool = Directory.GetFiles(Path.Combine(rep.Dir, "zone", "spool", "umessage"));
                Assert.Single(spool);

                // The last retry allowed gives up: the error notice is sent and the files removed.
                var last = (UMessage)SerializableXml<RepCommon.RepQueuedWork>.LoadFromXML(xml);
                last.BouncingNo = 7;
                last.Run(rep.Traitment, rep.Daemon);
                Assert.Equal(2, Count(rep, "Erreur d'envoi"));
                Assert.Single(rep.Sql("SELECT no_repqueue FROM repqueue"));
                Assert.Empty(Directory.GetFiles(Path.Combine(rep.Dir, "zone", "spool", "umessage")));

                var now = new UMessage();
                now.AddRecipients("client@exemple.com");
                now.Subject = "Direct";
                using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(rep.Traitment, rep.Daemon))
                {
                    Exception e = Assert.ThrowsAny<Exception>(() => now.SendNow(ctx, throwExceptionOnBouncing: true));
                    Assert.StartsWith(UMessage.ConvertBouncesToException(new UMessage.Bouncing[0]).Message, e.Message);
                    Assert.Contains("@client@exemple.com : ", e.Message);
                    var direct = new UMessage();
                    direct.AddRecipients("imsg://16384");
                    direct.Subject = "Direct {y}";
                    Assert.Empty(direct.SendNow(ctx));
                    Assert.Equal(1, Count(rep, "Direct " + DateTime.Now.Year));
                }
            }
        }

        [Fact]
        public void RecipientAndAttachmentRules()
        {
            using (var rep = new Replicateur())
            {
                var msg = new UMessage();
                msg.AddRecipients("a@b.fr;  ; imsg://12 ; ftp://u:p@h.fr/ ;imsg://13");
                Assert.Equal(new[] { "a@b.fr", "imsg://12", "ftp://u:p@h.fr/", "imsg://13" }, msg.Recipients);
                Assert.Throws<ArgumentException>(() => msg.AddRecipients("nimporte quoi"));
                Assert.Equal(new[] { "imsg://12", "imsg://13" }, msg.ExtractRecipientsWithScheme("imsg"));
                Assert.True(msg.RemoveRecipientsWithScheme("imsg"));
                Assert.False(msg.RemoveRecipientsWithScheme("sms"));
                Assert.True(msg.RemoveRecipient("a@b.fr"));
                Assert.False(msg.RemoveRecipient("a@b.fr"));
                Assert.Equal(new[] { "ftp://u:p@h.fr/" }, msg.Recipients);

                string file = Path.Combine(rep.Dir, "f.bin");
                File.WriteAllText(file, "12345");
                UMessageAttachment auto = UMessageAttachment.CreateFromFile(file);
                Assert.True(auto.AutoName);
                Assert.DoesNotContain("/", auto.Name);
                Assert.Equal("application/octet-stream", auto.ContentType);
                Assert.Equal(5, auto.Size);
                Assert.Equal("a_b.PDF", UMessageAttachment.CreateFromFile(file, "a/b.PDF").Name);
                Assert.Equal("application/pdf", UMessageAttachment.CreateFromFile(file, "a/b.PDF").ContentType);
                UMessageAttachment fromStream = UMessageAttachment.CreateFromStream(new MemoryStream(new byte[] { 1, 2, 3 }), "c.csv");
                Assert.Equal("text/plain", fromStream.ContentType);
                Assert.True(fromStream.DeleteAfterSent);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(fromStream.DataFilename));

                Assert.Equal("jean@exemple.com", UMessageMAIL.ExtractEmail("Jean Dupont <Jean@Exemple.com>"));
                Assert.Equal("Jean Dupont", UMessageMAIL.ExtractName("Jean Dupont <jean@exemple.com>"));
                var paul = UMessageMAIL.GetMailAddress("paul@exemple.com (Paul)");
                Assert.Equal(new[] { "paul@exemple.com", "Paul" }, new[] { paul.Address, paul.DisplayName });
                Assert.Equal("défaut", UMessageMAIL.ExtractName("jean@exemple.com", "défaut"));
                Assert.True(UMessageMAIL.IsMail("a@b.fr; c.d@e-f.com"));
                Assert.False(UMessageMAIL.IsMail("a@b.fr; pas une adresse"));

                Assert.Equal("+33612345678", UMessageSMS.IntPhoneNumber("06 12.34-56 78", "fr-FR"));
                Assert.Equal("+4412345", UMessageSMS.IntPhoneNumber("+4412345", null));
                Assert.Equal(new[] { "+33612345678", "+447700900123" }, new[] { UMessageSMS.IntPhoneNumber("612345678", "fr-FR"), UMessageSMS.IntPhoneNumber("00 44 7700 900123", "fr-FR") });
                Assert.Null(UMessageSMS.IntPhoneNumber("0612345678", "de-DE"));
                Assert.True(UMessageSMS.IsCompatible("0712345678", "fr-FR"));
                Assert.False(UMessageSMS.IsCompatible("0112345678", "fr-FR"));

                Assert.Equal("Bonjour <toi> & fin", UMessage.ConvertHtmlMsg("<p>Bonjour <b>&lt;toi&gt;</b> &amp; fin</p><br/>"));
            }
        }

        [Fact]
        public void SmsSettingsAreRequired()
        {
            using (var rep = new Replicateur())
            {
                var msg = new UMessage();
                var sms = new UMessageSMS();
                var bounces = new List<UMessage.Bouncing>();
                var e = Assert.Throws<NotSupportedException>(() => sms.Process(rep.Traitment, rep.Daemon, msg, new[] { "sms://0612345678" }, bounces));
                Assert.Contains("Type de passerelle SMS inconnu ()", e.Message);
                rep.Sql("INSERT INTO profil_param VALUES ('16384', 'Network.SMS.PasserelleType', 'ovh')");
                Assert.Contains("nom d'utilisateur", Assert.ThrowsAny<Exception>(() => sms.Process(rep.Traitment, rep.Daemon, msg, new[] { "sms://0612345678" }, bounces)).Message);
                rep.Sql("INSERT INTO profil_param VALUES ('16384', 'Network.SMS.Username', 'u'), ('16384', 'Network.SMS.Password', 'p'), ('16384', 'Network.SMS.ServiceName', 's')");
                Assert.Contains("nom d'expéditeur", Assert.ThrowsAny<Exception>(() => sms.Process(rep.Traitment, rep.Daemon, msg, new[] { "sms://0612345678" }, bounces)).Message);
                Assert.Empty(bounces);
            }
        }
    }
}
