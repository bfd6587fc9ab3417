/*
 * Four console demonstrations of the foundation libraries. Each reads its optional value from
 * args[1], and args[0] is never read. Textes renders a formatted text in a chosen culture. Logs
 * sends entries to the console and to a file, then compresses that file. Licence combines sets of
 * rights, then signs a distribution file and imports it again. Modeles reads preferences back from
 * XML, saves and reloads user parameters, then queries the global cache and collects system
 * information.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using IOLicence;
using IOLicence.Distribution;
using LoadResources;
using logger;
using TemplateObjet;

namespace Exemples
{
    /// <summary>
    /// Examples of the foundation parts: LoadResources, logger, IOLicence, TemplateObjet.
    /// </summary>
    public static class Fondations
    {
        /// <summary>
        /// textes [culture]: a text with arguments rendered in the culture given.
        /// </summary>
        public static void Textes(string[] args)
        {
            // Without a second argument the culture is fr-FR.
            CultureInfo culture = new CultureInfo(args.Length > 1 ? args[1] : "fr-FR");
            LString txt = new LString("Commande de {0:N2} € le {1:D}", 1234.5, DateTime.Today);
            // The same text object is rendered with the culture chosen above.
            Console.WriteLine(txt.Translate(culture));
            // The TimeSpan constructor takes days, hours, minutes and seconds, so this is 1 day, 2
            // hours and 30 minutes.
            Console.WriteLine(LoadPack.FormatDuration(new TimeSpan(1, 2, 30, 0)));
        }

        /// <summary>
        /// logs [file]: entries to the coloured console and a file, then the file compressed.
        /// </summary>
        public static void Logs(string[] args)
        {
            // Without a second argument the log goes to exemple.log in the temporary folder.
            string file = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "exemple.log");
            ULogSystem system = new ULogSystem();
            system.RecordOnConsole(2);
            system.RecordOnFile(file);
            // Each entry also reaches this callback as a LogLine, which carries its level and
            // text.
            system.LogsCallback += line => Console.WriteLine("  -> rappel : " + line.Level + " " + line.Text);
            ULog log = system.CreateLog("exemple");
            // The using block disposes what DoAndLog returns only after the step, the warning and
            // the error below have been logged.
            using (log.DoAndLog("Traitement {0}", 1))
            {
                log.DoStep("étape");
                log.Warning("Attention : {0}", "valeur");
                // The logged exception wraps an inner ArgumentException, so the error carries two
                // levels of exception.
                log.Error(new InvalidOperationException("externe", new ArgumentException("interne")), "Erreur");
            }
            // File recording is given null before CompactLogFile works on the same path.
            system.RecordOnFile(null);
            ULogSystem.CompactLogFile(file);
            Console.WriteLine("\u001b[0mCompressé : " + file + ".bz2");
        }

        /// <summary>
        /// licence: rights sets and a signed distribution file.
        /// </summary>
        public static void Licence(string[] args)
        {
            DefinitionsRights a = new DefinitionsRights() + "Ventes" + "Stocks";
            // The name removed is written in lower case while it was added as "Stocks", and the
            // indexer lookups below also use lower case.
            DefinitionsRights b = a - "stocks";
            // ToString spreads a rights set over several lines, so the newlines are replaced by
            // spaces to print both sets on one line.
            Console.WriteLine("a = " + a.ToString().Replace(Environment.NewLine, " ") + " ; b = " + b.ToString().Replace(Environment.NewLine, " "));
            Console.WriteLine("b[ventes] = " + b["ventes"] + ", b[stocks] = " + b["stocks"] + ", ALL[x] = " + DefinitionsRights.All["x"]);
            new ControlDroit();

            string file = Path.Combine(Path.GetTempPath(), "exemple-distribution.xml");
            // A fresh 2048-bit RSA key is made for this run and disposed at the end of the block.
            using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(2048))
            {
                // The file holds a default UserConfortXML. It is saved first and then signed in
                // place with the key.
                new DistributionFile<UserConfortXML>(new UserConfortXML()).Save(file);
                DistributionSignature.Sign(file, key);
                using (Stream s = File.OpenRead(file))
                    Console.WriteLine("Signé par notre clé : " + DistributionFile<UserConfortXML>.ImportFromXml(s, key).IsAuthentified);
                // The same file is read a second time as a standard authenticated archive, without
                // passing the key.
                Console.WriteLine("Archive standard : " + DistributionFile<UserConfortXML>.ImportFromStdAuthArchiveXml(file).IsAuthentified);
            }
        }

        /// <summary>
        /// modeles: preferences saved as XML and read back, user parameters, cache, system.
        /// </summary>
        public static void Modeles(string[] args)
        {
            UserConfortXML confort = new UserConfortXML();
            confort.UserConfort.SauvParam("Largeur", 640);
            // The preferences go through ToXml and are loaded into a new object, so the value read
            // below comes from the XML.
            UserConfortXML relu = SerializableXml<UserConfortXML>.LoadFromXML(confort.ToXml());
            // The second argument, 0, is the value given back when the parameter is absent.
            Console.WriteLine("Largeur relue : " + relu.UserConfort.LoadParam("Largeur", 0));

            UtilisateurParam param = new UtilisateurParam("Exemple", false);
            param.SetParam("Fenetre", "Couleur", "bleu");
            // The parameter is saved, and then a separate UtilisateurParam with the same arguments
            // reads it back.
            param.SauveXml();
            Console.WriteLine("Paramètre relu : " + new UtilisateurParam("Exemple", false).GetParam("Fenetre", "Couleur", null));

            UCache.GlobalCache.UseClass += (c, e) => Console.WriteLine("Classe utilisée : " + e.UsedClass);
            // Fetch is given a table name, a key and a factory that returns "Dupont".
            Console.WriteLine("Cache : " + UCache.GlobalCache.Fetch("clients", "1", () => "Dupont"));

            SystemInformations info = SystemInformations.Collect();
            // The physical memory is printed with a " Mo" label.
            Console.WriteLine(info.sMachineName + " " + info.OSVersion + " " + info.FrameworkVersion + " " + info.PhysicalMemory + " Mo");
        }
    }
}
