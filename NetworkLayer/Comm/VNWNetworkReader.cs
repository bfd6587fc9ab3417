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
      private int _Pos;
      private int _End;
      private long _StalledSince;

      public VNWNetworkReader( Socket sock, NetworkLayer.Stats.VNWStatCounter recvStats, byte[] injectBuffer)
      {
         this._Socket = sock;
         this._Stats = recvStats;
         if (injectBuffer != null)
         {
            Array.Copy( injectBuffer, this._Buffer, Math.Min( injectBuffer.Length, this._Buffer.Length));
            this._End = Math.Min( injectBuffer.Length, this._Buffer.Length);
         }
      }

      /// <summary>
      /// Time a partly received message has been waiting for the rest; zero between messages.
      /// </summary>
      public TimeSpan StalledTime
      {
         get
         {
            long since = System.Threading.Interlocked.Read( ref this._StalledSince);
            if (since == 0)
               return TimeSpan.Zero;
            return new TimeSpan( DateTime.UtcNow.Ticks - since);
         }
      }

      /// <summary>
      /// Blocks until one whole message is read; throws at the end of the stream.
      /// </summary>
      public string ReadNetwork()
      {
         this._Line.SetLength( 0);
         while (true)
         {
            if (this._Pos >= this._End)
            {
               int n = this._Socket.Receive( this._Buffer);
               if (n <= 0)
                  throw new EndOfStreamException();
               if (this._Stats != null)
                  this._Stats.Collect( n);
               this._Pos = 0;
               this._End = n;
               if (this._Line.Length == 0)
                  System.Threading.Interlocked.Exchange( ref this._StalledSince, DateTime.UtcNow.Ticks);
            }
            int lf = Array.IndexOf( this._Buffer, (byte) '\n', this._Pos, this._End - this._Pos);
            if (lf < 0)
            {
               this._Line.Write( this._Buffer, this._Pos, this._End - this._Pos);
               this._Pos = this._End;
               continue;
            }
            this._Line.Write( this._Buffer, this._Pos, lf - this._Pos);
            this._Pos = lf + 1;
            System.Threading.Interlocked.Exchange( ref this._StalledSince, 0);
            int length = (int) this._Line.Length;
            if (length > 0 && this._Line.GetBuffer()[ length - 1] == '\r')
               length--;
            return Encoding.UTF8.GetString( this._Line.GetBuffer(), 0, length);
         }
      }
   }
}
