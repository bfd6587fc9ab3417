/*
 * Small form that, once the user confirms, connects to the replicator and runs the client import
 * as a Traitment. Clicking the import button calls Connexion.Connect, and the EvConnection event
 * then starts _ImportationClient. That method loads the XML parameters, reads the file through
 * M_Client and sends each instruction with SGBDM.SendToReplicateur. A connection failure or the
 * end of the import shows a message box and closes the form.
 */
using System;
using System.Windows.Forms;
using DesignProgress;
using ImportationClient.Client;
using logger;
using LienSGBDM;
using RepClient;
using RepGestionBase.Replication;
using TemplateObjet;

namespace ImportationClient
{
    public partial class ImportClient : Form
    {
        /// <summary>
        /// Guards the failure handler so that only one error box appears and Close is called once,
        /// even if EvEchecConnection fires several times.
        /// </summary>
        private bool _EchecConnexionSignale = false;
        private Connexion _Connexion;
        private string _ParamXML = "";
        private string _ImportFichier = "";
        private string _Nom = "";
        private string _Pw = "";
        private string _Adresse = "";
        private string _Port = "";

        public ImportClient()
        {
            InitializeComponent();
            _Connexion = new Connexion(this);
            _Connexion.EvEchecConnection += (sender, e) =>
                {
                    if (!_EchecConnexionSignale)
                    {
                        _EchecConnexionSignale = true;
                        MessageBox.Show(this, "Erreur de connexion", "erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                    }
                };
            // The import starts from this event, so it runs only after a connection is made.
            _Connexion.EvConnection += (sender, e) => _ImportationClient();
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the controls and connection handlers
        /// exist before the command-line values are stored.
        /// </summary>
        public ImportClient(string ParamXML, string ImportFichier, string Nom, string Pw, string Adresse, string Port):this()
        {
            _ParamXML = ParamXML;
            _ImportFichier = ImportFichier;
            _Nom = Nom;
            _Pw = Pw;
            _Adresse = Adresse;
            _Port = Port;
        }
        private void ImportClient_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_Connexion!=null)
                _Connexion.Close();
        }

        private void bAnnuler_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void bOk_Click(object sender, EventArgs e)
        {
            // An empty user name uses the parameterless Connect. Otherwise Port must parse as a
            // 16-bit integer, e.g. "3000", or Convert.ToInt16 throws.
            if (_Nom=="")
                _Connexion.Connect();
            else
                _Connexion.Connect(_Nom, _Pw, _Adresse, Convert.ToInt16(_Port));
            
        }

        private void _ImportationClient()
        {
            Traitment Trt = new Traitment("Importation");
            Trt.Stats.AddStep(new ProgressStep("Importation", "Importation des clients ", true));
            // Each stage rethrows with its own message prefix, so the final message tells
            // parameter-file errors apart from file-reading errors.
            Trt.TraitmentProc += (Source, Stats) =>
                {
                    M_Client Client = null;
                    try
                    {
                        Client = new M_Client(_ParamXML);
                    }
                    catch (Exception err)
                    {
                        throw new Exception("Erreur sur le fichier de paramétrage XML\n" + err.Message, err);
                    }
                    Instructions Ins = null;
                    try
                    {
                        Ins = Client.Load(_ImportFichier, Source, Trt.Stats[0]);
                    }
                    catch (Exception err)
                    {
                        throw new Exception("De lecture de fichier\n" + err.Message, err);
                    }
                    // A cancelled read returns null and an empty file gives no instructions; in
                    // both cases nothing is sent.
                    if ((Ins != null) && (Ins.Count > 0))
                    {
                        foreach (Instruction Instruction in Ins)
                        {
                            // Instructions go out one by one in list order. The first answer other
                            // than reussite stops the loop and throws with the replicator's error
                            // text, and instructions before it have already been sent.
                            RepMessage Ret = SGBDM.SendToReplicateur(Source, Instruction);
                            if (Ret.AnswerCode != eRRReussite.reussite)
                                throw new UEG_Exception((int) eMessageErreur.JourFerme, Ret.StrErr);
                        }
                    }
                };

            Trt.TraitmentComplete +=
                (Traitment Source, Exception Error, ref bool ExceptionHandled) =>
                    {
                        // Success and failure both end by closing the form; only the message
                        // differs.
                        if (Error == null)
                        {
                            MessageBox.Show(this, "Importation clients terminé", "Importation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            Close();
                        }
                        else
                        {
                            MessageBox.Show(this, Error.Message, "Importation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Close();
                        }
                    };


            Trt.BeginExecute(this);
        }

     
    }
}
