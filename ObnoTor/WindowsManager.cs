using System.Windows.Forms;

namespace ObnoTor
{
    /// <summary>
    /// Keeps track of the program's windows; the main window is never hidden and lends its menu to
    /// maximised windows.
    /// </summary>
    public class WindowsManager
    {
        #region Variables privées
        private static readonly WindowsManager _Manager = new WindowsManager();
        private Form _MainWindow;
        #endregion

        #region Propriétés
        public static WindowsManager Manager
        {
            get { return WindowsManager._Manager; }
        }

        /// <summary>
        /// The main window: the one set by the program, else the first window opened.
        /// </summary>
        public Form MainWindow
        {
            get
            {
                if (this._MainWindow != null)
                    return this._MainWindow;
                if (Application.OpenForms.Count > 0)
                    return Application.OpenForms[0];
                return null;
            }
            set { this._MainWindow = value; }
        }
        #endregion
    }
}
