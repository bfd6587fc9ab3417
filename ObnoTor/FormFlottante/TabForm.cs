using System.Windows.Forms;

namespace ObnoTor.FormFlottante
{
    /// <summary>
    /// A page that sits in a ConteneurTabForm, or floats in a VFormFlottante.
    /// </summary>
    public class TabForm : UserControl
    {
        #region Variables privées
        private ConteneurTabForm _ConteneurTabForm;
        private TabPage _Onglet;
        #endregion

        #region Propriétés
        public ConteneurTabForm ConteneurTabForm
        {
            get { return this._ConteneurTabForm; }
            set { this._ConteneurTabForm = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Docks the page into its container, on its own tab (made the first time).
        /// </summary>
        public void Encrage()
        {
            if (this._ConteneurTabForm == null)
                return;
            if (this._Onglet == null || this._Onglet.Parent != this._ConteneurTabForm.Onglets)
            {
                this._Onglet = new TabPage(this.Text);
                this._ConteneurTabForm.Onglets.TabPages.Add(this._Onglet);
            }
            this.Dock = DockStyle.Fill;
            this._Onglet.Controls.Add(this);
        }

        /// <summary>
        /// Called when the page has been inserted as an add-on of a window.
        /// </summary>
        public virtual void OnPluginInserted(VForm host)
        {
        }
        #endregion
    }

    /// <summary>
    /// A control that shows its TabForms as tabs.
    /// </summary>
    public class ConteneurTabForm : UserControl
    {
        #region Variables privées
        internal readonly TabControl Onglets = new TabControl();
        private readonly TabForms _TabForms;
        #endregion

        #region Constructeur
        public ConteneurTabForm()
        {
            this._TabForms = new TabForms(this);
            this.Onglets.Dock = DockStyle.Fill;
            this.Controls.Add(this.Onglets);
        }
        #endregion

        #region Propriétés
        public TabForms TabForms
        {
            get { return this._TabForms; }
        }
        #endregion
    }
}
