// Stand-in replicator server program: serves the queries of the clients (LOGIN, INSTRUCTION) on
// 127.0.0.1 and runs its queue and scheduled tasks, on a SQLite database file and a zone folder.
using System;
using System.IO;
using System.Net;
using RepGestionBase;

namespace Replicateur
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string db = null, zone = null, smtp = null;
            int port = 3000;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--db") db = args[i + 1];
                else if (args[i] == "--zone") zone = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--smtp") smtp = args[i + 1];
            }
            if (db == null || zone == null)
            {
                Console.WriteLine("Replicateur --db <base.db> --zone <dossier> [--port <port (3000)>] [--smtp <hôte:port>]");
                return 1;
            }
            ReplicationDaemon daemon = Hote.Create(Path.GetFullPath(db), Path.GetFullPath(zone), "Replicateur");
            daemon.Logs.LogSystem.RecordOnConsole(1);
            if (smtp != null)
            {
                daemon.Config.RemoteConfiguration.SmtpHost = smtp.Split(':')[0];
                daemon.Config.RemoteConfiguration.SmtpPort = int.Parse(smtp.Split(':')[1]);
            }
            daemon.Start(new IPEndPoint(IPAddress.Loopback, port));
            daemon.StartScheduler();
            Console.WriteLine("Réplicateur prêt sur " + daemon.LocalEndPoint + " (fin : Ctrl+C)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
