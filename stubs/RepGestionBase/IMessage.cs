// Stand-in for the replication server library (RepGestionBase.Utilitaire.IMessage): recipient
// scheme handlers and their registry, the message template, and the internal messages stored in
// the database for each recipient profile.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TemplateObjet;
using TemplateObjet.API.SmalltalkHelper;

namespace RepGestionBase.Utilitaire.IMessage
{
    public enum IMailPriorities { Normal = 0, Low, High }

    public enum TypeInfoSyst { SystemAlerts }

    /// <summary>
    /// Handler of one kind of recipient address.
    /// </summary>
    public abstract class UMessageHandler
    {
        /// <summary>
        /// What a scheme can be used for (OUT output, ERR error reports, NTF notifications) and
        /// what its messages carry.
        /// </summary>
        [Flags]
        public enum Supports { None = 0, OUT = 1, ERR = 2, NTF = 4, Destinataire = 8, Destinataires = 16, Message = 32, PieceJointe = 64 }

        public abstract string ID { get; }
        public abstract Supports Supporting { get; }
        public abstract string SchemeName { get; }
        public abstract bool Match(string recipient);
    }

    /// <summary>
    /// Template of a message: recipients, texts and options; and the registry of the handlers.
    /// </summary>
    public class UMessageModele : SerializableXml<UMessageModele>
    {
        private static readonly Dictionary<string, UMessageHandler> _Handlers = new Dictionary<string, UMessageHandler>();

        public string[] Recipients { get; set; } = new string[0];
        public string Subject { get; set; } = "";
        public string SmallBody { get; set; } = "";
        public string BigBody { get; set; } = "";
        public bool BigBodyIsHTML { get; set; } = true;
        public IMailPriorities Priority { get; set; }
        public bool Advertising { get; set; }
        public bool ZipAttachement { get; set; }
        public string AttachmentName { get; set; }

        [XmlIgnore]
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Name of the encoding, for the XML form.
        /// </summary>
        public string EncodingName
        {
            get { return Encoding == null ? null : Encoding.WebName; }
            set { Encoding = value == null ? null : Encoding.GetEncoding(value); }
        }

        /// <summary>
        /// Registers a handler under its ID; an ID already taken is replaced only when forced.
        /// </summary>
        public static bool RegisterScheme(UMessageHandler handler, bool force)
        {
            lock (_Handlers)
            {
                if (_Handlers.ContainsKey(handler.ID) && !force) return false;
                _Handlers[handler.ID] = handler;
                return true;
            }
        }

        public static UMessageHandler GetSchemeHandler(string id)
        {
            UMessageHandler h;
            lock (_Handlers)
                return id != null && _Handlers.TryGetValue(id, out h) ? h : null;
        }

        /// <summary>
        /// ID of the handler of an address ("" when none): handlers of prefixed addresses are
        /// tried before the mail one, which accepts any text with '@' and '.'.
        /// </summary>
        public static string GetScheme(string recipient)
        {
            if (recipient == null || recipient.Trim() == "") return "";
            lock (_Handlers)
                foreach (UMessageHandler h in _Handlers.Values.OrderBy(h => h.ID == "mail" ? 1 : 0))
                    if (h.Match(recipient)) return h.ID;
            return "";
        }

        /// <summary>
        /// Adds addresses separated by ';'; an address no handler knows is refused.
        /// </summary>
        public void AddRecipients(string recipients)
        {
            AddRecipients((recipients ?? "").Split(';'));
        }

        public void AddRecipients(string[] recipients)
        {
            List<string> list = new List<string>(Recipients);
            foreach (string r in recipients)
            {
                string address = (r ?? "").Trim();
                if (address == "") continue;
                if (GetScheme(address) == "") throw new ArgumentException("Adresse non reconnue : " + address);
                list.Add(address);
            }
            Recipients = list.ToArray();
        }

        public void AddRecipient(string recipient)
        {
            Recipients = Recipients.Concat(new[] { recipient }).ToArray();
        }

        public HashSet<string> GetSchemes()
        {
            HashSet<string> schemes = new HashSet<string>();
            foreach (string r in Recipients)
                if (r != null && r.Trim() != "") schemes.Add(GetScheme(r));
            return schemes;
        }

        public string[] GetRecipients()
        {
            return Recipients.Where(r => r != null && r.Trim() != "").ToArray();
        }
    }

    /// <summary>
    /// A file attached to an internal message.
    /// </summary>
    public class MetierMsgAttachement
    {
        public string Path { get; private set; }
        public string Name { get; private set; }
        public bool DeleteSource { get; private set; }

        public static MetierMsgAttachement CreateFromFile(string path, string name, bool deleteSource)
        {
            if (!File.Exists(path)) throw new FileNotFoundException(path);
            return new MetierMsgAttachement { Path = path, Name = name ?? System.IO.Path.GetFileName(path), DeleteSource = deleteSource };
        }
    }

