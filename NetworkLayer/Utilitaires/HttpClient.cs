/*
 * Extends WebClient so that every request it builds shares one cookie container, follows the
 * AllowAutoRedirect setting and, once SetCredentials has been called, sends Basic credentials. It
 * also adds a file download that names the saved file from the Content-Disposition header.
 * GetWebRequest is the hook WebClient calls for each request, so Cookie, AllowAutoRedirect and
 * SetCredentials must be set before a download for them to take effect. DownloadFile and
 * GetFileName each try a request up to three times in total before throwing an ArgumentException
 * that carries the last error's message.
 */
using System;
using System.IO;
using System.Net;

namespace NetworkLayer.Utilitaires
{
	public class HttpClient : WebClient
	{
		private CookieContainer _Cookie ;
		private CredentialCache _Credentials ;
		/// <summary>
		/// Permet de configurer la requête (cookies, redirection, authentification)
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		protected override WebRequest GetWebRequest(Uri address)
		{
			// The cast assumes an http or https address; a WebRequest of any other kind makes it
			// throw InvalidCastException.
			HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address) ;
			// The container is created once and then reused, so cookies set by one response go out
			// with the requests that follow, until the Cookie property replaces the container.
			if (_Cookie==null)
			{
				_Cookie = new CookieContainer() ;
			}
			request.AllowAutoRedirect = _AllowAutoRedirect ;
			request.CookieContainer = _Cookie ;
			if (_Credentials != null)
			{
				// PreAuthenticate lets later requests to the same address send the credentials
				// after a first successful authentication, without waiting for a challenge.
				request.PreAuthenticate = true ;
				request.Credentials = _Credentials ;
			}
			return request ;
		}

		public HttpClient()
		{
		}

        /// <summary>
        /// Get/Set le cookie utilisé
        /// </summary>
		public CookieContainer Cookie
		{
			get { return _Cookie ; }
			set { _Cookie = value ; }
		}

		private bool _AllowAutoRedirect = true ;
        /// <summary>
        /// Get/Set l'auto redirection
        /// </summary>
		public bool AllowAutoRedirect
		{
			get { return _AllowAutoRedirect ; }
			set { _AllowAutoRedirect = value ; }
		}

        /// <summary>
        /// Permet de définir le username et le pass
        /// </summary>
        /// <param name="Domain"></param>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
		public void SetCredentials(string Domain,string Username,string Password)
		{
			_Credentials = new CredentialCache() ;
			_Credentials.Add(
				new Uri("http://"+Domain),
				"Basic",
				new NetworkCredential(Username,Password)) ;
		}

        /// <summary>
        /// Permet de télécharger un fichier
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="OutPath"></param>
        /// <returns></returns>
        public string DownloadFile(string Url, string OutPath = "")
        {
            // attempt counts failures: after the first two, the whole request is issued again, and
            // the third becomes an ArgumentException.
            int attempt = 0;
            bool done = false;
            while (!done)
            {
                try
                {
                    // Issue request and get stream
                    using (var stream = OpenRead(Url))
                    {
                        string filename = string.Empty;
                        var disposition = ResponseHeaders["content-disposition"];

                        if (!string.IsNullOrEmpty(disposition))
                        {
                            const string filenameTag = "filename=";
                            var index = disposition.IndexOf(filenameTag, StringComparison.CurrentCultureIgnoreCase);
                            if (index >= 0)
                            {
                                // Example: for the header attachment; filename="report.pdf";
                                // size=10, the text after filename= is "report.pdf"; size=10,
                                // Split keeps "report.pdf", and the two Trims give report.pdf.
                                filename = disposition.Substring(index + filenameTag.Length).Split(';')[0].Trim().Trim('"');
                            }
                        }
                        // GetFileName drops any directory part the server puts in the name, so
                        // ../x.bin gives x.bin and the file is written in the chosen folder.
                        // Because a bare . or .. survives it, those two are rejected here, and an
                        // empty result falls back to a random name.
                        filename = Path.GetFileName(filename) ;
                        if (filename == "." || filename == "..")
                        {
                            filename = "" ;
                        }
                        if (filename=="")
                        {
                            filename = Path.GetRandomFileName() ;
                        }
                        string out_name = "";
                        // An empty OutPath means the system temp folder. Otherwise a separator is
                        // added only when it is missing, so with \ as separator both C:\dl and
                        // C:\dl\ give C:\dl\report.pdf.
                        if (OutPath=="")
                        {
                            out_name = Path.GetTempPath()+filename ;
                        }
                        else
                        {
                            if (OutPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            {
                                out_name = OutPath+filename ;
                            }
                            else
                            {
                                out_name = OutPath+Path.DirectorySeparatorChar+filename ;
                            }
                        }

                        // FileMode.Create truncates an existing file, so a retry after a failure
                        // mid-copy rewrites the file from its start instead of appending to it.
                        using (var dest = File.Open(out_name, FileMode.Create, FileAccess.Write))
                        {
                            // Read content
                            var bytesRead = 1;
                            while (bytesRead > 0)
                            {
                                // A block of 4096 octets is a good size
                                var block = new byte[4096];

                                // Read some bytes from stream
                                bytesRead = stream.Read(block, 0, 4096);

                                // When no data was read, we do not need to do anything more
                                if (bytesRead > 0)
                                {
                                    dest.Write(block, 0, bytesRead);
                                }
                                else
                                {
                                    done = true;
                                }
                            }
                        }
                        return out_name;
                    }
                }
                catch (Exception ex)
                {
                    attempt++;
                    if (attempt >= 3)
                    {
                        throw new ArgumentException("Erreur durant le téléchargement du fichier : " + ex.Message);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Sends a request only to read the response headers, using a new plain WebClient, so no
        /// HttpClient's cookies, credentials or redirect setting apply here; the body is not read,
        /// and the stream is closed on return.
        /// </summary>
        public static string GetFileName(string Url)
        {
            int attempt = 0;
            bool done = false;
            while (!done)
            {
                try
                {
                    // Issue request and get stream
                    using (var client = new WebClient())
                    using (var stream = client.OpenRead(Url))
                    {
                        string filename = string.Empty;
                        var disposition = client.ResponseHeaders["content-disposition"];

                        if (!string.IsNullOrEmpty(disposition))
                        {
                            const string filenameTag = "filename=";
                            var index = disposition.IndexOf(filenameTag, StringComparison.CurrentCultureIgnoreCase);
                            if (index >= 0)
                            {
                                filename = disposition.Substring(index + filenameTag.Length).Split(';')[0].Trim().Trim('"');
                            }
                        }
                        // Returns the name after "filename=", without its quotes or further
                        // parameters, and returns an empty string when the header is missing.
                        return filename;
                    }
                }
                catch (Exception e)
                {
                    attempt++;
                    if (attempt >= 3)
                    {
                        throw new ArgumentException(string.Format("Erreur durant l'obtention des informations à {0} l'erreur retournée est {1}: ", Url, e.Message));
                    }
                }
            }
            return "";
        }
	}
}
