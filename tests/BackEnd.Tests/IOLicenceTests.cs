using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using IOLicence;
using IOLicence.Distribution;
using TemplateObjet;
using Xunit;

namespace BackEnd.Tests
{
    public class IOLicenceTests
    {
        [Fact]
        public void RightsSetsParsePrintCombineAndCompare()
        {
            // Text form: "v1", a newline, then rights ending in ';'. Lookups ignore case.
            var a = new DefinitionsRights("v1\nVentes;stocks;");
            Assert.True(a["stocks"]);
            Assert.False(a["achats"]);
            // + and - return new sets and leave a unchanged.
            DefinitionsRights b = a + "Achats" - "stocks";
            Assert.True(b["achats"]);
            Assert.False(b["stocks"]);
            Assert.False(a["achats"]);
            Assert.Equal("v1" + Environment.NewLine + "achats;Ventes;", b.ToString());
            Assert.True(new DefinitionsRights(b.ToString()) == b);
            // a - b keeps only the rights of a that b lacks.
            Assert.True((a - b) == new DefinitionsRights("v1\nstocks"));
            Assert.True(a + b != a);

            var merged = new DefinitionsRights();
            merged.Merge("v1\nx;y");
            Assert.True(merged["x"] && merged["y"]);

            // All grants every name, prints as "ALL", and stays "ALL" after a subtraction.
            DefinitionsRights all = DefinitionsRights.All;
            Assert.True(all["anything"]);
            Assert.Equal("ALL", (all - a).ToString());
            // Merging All into a set makes it equal to All.
            merged.Merge(all);
            Assert.True(merged.HaveAllRights);
            Assert.True(merged == all);
        }

        [Fact]
        public void DistributionFilesAreAuthenticatedOnlyWithTheSigningKey()
        {
            string file = Path.GetTempFileName();
            var data = new UserConfortXML();
            data.UserConfort.SauvParam("Largeur", 640);
            using (var key = new RSACryptoServiceProvider(1024))
            using (var other = new RSACryptoServiceProvider(1024))
            {
                new DistributionFile<UserConfortXML>(data).Save(file);
                DistributionSignature.Sign(file, key);

                using (Stream s = File.OpenRead(file))
                {
                    DistributionFile<UserConfortXML> read = DistributionFile<UserConfortXML>.ImportFromXml(s, key);
                    Assert.True(read.IsAuthentified);
                }
                using (Stream s = File.OpenRead(file))
                    Assert.False(DistributionFile<UserConfortXML>.ImportFromXml(s, other).IsAuthentified);
                // The maker's key is not here: no file is a standard authenticated archive.
                Assert.False(DistributionFile<UserConfortXML>.ImportFromStdAuthArchiveXml(file).IsAuthentified);

                // Whitespace is preserved, so the appended element is the only change made to the
                // signed document.
                var doc = new XmlDocument { PreserveWhitespace = true };
                doc.Load(file);
                doc.DocumentElement.AppendChild(doc.CreateElement("Ajout"));
                doc.Save(file);
                using (Stream s = File.OpenRead(file))
                    Assert.False(DistributionFile<UserConfortXML>.ImportFromXml(s, key).IsAuthentified);
            }
            // Signing without a key throws.
            Assert.Throws<ArgumentException>(() => DistributionSignature.Sign(file));
            File.Delete(file);
        }
    }
}
