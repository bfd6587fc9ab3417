using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using NetworkLayer.Utilitaires;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Local HTTP server of the tests: /login sets a cookie, /file needs it and Basic credentials,
    /// /vide is empty, /morceaux is chunked with a quoted name, /slow answers late, anything else fails.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        public readonly string Url;
        public int Hits;

        public LocalHttpServer()
        {
            Url = "http://127.0.0.1:" + LocalServers.FreePort() + "/";
            _Listener.Prefixes.Add(Url);
            _Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose closes the listener, which ends this thread.
                try { ctx = _Listener.GetContext(); }
                catch (Exception) { return; }
                // Interlocked because the test thread reads Hits while this thread serves.
                Interlocked.Increment(ref Hits);
                HttpListenerResponse r = ctx.Response;
                string body = "ok";
                Cookie session = ctx.Request.Cookies["session"];
                switch (ctx.Request.Url.AbsolutePath)
                {
                    case "/login":
                        // Path=/ makes the client send the cookie back to /whoami and /file.
                        r.AppendHeader("Set-Cookie", "session=42; Path=/");
                        break;
                    case "/whoami":
                        body = session == null ? "anonyme" : session.Value;
                        break;
                    case "/vide":
                        body = "";
                        break;
                    case "/morceaux":
                        r.SendChunked = true;
                        // The filename is quoted because it contains a space; the extra size
                        // parameter must not end up in the name.
                        r.AddHeader("Content-Disposition", "attachment; filename=\"rapport 2.txt\"; size=2");
                        break;
                    case "/slow":
                        // Longer than the 300 timeout the client sets, so the client gives up
                        // first.
                        Thread.Sleep(1500);
                        break;
                    case "/file":
                        string auth = ctx.Request.Headers["Authorization"];
                        // A missing or wrong Basic header gets a 401 challenge. The correct one
                        // still needs the session cookie from /login, or the answer is 403.
                        if (auth != "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("bob:secret")))
                        {
                            r.StatusCode = 401;
                            r.AddHeader("WWW-Authenticate", "Basic realm=\"test\"");
                        }
                        else if (session == null || session.Value != "42")
                            r.StatusCode = 403;
                        else
                        {
                            r.AddHeader("Content-Disposition", "attachment; filename=rapport.txt");
                            body = "contenu du rapport";
                        }
                        break;
                    default:
                        r.StatusCode = 500;
                        break;
                }
                byte[] data = Encoding.UTF8.GetBytes(body);
                // A chunked response carries no Content-Length.
                if (!r.SendChunked) r.ContentLength64 = data.Length;
                // Write errors are ignored, since a client that timed out has already dropped the
                // connection.
                try { r.OutputStream.Write(data, 0, data.Length); r.Close(); }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            _Listener.Close();
        }
    }

    public class HttpTests
    {
        [Fact]
        public void DownloadFileKeepsCookiesSendsCredentialsAndUsesTheServerName()
        {
            using (var server = new LocalHttpServer())
            {
                string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                var client = new HttpClient();
                // Credentials are keyed by host:port, the Uri's Authority.
                client.SetCredentials(new Uri(server.Url).Authority, "bob", "secret");
                // /file needs both the cookie and the credentials, so the login comes first.
                client.DownloadString(server.Url + "login");
                string file = client.DownloadFile(server.Url + "file", dir);
                Assert.Equal(Path.Combine(dir, "rapport.txt"), file);
                Assert.Equal("contenu du rapport", File.ReadAllText(file));
                // An empty body still gives an empty file rather than an error.
                Assert.Equal("", File.ReadAllText(new HttpClient().DownloadFile(server.Url + "vide", dir)));
                Assert.Equal(Path.Combine(dir, "rapport 2.txt"), new HttpClient().DownloadFile(server.Url + "morceaux", dir));
                Assert.Equal("rapport 2.txt", HttpClient.GetFileName(server.Url + "morceaux"));
                Directory.Delete(dir, true);

                int before = server.Hits;
                // One failing download reaches the server three times before ArgumentException is
                // thrown.
                Assert.Throws<ArgumentException>(() => new HttpClient().DownloadFile(server.Url + "panne", dir));
                Assert.Equal(before + 3, server.Hits);
            }
        }

        [Fact]
        public void CookieAwareWebClientKeepsItsSessionAndTimesOut()
        {
            using (var server = new LocalHttpServer())
            {
                var client = new CookieAwareWebClient();
                client.DownloadString(server.Url + "login");
                Assert.Equal("42", client.DownloadString(server.Url + "whoami"));
                // A client built from the Session shares its cookies; a new CookieAwareWebClient
                // starts without them.
                Assert.Equal("42", CookieAwareWebClient.GetNetWebClient(client.Session).DownloadString(server.Url + "whoami"));
                Assert.Equal("anonyme", new CookieAwareWebClient().DownloadString(server.Url + "whoami"));
                client.TimeOut = 300;
                var e = Assert.Throws<WebException>(() => client.DownloadString(server.Url + "slow"));
                Assert.Equal(WebExceptionStatus.Timeout, e.Status);
            }
        }
    }
}
