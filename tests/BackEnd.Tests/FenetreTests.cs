using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ObnoTor;
using ObnoTor.FormFlottante;
using PlugIns;
using VegaControl;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Page added to FenetreTest by a plug-in.
    /// </summary>
    public class PageTest : TabForm
    {
        /// <summary>
        /// Static, so it records every insertion from every window, and it is never cleared. Checks
        /// count only the entries for their own window.
        /// </summary>
        public static readonly List<VForm> Hotes = new List<VForm>();

        public override void OnPluginInserted(VForm host)
        {
            Hotes.Add(host);
        }
    }

    public class FenetreTest : VForm
    {
        /// <summary>
        /// The name "onglets" is the target container named in the add-on registration in the
        /// static constructor. Renaming it stops the page from being inserted.
        /// </summary>
        public readonly ConteneurTabForm Onglets = new ConteneurTabForm { Name = "onglets", Dock = DockStyle.Fill };
        public readonly TextBox Saisie = new TextBox { Dock = DockStyle.Top };
        public bool Modifie;

        /// <summary>
        /// This runs before the first FenetreTest exists, so the page is registered before any
        /// window builds its add-ons.
        /// </summary>
        static FenetreTest()
        {
            // The host's part: the plug-in declares its page for this window.
            PluginManager.DefaultManager.RegisterWindowAddon("Essai", typeof(FenetreTest).FullName, new PluginWindowsAddonTab("Page", typeof(PageTest), "onglets"));
        }

        public FenetreTest()
        {
            // The Guid makes the title unique, so the xdotool name search in Keys finds only this
            // window.
            Text = "Fenetre " + Guid.NewGuid().ToString("N");
            Controls.Add(Onglets);
            Controls.Add(Saisie);
            // The opening test expects this value once the fade-in ends, not 1.
            Opacity = 0.8;
        }

        protected override bool ContainHasBeenModified()
        {
            return Modifie;
        }
    }

    public class FenetreTests
    {
        /// <summary>
        /// Processes queued messages for about ms milliseconds, letting fades, layout and focus
        /// changes run on this thread.
        /// </summary>
        private static void Pump(int ms = 300)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(10); }
        }

        /// <summary>
        /// Types keys on the window with xdotool, as a user would (from a thread other than the
        /// window's).
        /// </summary>
        private static void Keys(string title, string keys)
        {
            // --sync waits until the window has focus. The sleep afterwards gives the window's
            // thread time to handle the keys before the next step.
            Process.Start(new ProcessStartInfo("xdotool", "search --name \"" + title + "\" windowfocus --sync key --clearmodifiers --delay 50 " + keys) { UseShellExecute = false }).WaitForExit();
            Thread.Sleep(400);
        }

        [Fact]
        public void OpeningFadesInAndInsertsTheAddOnPage()
        {
            Ecran.Run(() =>
            {
                var f = new FenetreTest();
                var loaded = new List<object[]>();
                f.Shown += (s, e) =>
                {
                    // Lets the fade-in finish before the opacity is read.
                    Pump();
                    Assert.Equal(0.8, ((Form)f).Opacity, 3);
                    loaded.Add(f.LoadedAddons);
                    Assert.Single(f.LoadedPluginEntries);
                    // A second call keeps the same add-on array rather than building another.
                    f.ConstructPluginsAddons();
                    Assert.Same(loaded.Last(), f.LoadedAddons);
                    // Posted so that the close runs after Shown returns and ShowDialog can end.
                    f.BeginInvoke((MethodInvoker)f.Close);
                };
                // The window is opened twice. Each opening builds a new page, and both pages go
                // into the same container, hence the counts of 2 below.
                f.ShowDialog((VForm)null);
                f.ShowDialog((VForm)null);
                Assert.Equal(2, loaded.Count);
                PageTest first = Assert.IsType<PageTest>(Assert.Single(loaded[0]));
                Assert.NotSame(first, loaded[1][0]);
                Assert.Same(f.Onglets, first.ConteneurTabForm);
                Assert.Equal(2, f.Onglets.TabForms.Count);
                Assert.Equal(2, PageTest.Hotes.Count(h => h == f));
                Assert.IsType<TabPage>(first.Parent);
            });
        }

        [Fact]
        public void ClosingAsksWhenModifiedAndClosesOwnedWindows()
        {
            List<string> messages = Ecran.Run(() =>
            {
                // Only this first Close shows the unsaved-data question; the single message
                // checked at the end proves Kill asks nothing.
                var f = new FenetreTest { Modifie = true };
                f.Show();
                Pump();
                f.Close();
                Assert.False(f.IsDisposed);
                f.Modifie = false;
                // A ControlFermeture handler can refuse a close even when nothing is modified.
                f.ControlFermeture += (s, e) => e.Cancel = true;
                f.Close();
                Assert.False(f.IsDisposed);
                f.Modifie = true;
                // Kill skips both the question and the cancelling handler.
                f.Kill();
                Assert.True(f.IsDisposed, "Kill");

                var owner = new FenetreTest();
                owner.Show();
                var owned = new FenetreTest();
                owned.Show(owner);
                var child = new FenetreTest();
                bool reactive = false;
                child.ApresParentReactive += (s, e) => reactive = true;
                // ShowOwned disables the owner until the child closes. The close then re-enables
                // the owner and raises ApresParentReactive.
                child.ShowOwned(owner);
                Pump();
                Assert.False(owner.Enabled);
                child.Close();
                Assert.True(owner.Enabled, "réactivée");
                Assert.True(reactive, "ApresParentReactive");
                // Windows shown with Show(owner) are disposed along with their owner.
                owner.Close();
                Assert.True(owned.IsDisposed, "possédée");

                // Kill forces the owned windows too, even one with unsaved changes.
                owner = new FenetreTest();
                owner.Show();
                owned = new FenetreTest { Modifie = true };
                owned.Show(owner);
                Pump();
                owner.Kill();
                Assert.True(owned.IsDisposed && owner.IsDisposed, "Kill des possédées");
            });
            Assert.StartsWith("Vous avez modifié des données !", Assert.Single(messages));
        }

        [Fact]
        public void KeysRaiseScreenshotAndSupportEventsAndCloseOnEscape()
        {
            var events = new List<string>();
            var legendes = new List<string>();
            Ecran.Run(() =>
            {
                var f = new FenetreTest();
                // Expected events in key order: F12 captures the main window, alt+F12 captures
                // this window, and shift+F12 raises support.
                WindowsManager.Manager.MainWindow = new Form();
                EventHandler screenshot = (s, e) => events.Add("capture " + (s == f ? "fenetre" : s == WindowsManager.Manager.MainWindow ? "principale" : "?"));
                EventHandler support = (s, e) => events.Add("support");
                VForm.ScreenshotGeneralEvent += screenshot;
                VForm.SupportGeneralEvent += support;
                VForm.CodeTouches = new CodeTouches();
                VForm.CodeTouches.Legendes.Add('A', "Article");
                VForm.CodeTouches.Touche += l => legendes.Add(l);
                // Keys are sent from a background thread because Application.Run blocks this one.
                f.Shown += (s, e) => new Thread(() =>
                {
                    Keys(f.Text, "F12 alt+F12 shift+F12");
                    // Set on the window's thread. After this, F12 and shift+F12 add no event, 'a'
                    // matches the 'A' legend, 'b' matches none, and Escape ends Application.Run.
                    f.Invoke((MethodInvoker)(() => f.bCanBeScreenshoot = false));
                    Keys(f.Text, "F12 shift+F12 a b Escape");
                }) { IsBackground = true }.Start();
                try
                {
                    Application.Run(f);
                }
                finally
                {
                    // These are statics, so they are reset even on failure to keep other tests
                    // unaffected.
                    VForm.ScreenshotGeneralEvent -= screenshot;
                    VForm.SupportGeneralEvent -= support;
                    VForm.CodeTouches = null;
                    WindowsManager.Manager.MainWindow = null;
                }
            });
            Assert.Equal(new[] { "capture principale", "capture fenetre", "support" }, events);
            Assert.Equal(new[] { "Article" }, legendes);
        }

        [Fact]
        public void IntegratedToolboxesOpenOnTheSideOfTheMouseAndClose()
        {
            Ecran.Run(() =>
            {
                var f = new FenetreTest { Width = 600, Height = 400 };
                f.Show();
                Pump();
                var contenu = new Button { Width = 200 };
                var recus = new List<Control>();
                // x = 500 of 600 is in the right half, so the panel docks right; x = 50 below
                // docks it left.
                Cursor.Position = f.PointToScreen(new Point(500, 100));
                // The builder receives the content already shown for this title: null the first
                // time, then the earlier content.
                f.OpenIntegratedToolbox("Outils", existing => { recus.Add(existing); return existing ?? contenu; });
                Panel panel = f.Controls.OfType<VPanel>().Single();
                // The first title gets ITOOLBOX_0 and the second gets ITOOLBOX_1. Reopening a
                // title reuses its panel.
                Assert.Equal("ITOOLBOX_0", panel.Name);
                Assert.True(panel.Visible);
                Assert.Equal(DockStyle.Right, panel.Dock);
                // The panel is 12 pixels wider than its 200-wide content.
                Assert.Equal(212, panel.Width);
                Assert.Equal("Outils", panel.Controls[0].Controls[0].Controls.OfType<VLabel>().Single().Text);
                Assert.Same(contenu, panel.Controls[0].Controls[1]);

                Cursor.Position = f.PointToScreen(new Point(50, 100));
                f.OpenIntegratedToolbox("Outils", existing => { recus.Add(existing); return existing; });
                Assert.Equal(new Control[] { null, contenu }, recus);
                Assert.Equal(DockStyle.Left, panel.Dock);
                f.OpenIntegratedToolbox("Autres", existing => new Label());
                // Closing by title hides only that panel; closing with no argument hides them all.
                f.CloseIntegratedToolbox("Outils");
                Assert.False(panel.Visible);
                Assert.True(f.Controls.OfType<VPanel>().Single(p => p.Name == "ITOOLBOX_1").Visible);
                f.CloseIntegratedToolbox();
                Assert.DoesNotContain(f.Controls.OfType<VPanel>(), p => p.Visible);
                f.Kill();
            });
        }

        [Fact]
        public void FloatingWindowShowsItsPageWithMargins()
        {
            Ecran.Run(() =>
            {
                var conteneur = new ConteneurTabForm();
                // Through the non-generic IList, any item that isn't a TabForm is rejected with
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => ((System.Collections.IList)conteneur.TabForms).Add("pas une page"));
                var page = new TabForm { Text = "Stock" };
                conteneur.TabForms.Add(new TabForm { Text = "Clients" });
                conteneur.TabForms.Add(page);
                var f = new VFormFlottante(page);
                f.Show();
                Pump();
                Assert.Same(f, page.Parent);
                // Margins are 8 left and right, 4 top and 8 bottom. A 400x300 client area gives
                // 400-16=384 by 300-12=288.
                Assert.Equal(new Rectangle(8, 4, 212, 254), page.Bounds);
                f.ClientSize = new Size(400, 300);
                Pump();
                Assert.Equal(new Rectangle(8, 4, 384, 288), page.Bounds);
                // Encrage puts the page back in its tab, in its original place after "Clients",
                // with one control per tab page.
                page.Encrage();
                f.Kill();
                var onglets = conteneur.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().ToList();
                Assert.Equal(new[] { "Clients", "Stock" }, onglets.Select(o => o.Text));
                Assert.Same(onglets[1], page.Parent);
                Assert.All(onglets, o => Assert.Single(o.Controls));

                var b = new TabForm();
                // Replacing a page through the indexer attaches the new page to this container.
                conteneur.TabForms[0] = b;
                Assert.Same(conteneur, b.ConteneurTabForm);
            });
        }

        [Fact]
        public void FocusIsFoundAndGivenOnceTheWindowIsEnabled()
        {
            Ecran.Run(() =>
            {
                var f = new FenetreTest();
                f.Show();
                Pump();
                f.Activate();
                f.Saisie.Focus();
                Pump();
                Assert.Same(f.Saisie, f.GetChildFocus());
                // The request waits while the window is disabled or hidden, and is served once it is
                // enabled and visible.
                var autre = new TextBox();
                f.Controls.Add(autre);
                // A FocusControl request made while the window is disabled or hidden is kept. It
                // is cleared to null once the focus has been given.
                f.Enabled = false;
                f.FocusControl = autre;
                Pump();
                Assert.Same(autre, f.FocusControl);
                f.Hide();
                f.Enabled = true;
                Assert.Same(autre, f.FocusControl);
                f.Show();
                Pump();
                Assert.Null(f.FocusControl);
                f.Kill();
            });
        }
    }
}
