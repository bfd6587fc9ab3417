// Stand-in for the replication server library (RepGestionBase): the business contexts through
// which works run on the replicator, its environment, and the parameters of a profile read from
// the database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using IOLicence;
using logger;
using RepCommon;
using RepGestionSQL;
using TemplateObjet;
using TemplateObjet.ParamsControl;

namespace RepGestionBase
{
    /// <summary>
    /// Business context of a work: its connections, progress, user and queue.
    /// </summary>
    public abstract class ContexteMetier : IContexteMetier
    {
        public ISqlPool Pool { get; protected set; }
        public string RepNoMagasin { get; protected set; }
        public ProgressTraitment ProgressTraitment { get; protected set; }
        public IParamsValues UserParam { get; protected set; }

        /// <summary>
        /// Puts a local file in the replicator's zone under the relative path given.
        /// </summary>
        public abstract void SendFilesToReplicateur(string localPath, string zonePath);

        public abstract void EnqueueWork(RepQueuedWork work);

        public abstract void EnqueueWork(RepQueuedWork work, DateTime notBefore);
    }

    /// <summary>
    /// Context of a work running on the replicator, for one profile.
    /// </summary>
    public class ContexteReplicateur : ContexteMetier
    {
        public ReplicationDaemon Daemon { get; private set; }
        public RepEnvironment RepEnvironment { get; private set; }
        public IDbConnection SqlConnection { get; private set; }
        public ULog Logs { get { return ProgressTraitment.Logs; } }
        public DefinitionsRights Rights { get; private set; }

        public ContexteReplicateur(ReplicationDaemon daemon, ProgressTraitment traitment, IDbConnection connection, string noProfil)
        {
            Daemon = daemon;
            ProgressTraitment = traitment;
            SqlConnection = connection;
            Pool = daemon.SqlPool;
            RepNoMagasin = daemon.Config.NoMagasin;
            RepEnvironment = daemon.CreateEnvironment();
            UserParams param = new UserParams(daemon, noProfil ?? ReplicationDaemon.AdminProfil);
            UserParam = param;
            Rights = new DefinitionsRights(param.Droits);
        }

        public override void SendFilesToReplicateur(string localPath, string zonePath)
        {
            string target = Path.Combine(Daemon.Config.ZonePath, zonePath);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(localPath, target, true);
        }

        public override void EnqueueWork(RepQueuedWork work)
        {
            Daemon.EnqueueWork(work, ProgressTraitment, DateTime.Now);
        }

        public override void EnqueueWork(RepQueuedWork work, DateTime notBefore)
        {
            Daemon.EnqueueWork(work, ProgressTraitment, notBefore);
        }
    }

    /// <summary>
    /// Context with its own connection, given back to the pool on Dispose.
    /// </summary>
    public class DisposableContexteReplicateur : ContexteReplicateur, IDisposable
    {
        private DisposableContexteReplicateur(ReplicationDaemon daemon, ProgressTraitment traitment, IDbConnection connection, string noProfil)
            : base(daemon, traitment, connection, noProfil)
        {
        }

        /// <summary>
        /// Context of the profile given, the system profile when null.
        /// </summary>
        public static DisposableContexteReplicateur Init(ProgressTraitment traitment, ReplicationDaemon daemon, string noProfil = null, object reserved = null)
        {
            if (daemon == null) throw new ArgumentNullException("daemon");
            IDbConnection connection = daemon.SqlPool.GetConnection(traitment);
            try
            {
                return new DisposableContexteReplicateur(daemon, traitment, connection, noProfil);
            }
            catch
            {
                daemon.SqlPool.Delock(connection);
                throw;
            }
        }

        public void Dispose()
        {
            Daemon.SqlPool.Delock(SqlConnection);
        }
    }

    /// <summary>
    /// Environment of the replicator: its number and the parameters of the system profile.
    /// </summary>
    public class RepEnvironment
    {
        public readonly string NUR;
        public readonly IParamsValues UserParams;

