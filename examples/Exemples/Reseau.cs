/*
 * A single class is both the handler of the query BONJOUR and the demonstration around it. Run
 * starts a VNWDaemon on the loopback address and connects a client to the port the daemon reports.
 * The client asks the registered query and then an unregistered one.
 */
using System;
using System.Net;
using NetworkLayer.Comm;
using TemplateObjet;

namespace Exemples
{
    /// <summary>
    /// reseau [port]: a query server on 127.0.0.1 with one query, and a client that asks it.
    /// </summary>
    public class Reseau : IVNWQuery
    {
        public VNWPacket ValidateQuery(VNWSlot slot, ProgressTraitment traitment, VNWPacket request, out object[] args)
        {
            args = request.Args;
            return null;
        }

        public VNWPacket ExecuteQuery(VNWSlot slot, ProgressTraitment traitment, VNWPacket request, object[] args)
        {
            // The query "BONJOUR" with the argument "le monde" is answered with "Bonjour le
            // monde".
            return new VNWPacket(VNWTypePacket.Answer, request.Query, "Bonjour " + string.Join(" ", request.Args));
        }

        public static void Run(string[] args)
        {
            VNWDaemon daemon = new VNWDaemon();
            daemon.Queries.Add("BONJOUR", new Reseau());
            // Without a second argument the port is 3000.
            daemon.Start(new IPEndPoint(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 3000));
            VNWClient client = new VNWClient();
            client.Connect("127.0.0.1", daemon.LocalEndPoint.Port);
            Console.WriteLine(client.Ask(new VNWPacket(VNWTypePacket.Query, "BONJOUR", "le monde")));
            // INCONNUE is not among the registered queries.
            Console.WriteLine(client.Ask(new VNWPacket(VNWTypePacket.Query, "INCONNUE")));
            client.Close();
            daemon.Stop();
        }
    }
}
