using System;
using System.IO;
using System.Net.Sockets;

namespace NetworkLayer.Comm
{
   /// <summary>
   /// Buffered write-only stream over an endpoint's socket: Write fills the buffer, Flush sends it
   /// at once.
   /// </summary>
   public class VNWNetStream : Stream
   {
      public readonly object WriteSocketAccessSyncObj = new object();
      private readonly VNWEndPoint _EndPoint;
      private readonly MemoryStream _Buffer = new MemoryStream();
      private bool _Closed;

      public VNWNetStream(VNWEndPoint ep)
      {
         _EndPoint = ep;
      }

      public override bool CanRead { get { return false; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return !_Closed; } }
      public override long Length { get { throw new NotSupportedException(); } }
      public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

      public override void Write(byte[] buffer, int offset, int count)
      {
         if (_Closed) throw new ObjectDisposedException(GetType().Name);
         _Buffer.Write(buffer, offset, count);
      }

      public override void Flush()
      {
         if (_Closed) throw new ObjectDisposedException(GetType().Name);
         Socket sock = _EndPoint._Socket;
         if (sock == null) throw new IOException("Socket closed");
         int length = (int)_Buffer.Length;
         if (length == 0) return;
         sock.Send(_Buffer.GetBuffer(), 0, length, SocketFlags.None);
         _Buffer.SetLength(0);
         _EndPoint._StatsCollector.Send.Collect(length);
      }

      public override void Close()
      {
         _Closed = true;
         base.Close();
      }

      public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
      public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
      public override void SetLength(long value) { throw new NotSupportedException(); }
   }
}