        public RepEnvironment(string nur, IParamsValues userParams)
        {
            NUR = nur;
            UserParams = userParams;
        }
    }

    /// <summary>
    /// Parameters of a profile, read from the profil and profil_param tables.
    /// </summary>
    public class UserParams : IParamsValues
    {
        private readonly ReplicationDaemon _Daemon;
        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public string No_Profil { get; private set; }
        public string Username { get; private set; }
        public string Droits { get; private set; }

        public UserParams(ReplicationDaemon daemon, string noProfil)
        {
            _Daemon = daemon;
            No_Profil = noProfil;
            Username = "";
            Droits = "";
            IDbConnection c = daemon.SqlPool.GetConnection(null);
            try
            {
                using (IDbCommand command = ReplicationDaemon.Command(c, "SELECT utilisateur, droits FROM profil WHERE no_profil = @p0", noProfil))
                {
                    using (IDataReader r = command.ExecuteReader())
                        if (r.Read()) { Username = r.GetString(0); Droits = r.GetString(1); }
                    command.CommandText = "SELECT cle, valeur FROM profil_param WHERE no_profil = @p0";
                    using (IDataReader r = command.ExecuteReader())
                        while (r.Read()) _Values[r.GetString(0)] = r.IsDBNull(1) ? null : r.GetString(1);
                }
            }
            finally { daemon.SqlPool.Delock(c); }
        }

        public PreParamsTheme Theme { get; } = new PreParamsTheme();
        public PreParamsComportement Comportement { get; } = new PreParamsComportement();
        public PreParamsGraphs Graphs { get; } = new PreParamsGraphs();
        public LocalComportement LocalComportement { get; } = new LocalComportement();
        public string No_Magasin { get { return _Daemon.Config.NoMagasin; } }
        public CultureInfo ProfilCulture { get { return CultureInfo.GetCultureInfo("fr-FR"); } }
        public global::IOLicence.IOLicence Licence { get { return _Daemon.Licence; } }
        public bool Drafting { get; set; }
        public DateTime ValidityDate { get { return DateTime.MaxValue; } }
        public string XmlFilter { get { return ""; } }

        /// <summary>
        /// Value of a key; null when it is not set.
        /// </summary>
        public string GetString(string key)
        {
            string v;
            return _Values.TryGetValue(key, out v) ? v : null;
        }

        public object GetValue(string key) { return GetString(key); }
        public Color GetColor(string key) { return ColorTranslator.FromHtml(GetString(key)); }
        public Font GetFont(string key) { return (Font)new FontConverter().ConvertFromInvariantString(GetString(key)); }
        public int GetInt32(string key) { return Convert.ToInt32(GetString(key), CultureInfo.InvariantCulture); }
        public long GetInt64(string key) { return Convert.ToInt64(GetString(key), CultureInfo.InvariantCulture); }
        public decimal GetDecimal(string key) { return Convert.ToDecimal(GetString(key), CultureInfo.InvariantCulture); }
        public bool GetBool(string key) { return Convert.ToBoolean(GetString(key), CultureInfo.InvariantCulture); }
        public DateTime GetDateTime(string key) { return Convert.ToDateTime(GetString(key), CultureInfo.InvariantCulture); }

        public void SetValue(string key, object value)
        {
            _Values[key] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the values of the profile to the database.
        /// </summary>
        public void Sauvegarde(IContexteMetier contexte)
        {
            IDbConnection c = _Daemon.SqlPool.GetConnection(null);
            try
            {
                foreach (KeyValuePair<string, string> kv in _Values)
                    ReplicationDaemon.Execute(c, "INSERT OR REPLACE INTO profil_param (no_profil, cle, valeur) VALUES (@p0, @p1, @p2)", No_Profil, kv.Key, kv.Value);
            }
            finally { _Daemon.SqlPool.Delock(c); }
        }
    }
}
