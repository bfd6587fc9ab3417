using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace BackEnd.Tests
{
    /// <summary>
    /// Runs windows on a UI thread of their own (under Xvfb); each message box shown is recorded
    /// with its text and closed, as a user would answer it.
    /// </summary>
    public static class Ecran
    {
        private static readonly Type _MessageBoxForm = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");
        private static readonly FieldInfo _MessageText = _MessageBoxForm.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        public static List<string> Run(Action start)
        {
            var messages = new List<string>();
            Exception error = null;
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType() == _MessageBoxForm && f.Visible).ToArray())
                    {
                        messages.Add((string)_MessageText.GetValue(f));
                        f.Close();
                    }
                };
                timer.Start();
                try { start(); }
                catch (Exception e) { error = e; }
                timer.Stop();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(30000)) throw new TimeoutException("La fenêtre ne s'est pas fermée");
            if (error != null) throw new Exception("Erreur sur le fil de l'écran", error);
            return messages;
        }

        /// <summary>
        /// Clicks a button of a window once it is shown.
        /// </summary>
        public static void ClickWhenShown(Form form, string button)
        {
            form.Shown += (s, e) => ((Button)form.GetType().GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
        }
    }
}
