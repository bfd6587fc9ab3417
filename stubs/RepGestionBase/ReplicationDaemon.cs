// Stand-in for the replication server library (RepGestionBase.ReplicationDaemon): a VNWDaemon with a
// SQLite database file, a zone folder, the mail gateway and proxy settings, and a queue of works
// stored as XML that it runs when they are due.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using Mono.Data.Sqlite;
using NetworkLayer.Comm;
using NetworkLayer.Utilitaires;
using RepClient.Utilitaires;
using RepCommon;
using RepGestionBase.Utilitaire.IMessage;
using RepGestionSQL;
using TemplateObjet;
using TemplateObjet.API.SmalltalkHelper;

namespace RepGestionBase
{
    public class ReplicationDaemonConfig
    {
        /// <summary>
        /// Folder of the files the replicator keeps (attachments to send...).
        /// </summary>
        public string ZonePath;
        public RepRemoteConfig RemoteConfiguration = new RepRemoteConfig();
        /// <summary>
        /// Proxy for outgoing connections; null for none.
        /// </summary>
        public VNWURL Proxy;
        /// <summary>
        /// Unique number of this replicator.
        /// </summary>
        public string NUR = "1";
        /// <summary>
        /// Shop of this replicator.
        /// </summary>
        public string NoMagasin = "1";
    }

    /// <summary>
    /// Connections to the SQLite database file: each one is opened on demand and closed when given
    /// back.
    /// </summary>
    public class SqlPool : ISqlPool
    {
        private readonly string _ConnectionString;

        public SqlPool(string databaseFile)
        {
            _ConnectionString = "Data Source=" + databaseFile + ";Version=3;";
        }

        public IDbConnection GetConnection(ProgressTraitment traitment)
        {
            SqliteConnection connection = new SqliteConnection(_ConnectionString);
            connection.Open();
            using (IDbCommand c = connection.CreateCommand())
            {
                c.CommandText = "PRAGMA busy_timeout = 10000";
                c.ExecuteNonQuery();
            }
            return connection;
        }

        public void Delock(IDbConnection connection)
        {
            connection.Dispose();
        }
    }

    public class ReplicationDaemon : VNWDaemon
    {
        /// <summary>
        /// Profile of the administrator, also the system profile.
        /// </summary>
        public const string AdminProfil = "16384";

        public readonly ReplicationDaemonConfig Config = new ReplicationDaemonConfig();
        public readonly SqlPool SqlPool;
        public readonly IOLicence.IOLicence Licence = new IOLicence.IOLicence();

        /// <summary>
        /// Raised once a minute by the scheduler, for the host's periodic jobs.
        /// </summary>
        public event Action<ProgressTraitment> EveryMinute;

        private Thread _Scheduler;
        private volatile bool _Stopping;

        public ReplicationDaemon(string databaseFile, string zonePath)
        {
            Config.ZonePath = zonePath;
            SqlPool = new SqlPool(databaseFile);
            System.IO.Directory.CreateDirectory(zonePath);
            CreateTables();
            Queries.Add("LOGIN", new RequeteLogin(this));
            Queries.Add("INSTRUCTION", new RequeteInstruction(this));
        }

        public override object CreateSlotContext()
        {
            return new SessionClient();
        }

        public RepEnvironment Environment { get { return CreateEnvironment(); } }

        public RepEnvironment CreateEnvironment()
        {
            return new RepEnvironment(Config.NUR, new UserParams(this, AdminProfil));
        }

