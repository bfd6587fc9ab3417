// Stand-in for the outside UI library VegaControl: the themed window and controls (plain: no theme
// is applied), and the relegendable keyboard device, which consumes the keys it has a legend for.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VegaControl
{
    /// <summary>
    /// Base of the product's windows.
    /// </summary>
    public class ThemeForm : Form
    {
        /// <summary>
        /// The plug-in entry this window belongs to; null for a window of the program itself.
        /// </summary>
        [Browsable(false)]
        public PlugIns.PluginEntry PluginEntry { get; set; }
    }

    public class VTooltip : ToolTip
    {
    }

    public class VPanel : Panel
    {
    }

    /// <summary>
    /// Tool panel; DarkLevel (0 to 100) darkens its background.
    /// </summary>
    public class VPanelTools : Panel
    {
        private int _DarkLevel;

        public int DarkLevel
        {
            get { return _DarkLevel; }
            set
            {
                _DarkLevel = value;
                Color c = SystemColors.Control;
                int k = 100 - Math.Max(0, Math.Min(100, value));
                BackColor = Color.FromArgb(c.R * k / 100, c.G * k / 100, c.B * k / 100);
            }
        }
    }

    /// <summary>
    /// Label; ColorFix keeps the colour set in code.
    /// </summary>
    public class VLabel : Label
    {
        public bool ColorFix { get; set; }
    }

    public class VMainMenu : MainMenu
    {
    }

    /// <summary>
    /// A ratio 0 to 1 shown as a percentage: 1.0 is "100 %".
    /// </summary>
    public class PourcentageConverter : TypeConverter
    {
    }

    /// <summary>
    /// Stand-in for the relegendable keyboard device: a key with a legend is consumed and its legend
    /// is raised through Touche.
    /// </summary>
    public class CodeTouches
    {
        public readonly Dictionary<char, string> Legendes = new Dictionary<char, string>();

        public event Action<string> Touche;

        public bool PressKeys(char c)
        {
            string legende;
            if (!Legendes.TryGetValue(c, out legende)) return false;
            Touche?.Invoke(legende);
            return true;
        }
    }
}

namespace Parametre
{
    public static class Params
    {
        /// <summary>
        /// True under a forms designer; the program itself never runs there.
        /// </summary>
        public static bool DesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
