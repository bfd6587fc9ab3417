// Stand-in for the outside UI library DesignProgress: a work whose handlers run on a worker thread,
// its end reported on the owner window's thread (no progress window is drawn).
using System;
using System.Threading;
using System.Windows.Forms;
using TemplateObjet;

namespace DesignProgress
{
    public class Traitment : ProgressTraitment
    {
        public delegate void TraitmentProcEventHandler(Traitment Source, ProgressStats Stats);
        public delegate void TraitmentCompleteEventHandler(Traitment Source, Exception Error, ref bool ExceptionHandled);

        public event TraitmentProcEventHandler TraitmentProc;
        public event TraitmentCompleteEventHandler TraitmentComplete;

        public readonly string Name;

        public Traitment(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Runs the work on a worker thread, then raises TraitmentComplete on the owner's thread
        /// with the error, or null.
        /// </summary>
        public void BeginExecute(Form owner)
        {
            Thread worker = new Thread(() =>
            {
                Exception error = null;
                try
                {
                    TraitmentProc?.Invoke(this, Stats);
                }
                catch (Exception e)
                {
                    error = e;
                }
                owner.BeginInvoke((MethodInvoker)(() =>
                {
                    bool handled = false;
                    TraitmentComplete?.Invoke(this, error, ref handled);
                }));
            });
            worker.IsBackground = true;
            worker.Name = Name;
            worker.Start();
        }
    }
}
