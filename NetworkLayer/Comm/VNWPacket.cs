using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NetworkLayer.Comm
{
   public enum VNWTypePacket { Query, Answer, Error, ProtocolOptionsChanged }

   /// <summary>
   /// Properties of one end of a link.
   /// </summary>
   public class VNWCapabilities
   {
      [Flags]
      public enum PacketOptions
      {
         None = 0,
         /// <summary>
         /// Packets are numbered: each starts with a two hex digit counter (00 to FF, wrapping).
         /// </summary>
         NP = 1
      }

      public bool IsNetworkSure;
      public VNWTypeNetPath TypeNetwork;
      public bool IsFromVEGA;
      public PacketOptions ProtocolFlags;
      /// <summary>
      /// Counter of the numbered packets sent by this end.
      /// </summary>
      internal int _PacketsNoCtrlSent;
   }

   /// <summary>
   /// A packet: one UTF-8 line "[NN]T TAB Query (TAB Arg)*" where T is Q, A, E or O and NN is
   /// the sender's counter while it has the NP option. Backslash, TAB, CR and LF inside fields
   /// are escaped; a null field is written \0.
   /// </summary>
   public class VNWPacket
   {
      private const string TypeChars = "QAEO";

      public VNWTypePacket Type { get; private set; }
      public string Query { get; private set; }
      public string[] Args { get; private set; }

      public VNWPacket( VNWTypePacket type, string query, params string[] args)
      {
         this.Type = type;
         this.Query = query;
         this.Args = args ?? new string[0];
      }

      public static VNWPacket BuildProtocolChangeOptionsNotification( VNWCapabilities.PacketOptions options)
      {
         return new VNWPacket( VNWTypePacket.ProtocolOptionsChanged, options.ToString());
      }

      /// <summary>
      /// Decodes a received line (counter already removed); null for an empty line (keep-alive),
      /// FormatException for a malformed one.
      /// </summary>
      public static VNWPacket BuildFromNetworkMsg( VNWCapabilities caps, string msg)
      {
         if (string.IsNullOrEmpty( msg))
            return null;
         string[] fields = msg.Split( '\t');
         if (fields.Length < 2 || fields[ 0].Length != 1 || TypeChars.IndexOf( fields[ 0][ 0]) < 0)
            throw new FormatException( "Paquet mal formé : " + msg);
         string[] args = new string[fields.Length - 2];
         for (int i = 0; i < args.Length; i++)
         {
            args[ i] = Unescape( fields[ i + 2]);
         }
         return new VNWPacket( (VNWTypePacket) TypeChars.IndexOf( fields[ 0][ 0]), Unescape( fields[ 1]), args);
      }

      /// <summary>
      /// Writes the packet, numbered when the caps have NP; the caller flushes.
      /// </summary>
      public void Export( Stream s, VNWCapabilities caps)
      {
         StringBuilder sb = new StringBuilder();
         if ((caps.ProtocolFlags & VNWCapabilities.PacketOptions.NP) == VNWCapabilities.PacketOptions.NP)
         {
            sb.Append( caps._PacketsNoCtrlSent.ToString( "X2"));
            caps._PacketsNoCtrlSent = (caps._PacketsNoCtrlSent + 1) & 0xFF;
         }
         sb.Append( TypeChars[ (int) this.Type]).Append( '\t').Append( Escape( this.Query));
         foreach (string arg in this.Args)
         {
            sb.Append( '\t').Append( Escape( arg));
         }
         sb.Append( '\n');
         byte[] data = Encoding.UTF8.GetBytes( sb.ToString());
         s.Write( data, 0, data.Length);
      }

      private static string Escape( string s)
      {
         if (s == null)
            return "\\0";
         return s.Replace( "\\", "\\\\").Replace( "\t", "\\t").Replace( "\r", "\\r").Replace( "\n", "\\n");
      }

      private static string Unescape( string s)
      {
         if (s == "\\0")
            return null;
         if (s.IndexOf( '\\') < 0)
            return s;
         StringBuilder sb = new StringBuilder( s.Length);
         for (int i = 0; i < s.Length; i++)
         {
            char c = s[ i];
            if (c == '\\' && i + 1 < s.Length)
            {
               i++;
               c = s[ i];
               if (c == 't')
                  c = '\t';
               else if (c == 'r')
                  c = '\r';
               else if (c == 'n')
                  c = '\n';
               else if (c != '\\')
                  throw new FormatException( "Séquence d'échappement inconnue : \\" + c);
            }
            sb.Append( c);
         }
         return sb.ToString();
      }

      public override string ToString()
      {
         if (this.Args.Length > 0)
            return this.Type + " " + this.Query + " " + string.Join( " ", this.Args);
         return this.Type + " " + this.Query;
      }
   }
}
