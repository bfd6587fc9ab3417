/*
 * Entry point that reads the command-line arguments and opens the import form with them.
 */
using System;
using System.Windows.Forms;

namespace ImportationClient
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main(params string[] Args)
        {
            // The XML parameter file and the file to import are mandatory, in that order. With
            // fewer arguments an error box is shown and the program exits.
            if (Args.Length<2)
            {
                MessageBox.Show("La ligne de paramétrage doit contrenir le fichier XML d'importation puis le fichier à importer", "Erreur de paramétrage", MessageBoxButtons.OK,MessageBoxIcon.Error);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string Nom = "";
            string Pw = "";
            // Defaults used when the optional arguments are absent: the local address and port
            // 3000. The user name stays empty, which makes the form use the parameterless Connect.
            string Adresse = "127.0.0.1";
            string Port = "3000";
            // Optional arguments are positional: user, password, address, then port.
            if (Args.Length>2)
                Nom = Args[2];
            if (Args.Length>3)
                Pw = Args[3];
            if (Args.Length>4)
                Adresse = Args[4];
            if (Args.Length>5)
                Port = Args[5];
            Application.Run(new ImportClient(Args[0], Args[1], Nom, Pw, Adresse, Port));
        }
    }
}
