// Stand-in replicator server program: the host's part of the replication service. It registers
// the message processors of norroZo and runs the scheduled tasks that are due.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using norroZo.IMail;
using norroZo.Utilitaire;
using RepGestionBase;
using TemplateObjet;
using TemplateObjet.API.SmalltalkHelper;

namespace Replicateur
{
    public static class Hote
    {
        /// <summary>
        /// Registers every message processor of norroZo (some are internal, so by reflection).
        /// </summary>
        public static void RegisterProcessors()
        {
            foreach (Type t in typeof(UMessageProcessor).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(UMessageProcessor)) && !t.IsAbstract))
                UMessage.RegisterProcessingHandler((UMessageProcessor)Activator.CreateInstance(t, true));
        }

        /// <summary>
        /// Runs the stored tasks (not in quarantine) whose next execution is due; returns their
        /// results.
        /// </summary>
        public static List<string> RunDueCronTasks(ReplicationDaemon daemon, ProgressTraitment traitment, string serviceName)
        {
            List<string> results = new List<string>();
            CronTache[] taches;
            IDbConnection c = daemon.SqlPool.GetConnection(traitment);
            try
            {
                List<string> nos = ReplicationDaemon.ReadColumn(c, "SELECT no_crontab FROM crontab WHERE quarantaine = 0 AND nextexecution <= @p0",
                    StringSQL.FormatSQLUDateTime(DateTime.Now));
                if (nos.Count == 0) return results;
                taches = CronTache.LoadFromNo(traitment, c, nos.ToArray());
            }
            finally { daemon.SqlPool.Delock(c); }

            foreach (CronTache tache in taches)
                using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(traitment, daemon, tache.NoProfil == "" ? null : tache.NoProfil))
                {
                    string result = tache.Run(ctx, serviceName);
                    traitment.Logs.Info("Tâche {0} : {1}", tache.Libelle, result);
                    results.Add(result);
                }
            return results;
        }

        /// <summary>
        /// A replicator on the database and zone given, with its processors registered, its queue
        /// and its scheduled tasks run by its scheduler.
        /// </summary>
        public static ReplicationDaemon Create(string databaseFile, string zonePath, string serviceName)
        {
            RegisterProcessors();
            ReplicationDaemon daemon = new ReplicationDaemon(databaseFile, zonePath);
            daemon.EveryMinute += t => RunDueCronTasks(daemon, t, serviceName);
            return daemon;
        }
    }
}
