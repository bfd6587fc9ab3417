/*
 * Uploads files to an FTP server and deletes them, over a control connection whose replies are
 * read line by line. Login must come first: it opens the connection, switches it to TLS when
 * asked, logs in and sets binary mode, and Upload and DeleteRemoteFile then send their commands on
 * that same stream. Each upload opens its own data connection, either to the address the server
 * gives for PASV or, in active mode, from the server to a local listener announced by PORT, then
 * streams the file and reads the final reply. Commands pass through Send, which writes the line
 * and reads the reply, and Expect, which checks its code.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using TemplateObjet;

namespace NetworkLayer.Utilitaires
{
   /// <summary>
   /// FTP client for uploads. The scheme of URL tells the mode: a "p" prefix is passive mode, an
   /// "s" suffix is explicit TLS (ftp, pftp, ftps, pftps). An HTTP proxy cannot carry uploads, so
   /// the connection is direct.
   /// </summary>
   public class FtpClient
   {
      public class UploadProgressEventArgs
      {
         /// <summary>
         /// Percentage of the current file, 0 to 100.
         /// </summary>
         public int PercentProgress;
         public string RemoteFileName;
      }

      public delegate void UploadProgressEventHandler(FtpClient Sender, UploadProgressEventArgs Args);

      public event UploadProgressEventHandler UploadProgress;

      public VNWURL URL { get; set; }

      private readonly VNWURL _Proxy;
      private TcpClient _Control;
      private Stream _Stream;

      public FtpClient(VNWURL proxy)
      {
         _Proxy = proxy;
      }

      /// <summary>
      /// For example "pftps" is passive and secure, while "ftp" is active and plain.
      /// </summary>
      private bool Passive { get { return URL.Protocol.ToLower().StartsWith("p"); } }

      private bool Secure { get { return URL.Protocol.ToLower().EndsWith("s"); } }

      /// <summary>
      /// Connects and logs in; throws when the server refuses.
      /// </summary>
      public void Login(ProgressTraitment traitment)
      {
         // Any earlier session is ended with QUIT first, so calling Login again starts a new
         // connection.
         Close();
         _Control = new TcpClient(URL.Host, URL.Port);
         _Stream = _Control.GetStream();
         Expect(ReadReply(), 220);
         if (Secure)
         {
            // The 234 reply must arrive before the handshake; from here on every command and reply
            // goes through the SslStream.
            Command("AUTH TLS", 234);
            SslStream ssl = new SslStream(_Stream, false);
            ssl.AuthenticateAsClient(URL.Host);
            _Stream = ssl;
         }
         // An empty user logs in as anonymous; the password is sent only on a 331 reply, and a
         // direct 230 skips it.
         string reply = Send("USER " + (URL.User == "" ? "anonymous" : URL.User));
         if (reply.StartsWith("331")) reply = Send("PASS " + URL.Password);
         Expect(reply, 230);
         if (Secure)
         {
            // Asks for the data connections to be protected too, which Upload does by wrapping
            // each data stream in TLS.
            Command("PBSZ 0", 200);
            Command("PROT P", 200);
         }
         Command("TYPE I", 200);
      }

      private string RemotePath(string remote)
      {
         // With URL.Path "/in", "a.txt" gives "/in/a.txt"; with an empty path it gives "/a.txt".
         if (remote.StartsWith("/")) return remote;
         string dir = URL.Path == "" ? "/" : URL.Path;
         return dir.EndsWith("/") ? dir + remote : dir + "/" + remote;
      }

      public void DeleteRemoteFile(ProgressTraitment traitment, string remote)
      {
         Command("DELE " + RemotePath(remote), 250);
      }

      /// <summary>
      /// Sends a local file, raising UploadProgress; cancellation is checked between blocks.
      /// </summary>
      public void Upload(ProgressTraitment traitment, string localPath, string remote)
      {
         string path = RemotePath(remote);
         using (FileStream source = File.OpenRead(localPath))
         {
            TcpListener listener = null;
            TcpClient data = null;
            if (Passive)
               data = OpenPassive();
            else
            {
               // The listener uses the local address of the control connection, and port 0 lets
               // the system pick a free port. PORT sends four address bytes, then the port's high
               // and low bytes: port 50000 is written as 195,80.
               IPAddress local = ((IPEndPoint)_Control.Client.LocalEndPoint).Address;
               listener = new TcpListener(local, 0);
               listener.Start();
               byte[] a = local.GetAddressBytes();
               int port = ((IPEndPoint)listener.LocalEndpoint).Port;
               Command(string.Format("PORT {0},{1},{2},{3},{4},{5}", a[0], a[1], a[2], a[3], port >> 8, port & 255), 200);
            }
            try
            {
               string reply = Send("STOR " + path);
               if (!reply.StartsWith("150") && !reply.StartsWith("125")) throw new IOException(reply);
               // In active mode the server connects only after accepting STOR, so the accept has
               // to wait for the 150 or 125 reply.
               if (listener != null) data = listener.AcceptTcpClient();
               Stream output = data.GetStream();
               if (Secure)
               {
                  SslStream ssl = new SslStream(output, false);
                  ssl.AuthenticateAsClient(URL.Host);
                  output = ssl;
               }
               byte[] buffer = new byte[32768];
               long sent = 0, total = source.Length;
               int n, last = -1;
               while ((n = source.Read(buffer, 0, buffer.Length)) > 0)
               {
                  traitment.CancelCheck();
                  output.Write(buffer, 0, n);
                  sent += n;
                  // With a 100000-byte file, the first 32768-byte block gives 32; an event is
                  // raised only when the percentage changes.
                  int perc = total == 0 ? 100 : (int)(sent * 100 / total);
                  if (perc != last) RaiseProgress(path, last = perc);
               }
               // An empty file never enters the loop, so 100 is reported once here.
               if (last < 0) RaiseProgress(path, 100);
               // Closing the data stream marks the end of the file for the server, which sends its
               // 226 only after that.
               output.Close();
            }
            finally
            {
               if (data != null) data.Close();
               if (listener != null) listener.Stop();
            }
            Expect(ReadReply(), 226);
         }
      }

      private void RaiseProgress(string path, int perc)
      {
         UploadProgressEventHandler handler = UploadProgress;
         if (handler != null) handler(this, new UploadProgressEventArgs { PercentProgress = perc, RemoteFileName = path });
      }

      private TcpClient OpenPassive()
      {
         string reply = Command("PASV", 227);
         int open = reply.IndexOf('('), close = reply.IndexOf(')', open + 1);
         string[] p = reply.Substring(open + 1, close - open - 1).Split(',');
         return new TcpClient(string.Join(".", p, 0, 4), int.Parse(p[4]) * 256 + int.Parse(p[5]));
      }

      /// <summary>
      /// Ends the session; later calls do nothing.
      /// </summary>
      public void Close()
      {
         if (_Control == null) return;
         // A failing QUIT is ignored so the connection is still released.
         try { Send("QUIT"); }
         catch (Exception) { }
         _Control.Close();
         _Control = null;
         _Stream = null;
      }

      private string Command(string command, int expected)
      {
         string reply = Send(command);
         Expect(reply, expected);
         return reply;
      }

      private string Send(string command)
      {
         byte[] line = Encoding.UTF8.GetBytes(command + "\r\n");
         _Stream.Write(line, 0, line.Length);
         _Stream.Flush();
         return ReadReply();
      }

      private static void Expect(string reply, int expected)
      {
         // Matches the leading code as text: expected 200 accepts "200 Type set to I".
         if (!reply.StartsWith(expected.ToString())) throw new IOException("FTP : " + reply);
      }

      /// <summary>
      /// Reads a reply, keeping the last line of a multi-line one.
      /// </summary>
      private string ReadReply()
      {
         string line = ReadLine();
         // A "230-" line opens a multi-line reply that runs until a line starting "230 "; only
         // that last line is kept.
         if (line.Length > 3 && line[3] == '-')
         {
            string end = line.Substring(0, 3) + " ";
            while (!line.StartsWith(end)) line = ReadLine();
         }
         return line;
      }

      private string ReadLine()
      {
         MemoryStream ms = new MemoryStream();
         int b;
         // Reading byte by byte consumes nothing past the LF, so no bytes are lost before a TLS
         // upgrade of the stream; CR bytes are dropped.
         while ((b = _Stream.ReadByte()) != '\n')
         {
            if (b < 0) throw new IOException("FTP : connexion fermée");
            if (b != '\r') ms.WriteByte((byte)b);
         }
         return Encoding.UTF8.GetString(ms.ToArray());
      }
   }
}
