using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NetworkLayer.Comm
{
   public enum VNWTypeNetPath { LoopBack, LAN, WAN }

   /// <summary>
   /// One network given by its address and mask.
   /// </summary>
   public class VNWNetworks
   {
      public readonly IPAddress Network;
      public readonly IPAddress Mask;

      public VNWNetworks( IPAddress network, IPAddress mask)
      {
         this.Network = network;
         this.Mask = mask;
      }

      /// <summary>
      /// True when the address is in this network.
      /// </summary>
      public bool AccessibleWithoutGateway( IPAddress addr)
      {
         if (addr.IsIPv4MappedToIPv6)
            addr = addr.MapToIPv4();
         byte[] a = addr.GetAddressBytes();
         byte[] n = this.Network.GetAddressBytes();
         byte[] m = this.Mask.GetAddressBytes();
         if (a.Length != n.Length || a.Length != m.Length)
            return false;
         for (int i = 0; i < a.Length; i++)
         {
            if ((a[ i] & m[ i]) != (n[ i] & m[ i]))
               return false;
         }
         return true;
      }

      /// <summary>
      /// "ip:port" of the remote end ("[ip]:port" in IPv6); "" when unknown.
      /// </summary>
      public static string FormatIP( Socket sock)
      {
         IPEndPoint ep = RemoteEndPoint( sock);
         if (ep == null)
            return "";
         if (ep.AddressFamily == AddressFamily.InterNetworkV6)
            return "[" + ep.Address + "]:" + ep.Port;
         return ep.Address + ":" + ep.Port;
      }

      /// <summary>
      /// Remote end of a socket; null when there is none or the socket is closed.
      /// </summary>
      internal static IPEndPoint RemoteEndPoint( Socket sock)
      {
         try
         {
            if (sock == null)
               return null;
            return sock.RemoteEndPoint as IPEndPoint;
         }
         catch (Exception)
         {
            return null;
         }
      }

      /// <summary>
      /// IPv4 networks of this machine's interfaces.
      /// </summary>
      public static VNWNetworks[] GetLocalNetworks()
      {
         List<VNWNetworks> nets = new List<VNWNetworks>();
         try
         {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
               foreach (UnicastIPAddressInformation ua in nic.GetIPProperties().UnicastAddresses)
               {
                  if (ua.Address.AddressFamily == AddressFamily.InterNetwork && ua.IPv4Mask != null)
                     nets.Add( new VNWNetworks( ua.Address, ua.IPv4Mask));
               }
            }
         }
         catch (Exception)
         {
         }
         return nets.ToArray();
      }
   }
}
