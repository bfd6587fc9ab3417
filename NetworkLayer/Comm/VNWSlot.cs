/*
 * Serves one accepted client connection for a daemon. The constructor classifies the peer's
 * network path and sets up statistics. Start then runs a thread that builds the network stream and
 * reader, registers the slot with the daemon, and loops: it reads a message, checks the optional
 * sequence number, dispatches through the daemon's query table and sends the reply. Packets queued
 * with PlanPacket go out on a separate delay thread that exits once the queue is empty. Both
 * threads send through SendPacket, which serializes writes and closes the slot on failure; when
 * the loop ends, the slot is detached and closed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NetworkLayer.Comm
{
   /// <summary>
   /// Server side of one client connection: its own thread reads queries, checks sequence numbers,
   /// runs handlers and answers, while a second thread sends queued delayed packets.
   /// </summary>
   public sealed class VNWSlot : VNWEndPoint
   {
      /// <summary>
      /// Next control number expected under the NP option; starts at 0 and stays within 0 to 255.
      /// </summary>
      private int _PacketsNoCtrlReceived;
      public readonly VNWDaemon ParentDaemon;
      /// <summary>
      /// Set only around the handling of one message; IdleSince reads it from other threads.
      /// </summary>
      private bool _InCmdProgress;
      /// <summary>
      /// Created by ThreadProc on the slot thread, so it is null before Start has run and
      /// StalledTime reports zero until then.
      /// </summary>
      private VNWNetworkReader clientNetReader;
      /// <summary>
      /// Assigned by Start; WaitForTermination joins it, so Start must be called first.
      /// </summary>
      private Thread _SlotThread;
      /// <summary>
      /// Shared by every slot in the process; each constructor call takes the current value as its
      /// id.
      /// </summary>
      private static int _NbId;
      private readonly int _Id;
      internal int _ListenerId;
      /// <summary>
      /// Built by the daemon's CreateSlotContext once per slot and exposed read-only through
      /// ContextData.
      /// </summary>
      private object _contextData;
      /// <summary>
      /// Filled lazily by RemoteDNSName and reset to null by Close, so a later read resolves the
      /// name again.
      /// </summary>
      private string _CacheDNSname;
      public readonly logger.ULog Logs;
      private byte[] _InjectBuffer;
      private Stream _NetStreamRef;
      /// <summary>
      /// Null whenever no delay thread is running; PlanPacket and the delay thread set and clear it
      /// while holding the _DelayedPackets lock.
      /// </summary>
      private Thread _DelayedSendThread;

      /// <summary>
      /// Its ticks are part of UniqueID.
      /// </summary>
      public readonly DateTime ConnectionDate = DateTime.Now;
      private string _SlotName = "";
      /// <summary>
      /// Starts at connection time, so IdleSince counts from the connect until the first message
      /// arrives.
      /// </summary>
      private DateTime _LastCmdDate = DateTime.Now;
      /// <summary>
      /// Filled from RemoteName in the constructor and reused for ToString, SlotName, the delay
      /// thread name and send logs.
      /// </summary>
      private string _CacheIPName = "";
      public CultureInfo SlotCulture = LoadResources.LoadPack.CurrentCulture;
      /// <summary>
      /// Also serves as the lock object guarding both the queue and _DelayedSendThread.
      /// </summary>
      private Queue<PlannedMsg> _DelayedPackets = new Queue<PlannedMsg>();

      /// <summary>
      /// Raised on the slot thread for each decoded request before lookup; if a handler sets
      /// Cancel, the request is answered with the daemon's BadArgs message and not run.
      /// </summary>
      public event BeforeQueryExecutionEventHandler BeforeQueryExecution;

      public bool Online
      {
         // Stays true as long as the socket reference is held.
         get { return this._Socket != null; }
      }

      public int Id
      {
         get { return this._Id; }
      }

      public string RemoteHostIP
      {
         get { return VNWDaemon.GetRemoteHostIP( this._Socket); }
      }

      public IPAddress RemoteHostAddr
      {
         // Reads the socket directly, unlike IsIPv6, so it is meaningful only while the slot is
         // online.
         get { return (this._Socket.RemoteEndPoint as IPEndPoint).Address; }
      }

      public int RemoteHostPort
      {
         get { return VNWDaemon.GetRemoteHostPort( this._Socket); }
      }

      public string RemoteName
      {
         get { return VNWNetworks.FormatIP( this._Socket); }
      }

      public bool IsIPv6
      {
         get
         {
            Socket sock = this._Socket;
            if (sock == null)
               return false;
            return sock.AddressFamily == AddressFamily.InterNetworkV6;
         }
      }

      public string UniqueID
      {
         // Address, port and connection ticks together tell apart two successive connections from
         // the same address and port.
         get { return this.RemoteHostIP + " " + this.RemoteHostPort.ToString() + " " + this.ConnectionDate.Ticks.ToString(); }
      }

      public TimeSpan IdleSince
      {
         get
         {
            // A slot handling a command reports zero idle time.
            if (this._InCmdProgress)
               return new TimeSpan( 0, 0, 0, 0);
            return DateTime.Now - this._LastCmdDate;
         }
      }

      public TimeSpan StalledTime
      {
         get
         {
            if (this.clientNetReader != null)
               return this.clientNetReader.StalledTime;
            return new TimeSpan( 0);
         }
      }

      public object ContextData
      {
         get { return this._contextData; }
      }

      public string SlotName
      {
         get { return this._SlotName; }
         // The getter returns the decorated form, so after setting "A" it reads back as "Slot A/"
         // followed by the cached IP name, not "A".
         set
         {
            if (value == "")
               this._SlotName = "";
            else
               this._SlotName = "Slot " + value + "/" + this._CacheIPName;
         }
      }

      public string RemoteDNSName
      {
         get
         {
            if (this._CacheDNSname == null)
            {
               // The daemon's answer is lowercased and cached; without a daemon the IP text is
               // cached instead.
               if (this.ParentDaemon != null)
                  this._CacheDNSname = this.ParentDaemon.GetRemoteDNSName( this._Socket).ToLower();
               else
                  this._CacheDNSname = VNWDaemon.GetRemoteHostIP( this._Socket);
            }
            return this._CacheDNSname;
         }
      }

      /// <summary>
      /// Loopback first, then IPv6 link and site local, then the daemon's netmasks; anything else
      /// counts as WAN.
      /// </summary>
      public static VNWTypeNetPath GetTypeNetPath( VNWNetworks[] Netmasks, IPEndPoint endPoint)
      {
         // IPv4 private ranges get no special case here: they count as LAN only through a matching
         // netmask.
         IPAddress addr = endPoint.Address;
         if (IPAddress.IsLoopback( addr))
            return VNWTypeNetPath.LoopBack;
         // IPv6 addresses that are neither link nor site local fall through to the netmask check
         // like IPv4.
         if (endPoint.Address.AddressFamily == AddressFamily.InterNetworkV6)
         {
            if (endPoint.Address.IsIPv6LinkLocal || endPoint.Address.IsIPv6SiteLocal)
               return VNWTypeNetPath.LAN;
         }
         foreach (VNWNetworks net in Netmasks)
         {
            if (net.AccessibleWithoutGateway( addr))
               return VNWTypeNetPath.LAN;
         }
         return VNWTypeNetPath.WAN;
      }

      public VNWSlot( VNWDaemon parent, Socket clientSocket, NetworkStream netStreamAssociated, byte[] injectBuffer = null)
         : this( parent, clientSocket)
      {
         // Runs after the two-argument constructor, so socket, id and statistics already exist;
         // the remote endpoint is attached to the log for context.
         this.Logs = parent.Logs.CreateLog( "ofclient");
         if (clientSocket != null)
            this.Logs.SetInformation( null, null, null, null, clientSocket.RemoteEndPoint as IPEndPoint);
         this._NetStreamRef = netStreamAssociated;
         this._InjectBuffer = injectBuffer;
      }

      public VNWSlot( VNWDaemon parent, Socket clientSocket)
      {
         this._Socket = clientSocket;
         // Ids come from a static counter incremented without a lock.
         this._Id = _NbId++;
         this.ParentDaemon = parent;
         // The daemon must be non-null here, since it is dereferenced for the context, netmasks
         // and statistics.
         this._contextData = this.ParentDaemon.CreateSlotContext();
         this._CacheIPName = this.RemoteName;
         this._EndPointCaps.IsNetworkSure = true;
         IPEndPoint remote = this._Socket.RemoteEndPoint as IPEndPoint;
         this._EndPointCaps.TypeNetwork = GetTypeNetPath( parent.NetworkMasks, remote);
         this._EndPointCaps.IsFromVEGA = NetworkLayer.Utilitaires.X509Utils.IsVEGA( remote);
         // The collector is chosen by path type, and the connection is counted there once per
         // slot.
         NetworkLayer.Stats.VNWDaemonStats collector = this.ParentDaemon.GetStatAppropriateCollector( this._EndPointCaps.TypeNetwork);
         // The name comes from ToString, which at this point gives "Client " plus the IP name, or
         // "Slot. " plus the id when that name is empty.
         this._StatsCollector = new NetworkLayer.Stats.VNWLinkDuplexStats( collector, this.ToString());
         collector.Connects.Collect( 1);
         // Nagle is disabled so small replies leave at once.
         this._Socket.NoDelay = true;
      }

      public override string ToString()
      {
         // A set SlotName wins over the IP name, which wins over the numeric id.
         if (this._SlotName != "")
            return this._SlotName;
         if (this._CacheIPName != "")
            return "Client " + this._CacheIPName;
         return "Slot. " + this._Id;
      }

      public void Start()
      {
         // Each call creates and starts a new thread.
         this._SlotThread = new Thread( new ThreadStart( this.ThreadProc));
         this._SlotThread.Name = "ofep";
         this._SlotThread.Start();
      }

      public bool WaitForTermination( int TimeOut)
      {
         // Returns false if the timeout elapses before the slot thread ends.
         return this._SlotThread.Join( TimeOut);
      }

      public override void Close()
      {
         // Clearing the queue makes a running delay thread find it empty and exit; a packet
         // already being sent is not affected.
         base.Close();
         lock (this._DelayedPackets)
         {
            this._DelayedPackets.Clear();
         }
         this._CacheDNSname = null;
      }

      /// <summary>
      /// Queues a packet for the delay thread, starting that thread when none runs. Start failures
      /// are logged to the caller's log, not thrown.
      /// </summary>
      public void PlanPacket( TemplateObjet.ProgressTraitment traitment, VNWPacket Packet)
      {
         try
         {
            // Canceled starts false, so the packet is sent unless something marks it before the
            // delay thread reaches it.
            PlannedMsg msg = new PlannedMsg();
            msg.Msg = Packet;
            lock (this._DelayedPackets)
            {
               this._DelayedPackets.Enqueue( msg);
               // At most one delay thread runs per slot; an existing one picks up the new packet.
               if (this._DelayedSendThread == null)
               {
                  this._DelayedSendThread = new Thread( new ThreadStart( this._DelayedSendThreadProc));
                  try
                  {
                     this._DelayedSendThread.Name = "DQM/" + this._CacheIPName;
                     this._DelayedSendThread.Start();
                  }
                  catch (Exception ex)
                  {
                     // The reference is reset so the next call tries to start a thread again; the
                     // packet stays queued.
                     this._DelayedSendThread = null;
                     throw new Exception( LoadResources.LoadPack.Translate( "Erreur au lancement d'un nouveau thread DQM !"), ex);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            traitment.Logs.Warning( ex);
         }
      }

      private void _DelayedSendThreadProc()
      {
         // The delay thread has its own ProgressTraitment and child log, independent of the
         // caller's.
         TemplateObjet.ProgressTraitment traitment = new TemplateObjet.ProgressTraitment();
         traitment.Logs = this.Logs.CreateLog( "dstp");
         try
         {
            using (traitment.Logs.Do( "Envoi des paquets différés"))
            {
               PlannedMsg msg = null;
               do
               {
                  // The thread clears its own reference under the lock when the queue is empty, so
                  // a packet queued afterwards starts a new thread and none is left unsent.
                  lock (this._DelayedPackets)
                  {
                     if (this._DelayedPackets.Count < 1)
                     {
                        this._DelayedSendThread = null;
                        return;
                     }
                     msg = this._DelayedPackets.Dequeue();
                  }
                  // Packets marked Canceled are dropped without being sent.
                  if (msg != null && !msg.Canceled)
                  {
                     try
                     {
                        // A failed send closes the slot, which empties the queue, so the loop ends
                        // at its next check.
                        this.SendPacket( traitment, msg.Msg);
                     }
                     catch (Exception ex)
                     {
                        traitment.Logs.Warning( ex);
                     }
                  }
               } while (msg != null);
            }
         }
         catch (Exception ex)
         {
            traitment.Logs.Error( ex);
            // Clearing the reference lets the next PlanPacket start a fresh thread.
            this._DelayedSendThread = null;
         }
      }

      /// <summary>
      /// Returns the failure instead of throwing; SendPacket has already closed the slot by then.
      /// </summary>
      public Exception TrySendPacket( TemplateObjet.ProgressTraitment traitment, VNWPacket Packet)
      {
         try
         {
            this.SendPacket( traitment, Packet);
         }
         catch (Exception ex)
         {
            // Logs the inner exception, that is the original failure that SendPacket wrapped, but
            // returns the wrapper.
            traitment.Logs.Warning( new logger.UEG_Exception( ex.InnerException, 33554502));
            return ex;
         }
         return null;
      }

      public void ChangeSlotProtocolOptions( TemplateObjet.ProgressTraitment traitment, VNWCapabilities.PacketOptions NewOptions)
      {
         // The notification carries the new options as text; SendPacket switches this side's flags
         // only after it has been written.
         this.SendPacket( traitment, VNWPacket.BuildProtocolChangeOptionsNotification( NewOptions));
      }

      public void SendPacket( TemplateObjet.ProgressTraitment traitment, VNWPacket Packet)
      {
         using (traitment.Logs.Do( "Envoi réseau sur {0}", this._CacheIPName))
         {
            traitment.Logs.DoStep( "Attente dispo.");
            try
            {
               // Writes are serialized on the stream's lock, so replies from this thread and the
               // delay thread do not interleave.
               lock (this.NetStream.WriteSocketAccessSyncObj)
               {
                  traitment.Logs.DoStep( "Envoi");
                  Packet.Export( this.NetStream, this._EndPointCaps);
                  this.NetStream.Flush();
                  // New options are applied only after the notification has gone out with the old
                  // ones, so the peer decodes it with the options it knows.
                  if (Packet.Type == VNWTypePacket.ProtocolOptionsChanged)
                     this._EndPointCaps.ProtocolFlags = (VNWCapabilities.PacketOptions) Enum.Parse( typeof( VNWCapabilities.PacketOptions), Packet.Query);
               }
            }
            catch (Exception ex)
            {
               // Any send failure closes the connection.
               this.Close();
               // The slot is already closed when this wrapped exception reaches the caller.
               throw new logger.UEG_Exception( ex, 33554502);
            }
         }
      }

      private void ThreadProc()
      {
         // A slot without a socket returns at once and is never attached to the daemon.
         if (this._Socket == null)
            return;

         using (this.Logs.Do( "Gestion nouvelle connexion"))
         {
            try
            {
               try
               {
                  // The stream and reader must exist before AttachSlot, since the daemon may talk
                  // to the slot as soon as it is attached.
                  this.NetStream = new VNWNetStream( this);
                  this.clientNetReader = new VNWNetworkReader( this._Socket, this._StatsCollector.Receive, this._InjectBuffer);
                  this.ParentDaemon.AttachSlot( this);
                  // Counts bad messages since the last known query; only a recognized query resets
                  // it.
                  int nbBadMsg = 0;
                  while (this._Socket != null)
                  {
                     VNWPacket reponse = null;
                     string message;
                     try
                     {
                        this.Logs.DoChange( "Attente requête");
                        // ReadNetwork blocks until a full message arrives; any failure becomes an
                        // IOException, which ends the loop through the warning handler below.
                        message = this.clientNetReader.ReadNetwork();
                        this.Logs.DoChange( "Décodage requête");
                     }
                     catch (Exception ex)
                     {
                        throw new IOException( LoadResources.LoadPack.Translate( "Communication réseau interrompue !"), ex);
                     }

                     // Each message gets a fresh ProgressTraitment with its own child log.
                     TemplateObjet.ProgressTraitment traitment = new TemplateObjet.ProgressTraitment();
                     traitment.Logs = this.Logs.CreateLog( "slot");
                     try
                     {
                        this._InCmdProgress = true;
                        try
                        {
                           if (this.ParentDaemon.UltraDebugLog)
                              traitment.Logs.Log( logger.LogLevel.DEBUG, "{0}", message);

                           // With the NP option, every message starts with two hex digits counting
                           // 00 to FF then wrapping, e.g. after FF the next expected number is 00.
                           if ((this._EndPointCaps.ProtocolFlags & VNWCapabilities.PacketOptions.NP) == VNWCapabilities.PacketOptions.NP)
                           {
                              int noCtrl;
                              try
                              {
                                 // For example "0Aping" gives 10 and leaves "ping" as the payload;
                                 // a message shorter than two characters also fails here.
                                 noCtrl = int.Parse( message.Substring( 0, 2), NumberStyles.HexNumber);
                              }
                              catch
                              {
                                 // This exception is caught by the handler below like any decoding
                                 // error, so it is answered with the BadFormattedCmd message and
                                 // counted as a bad message.
                                 throw new IOException( LoadResources.LoadPack.Translate( "Le numéro de contrôle du paquet réseau n'a pas été renseigné correctement !"));
                              }
                              // A gap closes the connection only if the daemon provides a loss
                              // message; otherwise the counter just advances past it without
                              // resyncing to the received number.
                              if (noCtrl != this._PacketsNoCtrlReceived)
                              {
                                 VNWPacket lossMsg = this.ParentDaemon.AskActionMsg( this, VNWDaemonAction.PacketLoose, null);
                                 if (lossMsg != null)
                                 {
                                    this.TrySendPacket( traitment, lossMsg);
                                    this.Close();
                                    throw new IOException( LoadResources.LoadPack.Translate( "La liaison est instable : détection de perte de paquets, réinitialisation de la connexion !"));
                                 }
                              }
                              // From 255 the counter goes to 256 and is set back to 0.
                              this._PacketsNoCtrlReceived++;
                              if (this._PacketsNoCtrlReceived > 255)
                                 this._PacketsNoCtrlReceived = 0;
                              message = message.Substring( 2);
                           }

                           // A null result sends no reply and leaves the bad-message count
                           // unchanged.
                           VNWPacket requete = VNWPacket.BuildFromNetworkMsg( this._EndPointCaps, message);
                           if (requete != null)
                           {
                              this.Logs.DoChange( "Traitement requête {0}", requete.Query);
                              bool executer = true;
                              // Copying the event to a local keeps a concurrent unsubscribe from
                              // nulling it between the check and the call.
                              BeforeQueryExecutionEventHandler handler = this.BeforeQueryExecution;
                              if (handler != null)
                              {
                                 BeforeQueryExecutionArgs args = new BeforeQueryExecutionArgs( this, requete);
                                 handler( args);
                                 if (args.Cancel)
                                    executer = false;
                              }

                              if (executer)
                              {
                                 // A null lookup result means the daemon knows no query by that
                                 // name.
                                 IVNWQuery query = this.ParentDaemon.Queries[ requete.Query];
                                 if (query != null)
                                 {
                                    // A known query resets the bad-message count; unknown or
                                    // malformed ones raise it.
                                    nbBadMsg = 0;
                                    object[] queryArgs = null;
                                    bool valide = true;
                                    try
                                    {
                                       // A non-null result from validation is sent in place of
                                       // running the query; a failed validation never runs it.
                                       reponse = query.ValidateQuery( this, traitment, requete, out queryArgs);
                                    }
                                    catch
                                    {
                                       valide = false;
                                       // A throwing validation is answered with the daemon's
                                       // BadArgs message, and the query is not executed.
                                       reponse = this.ParentDaemon.AskActionMsg( this, VNWDaemonAction.BadArgs, null);
                                    }
                                    if (reponse == null && valide)
                                    {
                                       try
                                       {
                                          reponse = query.ExecuteQuery( this, traitment, requete, queryArgs);
                                       }
                                       catch (Exception ex)
                                       {
                                          // An execution failure is logged on the message's log
                                          // and answered with the daemon's UnknowedErr message.
                                          traitment.Logs.Error( new logger.UEG_Exception( ex, 33554503));
                                          reponse = this.ParentDaemon.AskActionMsg( this, VNWDaemonAction.UnknowedErr, null);
                                       }
                                    }
                                 }
                                 else
                                 {
                                    traitment.Logs.Warning( new logger.UEG_Exception( 33554504, requete.Query));
                                    nbBadMsg++;
                                    // Unlike the other action messages, this one receives the
                                    // request, so the reply can refer to it.
                                    reponse = this.ParentDaemon.AskActionMsg( this, VNWDaemonAction.UnknowedCmd, requete);
                                 }
                              }
                              else
                                 reponse = this.ParentDaemon.AskActionMsg( this, VNWDaemonAction.BadArgs, requete);
                           }
                        }
                        catch (Exception ex)
                        {
                           // Catches failures in sequence checking, decoding and dispatch, but not
                           // in the sends below.
                           traitment.Logs.Error( new logger.UEG_Exception( ex, 33554503));
                           nbBadMsg++;
                           reponse = this.ParentDaemon.AskActionMsg( this, VNWDaemonAction.BadFormattedCmd, null);
                        }

                        // Once the count goes over MaxBadMessageNb the slot answers with the
                        // daemon's message and closes, which ends the loop.
                        if (nbBadMsg > this.ParentDaemon.MaxBadMessageNb)
                        {
                           this.Logs.Error( new logger.UEG_Exception( 33554505));
                           reponse = this.ParentDaemon.AskActionMsg( this, VNWDaemonAction.TooBadMsgNumber, null);
                           if (reponse != null)
                              this.SendPacket( traitment, reponse);
                           this.Close();
                        }
                        else if (reponse != null)
                           this.SendPacket( traitment, reponse);
                     }
                     finally
                     {
                        // Runs even on failure, so the idle time restarts after every message.
                        this._LastCmdDate = DateTime.Now;
                        this._InCmdProgress = false;
                     }
                  }
               }
               catch (VNWServerFullException)
               {
                  // Setup or loop failures end up in one of these three handlers, and each of them
                  // leads to the detach below.
                  this.Logs.Error( new logger.UEG_Exception( 33554506));
               }
               catch (IOException)
               {
                  this.Logs.Warning( new logger.UEG_Exception( 33554507));
               }
               catch (Exception ex)
               {
                  this.Logs.Error( new logger.UEG_Exception( ex, 33554515));
               }
            }
            finally
            {
               this.Logs.DoChange( "Détachement slot");
               try
               {
                  // Detach errors are logged so that Close and the disconnect log still run.
                  this.ParentDaemon.DetachSlot( this);
               }
               catch (Exception ex)
               {
                  this.Logs.Error( new logger.UEG_Exception( ex, 33554516));
               }
               // Also runs when an earlier path has already closed the slot.
               this.Close();
               this.Logs.Info( LoadResources.LoadPack.Translate( "Client déconnecté"));
            }
         }
      }

      /// <summary>
      /// Queue entry for the delay thread; Canceled lets an entry be skipped after it has been
      /// queued.
      /// </summary>
      private class PlannedMsg
      {
         public VNWPacket Msg;
         public bool Canceled;
      }

      public class BeforeQueryExecutionArgs
      {
         public readonly VNWSlot Slot;
         public readonly VNWPacket Packet;
         /// <summary>
         /// All subscribed handlers run on the same args in turn, and the value left after the last
         /// one decides.
         /// </summary>
         public bool Cancel;

         internal BeforeQueryExecutionArgs( VNWSlot slot, VNWPacket receivedPacket)
         {
            this.Slot = slot;
            this.Packet = receivedPacket;
         }
      }

      /// <summary>
      /// Handlers run on the slot thread, so a slow handler delays the reply to that client.
      /// </summary>
      public delegate void BeforeQueryExecutionEventHandler( BeforeQueryExecutionArgs args);
   }
}
