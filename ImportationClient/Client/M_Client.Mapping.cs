/*
 * Loads the XML import parameters and reads a delimited client file line by line into replication
 * instructions. The constructor fills Param before Load reads Param.ParamClient. Load switches the
 * thread to fr-FR while reading, reports progress through the ProgressData step, and hands each
 * data line to Common.GetInstructionsClientFromString.
 */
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
    public partial class M_Client
    {
        /// <summary>
        /// Filled by the constructor from the XML parameter file.
        /// </summary>
        public ParamImport Param = null;

        /// <summary>
        /// Any load error is rethrown with a French prefix, keeping the original as the inner
        /// exception.
        /// </summary>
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

        public Instructions Load(string Url, ProgressTraitment Source, ProgressData Step)
        {
            // A missing file fails before any culture change or progress setup.
            if (!File.Exists(Url))
                throw new Exception("Attention le fichier '" + Url + "' n'existe pas.");

            System.Globalization.CultureInfo formatFrancais = new System.Globalization.CultureInfo("fr-FR");
            System.Globalization.CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo oldUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // Parsing runs under fr-FR; the finally block restores the caller's cultures on every
            // exit, including cancel, parse failure and read errors.
            System.Threading.Thread.CurrentThread.CurrentCulture = formatFrancais;
            System.Threading.Thread.CurrentThread.CurrentUICulture = formatFrancais;
            Instructions l_Instructions = null;
            try
            {
                using (StreamReader Reader = new StreamReader(Url, _Encoding(Param.ParamClient.Encoding)))
                {
                    // Progress is measured in characters against the stream length in bytes, not
                    // in lines.
                    Step.PrepareData(Reader.BaseStream.Length);
                    String l_Ligne;
                    Instructions InsDetail;
                    int l_NoLigne = 0;
                    // Lines whose zero-based number is below LigneEntete + LigneClient are
                    // skipped, e.g. LigneEntete 1 and LigneClient 0 skip only the first line.
                    int l_LigneDebutClient = Param.ParamClient.LigneEntete+Param.ParamClient.LigneClient;
                    l_Instructions = new Instructions();
                    while ((l_Ligne = Reader.ReadLine()) != null)
                    {
                        if (Source.NeedCancel)
                        {
                            // Cancelling returns null rather than the instructions gathered so
                            // far, so the caller sends nothing.
                            return null;
                            
                        }
                        // Each line counts its length plus 2 for the line break that ReadLine
                        // removed, so the total only approximates the position in the stream.
                        Step.Data += (l_Ligne.Length+2);
                        // Shows progress with one decimal, e.g. Data 1234 over LastProData 10000
                        // gives 123.4, rounded to 123, then 12.3. It is printed as "12,3%" because
                        // the thread culture is fr-FR.
                        Step.AddLib((Convert.ToInt32((((double)Step.Data/(double)Step.LastProData)*1000)))/10.0 + @"%");
                        if (l_NoLigne >= l_LigneDebutClient)
                        {
                            try
                            {
                                InsDetail = Common.GetInstructionsClientFromString(l_Ligne, Param.ParamClient);
                            }
                            catch (Exception err)
                            {
                                // The line number in the message is zero-based and counts skipped
                                // header lines.
                                throw new Exception("Ligne " + l_NoLigne + " ne contient pas une instruction valide\n" + l_Ligne + "\n" + err.Message, err);
                            }
                            if (InsDetail != null)
                                l_Instructions.AddRange(InsDetail);
                        }
                        l_NoLigne++;

                    }
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = oldUICulture;
            }

            return l_Instructions;

        }
}
}
