using System;
using System.Drawing;
using System.Windows.Forms;
using ObnoTor;
using ObnoTor.FormFlottante;
using PlugIns;
using VegaControl;

namespace Exemples
{
    /// <summary>
    /// Page that a plug-in adds to the example window.
    /// </summary>
    public class PageClients : TabForm
    {
        public PageClients()
        {
            Text = "Clients";
            Controls.Add(new Label { Text = "Page ajoutée par le plug-in", Dock = DockStyle.Top });
        }

        public override void OnPluginInserted(VForm host)
        {
            Console.WriteLine("Page insérée dans " + host.Text);
        }
    }

    /// <summary>
    /// fenetre [secondes]: a window with a tab container, the page of a plug-in, an integrated
    /// toolbox and a floating window; F12 / Alt+F12 / Shift+F12 and the key A (legend "Article")
    /// are reported; closes by itself after the seconds given.
    /// </summary>
    public class Fenetre : VForm
    {
        private readonly ConteneurTabForm _Onglets = new ConteneurTabForm { Name = "onglets", Dock = DockStyle.Fill };

        public Fenetre()
        {
            Text = "Fenêtre d'exemple";
            ClientSize = new Size(640, 400);
            Opacity = 0.9;
            Button outils = new Button { Text = "Outils", Dock = DockStyle.Bottom };
            outils.Click += (s, e) => OpenIntegratedToolbox("Outils", existing => existing ?? new MonthCalendar());
            Button flottante = new Button { Text = "Fenêtre flottante", Dock = DockStyle.Bottom };
            flottante.Click += (s, e) => new VFormFlottante(new PageClients()).Show(this);
            Controls.Add(_Onglets);
            Controls.Add(outils);
            Controls.Add(flottante);
        }

        public static void Run(string[] args)
        {
            // The host's part: the plug-in declares its page for this window.
            PluginManager.DefaultManager.RegisterWindowAddon("Exemple", typeof(Fenetre).FullName, new PluginWindowsAddonTab("Clients", typeof(PageClients), "onglets"));
            VForm.ScreenshotGeneralEvent += (s, e) => Console.WriteLine("Capture d'écran de " + ((Form)s).Text);
            VForm.SupportGeneralEvent += (s, e) => Console.WriteLine("Support demandé par " + ((Form)s).Text);
            VForm.CodeTouches = new CodeTouches();
            VForm.CodeTouches.Legendes.Add('A', "Article");
            VForm.CodeTouches.Touche += l => Console.WriteLine("Touche " + l);

            Fenetre f = new Fenetre();
            WindowsManager.Manager.MainWindow = f;
            f.Shown += (s, e) =>
            {
                Console.WriteLine("Ouverte, opacité " + ((Form)f).Opacity + ", modules : " + f.LoadedAddons.Length);
                f.OpenIntegratedToolbox("Outils", existing => existing ?? new MonthCalendar());
                new VFormFlottante(new PageClients()).Show(f);
            };
            if (args.Length > 1)
            {
                Timer fin = new Timer { Interval = int.Parse(args[1]) * 1000 };
                fin.Tick += (s, e) => f.Kill();
                fin.Start();
            }
            Application.Run(f);
        }
    }
}
