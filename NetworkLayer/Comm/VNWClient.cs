using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace NetworkLayer.Comm
{
   /// <summary>
   /// Client side of a link to a VNWDaemon: sends queries and reads the answers, one query at a
   /// time.
   /// </summary>
   public class VNWClient : VNWEndPoint
   {
      private VNWNetworkReader _Reader;
      private int _PacketsNoCtrlReceived;

      public delegate void PacketReceivedEventHandler( VNWClient client, VNWPacket packet);

      /// <summary>
      /// Raised for a packet that is not the answer being waited for (a planned packet).
      /// </summary>
      public event PacketReceivedEventHandler PacketReceived;

      public bool Online
      {
         get { return this._Socket != null; }
      }

      public void Connect( string host, int port)
      {
         TcpClient tcp = new TcpClient();
         tcp.NoDelay = true;
         tcp.Connect( host, port);
         this._Socket = tcp.Client;
         this.NetStream = new VNWNetStream( this);
         this._Reader = new VNWNetworkReader( this._Socket, this._StatsCollector.Receive, null);
      }

      public void Send( VNWPacket packet)
      {
         lock (this.NetStream.WriteSocketAccessSyncObj)
         {
            packet.Export( this.NetStream, this._EndPointCaps);
            this.NetStream.Flush();
         }
      }

      /// <summary>
      /// Next packet from the daemon; protocol option changes are applied on the way.
      /// </summary>
      public VNWPacket Receive()
      {
         while (true)
         {
            string line = this._Reader.ReadNetwork();
            if ((this._EndPointCaps.ProtocolFlags & VNWCapabilities.PacketOptions.NP) == VNWCapabilities.PacketOptions.NP)
            {
               int no = int.Parse( line.Substring( 0, 2), NumberStyles.HexNumber);
               if (no != this._PacketsNoCtrlReceived)
                  throw new IOException( "Perte de paquets détectée");
               this._PacketsNoCtrlReceived = (this._PacketsNoCtrlReceived + 1) & 0xFF;
               line = line.Substring( 2);
            }
            VNWPacket p = VNWPacket.BuildFromNetworkMsg( this._EndPointCaps, line);
            if (p == null)
               continue;
            if (p.Type == VNWTypePacket.ProtocolOptionsChanged)
            {
               this._EndPointCaps.ProtocolFlags = (VNWCapabilities.PacketOptions) Enum.Parse( typeof( VNWCapabilities.PacketOptions), p.Query);
               continue;
            }
            return p;
         }
      }

      /// <summary>
      /// Sends a query and returns its answer or the daemon's error packet.
      /// </summary>
      public VNWPacket Ask( VNWPacket query)
      {
         this.Send( query);
         while (true)
         {
            VNWPacket p = this.Receive();
            if (p.Type == VNWTypePacket.Error || (p.Type == VNWTypePacket.Answer && p.Query == query.Query))
               return p;
            PacketReceivedEventHandler handler = this.PacketReceived;
            if (handler != null)
               handler( this, p);
         }
      }
   }
}
