/*
 * Runs a loopback daemon with a stub query handler and drives it from a client, checking answers,
 * error packets and the connection being dropped. TestQuery is registered under several query
 * names, and each query passes through ValidateQuery and then ExecuteQuery. A non-null packet from
 * ValidateQuery reaches the client in place of a run, as the NoArgs check shows. ExecuteQuery
 * answers with the query name and its arguments. xUnit builds a new NetworkQueryTests for each
 * test, so every test gets its own daemon on a free port, and Dispose stops it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using NetworkLayer.Comm;
using TemplateObjet;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Query of the tests: ECHO answers its arguments; NP turns packet numbering on; PLAN plans a
    /// packet; LOCK makes the slot refuse the next ECHO queries.
    /// </summary>
    public class TestQuery : IVNWQuery
    {
        /// <summary>
        /// The request arguments pass on unchanged. BAD throws, and an ECHO with no arguments gets
        /// a NoArgs error naming ECHO. Returning null lets the query go on to ExecuteQuery.
        /// </summary>
        public VNWPacket ValidateQuery(VNWSlot slot, ProgressTraitment traitment, VNWPacket request, out object[] args)
        {
            args = request.Args;
            if (request.Query == "BAD") throw new ArgumentException("BAD");
            return request.Query == "ECHO" && request.Args.Length == 0 ? new VNWPacket(VNWTypePacket.Error, "NoArgs", "ECHO") : null;
        }

        public VNWPacket ExecuteQuery(VNWSlot slot, ProgressTraitment traitment, VNWPacket request, object[] args)
        {
            switch (request.Query)
            {
                // Numbering is turned on for this slot only, so a raw line written to it
                // afterwards must carry a two-digit number.
                case "NP": slot.ChangeSlotProtocolOptions(traitment, VNWCapabilities.PacketOptions.NP); break;
                case "PLAN": slot.PlanPacket(traitment, new VNWPacket(VNWTypePacket.Answer, "LATER", "plan")); break;
                // Each LOCK adds one more handler to the slot. The handler stays for the rest of
                // the connection and cancels every later ECHO, which the client then gets back as
                // BadArgs.
                case "LOCK": slot.BeforeQueryExecution += a => a.Cancel = a.Packet.Query == "ECHO"; break;
                case "FAIL": throw new InvalidOperationException("échec");
            }
            // FAIL never reaches this line: its exception comes back to the client as UnknowedErr.
            return new VNWPacket(VNWTypePacket.Answer, request.Query, request.Args);
        }
    }

    /// <summary>
    /// A daemon that has no message for bad arguments.
    /// </summary>
    public class SilentDaemon : VNWDaemon
    {
        public override VNWPacket AskActionMsg(VNWSlot slot, VNWDaemonAction action, VNWPacket request)
        {
            // Returning null for BadArgs leaves no message to send, which the validation test
            // relies on. Every other action keeps the base message.
            return action == VNWDaemonAction.BadArgs ? null : base.AskActionMsg(slot, action, request);
        }
    }

    public class NetworkQueryTests : IDisposable
    {
        private readonly VNWDaemon _Daemon = new VNWDaemon();

        public NetworkQueryTests()
        {
            var q = new TestQuery();
            foreach (string name in new[] { "ECHO", "NP", "PLAN", "LOCK", "FAIL" }) _Daemon.Queries.Add(name, q);
            // Port 0 lets the system pick a free port, and Connect reads the chosen one back from
            // LocalEndPoint.
            _Daemon.Start(new IPEndPoint(IPAddress.Loopback, 0));
        }

        public void Dispose()
        {
            _Daemon.Stop();
        }

        private VNWClient Connect()
        {
            var client = new VNWClient();
            client.Connect("127.0.0.1", _Daemon.LocalEndPoint.Port);
            return client;
        }

        [Fact]
        public void ClientGetsAnswersAndErrorPackets()
        {
            VNWClient client = Connect();
            // The arguments hold a tab, a backslash, a newline, a null and a non-ASCII letter. The
            // raw lines written below use tabs between fields and a newline to end a packet, yet
            // these values still come back unchanged.
            VNWPacket a = client.Ask(new VNWPacket(VNWTypePacket.Query, "ECHO", "a\tb\\c\nd", null, "é"));
            Assert.Equal(VNWTypePacket.Answer, a.Type);
            Assert.Equal(new[] { "a\tb\\c\nd", null, "é" }, a.Args);
            VNWPacket unknown = client.Ask(new VNWPacket(VNWTypePacket.Query, "FOO"));
            Assert.Equal(VNWTypePacket.Error, unknown.Type);
            Assert.Equal("UnknowedCmd", unknown.Query);
            Assert.Equal("FOO", unknown.Args[0]);
            Assert.Equal("NoArgs", client.Ask(new VNWPacket(VNWTypePacket.Query, "ECHO")).Query);
            Assert.Equal("UnknowedErr", client.Ask(new VNWPacket(VNWTypePacket.Query, "FAIL")).Query);
            // The 7 bytes are X, a tab, bad, and two newlines, written straight to the stream. The
            // daemon's BadFormattedCmd answer is read with Receive because no Ask is pending.
            client.NetStream.Write(Encoding.UTF8.GetBytes("X\tbad\n\n"), 0, 7);
            client.NetStream.Flush();
            Assert.Equal("BadFormattedCmd", client.Receive().Query);
            // Bytes received over loopback are counted in the daemon's LoopBack statistics.
            Assert.True(_Daemon.GetStatAppropriateCollector(VNWTypeNetPath.LoopBack).Receive.Total > 0);
            client.Close();
        }

        [Fact]
        public void AQueryThatFailsValidationIsNotRun()
        {
            var silent = new SilentDaemon();
            foreach (string name in new[] { "ECHO", "BAD" }) silent.Queries.Add(name, new TestQuery());
            silent.Start(new IPEndPoint(IPAddress.Loopback, 0));
            var client = new VNWClient();
            client.Connect("127.0.0.1", silent.LocalEndPoint.Port);
            // BAD throws during validation, and this daemon has no BadArgs message, so nothing is
            // sent for it. The first packet read must therefore be the ECHO answer.
            byte[] raw = Encoding.UTF8.GetBytes("Q\tBAD\nQ\tECHO\tx\n");
            client.NetStream.Write(raw, 0, raw.Length);
            client.NetStream.Flush();
            Assert.Equal("ECHO", client.Receive().Query);
            silent.Stop();
        }

        [Fact]
        public void TooManyBadMessagesCloseTheSlot()
        {
            // With a limit of 1, the first unknown command is answered normally and the second
            // gets TooBadMsgNumber. After that the slot is closed, so Receive throws.
            _Daemon.MaxBadMessageNb = 1;
            VNWClient client = Connect();
            Assert.Equal("UnknowedCmd", client.Ask(new VNWPacket(VNWTypePacket.Query, "FOO")).Query);
            Assert.Equal("TooBadMsgNumber", client.Ask(new VNWPacket(VNWTypePacket.Query, "FOO")).Query);
            Assert.ThrowsAny<Exception>(() => client.Receive());
        }

        [Fact]
        public void NumberedPacketsAreCheckedAndAGapIsReported()
        {
            VNWClient client = Connect();
            Assert.Equal(VNWTypePacket.Answer, client.Ask(new VNWPacket(VNWTypePacket.Query, "NP")).Type);
            Assert.Equal("x", client.Ask(new VNWPacket(VNWTypePacket.Query, "ECHO", "x")).Args[0]);
            // The next number expected is 01: 07 is a gap.
            byte[] raw = Encoding.UTF8.GetBytes("07Q\tECHO\tx\n");
            // Written raw, this packet bypasses the client's own numbering. After sending
            // PacketLoose the daemon drops the connection, so the next Receive throws.
            client.NetStream.Write(raw, 0, raw.Length);
            client.NetStream.Flush();
            Assert.Equal("PacketLoose", client.Receive().Query);
            Assert.ThrowsAny<Exception>(() => client.Receive());
        }

        [Fact]
        public void PlannedPacketsAreDeliveredAndQueriesCanBeCancelled()
        {
            VNWClient client = Connect();
            VNWPacket later = null;
            // The planned packet may arrive through the event. If it has not arrived by the time
            // Ask returns, Receive reads it; either way it follows the PLAN answer.
            client.PacketReceived += (c, p) => later = p;
            Assert.Equal("PLAN", client.Ask(new VNWPacket(VNWTypePacket.Query, "PLAN")).Query);
            if (later == null) later = client.Receive();
            Assert.Equal("LATER", later.Query);

            client.Ask(new VNWPacket(VNWTypePacket.Query, "LOCK"));
            // The cancelled ECHO comes back as BadArgs, and its first argument is the refused
            // query name.
            VNWPacket refused = client.Ask(new VNWPacket(VNWTypePacket.Query, "ECHO", "x"));
            Assert.Equal("BadArgs", refused.Query);
            Assert.Equal("ECHO", refused.Args[0]);
            client.Close();
        }
    }
}
