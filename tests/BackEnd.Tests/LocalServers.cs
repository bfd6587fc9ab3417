using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BackEnd.Tests
{
    /// <summary>
    /// Servers on this machine for the tests: an FTP server (Debian's pyftpdlib) and a small SMTP
    /// listener that keeps what it receives.
    /// </summary>
    public static class LocalServers
    {
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// FTP server with the user bob/secret writing in root; kill it when done.
        /// </summary>
        public static Process StartFtp(string root, int port)
        {
            Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -u bob -P secret -d " + root) { UseShellExecute = false, RedirectStandardError = true });
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            return server;
        }
    }

    public sealed class LocalSmtpServer : IDisposable
    {
        private readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Messages = new List<string>();

        public int Port { get { return ((IPEndPoint)_Listener.LocalEndpoint).Port; } }

        public LocalSmtpServer()
        {
            _Listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = _Listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    try { Serve(client); }
                    catch (Exception) { }
                    client.Close();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 localhost");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string verb = line.Split(' ')[0].ToUpperInvariant();
                if (verb == "QUIT") { writer.WriteLine("221 bye"); return; }
                if (verb != "DATA") { writer.WriteLine("250 OK"); continue; }
                writer.WriteLine("354 end with .");
                var data = new StringBuilder();
                while ((line = reader.ReadLine()) != null && line != ".") data.AppendLine(line);
                lock (Messages) Messages.Add(data.ToString());
                writer.WriteLine("250 queued");
            }
        }

        public void Dispose()
        {
            _Listener.Stop();
        }
    }
}
