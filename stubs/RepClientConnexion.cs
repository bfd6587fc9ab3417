// Stand-in for the outside client library (RepClient.Connexion, LienSGBDM.SGBDM): the session of a
// client on a replicator, over NetworkLayer's protocol, and the instructions sent on it.
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using NetworkLayer.Comm;
using RepGestionBase.Replication;
using RepGestionSQL;
using TemplateObjet;

namespace RepClient
{
    /// <summary>
    /// Opens the session on a replicator; its events are raised on the owner window's thread.
    /// </summary>
    public class Connexion
    {
        /// <summary>
        /// The default replicator, used by Connect().
        /// </summary>
        public static string DefaultAdresse = "127.0.0.1";
        public static int DefaultPort = 3000;

        public event EventHandler EvConnection;
        public event EventHandler EvEchecConnection;

        private readonly Form _Owner;
        private VNWClient _Client;

        public Connexion(Form owner)
        {
            _Owner = owner;
        }

        /// <summary>
        /// Session without credentials on the default replicator (the local administrator).
        /// </summary>
        public void Connect()
        {
            Connect("", "", DefaultAdresse, DefaultPort);
        }

        public void Connect(string nom, string pw, string adresse, int port)
        {
            EventHandler result;
            try
            {
                _Client = new VNWClient();
                _Client.Connect(adresse, port);
                VNWPacket answer = _Client.Ask(new VNWPacket(VNWTypePacket.Query, "LOGIN", nom, pw));
                if (answer.Type != VNWTypePacket.Answer) throw new IOException(string.Join(" ", answer.Args));
                LienSGBDM.SGBDM.Client = _Client;
                result = EvConnection;
            }
            catch (Exception)
            {
                Close();
                result = EvEchecConnection;
            }
            _Owner.BeginInvoke((MethodInvoker)(() => result?.Invoke(this, EventArgs.Empty)));
        }

        public void Close()
        {
            if (_Client != null) _Client.Close();
            if (LienSGBDM.SGBDM.Client == _Client) LienSGBDM.SGBDM.Client = null;
            _Client = null;
        }
    }
}

namespace LienSGBDM
{
    /// <summary>
    /// Link to the open session: instructions go to the replicator through it.
    /// </summary>
    public static class SGBDM
    {
        internal static VNWClient Client;

        public static ListeConnexions ListeConnexions { get; } = new ListeConnexions();

        /// <summary>
        /// Sends one instruction and returns the replicator's answer.
        /// </summary>
        public static RepMessage SendToReplicateur(ProgressTraitment source, Instruction instruction)
        {
            if (Client == null) throw new InvalidOperationException("Aucune connexion au réplicateur");
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(Instruction)).Serialize(xml, instruction);
            VNWPacket answer;
            lock (Client) answer = Client.Ask(new VNWPacket(VNWTypePacket.Query, "INSTRUCTION", xml.ToString()));
            if (answer.Type != VNWTypePacket.Answer)
                return new RepMessage { AnswerCode = eRRReussite.echec, StrErr = answer.Query + " " + string.Join(" ", answer.Args) };
            return new RepMessage { AnswerCode = (eRRReussite)Enum.Parse(typeof(eRRReussite), answer.Args[0]), StrErr = answer.Args[1] };
        }
    }

    /// <summary>
    /// Database connections of the session: a client reaches the database only through the
    /// replicator, so none is open here.
    /// </summary>
    public class ListeConnexions : ISqlPool
    {
        public GestionBase.Schema BaseSchema { get; } = new GestionBase.Schema();

        public IDbConnection GetConnection(ProgressTraitment traitment)
        {
            throw new NotSupportedException("Aucune base de données locale");
        }

        public void Delock(IDbConnection connection)
        {
        }
    }
}
