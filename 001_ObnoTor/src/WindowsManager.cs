using System.Windows.Forms;

namespace ObnoTor
{
    /// <summary>
    /// Keeps track of the program's windows; the main window is never hidden and lends its menu to
    /// maximised windows.
    /// </summary>
    public class WindowsManager
    {
        public static WindowsManager Manager { get; } = new WindowsManager();

        private Form _MainWindow;

        /// <summary>
        /// The main window: the one set by the program, else the first window opened.
        /// </summary>
        public Form MainWindow
        {
            get { return _MainWindow ?? (Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null); }
            set { _MainWindow = value; }
        }
    }
}
