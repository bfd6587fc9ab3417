#region

using System;
using TemplateObjet;

#endregion

namespace NetworkLayer.Utilitaires.MailClients {
    /// <summary>
    /// Interface determine comportements designes pour mettre à jour un client mail genérique (Pop ou IMAP )
    /// </summary>
    public interface IMailClient {
        /// <summary>
        /// Each operation takes its own progress callback, so callers can report connect, list,
        /// download and delete steps separately.
        /// </summary>
        void Connect(ProgressTraitment ConnectTraitment, VNWURL Url);
        /// <summary>
        /// Port is UInt16, so only values 0 to 65535 can be passed.
        /// </summary>
        void Connect(ProgressTraitment ConnectTraitment, string Host, UInt16 Port, string Username, string Password);
        void Disconnect(ProgressTraitment DisconnectTraitment);
        Mail[] ListMails(ProgressTraitment ListTraitment);
        void RetrieveMail(ProgressTraitment RetrieveTraitment, Mail MailToRetrieve);
        void Delete(ProgressTraitment DeleteTraitment, Mail MailToDelete);
    }
}
