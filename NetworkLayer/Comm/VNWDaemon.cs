using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NetworkLayer.Comm
{
   public enum VNWDaemonAction { PacketLoose, BadArgs, UnknowedErr, UnknowedCmd, BadFormattedCmd, TooBadMsgNumber }

   /// <summary>
   /// Thrown when a daemon has no room for one more connection.
   /// </summary>
   public class VNWServerFullException : Exception
   {
      public VNWServerFullException()
         : base( LoadResources.LoadPack.Translate( "Serveur plein"))
      {
      }
   }

   /// <summary>
   /// Queries of a daemon by name; an unknown name gives null.
   /// </summary>
   public class VNWQueryCollection
   {
      private readonly Dictionary<string, IVNWQuery> _Queries = new Dictionary<string, IVNWQuery>();

      public IVNWQuery this[ string name]
      {
         get
         {
            IVNWQuery q;
            lock (this._Queries)
            {
               if (name != null && this._Queries.TryGetValue( name, out q))
                  return q;
               return null;
            }
         }
      }

      public void Add( string name, IVNWQuery query)
      {
         lock (this._Queries)
         {
            this._Queries[ name] = query;
         }
      }
   }

   /// <summary>
   /// TCP server: each accepted connection is served by its own VNWSlot.
   /// </summary>
   public class VNWDaemon
   {
      public logger.ULog Logs;
      public readonly VNWQueryCollection Queries = new VNWQueryCollection();
      public VNWNetworks[] NetworkMasks = VNWNetworks.GetLocalNetworks();
      public int MaxBadMessageNb = 10;
      public int MaxSlots = 1000;
      public bool UltraDebugLog;

      private readonly Dictionary<VNWTypeNetPath, NetworkLayer.Stats.VNWDaemonStats> _Stats = new Dictionary<VNWTypeNetPath, NetworkLayer.Stats.VNWDaemonStats>
      {
         { VNWTypeNetPath.LoopBack, new NetworkLayer.Stats.VNWDaemonStats() },
         { VNWTypeNetPath.LAN, new NetworkLayer.Stats.VNWDaemonStats() },
         { VNWTypeNetPath.WAN, new NetworkLayer.Stats.VNWDaemonStats() },
      };
      private readonly List<VNWSlot> _Slots = new List<VNWSlot>();
      private readonly List<TcpListener> _Listeners = new List<TcpListener>();

      public VNWDaemon()
      {
         this.Logs = logger.ULog.AppLog.CreateLog( "daemon");
      }

      /// <summary>
      /// Address of the first listener (useful when started on port 0).
      /// </summary>
      public IPEndPoint LocalEndPoint
      {
         get
         {
            lock (this._Listeners)
            {
               if (this._Listeners.Count > 0)
                  return (IPEndPoint) this._Listeners[ 0].LocalEndpoint;
               return null;
            }
         }
      }

      public VNWSlot[] Slots
      {
         get
         {
            lock (this._Slots)
            {
               return this._Slots.ToArray();
            }
         }
      }

      /// <summary>
      /// Listens on the address given and serves each accepted connection on its own thread.
      /// </summary>
      public void Start( IPEndPoint ep)
      {
         TcpListener listener = new TcpListener( ep);
         listener.Start();
         int listenerId;
         lock (this._Listeners)
         {
            listenerId = this._Listeners.Count;
            this._Listeners.Add( listener);
         }
         Thread accept = new Thread( () => this.AcceptLoop( listener, listenerId));
         accept.IsBackground = true;
         accept.Name = "Accept " + ep;
         accept.Start();
      }

      private void AcceptLoop( TcpListener listener, int listenerId)
      {
         while (true)
         {
            Socket s;
            try
            {
               s = listener.AcceptSocket();
            }
            catch (Exception)
            {
               return;
            }
            try
            {
               VNWSlot slot = new VNWSlot( this, s, new NetworkStream( s, false), null);
               slot._ListenerId = listenerId;
               slot.Start();
            }
            catch (Exception e)
            {
               this.Logs.Error( e);
               s.Close();
            }
         }
      }

      /// <summary>
      /// Stops listening and closes every connection.
      /// </summary>
      public virtual void Stop()
      {
         lock (this._Listeners)
         {
            foreach (TcpListener l in this._Listeners)
               l.Stop();
            this._Listeners.Clear();
         }
         foreach (VNWSlot slot in this.Slots)
         {
            slot.Close();
            slot.WaitForTermination( 5000);
         }
      }

      internal void AttachSlot( VNWSlot slot)
      {
         lock (this._Slots)
         {
            if (this._Slots.Count >= this.MaxSlots)
               throw new VNWServerFullException();
            this._Slots.Add( slot);
         }
      }

      internal void DetachSlot( VNWSlot slot)
      {
         lock (this._Slots)
         {
            this._Slots.Remove( slot);
         }
      }

      /// <summary>
      /// Session state of a new connection, given back as VNWSlot.ContextData.
      /// </summary>
      public virtual object CreateSlotContext()
      {
         return null;
      }

      /// <summary>
      /// Answer of the daemon to an incident on a slot: an error packet named after the action,
      /// with the query concerned.
      /// </summary>
      public virtual VNWPacket AskActionMsg( VNWSlot slot, VNWDaemonAction action, VNWPacket request)
      {
         return new VNWPacket( VNWTypePacket.Error, action.ToString(), request == null ? null : request.Query);
      }

      public NetworkLayer.Stats.VNWDaemonStats GetStatAppropriateCollector( VNWTypeNetPath path)
      {
         return this._Stats[ path];
      }

      public static string GetRemoteHostIP( Socket sock)
      {
         IPEndPoint ep = VNWNetworks.RemoteEndPoint( sock);
         if (ep == null)
            return "";
         return ep.Address.ToString();
      }

      public static int GetRemoteHostPort( Socket sock)
      {
         IPEndPoint ep = VNWNetworks.RemoteEndPoint( sock);
         if (ep == null)
            return 0;
         return ep.Port;
      }

      /// <summary>
      /// Name of the remote host, its address when it has none.
      /// </summary>
      public string GetRemoteDNSName( Socket sock)
      {
         string ip = GetRemoteHostIP( sock);
         try
         {
            return Dns.GetHostEntry( ip).HostName ?? ip;
         }
         catch (Exception)
         {
            return ip;
         }
      }
   }
}
