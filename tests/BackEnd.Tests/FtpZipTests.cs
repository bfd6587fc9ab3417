using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetworkLayer.Utilitaires;
using TemplateObjet;
using Xunit;

namespace BackEnd.Tests
{
    public class FtpZipTests
    {
        private static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        [Fact]
        public void FtpClientUploadsWithProgressDeletesAndRefusesAWrongPassword()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            int port = LocalServers.FreePort();
            Process server = LocalServers.StartFtp(root, port);
            try
            {
                string local = Path.GetTempFileName();
                File.WriteAllBytes(local, new byte[200000]);
                foreach (string scheme in new[] { "ftp", "pftp" })
                {
                    var client = new FtpClient(null);
                    client.URL = VNWURL.FromString(scheme + "://bob:secret@127.0.0.1:" + port + "/");
                    var progress = new List<int>();
                    client.UploadProgress += (FtpClient sender, FtpClient.UploadProgressEventArgs args) => progress.Add(args.PercentProgress);
                    client.Login(new ProgressTraitment());
                    client.Upload(new ProgressTraitment(), local, "envoi.bin");
                    Assert.Equal(200000, new FileInfo(Path.Combine(root, "envoi.bin")).Length);
                    Assert.Equal(100, progress[progress.Count - 1]);
                    Assert.True(progress.Count > 1);
                    client.DeleteRemoteFile(new ProgressTraitment(), "/envoi.bin");
                    Assert.False(File.Exists(Path.Combine(root, "envoi.bin")));
                    Assert.ThrowsAny<Exception>(() => client.DeleteRemoteFile(new ProgressTraitment(), "envoi.bin"));
                    client.Close();
                    client.Close();
                }
                var refused = new FtpClient(null) { URL = VNWURL.FromString("ftp://bob:faux@127.0.0.1:" + port + "/") };
                Assert.Throws<IOException>(() => refused.Login(new ProgressTraitment()));
                File.Delete(local);
            }
            finally
            {
                server.Kill();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ZipSecurizedArchiveWritesAZipThatUnzipLists()
        {
            string source = Path.GetTempFileName();
            File.WriteAllText(source, "données");
            foreach (string password in new[] { null, "secret" })
            {
                string zip = Path.GetTempFileName();
                using (var stream = new FileStream(zip, FileMode.Create))
                using (var archive = new ZipSecurizedArchive(stream))
                {
                    archive.Password = password;
                    archive.AddFile(source, "dossier/piece.txt");
                }
                string listing = Run("unzip", "-l " + zip);
                Assert.Contains("dossier/piece.txt", listing);
                Assert.Contains("1 file", listing);
                if (password == null)
                    Assert.Equal("données", Run("unzip", "-p " + zip));
                else
                    Assert.Equal("données", Run("unzip", "-P secret -p " + zip));
                File.Delete(zip);
            }
            File.Delete(source);
        }
    }
}
