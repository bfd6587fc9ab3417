/*
 * Collects outgoing bytes in memory and sends them on the endpoint's socket only when Flush is
 * called, so the one Write of a packet line made by VNWPacket.Export and the Flush after it go out
 * as one send. VNWClient.Send holds WriteSocketAccessSyncObj across both calls so lines from
 * concurrent senders do not interleave. The socket is taken from the endpoint at each flush, so
 * after VNWEndPoint.Close has set it to null, Flush throws IOException and the buffered bytes
 * stay.
 */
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
      /// <summary>
      /// Callers lock this object around Export and Flush together; the stream takes no lock of its
      /// own on the shared buffer.
      /// </summary>
      public readonly object WriteSocketAccessSyncObj = new object();
      private readonly VNWEndPoint _EndPoint;
      private readonly MemoryStream _Buffer = new MemoryStream();
      private bool _Closed;

      public VNWNetStream( VNWEndPoint ep)
      {
         this._EndPoint = ep;
      }

      public override bool CanRead
      {
         get { return false; }
      }

      public override bool CanSeek
      {
         get { return false; }
      }

      public override bool CanWrite
      {
         get { return !this._Closed; }
      }

      public override long Length
      {
         get { throw new NotSupportedException(); }
      }

      public override long Position
      {
         get { throw new NotSupportedException(); }
         set { throw new NotSupportedException(); }
      }

      public override void Write( byte[] buffer, int offset, int count)
      {
         if (this._Closed)
            throw new ObjectDisposedException( this.GetType().Name);
         this._Buffer.Write( buffer, offset, count);
      }

      public override void Flush()
      {
         if (this._Closed)
            throw new ObjectDisposedException( this.GetType().Name);
         // Read at each flush rather than kept, so a connection closed since the last flush is
         // noticed here.
         Socket sock = this._EndPoint._Socket;
         if (sock == null)
            throw new IOException( "Socket closed");
         int length = (int) this._Buffer.Length;
         // An empty buffer sends nothing and adds nothing to the statistics.
         if (length == 0)
            return;
         // GetBuffer returns the underlying array without copying it; only its first length bytes
         // are valid, hence the explicit count.
         sock.Send( this._Buffer.GetBuffer(), 0, length, SocketFlags.None);
         // Cleared only after Send returns, so a send that throws leaves the data in the buffer.
         this._Buffer.SetLength( 0);
         this._EndPoint._StatsCollector.Send.Collect( length);
      }

      public override void Close()
      {
         this._Closed = true;
         base.Close();
      }

      public override int Read( byte[] buffer, int offset, int count)
      {
         throw new NotSupportedException();
      }

      public override long Seek( long offset, SeekOrigin origin)
      {
         throw new NotSupportedException();
      }

      public override void SetLength( long value)
      {
         throw new NotSupportedException();
      }
   }
}
