using System.Windows.Forms;

namespace ObnoTor.FormFlottante
{
    /// <summary>
    /// A page that sits in a ConteneurTabForm, or floats in a VFormFlottante.
    /// </summary>
    public class TabForm : UserControl
    {
        public ConteneurTabForm ConteneurTabForm { get; set; }

        private TabPage _Onglet;

        /// <summary>
        /// Docks the page into its container, on its own tab (made the first time).
        /// </summary>
        public void Encrage()
        {
            if (ConteneurTabForm == null) return;
            if (_Onglet == null || _Onglet.Parent != ConteneurTabForm.Onglets)
            {
                _Onglet = new TabPage(Text);
                ConteneurTabForm.Onglets.TabPages.Add(_Onglet);
            }
            Dock = DockStyle.Fill;
            _Onglet.Controls.Add(this);
        }

        /// <summary>
        /// Called when the page has been inserted as an add-on of a window.
        /// </summary>
        public virtual void OnPluginInserted(VForm host)
        {
        }
    }

    /// <summary>
    /// A control that shows its TabForms as tabs.
    /// </summary>
    public class ConteneurTabForm : UserControl
    {
        internal readonly TabControl Onglets = new TabControl { Dock = DockStyle.Fill };

        public TabForms TabForms { get; }

        public ConteneurTabForm()
        {
            TabForms = new TabForms(this);
            Controls.Add(Onglets);
        }
    }
}
