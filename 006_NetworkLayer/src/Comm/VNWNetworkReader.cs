using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace NetworkLayer.Comm
{
   /// <summary>
   /// Reads whole messages (one UTF-8 line each, LF ended, a CR before it dropped) from a socket,
   /// starting with the injected bytes.
   /// </summary>
   public class VNWNetworkReader
   {
      private readonly Socket _Socket;
      private readonly NetworkLayer.Stats.VNWStatCounter _Stats;
      private readonly MemoryStream _Line = new MemoryStream();
      private readonly byte[] _Buffer = new byte[8192];
      private int _Pos, _End;
      private long _StalledSince;

      public VNWNetworkReader(Socket sock, NetworkLayer.Stats.VNWStatCounter recvStats, byte[] injectBuffer)
      {
         _Socket = sock;
         _Stats = recvStats;
         if (injectBuffer != null)
         {
            Array.Copy(injectBuffer, _Buffer, Math.Min(injectBuffer.Length, _Buffer.Length));
            _End = Math.Min(injectBuffer.Length, _Buffer.Length);
         }
      }

      /// <summary>
      /// Time a partly received message has been waiting for the rest; zero between messages.
      /// </summary>
      public TimeSpan StalledTime
      {
         get
         {
            long since = System.Threading.Interlocked.Read(ref _StalledSince);
            return since == 0 ? TimeSpan.Zero : new TimeSpan(DateTime.UtcNow.Ticks - since);
         }
      }

      /// <summary>
      /// Blocks until one whole message is read; throws at the end of the stream.
      /// </summary>
      public string ReadNetwork()
      {
         _Line.SetLength(0);
         while (true)
         {
            if (_Pos >= _End)
            {
               int n = _Socket.Receive(_Buffer);
               if (n <= 0) throw new EndOfStreamException();
               if (_Stats != null) _Stats.Collect(n);
               _Pos = 0;
               _End = n;
               if (_Line.Length == 0) System.Threading.Interlocked.Exchange(ref _StalledSince, DateTime.UtcNow.Ticks);
            }
            int lf = Array.IndexOf(_Buffer, (byte)'\n', _Pos, _End - _Pos);
            if (lf < 0)
            {
               _Line.Write(_Buffer, _Pos, _End - _Pos);
               _Pos = _End;
               continue;
            }
            _Line.Write(_Buffer, _Pos, lf - _Pos);
            _Pos = lf + 1;
            System.Threading.Interlocked.Exchange(ref _StalledSince, 0);
            int length = (int)_Line.Length;
            if (length > 0 && _Line.GetBuffer()[length - 1] == '\r') length--;
            return Encoding.UTF8.GetString(_Line.GetBuffer(), 0, length);
         }
      }
   }
}
