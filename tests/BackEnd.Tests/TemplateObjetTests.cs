/*
 * Checks the XML-serializable base class, its type converters, stored user preferences and the
 * cache. Forme and Cercle provide a base and a derived class, so the tests can show that loading
 * through the base type returns the derived object. The user parameter test writes into Cache and
 * Local folders of the working directory. It therefore switches the working directory to a fresh
 * temporary folder and switches back before deleting that folder.
 */
using System;
using System.IO;
using System.Text;
using TemplateObjet;
using TemplateObjet.ParamsControl.TypeParametre;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Base class for the tests. Loaders typed on Forme must rebuild a Cercle when given one.
    /// </summary>
    public class Forme : SerializableXml<Forme> { public string Nom = ""; }

    public class Cercle : Forme { public double Rayon; }

    public class TemplateObjetTests
    {
        [Fact]
        public void UserConfortKeepsItsPreferencesThroughXml()
        {
            var confort = new UserConfortXML();
            // An int and a string preference go through the same file and come back with their
            // values.
            confort.UserConfort.SauvParam("Largeur", 640);
            confort.UserConfort.SauvParam("Titre", "Clients");
            string file = Path.GetTempFileName();
            confort.SaveToXmlFile(file);
            UserConfortXML read = SerializableXml<UserConfortXML>.LoadFromXmlFile(file);
            File.Delete(file);
            Assert.Equal(640, read.UserConfort.LoadParam("Largeur", 0));
            Assert.Equal("Clients", read.UserConfort.LoadParam("Titre", ""));
        }

        [Fact]
        public void TypeConvertersRoundTrip()
        {
            var c = new Cercle { Nom = "c", Rayon = 2.5 };
            var b64 = new TypeConverterXml<Forme>();
            var raw = new RawTypeConverterXml<Forme>();
            string s = (string)b64.ConvertTo(null, null, c, typeof(string));
            // The string holds no '<', so it is an encoded form rather than XML text, yet it still
            // rebuilds a Cercle.
            Assert.DoesNotContain("<", s);
            Assert.Equal(2.5, ((Cercle)b64.ConvertFrom(null, null, s)).Rayon);
            string x = (string)raw.ConvertTo(null, null, c, typeof(string));
            // The raw form is XML whose root element is named after the derived class.
            Assert.Contains("<Cercle", x);
            Assert.Equal("c", ((Forme)raw.ConvertFrom(null, null, x)).Nom);
        }

        [Fact]
        public void BaseTypeLoadsTheDerivedTypeAndBadXmlFailsAsEachLoaderSays()
        {
            Forme f = SerializableXml<Forme>.LoadFromXML(new Cercle { Nom = "rond", Rayon = 3 }.ToXml());
            Assert.IsType<Cercle>(f);
            Assert.Equal(3, ((Cercle)f).Rayon);
            Assert.IsType<Forme>(SerializableXml<Forme>.LoadFromXML(new Forme().ToXml()));

            // LoadFromXML gives null for truncated or empty text, while LoadFromXMLWithError
            // throws. In the same way, LoadFromXmlFile gives null for a file that is not XML,
            // while LoadFile throws.
            Assert.Null(SerializableXml<Forme>.LoadFromXML("<Forme><Nom>"));
            Assert.Null(SerializableXml<Forme>.LoadFromXML(""));
            Assert.ThrowsAny<Exception>(() => SerializableXml<Forme>.LoadFromXMLWithError("<Forme><Nom>"));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "pas du xml");
            Assert.Null(SerializableXml<Forme>.LoadFromXmlFile(file));
            Assert.ThrowsAny<Exception>(() => SerializableXml<Forme>.LoadFile(file, Encoding.UTF8));
            new Cercle { Nom = "é" }.SaveToXmlFile(file, Encoding.UTF8);
            // LoadFile, called through Forme, reads back the non-ASCII name written as UTF-8.
            Assert.Equal("é", Forme.LoadFile(file, Encoding.UTF8).Nom);
            File.Delete(file);
        }

        [Fact]
        public void UtilisateurParamIsReadBackAndRecreatedWhenCorrupt()
        {
            string old = Environment.CurrentDirectory;
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Environment.CurrentDirectory = dir;
            try
            {
                // Runs once with the cache flag on, writing under Cache, and once with it off,
                // writing under Local.
                foreach (bool cache in new[] { true, false })
                {
                    var p = new UtilisateurParam("Ecran", cache);
                    p.SetParam("Clients", "Largeur", 640);
                    p.SauveXml();
                    Assert.Equal(640, new UtilisateurParam("Ecran", cache).GetParam("Clients", "Largeur", 0));
                    // A value that was never set comes back as the given default, 7.
                    Assert.Equal(7, new UtilisateurParam("Ecran", cache).GetParam("Clients", "Hauteur", 7));
                    // A file removed since the load is written anew.
                    File.Delete(Path.Combine(dir, cache ? "Cache" : "Local", "Ecran.V2.Xml"));
                    // Saving after the file was deleted writes a new file, and 800 is read from
                    // it.
                    p.SetParam("Clients", "Largeur", 800);
                    p.SauveXml();
                    Assert.Equal(800, new UtilisateurParam("Ecran", cache).GetParam("Clients", "Largeur", 0));
                }
                Assert.True(File.Exists(Path.Combine(dir, "Cache", "Ecran.V2.Xml")));
                Assert.True(File.Exists(Path.Combine(dir, "Local", "Ecran.V2.Xml")));

                // The same name twice makes loading fail: the file is recreated empty.
                string path = Path.Combine(dir, "Cache", "Double.V2.Xml");
                File.WriteAllText(path, "<ParamGenerals><Values><CValue><Nom>a</Nom></CValue><CValue><Nom>a</Nom></CValue></Values></ParamGenerals>");
                // Two entries with the same name make the constructor throw. OverwriteIfError
                // instead returns an empty parameter set and rewrites the file without those
                // entries.
                Assert.ThrowsAny<Exception>(() => new UtilisateurParam("Double"));
                UtilisateurParam r = UtilisateurParam.OverwriteIfError("Double", true);
                Assert.Null(r.GetParam("a", "", null));
                Assert.DoesNotContain("<Nom>a</Nom>", File.ReadAllText(path));
            }
            finally
            {
                // The working directory is restored first, so the folder is no longer in use when
                // it is deleted.
                Environment.CurrentDirectory = old;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CacheStoresFetchesAndInvalidates()
        {
            var cache = new UCache();
            var used = 0;
            cache.UseClass += (s, e) => used++;
            int calls = 0;
            // make counts its own calls, so its result shows whether the cache called it or served
            // a stored value.
            UCache.FetchAndStoreHandler make = () => ++calls;
            Assert.Equal(1, cache.Fetch("clients", "1", make));
            // A hit: the stored 1 comes back and make is not called.
            Assert.Equal(1, cache.Fetch("clients", "1", make));
            cache.Store("clients", "2", "b");
            // Only one UseClass event so far, for the first use of clients. Storing a second key
            // in that class raised none.
            Assert.Equal(1, used);
            cache.Invalidate("clients", "1");
            // Once key 1 is invalidated, the next fetch calls make again and gets 2. Key 2 is
            // untouched.
            Assert.Equal(2, cache.Fetch("clients", "1", make));
            Assert.Equal("b", cache.Fetch("clients", "2"));
            cache.Invalidate("clients");
            Assert.Null(cache.Fetch("clients", "2"));

            cache.Store("articles", "1", "a");
            cache.DoInvalidate("articles", "Maj Article");
            // The trigger is kept in lower case. Executing it with different case still
            // invalidates articles.
            Assert.Equal(new[] { "maj article" }, cache.GetInvalidationTriggers("articles"));
            cache.ExecuteTriggers("Maj Article");
            Assert.Null(cache.Fetch("articles", "1"));

            cache.Store("x", "1", "a");
            cache.InvalidateAll();
            Assert.Null(cache.Fetch("x", "1"));
            cache.Store("x", "1", "a");
            // The four events come from clients, articles, x, and x again after InvalidateAll.
            // Invalidating clients and the fetch that followed added none.
            Assert.Equal(4, used);
        }

        [Fact]
        public void SystemInformationsCollectsOnLinux()
        {
            // The test asserts Unix as the platform and reads /proc/meminfo, so it only passes on
            // Linux.
            SystemInformations info = SystemInformations.Collect();
            Assert.Equal(Environment.MachineName, info.sMachineName);
            Assert.Equal(PlatformID.Unix, info.OSVersion.Platform);
            Assert.Equal(4, info.FrameworkVersion.Major);
            Assert.True(info.lAllocatedRensarenMemory > 0);
            string memTotal = Array.Find(File.ReadAllLines("/proc/meminfo"), l => l.StartsWith("MemTotal:"));
            long kb = long.Parse(memTotal.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
            // PhysicalMemory is MemTotal in whole megabytes: kilobytes divided by 1024 with the
            // remainder dropped, so 16,384,500 kB gives 16,000.
            Assert.Equal(kb / 1024, info.PhysicalMemory);
        }
    }
}
