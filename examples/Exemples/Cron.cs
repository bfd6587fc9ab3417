using System;
using System.IO;
using System.Linq;
using NetworkLayer.Utilitaires;
using norroZo.Utilitaire;
using RepGestionBase;
using RepGestionBase.Replication;
using TemplateObjet;

namespace Exemples
{
    /// <summary>
    /// Scheduled task of the example's plug-in.
    /// </summary>
    public class TacheExemple : CronTache
    {
        protected override void Run(ContexteReplicateur ctx, CronTacheRunOutArgs OutArgs)
        {
            OutArgs.Message = "Exportation faite";
        }
    }

    /// <summary>
    /// cron dossier ["minutes heures jom mois année jos"]: a schedule, then a task stored in a
    /// stand-in replicator in the folder, run when due, and files sent to the folder.
    /// </summary>
    public static class Cron
    {
        public static void Run(string[] args)
        {
            string dir = Path.GetFullPath(args[1]);
            string schedule = args.Length > 2 ? args[2] : "0,30 8,12,18 * * * 1";
            CronTache task = new CronTache { Libelle = "Exportation des ventes", NoProfil = ReplicationDaemon.AdminProfil, SendReportTo = "imsg://16384" };
            task.PluginEntryName = "Exemples|Exemples.TacheExemple";
            task.SetDateString(schedule);
            Console.WriteLine("Horaire " + task.GetDateString() + ", prochaine exécution : " + task.GetNextExecution(DateTime.Now));

            ReplicationDaemon daemon = Replicateur.Hote.Create(Path.Combine(dir, "rep.db"), Path.Combine(dir, "zone"), "Exemple");
            ProgressTraitment t = new ProgressTraitment();
            using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(t, daemon))
            {
                Operation op = new Operation();
                op.Instructions.Add(task.InstructionSave());
                op.TraitementOperation(ctx);
                ReplicationDaemon.Execute(ctx.SqlConnection, "UPDATE crontab SET nextexecution = '2000-01-01 00:00:00'");
            }
            foreach (string result in Replicateur.Hote.RunDueCronTasks(daemon, t, "Exemple"))
                Console.WriteLine("Résultat : " + result.Split('\n')[0]);

            using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(t, daemon))
            {
                foreach (string row in ReplicationDaemon.ReadColumn(ctx.SqlConnection, "SELECT no_crontab || ' ' || libelle || ' ' || operation || ' dernière ' || lastexecution || ' prochaine ' || nextexecution FROM crontab"))
                    Console.WriteLine("crontab " + row);
                foreach (string row in ReplicationDaemon.ReadColumn(ctx.SqlConnection, "SELECT sujet FROM imessage"))
                    Console.WriteLine("Rapport : " + row);

                string file = Path.Combine(dir, "ventes.tmp");
                File.WriteAllText(file, "jour;total\n");
                Directory.CreateDirectory(Path.Combine(dir, "envois"));
                task.SendFiles(ctx, VNWURL.FromString("file://" + Path.Combine(dir, "envois") + "/"), null, null, null, "", "", new[] { file }, new[] { "ventes.csv" }, true, true);
                Console.WriteLine("Envoyés : " + string.Join(", ", Directory.GetFiles(Path.Combine(dir, "envois")).Select(Path.GetFileName)));
            }
        }
    }
}
