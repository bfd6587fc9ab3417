/*
 * A WebClient that gives each request it creates its own cookie container and timeout. Cookies
 * received are kept across calls and can be shared between clients through Session.
 */
using System;
using System.Net;

namespace NetworkLayer.Utilitaires
{
	public class CookieAwareWebClient : System.Net.WebClient
	{
		private int _Timeout = 65000;
		public int TimeOut
		{
			get { return this._Timeout; }
			set { this._Timeout = value; }
		}

		private CookieContainer m_container = new CookieContainer();

		public System.Net.CookieContainer Session
		{
			get{ return this.m_container; }
			set{	this.m_container = value; }
		}

		public static CookieAwareWebClient GetNetWebClient( System.Net.CookieContainer Session)
		{
			CookieAwareWebClient retour = new CookieAwareWebClient();
			retour.Session = Session;
			return retour;
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
         WebRequest retour = base.GetWebRequest(address);
         // Only HTTP requests carry the cookies; other request types get just the timeout.
         if (retour is HttpWebRequest)
            (retour as HttpWebRequest).CookieContainer = this.m_container;
         // The timeout is in milliseconds, 65000 by default.
         retour.Timeout = this._Timeout;
			return retour;
		}
	}
}
