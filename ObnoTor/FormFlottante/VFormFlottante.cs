using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using logger;
using Parametre;

namespace ObnoTor.FormFlottante
{
    public class VFormFlottante : VForm
    {
        #region Variables privées
        internal TabForm _TabForm;
        private Container components = null;
        #endregion

        #region Constructeur
        public VFormFlottante()
            : this(null)
        {

        }

        public VFormFlottante(TabForm TabForm)
        {
            // ResizeRedraw makes the whole window repaint on every resize.
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this._TabForm = TabForm;

            //
            //This call is required by the Windows Form Designer.
            this.InitializeComponent();
            // The page leaves the Fill docking of its tab, so that the margins below apply.
            if (TabForm != null)
            {
                TabForm.Dock = DockStyle.None;
                this.Controls.Add(TabForm);
                this.VFormFlottante_SizeChanged(this, EventArgs.Empty);
            }
        }

        //
        //Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region Composants générés par le concepteur

        //
        //NOTE !!! Vous pouvez déplacer ou renommer cette méthode si vous 
        //souhaitez continuer à modifier cette méthode avec l'éditeur de code.
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VFormFlottante
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(228, 266);
            this.Name = "VFormFlottante";
            this.ShowInTaskbar = false;
            this.Text = "";
            this.vToolTip.SetToolTip(this, "");
            this.SizeChanged += new System.EventHandler(this.VFormFlottante_SizeChanged);
            this.ResumeLayout(false);
        }
        #endregion

        #region Gestion du redimensionnement de la forme
        //
        //Lors du redimensionnement de la fenêtre
        private void VFormFlottante_SizeChanged(System.Object sender, System.EventArgs e)
        {
            if (this._TabForm != null && !Parametre.Params.DesignMode)
            {
                // The embedded tab fills the client area with an 8-pixel margin on each side, a
                // 4-pixel margin at the top and an 8-pixel margin at the bottom. Example: a 228 by
                // 266 area gives 212 by 254.
                this._TabForm.SetBounds(8, 4, this.DisplayRectangle.Width - 16, this.DisplayRectangle.Height - 12);
            }
        }
        #endregion
    }

    // \documentation	TabForms				Conteneur pour recueillir
    //									toutes les fenêtre superposée
    //									d'une fenêtre modale

    //##Documentation Permet de stocker toutes les fenêtres superposées
    //##Documentation insérée à une autre fenêtre
    [Serializable]
    public class TabForms : System.Collections.CollectionBase
    {
        #region Variables privées
        internal ConteneurTabForm _ConteneurTabForm;
        #endregion

        #region Constructeur de la collection
        public TabForms(ConteneurTabForm ConteneurTabForm)
        {
            this._ConteneurTabForm = ConteneurTabForm;
        }
        #endregion

        #region Composants du tableau de contrôles
        //
        //##Documentation Cherche une fenêtre superposé par index
        public TabForm this[int index]
        {
            get { return (TabForm)List[index]; }
            // Replacing an entry re-links the new TabForm to this container. OnSet first rejects
            // anything that is not a TabForm.
            set
            {
                List[index] = value;
                value.ConteneurTabForm = this._ConteneurTabForm;
            }
        }

        //
        //##Documentation Ajoute une fenêtre superposée
        //##Documentation <Param Name="value">Fenêtre superposée à insérer</Param>
        //##Documentation <Returns>Position de la fenêtre superposée insérée</Returns>
        public int Add(TabForm value)
        {
            return List.Add(value);
        }

        //
        //##Documentation Ajoute une séquence de fenêtres superposées
        //##Documentation <Param Name="value">Fenêtres superposées à insérer</Param>
        public void Add(TabForm[] value)
        {
            foreach (TabForm o in value)
                List.Add(o);
        }
        #endregion

        #region Autres Composants
        //
        //##Documentation Recherche une fenêtre superposée
        //##Documentation <Param Name="value">Fenêtre superposée à insérer</Param>
        //##Documentation <Returns>Position de la fenêtre superposée insérée</Returns>
        public int IndexOf(TabForm value)
        {
            return List.IndexOf(value);
        }

        //
        //##Documentation Insère une fenêtre superposée
        //##Documentation <Param Name="index">Position de la fenêtre superposée à insérer</Param>
        //##Documentation <Param Name="value">Fenêtre superposée à insérer</Param>
        public void Insert(int index, TabForm value)
        {
            List.Insert(index, value);
        }

        //
        //##Documentation Supprime une fenêtre superposée
        //##Documentation <Param Name="value">Fenêtre superposée à supprimer</Param>
        public void Remove(TabForm value)
        {
            List.Remove(value);
        }

        //
        //##Documentation Indique si une fenêtre superposée
        //##Documentation <Param Name="value">Fenêtre à vérifier</Param>
        //##Documentation <Returns>Vrai si la fenêtre a été insérée sinon faux</Returns>
        public bool Contains(TabForm value)
        {
            return List.Contains(value);
        }
        #endregion

        #region Overrides
        //
        //##Documentation Bloque l'insertion d'un autre type que TabForm
        //Perform additional custom processes when a new TabForm value is inserted
        //Notice that OnInsert is protected, but OnInsertComplete is public
        protected override void OnInsert(int index, Object value)
        {
            // Every insertion path, including Add and Insert, goes through here. The TabForm is
            // linked to its container and Encrage is called on it.
            if (!(value is TabForm))
            {
                throw new ArgumentException
                    ("value must be of type TabForm.", "value");
            }
            (value as TabForm).ConteneurTabForm = this._ConteneurTabForm;
            (value as TabForm).Encrage();
        }

        //
        //##Documentation Bloque la suppresion d'un autre type que TabForm
        //Perform additional custom processes when a TabForm value is removed
        protected override void OnRemove(int index, Object value)
        {
            if (!(value is TabForm))
            {
                throw new ArgumentException
                    ("value must be of type TabForm.", "value");
            }
        }

        //Perform additional custom processes when a TabForm value is set
        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
            if (!(newValue is TabForm))
            {
                throw new ArgumentException
                    ("newValue must be of type TabForm.", "newValue");
            }
        }

        //
        //##Documentation Bloque l'affectation d'un autre type que TabForm
        protected override void OnValidate(Object value)
        {
            // Rejects non-TabForm values before any list operation, including null values.
            if (!(value is TabForm))
                throw new ArgumentException("value must be of type TabForm.");
        }
        #endregion
    }
}
