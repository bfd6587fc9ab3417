using System.Windows.Forms;

namespace ObnoTor.FormFlottante
{
    /// <summary>
    /// A page that sits in a ConteneurTabForm, or floats in a VFormFlottante.
    /// </summary>
    public class TabForm : UserControl
    {
        public ConteneurTabForm ConteneurTabForm { get; set; }

        /// <summary>
        /// Docks the page into its container, on a tab of its own.
        /// </summary>
        public void Encrage()
        {
            if (ConteneurTabForm == null) return;
            TabPage page = Parent as TabPage;
            if (page == null || page.Parent != ConteneurTabForm.Onglets)
            {
                page = new TabPage(Text);
                ConteneurTabForm.Onglets.TabPages.Add(page);
            }
            Dock = DockStyle.Fill;
            page.Controls.Add(this);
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
