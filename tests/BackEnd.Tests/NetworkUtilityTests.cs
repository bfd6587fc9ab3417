/*
 * Checks network helpers that need no running daemon: certificate reading, the static IsVEGA
 * address list, replaceable file jobs, and a message sent through a named pipe. The IsVEGA test
 * sets a static list shared with other code, so it clears the list again in a finally block. The
 * pipe test waits on an event that the listener's handler sets, with a time limit.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using logger;
using NetworkLayer.Utilitaires;
using Xunit;

namespace BackEnd.Tests
{
    public class NetworkUtilityTests
    {
        // Self-signed certificate made for these tests: O=Societe Test, CN=Serveur.Local.
        private const string Pem =
            "MIICVjCCAb+gAwIBAgIUf+U4eNF+OirT0blftjzzr1dIJswwDQYJKoZIhvcNAQELBQAwPDELMAkGA1UEBhMCRlIxFTATBgNV" +
            "BAoMDFNvY2lldGUgVGVzdDEWMBQGA1UEAwwNU2VydmV1ci5Mb2NhbDAgFw0yNjEyMTQwNTMxMjZaGA8yMTI2MTEyMDA1MzEy" +
            "NlowPDELMAkGA1UEBhMCRlIxFTATBgNVBAoMDFNvY2lldGUgVGVzdDEWMBQGA1UEAwwNU2VydmV1ci5Mb2NhbDCBnzANBgkq" +
            "hkiG9w0BAQEFAAOBjQAwgYkCgYEA2B/DSPzC/o0j1vhlJT1oleFiAxvPf1o6ZRJbuVPmse52XMYfTkl7yI0U7XxbTomobfkC" +
            "PkD8qMxTDSHc8SlhqgHgtJVoHrBzWLrumaPeKQqOv3ZHtPMNlyGTffbnfFQ5+icnE7RjyVJlQC/7WNxIbMkAvffsJkdSDjt5" +
            "fuCWO9cCAwEAAaNTMFEwHQYDVR0OBBYEFKsMOGDx2ziBrABck/CUwaw6hA1DMB8GA1UdIwQYMBaAFKsMOGDx2ziBrABck/CU" +
            "waw6hA1DMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAtxWfPZdS1s7Obq461bjLR6j52CiJIruqfK0JBt+g" +
            "9coQLSrT22R/bYLUkuvbBix9SV4q62hGBQBISE5K+oREQ/RPpCxHxasWKAIbSSmUv0mpADIpBSqOe2EtrpZVd6gjVeXNcX8x" +
            "Dg44ueTFtpeTlvqaYTGCMFXArYBjkZwBjHc=";

        [Fact]
        public void X509UtilsReadsACertificateAndRecognizesListedAddresses()
        {
            var cert = X509Utils.LoadFromPEM(Pem);
            // Owner and issuer are the same because the certificate is self-signed. The owner host
            // comes back in lower case.
            Assert.Equal("Societe Test", X509Utils.GetCertOwnerName(cert));
            Assert.Equal("Societe Test", X509Utils.GetCertIssuerName(cert));
            Assert.Equal("serveur.local", X509Utils.GetCertOwnerHost(cert));
            var ip = IPAddress.Parse("10.1.2.3");
            // With no list set, no address counts.
            X509Utils.__VegaNetworkIPs = null;
            Assert.False(X509Utils.IsVEGA(ip));
            X509Utils.__VegaNetworkIPs = new[] { IPAddress.Parse("10.1.2.3") };
            try
            {
                // The listed address is parsed separately and passed inside an endpoint. It still
                // matches, so the comparison goes by address value and not by instance.
                Assert.True(X509Utils.IsVEGA(new IPEndPoint(ip, 80)));
                Assert.False(X509Utils.IsVEGA(IPAddress.Loopback));
            }
            finally { X509Utils.__VegaNetworkIPs = null; }
        }

        [Fact]
        public void ResumeTransfertJobsRegisterReplaceAndClean()
        {
            // GetTempFileName creates each file on disk, so the deletions checked below can be
            // observed.
            string a = Path.GetTempFileName(), b = Path.GetTempFileName(), c = Path.GetTempFileName();
            var resume = new ResumeTransfertCapability();
            resume.RegisterJob("envoi", a);
            Assert.Equal(a, resume.GetCurrentJob("envoi"));
            // Registering a second file under an existing job name deletes the first file.
            resume.RegisterJob("envoi", b);
            Assert.False(File.Exists(a));
            Assert.Equal(b, resume.GetCurrentJob("envoi"));
            // A name with no registered job gives an empty string, not null.
            Assert.Equal("", resume.GetCurrentJob("inconnu"));
            resume.UnregisterJob("envoi");
            Assert.False(File.Exists(b));
            Assert.Equal("", resume.GetCurrentJob("envoi"));
            resume.RegisterJob("autre", c);
            // Clean deletes the files of all jobs still registered.
            resume.Clean();
            Assert.False(File.Exists(c));
        }

        [Fact]
        public void IpcMessageReachesTheListeningPipe()
        {
            // A fresh name on each run keeps this pipe from meeting one left behind by another
            // run.
            string name = "ipc-test-" + Guid.NewGuid().ToString("N");
            var received = new ManualResetEvent(false);
            string message = null;
            using (var listener = new IPCcomm(ULog.AppLog, name))
            {
                // The handler runs on the listener's side. message is read only after the event
                // has been set.
                listener.ReceivedMsg += (s, a) => { message = a.Message; received.Set(); };
                IPCcomm.SendMsg(name, "réveil");
                Assert.True(received.WaitOne(5000));
                Assert.Equal("réveil", message);
                // Reset so that the second wait can only end when the second message arrives.
                received.Reset();
                // The second message is far longer than the first, 6000 bytes in UTF-8, and must
                // arrive whole.
                string longMessage = new string('é', 3000);
                IPCcomm.SendMsg(name, longMessage);
                Assert.True(received.WaitOne(5000));
                Assert.Equal(longMessage, message);
            }
        }
    }
}
