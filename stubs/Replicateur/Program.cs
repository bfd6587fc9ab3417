// Stand-in replicator server program: serves the queries of the clients on 127.0.0.1 and runs its
// queue and scheduled tasks, on a SQLite database file and a zone folder.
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
            if (args.Length < 2)
            {
                Console.WriteLine("Replicateur <base.db> <dossier zone> [port (3000)]");
                return 1;
            }
            ReplicationDaemon daemon = Hote.Create(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]), "Replicateur");
            daemon.Logs.LogSystem.RecordOnConsole(1);
            daemon.Start(new IPEndPoint(IPAddress.Loopback, args.Length > 2 ? int.Parse(args[2]) : 3000));
            daemon.StartScheduler();
            Console.WriteLine("Réplicateur prêt sur " + daemon.LocalEndPoint + " (fin : Ctrl+C)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