    /// <summary>
    /// Internal message: stored in the database, one row per recipient profile and folder.
    /// </summary>
    public class MetierMsg
    {
        public const string FolderReception = "reception";
        public const string FolderEnvoyes = "envoyes";

        private readonly string _Sender;
        private readonly string _Subject;
        private readonly List<string> _DestinataireNos = new List<string>();
        private readonly List<string> _Destinataires = new List<string>();
        private readonly List<MetierMsgAttachement> _Attachments = new List<MetierMsgAttachement>();

        public string MessageBody { get; set; } = "";
        public IMailPriorities Priority { get; set; }
        /// <summary>
        /// Folder of the recipients where the message is put.
        /// </summary>
        public string Folder { get; set; } = FolderReception;

        public MetierMsg(string senderName, string subject)
        {
            _Sender = senderName;
            _Subject = subject;
        }

        public void AddDestinataireNos(IEnumerable<string> noProfils)
        {
            foreach (string no in noProfils)
                if (!string.IsNullOrEmpty(no) && !_DestinataireNos.Contains(no)) _DestinataireNos.Add(no);
        }

        /// <summary>
        /// Adds recipients: a profile number is delivered to, any other address is listed.
        /// </summary>
        public void AddDestinataires(params string[] destinataires)
        {
            foreach (string d in destinataires)
            {
                if (string.IsNullOrEmpty(d)) continue;
                if (d.All(char.IsDigit)) AddDestinataireNos(new[] { d });
                _Destinataires.Add(d);
            }
        }

        public void AddAttachment(MetierMsgAttachement attachment)
        {
            _Attachments.Add(attachment);
        }

        public void AppendSalutation(string text) { MessageBody += "<p class=\"salutations\">" + text + "</p>"; }
        public void AppendLine(string text) { MessageBody += "<p>" + text + "</p>"; }
        public void Append(string html) { MessageBody += html; }
        public void AppendSignature(string text) { MessageBody += "<div class=\"sign\"><p class=\"name\">" + text + "</p></div>"; }

        /// <summary>
        /// Profiles that receive the system information of that kind.
        /// </summary>
        public static IEnumerable<string> GetProfilsForSystemAlert(ContexteReplicateur ctx, TypeInfoSyst type, List<string> profils)
        {
            profils.AddRange(ReplicationDaemon.ReadColumn(ctx.SqlConnection, "SELECT no_profil FROM profil WHERE alertes_systeme = 1"));
            return profils;
        }

        private long Store(ContexteReplicateur ctx)
        {
            ReplicationDaemon.Execute(ctx.SqlConnection,
                "INSERT INTO imessage (expediteur, no_profil_expediteur, sujet, corps, destinataires, priorite, date_envoi) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                _Sender, ctx.UserParam.No_Profil, _Subject, MessageBody, string.Join("; ", _Destinataires), Priority.ToString(), StringSQL.FormatSQLUDateTime(DateTime.Now));
            return long.Parse(ReplicationDaemon.ReadColumn(ctx.SqlConnection, "SELECT last_insert_rowid()")[0]);
        }

        /// <summary>
        /// Delivers the message to the folder of each recipient profile, with its attachments
        /// copied into the zone.
        /// </summary>
        public void Send(ContexteReplicateur ctx)
        {
            if (_DestinataireNos.Count == 0)
            {
                ctx.Logs.Warning("Message interne «{0}» sans destinataire", _Subject);
                return;
            }
            long no = Store(ctx);
            foreach (string dest in _DestinataireNos)
                ReplicationDaemon.Execute(ctx.SqlConnection, "INSERT INTO imessage_destinataire (no_imessage, no_profil, dossier) VALUES (@p0, @p1, @p2)", no, dest, Folder);
            foreach (MetierMsgAttachement a in _Attachments)
            {
                string stored = "imessage/" + Guid.NewGuid().ToString("N");
                string target = System.IO.Path.Combine(ctx.Daemon.Config.ZonePath, stored);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                if (a.DeleteSource) File.Move(a.Path, target);
                else File.Copy(a.Path, target);
                ReplicationDaemon.Execute(ctx.SqlConnection, "INSERT INTO piece_jointe (nom, fichier) VALUES (@p0, @p1)", a.Name, stored);
                string pj = ReplicationDaemon.ReadColumn(ctx.SqlConnection, "SELECT last_insert_rowid()")[0];
                ReplicationDaemon.Execute(ctx.SqlConnection, "INSERT INTO piece_jointe_imessage (no_imessage, no_piece_jointe, nom) VALUES (@p0, @p1, @p2)", no, pj, a.Name);
            }
        }

        /// <summary>
        /// Stores a copy in the sent items of the context's profile, without delivering it.
        /// </summary>
        public void StoreSent(ContexteReplicateur ctx, bool notify)
        {
            long no = Store(ctx);
            ReplicationDaemon.Execute(ctx.SqlConnection, "INSERT INTO imessage_destinataire (no_imessage, no_profil, dossier, lu) VALUES (@p0, @p1, @p2, 1)", no, ctx.UserParam.No_Profil, FolderEnvoyes);
        }
    }
}
