using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using DesignProgress;
using ImportationClient;
using ImportationClient.Client;
using ImportationClient.Xml;
using RepClient;
using RepGestionBase;
using RepGestionBase.Replication;
using TemplateObjet;
using Xunit;

namespace BackEnd.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Columns 0 to 9; Mapping's indexes follow this order.
        /// </summary>
        private const string Header = "code;ident;nom;prenom;ville;jour;mois;annee;creation;ean";

        private static ParamImport Mapping()
        {
            var p = new ParamImport();
            // Every int field starts at 99, past the ten columns, so only the fields set below
            // read data. That includes LigneEntete, reset just below.
            foreach (var f in typeof(ParamClient).GetFields().Where(f => f.FieldType == typeof(int))) f.SetValue(p.ParamClient, 99);
            ParamClient c = p.ParamClient;
            // LigneEntete is the number of leading lines skipped. Column 0 holds the line code,
            // and only "CLI" lines make customers.
            c.LigneEntete = 1; c.LigneClient = 0; c.CodeLigneClient = "CLI";
            c.Ident = 1; c.Nom = 2; c.Prenom = 3; c.Ville = 4; c.Jour1 = 5; c.Mois1 = 6; c.Annee1 = 7; c.DateCreation = 8; c.Ean = 9;
            // The EAN is padded to 12 digits and a check digit is added: 12345 becomes
            // 000000012345 plus 7.
            c.CalCulKeyEAN = true;
            return p;
        }

        private static string Write(string dir, string name, string content)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        private static List<string> Import(Replicateur rep, ParamImport mapping, string data, string user = "", string pw = "")
        {
            string map = Path.Combine(rep.Dir, "mapping.xml");
            mapping.SaveToXmlFile(map, Encoding.UTF8);
            string file = Write(rep.Dir, "clients.csv", data);
            // The window also receives the port as an argument; both point at this daemon.
            Connexion.DefaultPort = rep.Daemon.LocalEndPoint.Port;
            return Window(map, file, user, pw, rep.Daemon.LocalEndPoint.Port.ToString());
        }

        /// <summary>
        /// Runs the import window with these arguments, presses "Importation" and returns the
        /// messages it showed.
        /// </summary>
        private static List<string> Window(string map, string data, string user = "", string pw = "", string port = "0")
        {
            return Ecran.Run(() =>
            {
                var form = new ImportClient(map, data, user, pw, "127.0.0.1", port);
                Ecran.ClickWhenShown(form, "bOk");
                Application.Run(form);
            });
        }

        private static Replicateur Start()
        {
            // The program reads its port as a 16-bit number: a port under 32768.
            var rep = new Replicateur();
            // Tries the next port whenever binding fails, and returns at the first port that
            // binds.
            for (int port = new Random().Next(20000, 32000); ; port++)
            {
                try { rep.Daemon.Start(new IPEndPoint(IPAddress.Loopback, port)); return rep; }
                catch (System.Net.Sockets.SocketException) { }
            }
        }

        [Fact]
        public void CustomersAreImportedThenUpdated()
        {
            using (Replicateur rep = Start())
            {
                string data = Header + "\nCLI;C001;Dupont;Jean;Paris;12;03;1980;05/01/2024;12345\nCLI;C002;Martin;Claire;Lyon;01;07;1975;06/02/2024;678\nCLI;C003;Durand;Luc;Bordeaux;23;11;1990;07/03/2024;2000000000017\n";
                Assert.Equal(new[] { "Importation clients terminé" }, Import(rep, Mapping(), data));
                Assert.Equal(new[] { "C001", "C002", "C003" }, rep.Sql("SELECT ident FROM clcli ORDER BY ident"));
                // Day, month and year columns become yyyy/MM/dd: 12;03;1980 becomes 1980/03/12.
                // Creation dates are read day-first, so 05/01/2024 becomes 2024/01/05.
                Assert.Equal(new[] { "Dupont", "1980/03/12", "2024/01/05", "0000000123457" },
                    rep.Sql("SELECT valeur FROM clcli_champ WHERE ident = 'C001' AND champ IN ('NOM', 'DATEN1', 'DATECREATIONCLIENT', 'EAN') ORDER BY champ = 'EAN', champ = 'DATECREATIONCLIENT', champ = 'DATEN1', champ"));

                // Importing the same idents again updates the existing rows; there are still 3.
                Assert.Equal(new[] { "Importation clients terminé" }, Import(rep, Mapping(), data.Replace("Dupont", "Dupond")));
                Assert.Equal(3, rep.Sql("SELECT ident FROM clcli").Count);
                Assert.Equal(new[] { "Dupond" }, rep.Sql("SELECT valeur FROM clcli_champ WHERE ident = 'C001' AND champ = 'NOM'"));
            }
        }

        [Fact]
        public void ErrorsAreShownAndTheWindowCloses()
        {
            // A single argument is refused before any file is read.
            List<string> args = Ecran.Run(() => typeof(ImportClient).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "seul.xml" } }));
            Assert.StartsWith("La ligne de paramétrage doit", Assert.Single(args));

            using (Replicateur rep = Start())
            {
                string line = Header + "\nCLI;C001;Dupont;Jean;Paris;12;03;1980;05/01/2024;12345\n";
                ParamImport noIdent = Mapping();
                // Column 20 is past the end, so the line has no IDENT. The error comes from
                // reading the file while UpdateClient is set, and from the server once it is
                // cleared.
                noIdent.ParamClient.Ident = 20;
                Assert.StartsWith("De lecture de fichier\nLigne 1 ne contient pas une instruction valide", Assert.Single(Import(rep, noIdent, line)));
                noIdent.ParamClient.UpdateClient = false;
                Assert.Equal("0x0100012C : Instruction sans IDENT", Assert.Single(Import(rep, noIdent, line)));

                // Truncated XML fails on the mapping before the data file is looked at.
                string map = Write(rep.Dir, "mauvais.xml", "<ParamImport><ParamClient>");
                Connexion.DefaultPort = rep.Daemon.LocalEndPoint.Port;
                List<string> bad = Window(map, Path.Combine(rep.Dir, "absent.csv"));
                Assert.StartsWith("Erreur sur le fichier de paramétrage XML", Assert.Single(bad));
                Mapping().SaveToXmlFile(map, Encoding.UTF8);
                List<string> missing = Window(map, Path.Combine(rep.Dir, "absent.csv"));
                Assert.StartsWith("De lecture de fichier\nAttention le fichier", Assert.Single(missing));

                // The password is stored as the hex MD5 of its UTF-8 bytes. A wrong password gives
                // "Erreur de connexion".
                rep.Sql("INSERT INTO profil (no_profil, utilisateur, mot_de_passe) VALUES ('20', 'bob', @p0)", TemplateObjet.API.Md5Hash.HexaHash(Encoding.UTF8.GetBytes("secret")));
                Assert.Equal(new[] { "Importation clients terminé" }, Import(rep, Mapping(), line, "bob", "secret"));
                Assert.Equal(new[] { "Erreur de connexion" }, Import(rep, Mapping(), line, "bob", "faux"));
            }
        }

        [Fact]
        public void LinesBecomeInstructions()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            ParamImport mapping = Mapping();
            // Column 30 is past the end, so VILLE is neither filled nor listed in PARAM.
            // DateValidite shares column 8 with the creation date.
            mapping.ParamClient.Ville = 30;
            mapping.ParamClient.DateValidite = 8;
            mapping.SaveToXmlFile(Path.Combine(dir, "m.xml"), Encoding.UTF8);
            // The XXX line makes nothing. The quoted name keeps its semicolon.
            string data = Write(dir, "d.csv", Header + "\nCLI;C001;Dupont;Jean;Paris;12;03;1980;05/01/2024;12345\nXXX;C009;Autre\nCLI;C002;\"Martin; fils\";Paul\n");
            var client = new M_Client(Path.Combine(dir, "m.xml"));
            var t = new Traitment("test");
            t.Stats.AddStep(new ProgressStep("i", "i", true));
            Instructions ins = client.Load(data, t, t.Stats[0]);
            // Two customers, each as insertion, if-not-exist and update: 6 instructions.
            Assert.Equal(6, ins.Count);
            Assert.Equal(new[] { eTypeInstruction.eTIInsertion, eTypeInstruction.eTIIfNotExist, eTypeInstruction.eTIUpDate }, ins.Take(3).Select(i => i.TypeInstruction).ToArray());
            Instruction insert = ins[0];
            Assert.Equal("Dupont", insert.LChamp["NOM"].Valeur);
            Assert.Null(insert.LChamp["VILLE"]);
            Assert.Equal("1980/03/12", insert.LChamp["DATEN1"].Valeur);
            Assert.Equal("2024/01/05", insert.LChamp["DATEVALIDITE"].Valeur);
            Assert.Equal("0000000123457", insert.LChamp["EAN"].Valeur);
            string param = ins[2].LChamp["PARAM"].Valeur;
            Assert.StartsWith("DATECREATIONCLIENT/NOM/PRENOM/", param);
            Assert.Contains("/DATEVALIDITE/", param);
            Assert.DoesNotContain("VILLE", param);
            Assert.EndsWith("/EAN/+GROUPES/+VENTELIB/+ARTICLELIB/+CADEAULIB", param);
            Assert.Equal("Martin; fils", ins[3].LChamp["NOM"].Valeur);
            Assert.Equal(100, t.Stats[0].Percentage);

            // Skipping two lines drops C001. Without updates each customer gives one instruction.
            mapping.ParamClient.LigneEntete = 2;
            mapping.ParamClient.UpdateClient = false;
            mapping.SaveToXmlFile(Path.Combine(dir, "m.xml"), Encoding.UTF8);
            Assert.Equal(new[] { "C002" }, new M_Client(Path.Combine(dir, "m.xml")).Load(data, t, t.Stats[0]).Select(i => i.LChamp["IDENT"].Valeur));

            // A file that can't be read leaves the caller's culture as it was.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            // An exclusive lock makes the read fail. The culture must still be en-US afterwards.
            using (new FileStream(data, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.Throws<IOException>(() => client.Load(data, t, t.Stats[0]));
            Assert.Equal("en-US", System.Threading.Thread.CurrentThread.CurrentCulture.Name);

            // Once the treatment is cancelled, Load returns null.
            t.Cancel();
            Assert.Null(client.Load(data, t, t.Stats[0]));
            Directory.Delete(dir, true);
        }
    }
}