        /// <summary>
        /// A command of SQL with its parameters (@p0, @p1...) on the connection given.
        /// </summary>
        internal static IDbCommand Command(IDbConnection connection, string sql, params object[] values)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                IDbDataParameter p = command.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(p);
            }
            return command;
        }

        /// <summary>
        /// Runs SQL with its parameters (@p0, @p1...) on the connection given.
        /// </summary>
        public static int Execute(IDbConnection connection, string sql, params object[] values)
        {
            using (IDbCommand command = Command(connection, sql, values))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads the first column of each row of a query with parameters.
        /// </summary>
        public static List<string> ReadColumn(IDbConnection connection, string sql, params object[] values)
        {
            List<string> result = new List<string>();
            using (IDbCommand command = Command(connection, sql, values))
            using (IDataReader reader = command.ExecuteReader())
                while (reader.Read()) result.Add(reader.IsDBNull(0) ? null : Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture));
            return result;
        }

        private void CreateTables()
        {
            IDbConnection c = SqlPool.GetConnection(null);
            try
            {
                Execute(c, @"CREATE TABLE IF NOT EXISTS profil (no_profil TEXT PRIMARY KEY, utilisateur TEXT NOT NULL DEFAULT '', mot_de_passe TEXT NOT NULL DEFAULT '', email TEXT NOT NULL DEFAULT '', droits TEXT NOT NULL DEFAULT '', alertes_systeme INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS profil_param (no_profil TEXT NOT NULL, cle TEXT NOT NULL, valeur TEXT, PRIMARY KEY (no_profil, cle));
CREATE TABLE IF NOT EXISTS magasin (no_magasin INTEGER PRIMARY KEY, nom TEXT NOT NULL DEFAULT '', mail1 TEXT NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS imessage (no_imessage INTEGER PRIMARY KEY AUTOINCREMENT, expediteur TEXT, no_profil_expediteur TEXT, sujet TEXT, corps TEXT, destinataires TEXT, priorite TEXT, date_envoi TEXT);
CREATE TABLE IF NOT EXISTS imessage_destinataire (no_imessage INTEGER NOT NULL, no_profil TEXT NOT NULL, dossier TEXT NOT NULL, lu INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS piece_jointe (no_piece_jointe INTEGER PRIMARY KEY AUTOINCREMENT, nom TEXT, fichier TEXT);
CREATE TABLE IF NOT EXISTS piece_jointe_imessage (no_piece_jointe_imessage INTEGER PRIMARY KEY AUTOINCREMENT, no_imessage INTEGER, no_piece_jointe INTEGER, nom TEXT);
CREATE TABLE IF NOT EXISTS crontab (no_crontab TEXT PRIMARY KEY, no_profil TEXT, no_rep_replicateur TEXT, libelle TEXT, minutes TEXT, heures TEXT, jom TEXT, mois TEXT, annee TEXT, jos TEXT, operation TEXT, args TEXT, options INTEGER, send_report_to TEXT, nextexecution TEXT, lastexecution TEXT, quarantaine INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS repqueue (no_repqueue INTEGER PRIMARY KEY AUTOINCREMENT, notbefore TEXT NOT NULL, titre TEXT, xml TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS clcli (ident TEXT PRIMARY KEY);
CREATE TABLE IF NOT EXISTS clcli_champ (ident TEXT NOT NULL, champ TEXT NOT NULL, valeur TEXT, PRIMARY KEY (ident, champ));
INSERT OR IGNORE INTO profil (no_profil, utilisateur, droits) VALUES (@p0, 'administrateur', 'ALL');", AdminProfil);
            }
            finally { SqlPool.Delock(c); }
        }

        /// <summary>
        /// Queues a work to run from the date given; the work is kept only when its OnEnqueue says
        /// so.
        /// </summary>
        public void EnqueueWork(RepQueuedWork work, ProgressTraitment traitment, DateTime notBefore)
        {
            if (!work.OnEnqueue(traitment, this)) return;
            IDbConnection c = SqlPool.GetConnection(traitment);
            try
            {
                Execute(c, "INSERT INTO repqueue (notbefore, titre, xml) VALUES (@p0, @p1, @p2)", StringSQL.FormatSQLUDateTime(notBefore), work.GetWorkTitle(), work.ToXml());
            }
            finally { SqlPool.Delock(c); }
        }

        /// <summary>
        /// Runs the queued works that are due, in their order; returns how many ran.
        /// </summary>
        public int RunDueWorks(ProgressTraitment traitment)
        {
            List<string> due;
            IDbConnection c = SqlPool.GetConnection(traitment);
            try { due = ReadColumn(c, "SELECT no_repqueue FROM repqueue WHERE notbefore <= @p0 ORDER BY no_repqueue", StringSQL.FormatSQLUDateTime(DateTime.Now)); }
            finally { SqlPool.Delock(c); }

            foreach (string no in due)
            {
                string xml;
                c = SqlPool.GetConnection(traitment);
                try
                {
                    List<string> rows = ReadColumn(c, "SELECT xml FROM repqueue WHERE no_repqueue = @p0", no);
                    Execute(c, "DELETE FROM repqueue WHERE no_repqueue = @p0", no);
                    if (rows.Count == 0) continue;
                    xml = rows[0];
                }
                finally { SqlPool.Delock(c); }
                try
                {
                    RepQueuedWork work = SerializableXml<RepQueuedWork>.LoadFromXMLWithError(xml);
                    using (traitment.Logs.DoAndLog("Travail {0}", work.GetWorkTitle()))
                        work.Run(traitment, this);
                }
                catch (Exception e)
                {
                    traitment.Logs.Error(e, "Travail {0}", no);
                }
            }
            return due.Count;
        }

        /// <summary>
        /// Runs the due works every second, and raises EveryMinute once a minute.
        /// </summary>
        public void StartScheduler()
        {
            _Scheduler = new Thread(() =>
            {
                DateTime nextMinute = DateTime.Now;
                while (!_Stopping)
                {
                    ProgressTraitment t = new ProgressTraitment { Logs = Logs.CreateLog("ordonnanceur") };
                    try
                    {
                        RunDueWorks(t);
                        if (DateTime.Now >= nextMinute)
                        {
                            nextMinute = DateTime.Now.AddMinutes(1);
                            EveryMinute?.Invoke(t);
                        }
                    }
                    catch (Exception e) { t.Logs.Error(e); }
                    Thread.Sleep(1000);
                }
            });
            _Scheduler.IsBackground = true;
            _Scheduler.Name = "Ordonnanceur";
            _Scheduler.Start();
        }

        public override void Stop()
        {
            _Stopping = true;
            base.Stop();
        }

        /// <summary>
        /// Sends an internal message to the profiles given, in the folder given.
        /// </summary>
        public void SendIMessage(ProgressTraitment traitment, RepEnvironment environment, IDbConnection connection, string senderName, string[] destinataireNos, string destinatairesText, string subject, string htmlBody, string folder, MetierMsgAttachement[] attachments)
        {
            MetierMsg msg = new MetierMsg(senderName, subject);
            msg.Folder = folder;
            msg.AddDestinataireNos(destinataireNos);
            msg.AddDestinataires(destinatairesText);
            msg.MessageBody = htmlBody;
            if (attachments != null)
                foreach (MetierMsgAttachement a in attachments)
                    if (a != null) msg.AddAttachment(a);
            msg.Send(new ContexteReplicateur(this, traitment, connection, null));
        }

        /// <summary>
        /// Progress notice for the connected clients (logged here).
        /// </summary>
        public void PushProgression(ProgressTraitment traitment, string title, int progression)
        {
            traitment.Logs.Info("Progression {0} : {1}%", title, progression);
        }

        /// <summary>
        /// Progress notice for the clients of one profile (logged here).
        /// </summary>
        public void PushProgression(ProgressTraitment traitment, string title, string noProfil, int progression)
        {
            traitment.Logs.Info("Progression {0} pour {1} : {2}%", title, noProfil, progression);
        }
    }
}
