using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace NetworkLayer.Utilitaires
{
	public static class X509Utils
	{
        /// <summary>
        /// IP connue des VEGA, utilisée pour la validation de certificats
        /// </summary>
		public static IPAddress[] __VegaNetworkIPs ;

        /// <summary>
        /// Is the EndPoint IPEndPoint and point to a VEGA instance
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public static bool IsVEGA(EndPoint endPoint)
		{
            IPEndPoint ipEp = endPoint as IPEndPoint;
            if (ipEp == null)
                return false;
            return IsVEGA(ipEp.Address);
		}

        /// <summary>
        /// Is this IP a VEGA
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static bool IsVEGA(IPAddress ip)
        {
			// Returns false when the list is not set.
			if (ip!=null && __VegaNetworkIPs != null)
			{
				foreach(IPAddress vegaip in __VegaNetworkIPs)
				{
					if (ip.Equals(vegaip)) return true ;
				}
			}
            return false ;
        }

        /// <summary>
        /// Load certificate from the PEMFormat
        /// </summary>
        /// <param name="PEMFormat"></param>
        /// <returns></returns>
        public static X509Certificate2 LoadFromPEM(string PEMFormat)
        {
            // The input must be base64 without the PEM header lines, otherwise FromBase64String
            // throws.
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(PEMFormat)) ;
            return cert ;
        }

        /// <summary>
        /// Get the Cert Owner
        /// </summary>
        /// <param name="Cert"></param>
        /// <returns></returns>
        public static string GetCertOwnerName(X509Certificate2 Cert)
        {
            // Only the first O= value is returned. A value containing an escaped comma is cut at
            // that comma.
            Regex reOwner = new Regex("O=(?<owner>[^,]+)") ;
            foreach(Match match in reOwner.Matches(Cert.Subject))
            {
                return match.Groups["owner"].Value ;
            }
            return LoadResources.LoadPack.Translate("n/a");
        }

        /// <summary>
        /// Get the Cert Issuer
        /// </summary>
        /// <param name="Cert"></param>
        /// <returns></returns>
        public static string GetCertIssuerName(X509Certificate2 Cert)
        {
            Regex reOwner = new Regex("O=(?<owner>[^,]+)");
            foreach (Match match in reOwner.Matches(Cert.Issuer))
            {
                return match.Groups["owner"].Value;
            }
            return LoadResources.LoadPack.Translate("n/a");
        }

        /// <summary>
        /// Get the Cert's Owner hostname component
        /// </summary>
        /// <param name="Cert"></param>
        /// <returns></returns>
        public static string GetCertOwnerHost(X509Certificate2 Cert)
        {
            // The first CN= is returned in lower case for host comparisons. The n/a fallback is
            // translated text, so it cannot be relied on as a sentinel value.
            Regex reOwner = new Regex("CN=(?<owner>[^,]+)");
            foreach (Match match in reOwner.Matches(Cert.Subject))
            {
                return match.Groups["owner"].Value.ToLower();
            }
            return LoadResources.LoadPack.Translate("n/a");
        }
	}
}
