/*
 * Delivers a stored message to recipients whose address strings pick a handler: local folders,
 * SMTP mail or FTP servers. Each handler's Match decides from the recipient string's prefix or
 * shape whether it applies. Its Process then walks the recipients, reading attachment data from
 * files under the daemon's ZonePath and naming the copies by each attachment's Name. Delivery
 * failures are recorded as Bouncing entries in the caller's list rather than thrown, with a
 * boolean that is false for failures treated as permanent. The mail handler also offers static
 * helpers that parse "Name <address>" and "address (Name)" text, validate address lists and send a
 * MailMessage over SMTP with retries and cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TemplateObjet;
using TemplateObjet.API;
using LoadResources;
using RepGestionBase;
using RepGestionBase.Utilitaire.IMessage;
using System.IO;

namespace norroZo.IMail
{
    /// <summary>
    /// Gestionnaire de messages.
    /// </summary>
    public abstract class UMessageProcessor : UMessageHandler
    {
        /// <summary>
        /// Traitement d'un message.
        /// </summary>
        public abstract void Process(ProgressTraitment workingTraitment, ReplicationDaemon parentDaemon, UMessage msg, IEnumerable<string> recipients, List<UMessage.Bouncing> bouncingList);
    }


    /// <summary>
    /// Gestion des messages destinés aux dossiers locaux (les fichiers seront posés dans le dossier spécifié).
    /// </summary>
    class UMessageFILE : UMessageProcessor
    {
        /// <summary>
        /// Key identifying the local-folder handler; the mail handler returns "mail" and the FTP
        /// handler "ftp".
        /// </summary>
        public override string ID
        {
            get
            {
                return "file";
            }
        }

        /// <summary>
        /// Combines the OUT and ERR flags; the mail handler declares OUT and NTF instead.
        /// </summary>
        public override Supports Supporting
        {
            get
            {
                return Supports.OUT | Supports.ERR;
            }
        }

        /// <summary>
        /// The label goes through LoadPack.Translate, so the text shown depends on the loaded
        /// resource pack.
        /// </summary>
        public override string SchemeName
        {
            get
            {
                return LoadResources.LoadPack.Translate("Fichier local");
            }
        }

        public override bool Match(string recipient)
        {
            if (recipient.Length < 2)
                return false;

            return recipient.StartsWith("file://") || recipient.StartsWith("/") || recipient.Substring(1).StartsWith(":\\");
        }

        /// <summary>
        /// Copies every attachment into the folder named by each recipient. Recipients are
        /// independent: a failure stops the remaining attachments for that recipient only, copies
        /// already made stay in place, and the failure is recorded as a bounce before the next
        /// recipient is tried.
        /// </summary>
        public override void Process(ProgressTraitment workingTraitment, ReplicationDaemon parentDaemon, UMessage msg, IEnumerable<string> recipients, List<UMessage.Bouncing> bouncingList)
        {
            string directory;

            foreach (string r in recipients)
            {
                try
                {
                    // compute directory path
                    if (r.StartsWith("file://"))
                        directory = r.Substring("file://".Length);
                    else
                        directory = r;

                    directory = directory.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);

                    // A trailing separator is needed because the destination below is built by
                    // plain concatenation with the attachment name.
                    if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        directory += Path.DirectorySeparatorChar;

                    foreach (UMessageAttachment file in msg.Attachements)
                    {
                        // The source is the attachment's stored data file under ZonePath, with its
                        // trailing separators trimmed and one added back; the destination keeps
                        // the attachment's Name. File.Copy runs without overwrite, so an existing
                        // destination file raises IOException and ends up in the catch below with
                        // the flag true.
                        using (var ld = workingTraitment.Logs.DoAndLog("Dépose du fichier dans {0} pour {1}", directory + file.Name, msg.SenderName))
                            System.IO.File.Copy(
                                    parentDaemon.Config.ZonePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + file.DataFilename,     // source
                                    directory + file.Name       // destination
                                    );
                    }
                }
                catch (Exception ex)
                {
                    // The flag is false when a directory, file or drive could not be found or the
                    // path was too long, and true for any other exception, such as access denial
                    // or an existing target file.
                    bouncingList.Add(new UMessage.Bouncing(ex, r,
                            !(ex is DirectoryNotFoundException ||
                            ex is FileNotFoundException ||
                            ex is PathTooLongException ||
                            ex is DriveNotFoundException ||
                            ex is PathTooLongException)
                            )
                    );
                }
            }
        }
    }

    /// <summary>
    /// Gestionnaire de messages mail.
    /// </summary>
    public class UMessageMAIL : UMessageProcessor
    {
        public override string ID
        {
            get
            {
                return ("mail");
            }
        }

        public override Supports Supporting
        {
            get
            {
                return Supports.OUT | Supports.NTF;
            }
        }

        public override string SchemeName
        {
            get
            {
                return LoadResources.LoadPack.Translate("Message électronique (mail)");
            }
        }


        public override bool Match(string recipient)
        {
            return recipient.StartsWith("mail://") || recipient.StartsWith("mailto://") ||
                recipient.Contains('@') && recipient.Contains('.');
        }

        public string CleanRecipient(string recipient)
        {
            if (recipient.ToLower().StartsWith("mail://"))
                recipient = recipient.Substring("mail://".Length);
            else
                if (recipient.ToLower().StartsWith("mailto://"))
                    recipient = recipient.Substring("mailto://".Length);

            return recipient.Trim();
        }

        /// <summary>
        /// Extrait l'adresse d'un destinataire mail
        /// </summary>
        public static string ExtractEmail(string recipient)
        {
            // Both regexes are shared statics, so each is locked while in use. The chevron form is
            // tried first, and the parenthesis form only when the chevron form finds nothing.
            lock (_MailAnalyzerChevron)
            {
                var m = _MailAnalyzerChevron.Matches(recipient);
                if (m.Count > 0)
                    foreach (System.Text.RegularExpressions.Match v in m)
                    {
                        return v.Groups["mail"].Value.Trim().ToLower();
                    }
                else
                    lock (_MailAnalyzerParenthesis)
                    {
                        m = _MailAnalyzerParenthesis.Matches(recipient);
                        if (m.Count > 0)
                            foreach (System.Text.RegularExpressions.Match v in m)
                            {
                                return v.Groups["mail"].Value.Trim().ToLower();
                            }
                    }
            }
            // Neither form matched, so the whole input, lowercased but not trimmed, is taken as
            // the address.
            return recipient.ToLower();
        }

        /// <summary>
        /// Extrait le nom à afficher d'un destinataire mail.
        /// </summary>
        public static string ExtractName(string recipient, string defaultValue = "")
        {
            lock (_MailAnalyzerChevron)
            {
                var m = _MailAnalyzerChevron.Matches(recipient);
                if (m.Count > 0)
                    foreach (System.Text.RegularExpressions.Match v in m)
                    {
                        return v.Groups["name"].Value.Trim();
                    }
                else
                    lock (_MailAnalyzerParenthesis)
                    {
                        m = _MailAnalyzerParenthesis.Matches(recipient);
                        if (m.Count > 0)
                            foreach (System.Text.RegularExpressions.Match v in m)
                            {
                                return v.Groups["name"].Value.Trim();
                            }
                    }
            }

            // A bare address with no name part falls through to the caller's default, which is
            // empty unless one is given.
            return defaultValue;
        }

        /// <summary>
        /// Adds the address to the message; an address that can't be read bounces alone, for good,
        /// and false is returned.
        /// </summary>
        private static bool AddMailAddress(System.Net.Mail.MailMessage msgOut, string recipient, string address, List<UMessage.Bouncing> bouncingList)
        {
            // GetMailAddress returns null for text that fails its checks; a MailAddress
            // constructor failure inside it is not caught here and reaches the caller.
            System.Net.Mail.MailAddress m = GetMailAddress(address);
            if (m == null)
            {
                // Only this recipient is bounced, with the flag false, so Process can drop it from
                // the batch while the others are still sent.
                bouncingList.Add(new UMessage.Bouncing(new UMessagePermanentException(LoadPack.StringFormat("Adresse mail invalide : {0}", address)), recipient, false));
                return false;
            }
            msgOut.To.Add(m);
            return true;
        }

        /// <summary>
        /// Builds a MailAddress from "Name &lt;address&gt;" text, "address (Name)" text or a bare
        /// address, keeping the display name and encoding it as UTF-8.
        /// </summary>
        public static System.Net.Mail.MailAddress GetMailAddress(string source)
        {
            string email = ExtractEmail(source);
            string name = ExtractName(source);

            // Shape check before construction: the address must be non-empty, contain '@' and '.',
            // and hold no space; anything else returns null. Text that passes can still be refused
            // by the MailAddress constructor, which throws FormatException.
            if (email != "" && email.Contains('@') && email.Contains('.') && !email.Contains(' '))
                return new System.Net.Mail.MailAddress(email, name, System.Text.Encoding.UTF8);

            return null;
        }

        /// <summary>
        /// The greedy leading group takes everything before the last '&lt;' that has a closing
        /// '&gt;' after it as the name; the text between the brackets is the address.
        /// </summary>
        private static System.Text.RegularExpressions.Regex _MailAnalyzerChevron = new System.Text.RegularExpressions.Regex(@"(?<name>.*)\<(?<mail>[^\>]+)\>", System.Text.RegularExpressions.RegexOptions.Compiled);
        /// <summary>
        /// The text before '(' is captured as the address and the parenthesised text as the name.
        /// </summary>
        private static System.Text.RegularExpressions.Regex _MailAnalyzerParenthesis = new System.Text.RegularExpressions.Regex(@"(?<mail>.*)\((?<name>[^\>]+)\)", System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// Sends a prepared MailMessage through the SMTP gateway in the daemon's remote
        /// configuration. It blocks until the asynchronous send completes and polls for
        /// cancellation meanwhile. IO failures are retried, and gateway name, connection and
        /// timeout failures are rethrown with translated messages.
        /// </summary>
        public static void SendMail(ProgressTraitment traitment, ReplicationDaemon daemon, System.Net.Mail.MailMessage msg, bool systemSend = false)
        {
            // Joins the To addresses with "; " only for the log line below.
            StringBuilder rDistName = new StringBuilder();
            foreach (System.Net.Mail.MailAddress m in msg.To)
            {
                if (rDistName.Length > 0)
                    rDistName.Append("; ");

                rDistName.Append(m.Address);
            }
            using (var ld = traitment.Logs.DoAndLog("Envoi mail de {0} à {1}", msg.From?.Address, rDistName.ToString()))
            {
                var remote = daemon.Config.RemoteConfiguration;

                // A missing sender falls back to the first To address. The gateway check runs only
                // on this path, and with no To address either, an exception is thrown.
                if (msg.From == null)
                {
                    if (remote.SmtpHost == null || remote.SmtpHost == "")
                        throw new Exception(LoadResources.LoadPack.Translate("Passerelle mail non renseignée !"));

                    if (msg.From == null && msg.To.Count > 0)
                        msg.From = msg.To[0];

                    if (msg.From == null)
                        throw new Exception(LoadResources.LoadPack.Translate("Aucune adresse d'expédition définie pour le système !?"));

                }
                // Three retries follow the first attempt: the counter goes 3, 2, 1, 0 across
                // consecutive IO failures, so a fourth IOException in a row is rethrown.
                int retryCount = 3;
                // Here continue re-evaluates the always-true condition and starts another attempt;
                // the break after the try ends the loop once a send succeeds.
                do
                {
                    try
                    {
                        using (System.Threading.EventWaitHandle waiter = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset))
                        {
                            // A fresh client and wait handle are built for each attempt and
                            // disposed when it ends.
                            using (System.Net.Mail.SmtpClient s = new System.Net.Mail.SmtpClient(remote.SmtpHost, remote.SmtpPort))
                            {
                                s.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;


                                s.EnableSsl = daemon.Config.RemoteConfiguration.SmtpSSL;
                                // Credentials are attached only when a user or password is
                                // configured; otherwise none are set on the client.
                                if (daemon.Config.RemoteConfiguration.SmtpUser != "" ||
                                    daemon.Config.RemoteConfiguration.SmtpPassword != "")
                                    s.Credentials = new System.Net.NetworkCredential(remote.SmtpUser, remote.SmtpPassword);

                                // The completion handler fills this on another thread, and it is
                                // read only after the wait handle has been signalled.
                                Exception err = null;

                                s.SendCompleted += (sender, e) =>
                                {
                                    err = e.Error;
                                    waiter.Set();
                                };

                                traitment.Logs.DoStep("envoi");
                                // SendAsync returns at once; success or failure arrives through
                                // SendCompleted.
                                s.SendAsync(msg, null);

                                // Waits in 500 ms slices, so cancellation is checked about twice a
                                // second. On CancelException the pending send is cancelled and the
                                // exception passes on to the caller.
                                while (!waiter.WaitOne(500, false))
                                    try
                                    {
                                        traitment.CancelCheck();
                                    }catch(CancelException)
                                    {
                                        s.SendAsyncCancel();
                                        throw;
                                    }

                                // Rethrows the error captured from the completion event so the
                                // catches below handle it as if the send had failed synchronously.
                                if (err != null)
                                    throw err;
                            }
                        }
                    }catch(System.IO.IOException ex)
                    {
                        if (retryCount > 0)
                        {
                            traitment.Logs.Warning(ex, "Erreur de communication avec la passerelle mail, réessai", new object[]{});
                            retryCount--;
                            continue;
                        }
                        else
                            throw;
                    }
                    catch (System.Net.Mail.SmtpException ex)
                    {
                        // A DNS, connect or timeout WebException inside the SmtpException becomes
                        // a plain Exception naming the host and port. Other statuses and other
                        // SmtpExceptions are rethrown unchanged and are not retried.
                        if (ex.InnerException is System.Net.WebException)
                        {
                            System.Net.WebException wex = (System.Net.WebException)ex.InnerException;
                            switch (wex.Status)
                            {
                                case System.Net.WebExceptionStatus.NameResolutionFailure:
                                    throw new Exception(LoadResources.LoadPack.StringFormat("L'hôte de passerelle mail {0} est inconnu", remote.SmtpHost));
                                case System.Net.WebExceptionStatus.ConnectFailure:
                                    throw new Exception(LoadResources.LoadPack.StringFormat("Erreur de connexion avec la passerelle mail {0}:{1}", remote.SmtpHost, remote.SmtpPort));
                                case System.Net.WebExceptionStatus.Timeout:
                                    throw new Exception(LoadResources.LoadPack.StringFormat("La passerelle mail {0}:{1} ne répond pas", remote.SmtpHost, remote.SmtpPort));
                            }
                        }
                        throw;
                    }
                    // Reached only after a send that reported no error.
                    break;
                } while (true);
            }
        }

        public static bool IsMail(string mailAddress)
        {
            string email = mailAddress.ToLower();
            foreach (string r in email.Split(';'))
            {
                string address = r.Trim();
                if (address != "")
                {
                    string charSet = "a-z0-9_\\-\\.\\=";
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^([" + charSet + "]+)\\@([" + charSet + "]+)\\.([" + charSet + "]+)$");
                    if (!regex.IsMatch(address))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends the message body and attachments in batches of up to max addresses per
        /// MailMessage. For each batch it resolves the sender, adds the addresses and tops the
        /// batch up from the queue to replace addresses that bounced. It then attaches the files
        /// and calls SendMail; a failure bounces the batch's remaining recipients as one entry.
        /// </summary>
        public override void Process(ProgressTraitment workingTraitment, ReplicationDaemon parentDaemon, UMessage msg, IEnumerable<string> recipients, List<UMessage.Bouncing> bouncingList)
        {
            // Batch size: with 25 recipients and no bounces, batches of 10, 10 and 5 are sent.
            int max = 10;
            Queue<string> asked = new Queue<string>();

            foreach (string recipient in recipients)
                asked.Enqueue(recipient);

            workingTraitment.Logs.DoStep("envoi");
            while (asked.Count > 0)
            {
                string r;
                // Holds the attachment streams opened for this batch; the finally block closes
                // them whether or not the send succeeded.
                Queue<Stream> output = new Queue<Stream>();
                try
                {
                    List<string> rDist = new List<string>();

                    // Takes up to max recipients off the queue into rDist, the list that is
                    // bounced as one entry if the batch fails.
                    while (asked.Count > 0 && rDist.Count < max)
                        rDist.Add(asked.Dequeue());

                    try
                    {
                        // Extraire l'expéditeur !
                        RepClient.Utilitaires.RepRemoteConfig remote = parentDaemon.Config.RemoteConfiguration;

                        if (remote.SmtpHost == null || remote.SmtpHost == "")
                            throw new Exception(LoadResources.LoadPack.Translate("Passerelle mail non renseignée, vous pouvez la paramétrer dans les options du service de réplication !"));

                        System.Net.Mail.MailAddress fromAddr = null;

                        // A message with a SystemName is sent from that text parsed as an address,
                        // or failing that from the email of a fixed profile in the profil table.
                        // Otherwise the sending profile's own email is used.
                        if (msg.SystemName != null && msg.SystemName != "")
                        {
                            // Any exception from parsing the SystemName is swallowed, so the
                            // profile lookup below is tried instead.
                            try
                            {
                                fromAddr = GetMailAddress(msg.SystemName);
                            }
                            catch
                            {
                            }

                            if (fromAddr == null)
                            {
                                // The pooled connection is handed back by Delock in the finally
                                // block, even when the query or the address construction throws.
                                System.Data.IDbConnection connection = parentDaemon.SqlPool.GetConnection(workingTraitment);
                                try
                                {
                                    new RepGestionSQL.SQLDirectReader(connection, "SELECT utilisateur, email FROM profil WHERE no_profil = '16384'")
                                        .OnData((reader, result) =>
                                        {
                                            // Every row whose email parses to text containing '@'
                                            // replaces fromAddr, so the last such row wins. A row
                                            // whose address or name cannot be built raises an
                                            // error asking the user to correct the profile.
                                            while (result.DataReader.Read())
                                                try
                                                {
                                                    if (ExtractEmail(result.DataReader.GetString(1)).Contains('@'))
                                                        fromAddr = new System.Net.Mail.MailAddress(result.DataReader.GetString(1), FormatString.StylePrenom(result.DataReader.GetString(0)));
                                                }
                                                catch
                                                {
                                                    throw new Exception(LoadPack.StringFormat(
                                                        "L'adresse mail d'envoi du profil {1} (\"{0}\") n'est pas une adresse valide. Vous pouvez la corriger dans les options du profil.",
                                                        result.DataReader.GetString(1), FormatString.StylePrenom(result.DataReader.GetString(0))));
                                                }
                                        })
                                        .Execute(workingTraitment);
                                }
                                finally
                                {
                                    parentDaemon.SqlPool.Delock(connection);
                                }
                            }

                            // Neither SystemName nor the fixed profile gave an address; this
                            // exception bounces the whole batch with the flag true through the
                            // general catch.
                            if (fromAddr == null)
                                throw new Exception(LoadPack.StringFormat("Aucune adresse mail valide définie pour le système, renseignez une adresse valide pour l'administrateur !"));
                        }
                        else
                        {
                            System.Data.IDbConnection connection = parentDaemon.SqlPool.GetConnection(workingTraitment);
                            try
                            {
                                workingTraitment.Logs.DoStep("cherche addr. exp.");
                                string email = null;
                                string user = null;
                                // Sender is concatenated with "" so a null becomes empty, and
                                // single quotes are doubled before it goes inside the quoted
                                // literal. When several rows come back, the last row's user and
                                // email are kept.
                                new RepGestionSQL.SQLDirectReader(connection, string.Format("SELECT utilisateur, email FROM profil WHERE no_profil = '{0}'", (msg.Sender + "").Replace("'", "''")))
                                    .OnData((reader, result) =>
                                    {
                                        while (result.DataReader.Read())
                                        {
                                            user = result.DataReader.GetString(0);
                                            email = result.DataReader.GetString(1);
                                        }
                                    })
                                    .Execute(workingTraitment);

                                // An empty or absent email leaves fromAddr null and falls to the
                                // error below; a malformed one raises a message naming the address
                                // and the profile user.
                                if (email != null && email != "")
                                {
                                    try
                                    {
                                        fromAddr = new System.Net.Mail.MailAddress(email, user, Encoding.UTF8);
                                    }
                                    catch
                                    {
                                        throw new Exception(LoadPack.StringFormat(
                                                    "L'adresse mail d'envoi du profil {1} (\"{0}\") n'est pas une adresse valide. Vous pouvez la corriger dans les options du profil.",
                                                    email, user));
                                    }
                                }

                                if (fromAddr == null)
                                    throw new Exception(
                                        LoadPack.StringFormat(
                                            "Aucune adresse mail définie pour le profil {0}. Vous pouvez la définir dans les options du profil.",
                                            msg.SenderName));
                            }
                            finally
                            {
                                parentDaemon.SqlPool.Delock(connection);
                            }
                        }

                        System.Net.Mail.MailMessage msgOut = new System.Net.Mail.MailMessage();

                        // Iterates over a copy because rDist changes inside the loop. Recipients
                        // bounced by AddMailAddress are removed so the batch bounce below cannot
                        // report them a second time; recipients that are blank after cleaning are
                        // skipped but stay in rDist.
                        foreach (string old in rDist.ToArray())
                        {
                            r = CleanRecipient(old);
                            if (r != "" && !AddMailAddress(msgOut, old, r, bouncingList))
                                rDist.Remove(old);
                        }

                        // If every address in the batch bounced or was blank, nothing is sent and
                        // the loop moves on to the next batch.
                        if (msgOut.To.Count > 0)
                        {
                            Encoding e = msg.Encoding;
                            if (e == null)
                                e = Encoding.UTF8;

                            msgOut.SubjectEncoding = e;
                            msgOut.BodyEncoding = e;
                            msgOut.From = fromAddr;

                            msgOut.IsBodyHtml = true;
                            msgOut.Subject = msg.Subject;
                            msgOut.SubjectEncoding = Encoding.UTF8;
                            msgOut.BodyEncoding = Encoding.UTF8;

                            // Custom header carrying the product trunk, the licence ID and the
                            // environment's NUR.
                            msgOut.Headers.Add("X-Sender", "Polaris [" + LoadPack.ProductTrunk + "] " + parentDaemon.Licence.LicenceID + " // NUR " + parentDaemon.Environment.NUR);

                            // The body and its HTML flag come from the message's BigBody fields.
                            msgOut.IsBodyHtml = msg.BigBodyIsHTML;
                            msgOut.Body = msg.BigBody;

                            // Tops the batch back up to max from the queue to replace addresses
                            // dropped above; each address added joins rDist so it shares the
                            // batch's outcome.
                            while (asked.Count > 0 && msgOut.To.Count < max)
                            {
                                r = asked.Dequeue();
                                if (AddMailAddress(msgOut, r, r.Replace("mail://", ""), bouncingList))
                                    rDist.Add(r);
                            }

                            foreach (UMessageAttachment file in msg.Attachements)
                            {
                                // Each attachment's stored data file under ZonePath is opened for
                                // reading and queued in output, so the finally block can close it
                                // after sending.
                                Stream f = System.IO.File.OpenRead(
                                        parentDaemon.Config.ZonePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + file.DataFilename
                                        );

                                output.Enqueue(f);

                                msgOut.Attachments.Add(
                                    new System.Net.Mail.Attachment(f, file.Name, file.ContentType)
                                    );
                            }

                            // Sending happens once per batch, and SendMail's own retries and
                            // translated gateway errors apply; whatever it throws is sorted by the
                            // catches below.
                            SendMail(workingTraitment, parentDaemon, msgOut, msg.SystemName != null && msg.SystemName != "");
                        }
                    }
                    catch (UMessagePermanentException ex)
                    {
                        // Permanent failure: every remaining recipient of the batch bounces in one
                        // entry with the flag false.
                        bouncingList.Add(
                                        new UMessage.Bouncing(
                                            ex,
                                            rDist.ToArray(), false
                                        )
                                    );
                    }
                    catch (System.Net.Mail.SmtpFailedRecipientException ex)
                    {
                        // Status codes for a refused client, an unsupported command or parameter,
                        // or an unavailable or disallowed mailbox bounce the batch with false; any
                        // other code bounces it with true.
                        switch (ex.StatusCode)
                        {
                            case System.Net.Mail.SmtpStatusCode.ClientNotPermitted:
                            case System.Net.Mail.SmtpStatusCode.CommandUnrecognized:
                            case System.Net.Mail.SmtpStatusCode.CommandNotImplemented:
                            case System.Net.Mail.SmtpStatusCode.CommandParameterNotImplemented:
                            case System.Net.Mail.SmtpStatusCode.MailboxUnavailable:
                            case System.Net.Mail.SmtpStatusCode.MailboxNameNotAllowed:
                                bouncingList.Add(new UMessage.Bouncing(ex, rDist.ToArray(), false));
                                break;

                            default:
                                bouncingList.Add(new UMessage.Bouncing(ex, rDist.ToArray(), true));
                                break;
                        }


                    }
                    catch (Exception ex)
                    {
                        // Any other failure bounces the batch with the flag true, including a
                        // missing gateway, an unresolved sender or an SMTP error.
                        bouncingList.Add(
                                new UMessage.Bouncing(
                                        ex,
                                        rDist.ToArray(), true
                                    )
                                );
                    }
                }
                finally
                {
                    // Close errors are ignored, so cleanup cannot replace the outcome recorded
                    // above and the next batch still runs.
                    try
                    {
                        while (output.Count > 0)
                            output.Dequeue().Close();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }


    /// <summary>
    /// Un gestionnaire de messages pour les sites FTP, les fichiers seront envoyés sur le serveur FTP distant.
    /// </summary>
    class UMessageFTP : UMessageProcessor
    {
        public override string ID
        {
            get
            {
                return "ftp";
            }
        }
        public override Supports Supporting
        {
            get
            {
                return Supports.OUT | Supports.ERR;
            }
        }
        public override string SchemeName
        {
            get
            {
                return LoadResources.LoadPack.Translate("FTP");
            }
        }


        public override bool Match(string recipient)
        {
            return recipient.StartsWith("ftp://") || recipient.StartsWith("pftp://") || recipient.StartsWith("pftps://") || recipient.StartsWith("ftps://");
        }

        /// <summary>
        /// Uploads every attachment to the directory named by each recipient URL, with one login
        /// per recipient. Any failure for a recipient, including login, bounces that recipient with
        /// the flag true, and the loop continues with the next one.
        /// </summary>
        public override void Process(ProgressTraitment workingTraitment, ReplicationDaemon parentDaemon, UMessage msg, IEnumerable<string> recipients, List<UMessage.Bouncing> bouncingList)
        {
            string urlText;
            NetworkLayer.Utilitaires.VNWURL url;
            NetworkLayer.Utilitaires.FtpClient client;
            string remoteFile;

            foreach (string r in recipients)
            {
                try
                {
                    urlText = r.Replace("\\", "/");
                    if (!urlText.EndsWith("/"))
                        urlText += '/';
                    url = NetworkLayer.Utilitaires.VNWURL.FromString(urlText);
                    // Log text uses ToSecureString rather than the raw recipient string.
                    using (var ldFtpDo = workingTraitment.Logs.Do("Envoi FTP sur {0}", url.ToSecureString()))
                    {
                        workingTraitment.Logs.DoStep("login");
                        // The client uses the daemon's configured proxy and reports upload
                        // percentages as log steps.
                        client = new NetworkLayer.Utilitaires.FtpClient(parentDaemon.Config.Proxy);
                        client.UploadProgress += (client_, args) =>
                                {
                                    workingTraitment.Logs.DoStep("({0}%)", args.PercentProgress);
                                };
                        client.URL = url;
                        // Login happens before the try, so a failed login skips Close and goes
                        // straight to the bounce.
                        client.Login(workingTraitment);
                        try
                        {
                            workingTraitment.Logs.DoStep("uploading");
                            foreach (UMessageAttachment file in msg.Attachements)
                            {
                                remoteFile = url.Path + file.Name;
                                // Cancellation is checked before each file, not during an upload.
                                workingTraitment.CancelCheck();
                                using (var ld = workingTraitment.Logs.DoAndLog("Envoi FTP {1} sur {0} pour {2}", url.ToSecureString(), file.Name, msg.SenderName))
                                {
                                    try
                                    {
                                        // Any remote file with the same name is deleted first;
                                        // errors here, such as the file not existing, are ignored.
                                        client.DeleteRemoteFile(workingTraitment, remoteFile);
                                    }
                                    catch
                                    {
                                    }
                                    client.Upload(workingTraitment,
                                            parentDaemon.Config.ZonePath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + file.DataFilename,
                                            remoteFile
                                        );
                                }
                            }
                        }
                        finally
                        {
                            // Runs after the last file or after the first failed upload.
                            client.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    bouncingList.Add(new UMessage.Bouncing(ex, r, true));
                }
            }
        }
    }

    /// <summary>
    /// Exception générée par un gestionnaire de messages, mais dont aucune tentative de réenvoie ne produira aucun effet.
    /// </summary>
    public class UMessagePermanentException : Exception
    {
        /// <summary>
        /// The mail handler's Process catches this type separately and bounces the batch with the
        /// flag false instead of true.
        /// </summary>
        public UMessagePermanentException(String msg)
            : base(msg)
        {

        }
    }
}
