using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using TemplateObjet;
using RepGestionBase;
using RepGestionSQL;
using norroZo.IMail;
using RepGestionBase.Utilitaire.IMessage;

namespace norroZo.IMail
{
    /// <summary>
    /// Class gérant l'envoi des messages

    /// dans le protocole imsg:// (messagerie interne)

    /// </summary>
    class UMessageIMSG : UMessageProcessor
    {
        /// <summary>
        /// Retourne l'id de ce process

        /// </summary>
        public override string ID
        {
            get { return "imsg"; }
        }

        public override RepGestionBase.Utilitaire.IMessage.UMessageHandler.Supports Supporting
        {
            get
            {
                // The flags are combined bitwise, declaring support for several recipients, a body
                // and attachments.
                return
                    RepGestionBase.Utilitaire.IMessage.UMessageHandler.Supports.Destinataires |
                    RepGestionBase.Utilitaire.IMessage.UMessageHandler.Supports.Message |
                    RepGestionBase.Utilitaire.IMessage.UMessageHandler.Supports.PieceJointe
                ;
            }
        }

        public override string SchemeName
        {
            get { return LoadResources.LoadPack.Translate("Messagerie interne"); }
        }

        /// <summary>
        /// Retourne true si le destinataire est de ce type

        /// </summary>
        public override bool Match(string recipient)
        {
            return recipient.StartsWith("imsg://");
        }

        public string CleanRecipient(string recipient)
        {
            if (recipient.ToLower().StartsWith("imsg://"))
                recipient = recipient.Substring(7);

            return recipient;
        }

        /// <summary>
        /// Traite un message avec ce processeur

        /// </summary>
        public override void Process(ProgressTraitment workingTraitment, ReplicationDaemon parentDaemon, UMessage msg,
            IEnumerable<string> recipients, List<UMessage.Bouncing> bouncingList)
        {
            // The recipients are joined only for the log text; the separator goes before every
            // entry but the first, so a and b give "a; b".
            StringBuilder builder = new StringBuilder();

            foreach (string recipient in recipients)
            {
                if (builder.Length > 0)
                    builder.Append("; ");

                builder.Append(recipient);
            }

            using (logger.LogProcess log = workingTraitment.Logs.DoAndLog(
                    "Envoi message interne de {0} à {1}", msg.SenderName, builder.ToString()))
            {
                try
                {
                    using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(
                        workingTraitment, parentDaemon, msg.Sender == "" ? null : msg.Sender, null))
                    {
                        string senderName = msg.SystemName;

                        // When there is no system name, the utilisateur column is read by sender
                        // number, with single quotes doubled inside the literal. If several rows
                        // come back, the last one read wins; with no rows the name stays empty or
                        // null.
                        if (senderName == "" || senderName == null)
                        {
                            new SQLDirectReader(ctx.SqlConnection,
                                String.Format("SELECT utilisateur FROM profil WHERE no_profil = '{0}'",
                                    (msg.Sender ?? "").Replace("'", "''")))
                                .OnData((SQLDirectReader reader, SQLReaderResult result) =>
                                {
                                    while (result.DataReader.Read())
                                        senderName = result.DataReader.GetString(0);
                                })
                                .Execute(workingTraitment);
                        }

                        senderName = UMessageMAIL.ExtractName(senderName, senderName);

                        MetierMsg imsg = new MetierMsg(senderName, msg.Subject);

                        foreach (UMessageAttachment attachment in msg.Attachements)
                        {
                            // Attachment files are read from the daemon's zone directory. Trailing
                            // separators are trimmed before exactly one is added, so a ZonePath of
                            // "/data/zone/" and a file "a.bin" give "/data/zone/a.bin".
                            imsg.AddAttachment(MetierMsgAttachement.CreateFromFile(parentDaemon.Config.ZonePath.TrimEnd(
                                Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar
                                + attachment.DataFilename, attachment.Name, false));
                        }

                        imsg.MessageBody = msg.BigBody;

                        int destinatairesValides = 0;

                        foreach (string recipient in recipients)
                        {
                            // A recipient that cleans to an empty string is neither added nor
                            // counted.
                            string profNo = CleanRecipient(recipient);

                            if (profNo != "")
                            {
                                imsg.AddDestinataires(profNo);
                                destinatairesValides++;
                            }
                        }

                        imsg.Priority = msg.Priority;

                        // When no recipient survived cleaning, Send is skipped, so nothing is sent
                        // and no bounce is recorded.
                        if (destinatairesValides > 0)
                            imsg.Send(ctx);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the lookup, in attachment loading or in sending bounces the
                    // whole recipient list at once, with false as the third argument.
                    bouncingList.Add(new UMessage.Bouncing(ex, recipients.ToArray(), false));
                }
            }
        }
    }
}
