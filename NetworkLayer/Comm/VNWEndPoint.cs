using System;
using System.Net.Sockets;

namespace NetworkLayer.Comm
{
   /// <summary>
   /// One end of a link: its socket, capabilities, statistics and buffered output stream.
   /// </summary>
   public abstract class VNWEndPoint
   {
      private readonly object _CloseSync = new object();

      protected internal Socket _Socket;
      protected internal VNWCapabilities _EndPointCaps = new VNWCapabilities();
      protected internal NetworkLayer.Stats.VNWLinkDuplexStats _StatsCollector = new NetworkLayer.Stats.VNWLinkDuplexStats( null, "");

      public VNWNetStream NetStream { get; protected internal set; }

      /// <summary>
      /// Shuts the socket down, which unblocks a pending read, and releases it; later calls do
      /// nothing.
      /// </summary>
      public virtual void Close()
      {
         Socket sock;
         lock (this._CloseSync)
         {
            sock = this._Socket;
            this._Socket = null;
         }
         if (sock != null)
         {
            try
            {
               sock.Shutdown( SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            sock.Close();
         }
         VNWNetStream stream = this.NetStream;
         if (stream != null)
            stream.Close();
      }
   }
}
