// Stand-in for the replication server library: the queries a replicator serves to its clients,
// LOGIN (a profile's session) and INSTRUCTION (one instruction applied to the client store).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using NetworkLayer.Comm;
using RepGestionBase.Replication;
using TemplateObjet;

namespace RepGestionBase
{
    /// <summary>
    /// Session of a connected client.
    /// </summary>
    public class SessionClient
    {
        public string NoProfil;
    }

    /// <summary>
    /// LOGIN user password: the profile whose password (MD5) matches; an empty user from this
    /// machine is the local administrator.
    /// </summary>
    public class RequeteLogin : IVNWQuery
    {
        private readonly ReplicationDaemon _Daemon;

        public RequeteLogin(ReplicationDaemon daemon)
        {
            _Daemon = daemon;
        }

        public VNWPacket ValidateQuery(VNWSlot slot, ProgressTraitment traitment, VNWPacket request, out object[] args)
        {
            args = new object[] { request.Args.Length > 0 ? request.Args[0] ?? "" : "", request.Args.Length > 1 ? request.Args[1] ?? "" : "" };
            return null;
        }

        public VNWPacket ExecuteQuery(VNWSlot slot, ProgressTraitment traitment, VNWPacket request, object[] args)
        {
            string user = (string)args[0];
            string noProfil = null;
            if (user == "" && IPAddress.IsLoopback(slot.RemoteHostAddr))
                noProfil = ReplicationDaemon.AdminProfil;
            else if (user != "")
            {
                IDbConnection c = _Daemon.SqlPool.GetConnection(traitment);
                try
                {
                    List<string> found = ReplicationDaemon.ReadColumn(c, "SELECT no_profil FROM profil WHERE utilisateur = @p0 AND mot_de_passe = @p1",
                        user, TemplateObjet.API.Md5Hash.HexaHash(System.Text.Encoding.UTF8.GetBytes((string)args[1])));
                    if (found.Count > 0) noProfil = found[0];
                }
                finally { _Daemon.SqlPool.Delock(c); }
            }
            if (noProfil == null) return new VNWPacket(VNWTypePacket.Error, "LOGIN", "Identifiant ou mot de passe incorrect");
            ((SessionClient)slot.ContextData).NoProfil = noProfil;
            return new VNWPacket(VNWTypePacket.Answer, "LOGIN", noProfil);
        }
    }

    /// <summary>
    /// INSTRUCTION xml: applies a client instruction (object CLCLI) to the client store: insertion
    /// creates the client of its IDENT (an existing one is kept), if-not-exist answers whether it
    /// exists, update sets the fields of PARAM from the values last received for that IDENT ("+"
    /// fields are appended).
    /// </summary>
    public class RequeteInstruction : IVNWQuery
    {
        private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(Instruction));
        private readonly ReplicationDaemon _Daemon;
        private readonly Dictionary<string, ChampCollection> _DerniersRecus = new Dictionary<string, ChampCollection>();

        public RequeteInstruction(ReplicationDaemon daemon)
        {
            _Daemon = daemon;
        }

        public VNWPacket ValidateQuery(VNWSlot slot, ProgressTraitment traitment, VNWPacket request, out object[] args)
        {
            args = null;
            if (((SessionClient)slot.ContextData).NoProfil == null) return new VNWPacket(VNWTypePacket.Error, "INSTRUCTION", "Session non ouverte");
            args = new object[] { (Instruction)_Serializer.Deserialize(new StringReader(request.Args[0])) };
            return null;
        }

        public VNWPacket ExecuteQuery(VNWSlot slot, ProgressTraitment traitment, VNWPacket request, object[] args)
        {
            string erreur;
            IDbConnection c = _Daemon.SqlPool.GetConnection(traitment);
            try { erreur = Appliquer(c, (Instruction)args[0]); }
            finally { _Daemon.SqlPool.Delock(c); }
            return new VNWPacket(VNWTypePacket.Answer, "INSTRUCTION", (erreur == null ? eRRReussite.reussite : eRRReussite.echec).ToString(), erreur ?? "");
        }

        /// <summary>
        /// Applies the instruction; returns null, or the reason it cannot be applied.
        /// </summary>
        private string Appliquer(IDbConnection c, Instruction ins)
        {
            if (ins.TypeObjet != "CLCLI") return "Objet inconnu : " + ins.TypeObjet;
            Champ ident = ins.LChamp["IDENT"];
            if (ident == null || string.IsNullOrEmpty(ident.Valeur)) return "Instruction sans IDENT";
            bool existe = ReplicationDaemon.ReadColumn(c, "SELECT ident FROM clcli WHERE ident = @p0", ident.Valeur).Count > 0;
            switch (ins.TypeInstruction)
            {
                case eTypeInstruction.eTIInsertion:
                    lock (_DerniersRecus) _DerniersRecus[ident.Valeur] = ins.LChamp;
                    if (existe) return null;
                    using (IDbTransaction t = c.BeginTransaction())
                    {
                        ReplicationDaemon.Execute(c, "INSERT INTO clcli (ident) VALUES (@p0)", ident.Valeur);
                        foreach (Champ champ in ins.LChamp)
                            ReplicationDaemon.Execute(c, "INSERT OR REPLACE INTO clcli_champ (ident, champ, valeur) VALUES (@p0, @p1, @p2)", ident.Valeur, champ.Nom, champ.Valeur);
                        t.Commit();
                    }
                    return null;
                case eTypeInstruction.eTIIfNotExist:
                    return existe ? null : "Client " + ident.Valeur + " inexistant";
                case eTypeInstruction.eTIUpDate:
                    if (!existe) return "Client " + ident.Valeur + " inexistant";
                    ChampCollection recus;
                    lock (_DerniersRecus) _DerniersRecus.TryGetValue(ident.Valeur, out recus);
                    Champ param = ins.LChamp["PARAM"];
                    using (IDbTransaction t = c.BeginTransaction())
                    {
                        foreach (string field in (param == null ? "" : param.Valeur).Split('/'))
                        {
                            bool ajout = field.StartsWith("+");
                            Champ valeur = recus == null ? null : recus[field.TrimStart('+')];
                            if (valeur == null) continue;
                            if (ajout)
                                ReplicationDaemon.Execute(c, "INSERT OR REPLACE INTO clcli_champ (ident, champ, valeur) VALUES (@p0, @p1, IFNULL((SELECT valeur FROM clcli_champ WHERE ident = @p0 AND champ = @p1), '') || @p2)", ident.Valeur, valeur.Nom, valeur.Valeur);
                            else
                                ReplicationDaemon.Execute(c, "INSERT OR REPLACE INTO clcli_champ (ident, champ, valeur) VALUES (@p0, @p1, @p2)", ident.Valeur, valeur.Nom, valeur.Valeur);
                        }
                        t.Commit();
                    }
                    return null;
                default:
                    return "Instruction non gérée : " + ins.TypeInstruction;
            }
        }
    }
}
