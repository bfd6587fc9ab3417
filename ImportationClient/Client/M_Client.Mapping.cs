using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ImportationClient.Xml;
using piu_Referencier.Common;
using RepGestionBase.Replication;
using TemplateObjet;

namespace ImportationClient.Client
{
    /// <summary>
    /// Loads the XML mapping once, then turns a data file into replication instructions.
    /// </summary>
    public partial class M_Client
    {
        public ParamImport Param = null;

        public M_Client(string UrlParam)
        {
            try
            {
                Param = ParamImport.LoadFile(UrlParam, Encoding.UTF8);
                _ParamClient = Param.ParamClient;
                _Format = new System.Globalization.CultureInfo("en-GB", true);
            }
            catch (Exception err)
            {
                throw new Exception("Erreur de chargement des parametres " + err.Message, err);
            }
        }

        /// <summary>
        /// Returns null when the user cancels, otherwise the instructions for every matching line,
        /// possibly none.
        /// </summary>
        public Instructions Load(string Url, ProgressTraitment Source, ProgressData Step)
        {
            if (!File.Exists(Url))
                throw new Exception("Attention le fichier '" + Url + "' n'existe pas.");

            System.Globalization.CultureInfo formatFrancais;
            formatFrancais = new System.Globalization.CultureInfo("fr-FR");
            System.Globalization.CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo oldUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // Parsing runs under fr-FR; the finally block restores the caller's cultures on every
            // exit, including cancel, parse failure and read errors.
            System.Threading.Thread.CurrentThread.CurrentCulture = formatFrancais;
            System.Threading.Thread.CurrentThread.CurrentUICulture = formatFrancais;
            Instructions _LstResultIns = null;
            try
            {
                using (StreamReader Reader = new StreamReader(Url, _Encoding(Param.ParamClient.Encoding)))
                {
                    // Progress is measured in bytes against the file length.
                    Step.PrepareData((double)Reader.BaseStream.Length)
                        ;
                    String SCommande;
                    Instructions InsDetail;
                    int _NoLigne = 0;
                    // Lines with an index below LigneEntete + LigneClient are skipped; for example 1
                    // and 0 skip only the first line.
                    int _LigneDebutClient = Param.ParamClient.LigneEntete+Param.ParamClient.LigneClient;
                    _LstResultIns = new Instructions();
                    while ((SCommande = Reader.ReadLine()) != null)
                    {
                        if (Source.NeedCancel)
                        {
                            return null;
                            
                        }
                        // Adds 2 per line for a CR LF terminator, so the total is approximate for
                        // other line endings or multi-byte text.
                        Step.Data += (SCommande.Length+2);
                        // Percentage with one decimal: 512 of 2048 bytes gives 250 / 10, shown as 25%.
                        Step.AddLib((Convert.ToInt32((((double)Step.Data/(double)Step.LastProData)*1000)))/10.0 + @"%");
                        if (_NoLigne >= _LigneDebutClient)
                        {
                            try
                            {
                                InsDetail = Common.GetInstructionsClientFromString(SCommande, Param.ParamClient);
                            }
                            catch (Exception err)
                            {
                                // The line number in the message counts from 0, including header
                                // lines.
                                throw new Exception("Ligne " + _NoLigne + " ne contient pas une instruction valide\n" + SCommande + "\n" + err.Message, err);
                            }
                            if (InsDetail != null)
                                _LstResultIns.AddRange(InsDetail);
                        }
                        _NoLigne++;

                    }
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = oldUICulture;
            }

            return _LstResultIns;

        }
}
}
