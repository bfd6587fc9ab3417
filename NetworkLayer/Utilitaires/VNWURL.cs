using System;
using System.Net;

namespace NetworkLayer.Utilitaires
{
   /// <summary>
   /// An address of the form scheme://user:password@host:port/path.
   /// </summary>
   public class VNWURL
   {
      public string Protocol = "";
      public string User = "";
      public string Password = "";
      public string Host = "";
      public int Port;
      public string Path = "";

      /// <summary>
      /// Reads an address; throws FormatException when it has no scheme.
      /// </summary>
      public static VNWURL FromString(string url)
      {
         int sep = url == null ? -1 : url.IndexOf("://", StringComparison.Ordinal);
         if (sep <= 0) throw new FormatException("Adresse invalide : " + url);
         VNWURL u = new VNWURL();
         u.Protocol = url.Substring(0, sep);
         string rest = url.Substring(sep + 3);
         if (u.Protocol.ToLower() == "file")
         {
            u.Path = rest;
            return u;
         }
         int slash = rest.IndexOf('/');
         string authority = slash < 0 ? rest : rest.Substring(0, slash);
         u.Path = slash < 0 ? "/" : rest.Substring(slash);
         int at = authority.LastIndexOf('@');
         if (at >= 0)
         {
            string cred = authority.Substring(0, at);
            authority = authority.Substring(at + 1);
            int colon = cred.IndexOf(':');
            u.User = Uri.UnescapeDataString(colon < 0 ? cred : cred.Substring(0, colon));
            u.Password = colon < 0 ? "" : Uri.UnescapeDataString(cred.Substring(colon + 1));
         }
         int portSep = authority.LastIndexOf(':');
         if (portSep >= 0 && authority.IndexOf(']', portSep) < 0)
         {
            u.Port = int.Parse(authority.Substring(portSep + 1));
            authority = authority.Substring(0, portSep);
         }
         else
            u.Port = DefaultPort(u.Protocol);
         u.Host = authority;
         return u;
      }

      private static int DefaultPort(string protocol)
      {
         switch (protocol.ToLower())
         {
            case "ftp": case "pftp": case "ftps": case "pftps": return 21;
            case "http": return 80;
            case "https": return 443;
            case "pop": return 110;
            case "imap": return 143;
            case "smtp": return 25;
            default: return 0;
         }
      }

      private string Build(string password)
      {
         if (Protocol.ToLower() == "file") return Protocol + "://" + Path;
         string cred = User == "" ? "" : Uri.EscapeDataString(User) + (password == "" ? "" : ":" + password) + "@";
         return Protocol + "://" + cred + Host + (Port == DefaultPort(Protocol) ? "" : ":" + Port) + Path;
      }

      public override string ToString()
      {
         return Build(Password == "" ? "" : Uri.EscapeDataString(Password));
      }

      /// <summary>
      /// The address with its password masked, for logs.
      /// </summary>
      public string ToSecureString()
      {
         return Build(Password == "" ? "" : "****");
      }

      /// <summary>
      /// A web proxy going through this address, with its credentials.
      /// </summary>
      public IWebProxy CreateProxyFromURL()
      {
         WebProxy proxy = new WebProxy(Host, Port);
         if (User != "") proxy.Credentials = new NetworkCredential(User, Password);
         return proxy;
      }
   }
}
