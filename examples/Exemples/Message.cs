using System;
using System.Data;
using System.IO;
using System.Linq;
using norroZo.IMail;
using RepGestionBase;
using TemplateObjet;

namespace Exemples
{
    /// <summary>
    /// message dossier port-smtp destinataire...: a stand-in replicator in the folder sends a
    /// message with a zipped attachment to the recipients (separated by ';'), then runs its queue.
    /// </summary>
    public static class Message
    {
        public static void Run(string[] args)
        {
            // args[1] and args[2] are required, and args[1] is turned into an absolute path.
            string dir = Path.GetFullPath(args[1]);
            ReplicationDaemon daemon = new ReplicationDaemon(Path.Combine(dir, "rep.db"), Path.Combine(dir, "zone"));
            daemon.Config.RemoteConfiguration.SmtpHost = "127.0.0.1";
            daemon.Config.RemoteConfiguration.SmtpPort = int.Parse(args[2]);
            // The SMS files go under the same folder, so the listing at the end finds them there.
            com.ovh.www.managerService.SmsFolder = Path.Combine(dir, "sms");
            // The processors are registered before the message is sent below.
            Replicateur.Hote.RegisterProcessors();
            ProgressTraitment t = new ProgressTraitment();
            // The pooled connection is always handed back through Delock in the finally block,
            // even when a statement throws.
            IDbConnection c = daemon.SqlPool.GetConnection(t);
            try
            {
                ReplicationDaemon.Execute(c, "UPDATE profil SET email = 'admin@exemple.com', alertes_systeme = 1 WHERE no_profil = '16384'");
                foreach (string kv in new[] { "PasserelleType=ovh", "Username=compte", "Password=secret", "ServiceName=sms-1", "SenderName=Boutique" })
                    ReplicationDaemon.Execute(c, "INSERT OR REPLACE INTO profil_param (no_profil, cle, valeur) VALUES ('16384', @p0, @p1)", "Network.SMS." + kv.Split('=')[0], kv.Split('=')[1]);
            }
            finally { daemon.SqlPool.Delock(c); }

            string data = Path.Combine(dir, "ventes.csv");
            // The CSV has a header row and one row for today, and its total uses a decimal comma.
            File.WriteAllText(data, "jour;total\n" + DateTime.Today.ToString("yyyy-MM-dd") + ";1234,50\n");
            // Recipients can come as separate arguments, as ';'-separated lists, or both. Joining
            // on ';' and splitting again handles every mix: "a@x;b@y" followed by "c@z" yields
            // three addresses. Blank pieces are skipped.
            UMessage msg = new UMessage();
            // Added one by one, unchecked: an address that no processor handles bounces.
            foreach (string r in string.Join(";", args.Skip(3)).Split(';'))
                if (r.Trim() != "") msg.AddRecipient(r.Trim());
            msg.Subject = "Ventes du {d}/{m}/{y}";
            msg.SmallBody = "Ventes du {d}/{m} jointes";
            msg.BigBody = "<p>Bonjour,</p><p>Voici les ventes du {d}/{m}/{y} (licence «{licence}»).</p>";
            // No content type is passed, so it is detected from the name "ventes.csv" (extension
            // .csv) as text/plain. Zip forces compression whatever the template's setting.
            msg.AddAttachment(UMessageAttachment.CreateFromFile(data, "ventes.csv"), "", UMessageAttachmentZipMethod.Zip);
            // The replicator context is disposed as soon as Send returns.
            using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(t, daemon))
                msg.Send(ctx);
            // The daemon runs the works that are due, and the value it returns is printed.
            Console.WriteLine("Travaux exécutés : " + daemon.RunDueWorks(t));

            c = daemon.SqlPool.GetConnection(t);
            try
            {
                // The || operator concatenates strings in SQL, so each row arrives as one line.
                foreach (string row in ReplicationDaemon.ReadColumn(c, "SELECT d.no_profil || ' ' || d.dossier || ' : ' || i.sujet FROM imessage i JOIN imessage_destinataire d ON d.no_imessage = i.no_imessage ORDER BY i.no_imessage"))
                    Console.WriteLine("Message interne " + row);
                foreach (string row in ReplicationDaemon.ReadColumn(c, "SELECT notbefore || ' ' || titre FROM repqueue"))
                    Console.WriteLine("En attente " + row);
            }
            finally { daemon.SqlPool.Delock(c); }
            // When no SMS folder was created, an empty array is used and nothing is listed.
            foreach (string sms in Directory.Exists(Path.Combine(dir, "sms")) ? Directory.GetFiles(Path.Combine(dir, "sms")) : new string[0])
                Console.WriteLine("SMS " + Path.GetFileName(sms));
        }
    }
}
