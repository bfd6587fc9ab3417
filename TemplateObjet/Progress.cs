using System;
using System.Collections.Generic;
using LoadResources;
using logger;

namespace TemplateObjet
{
    /// <summary>
    /// A cancellable unit of work carrying a log and progress statistics.
    /// </summary>
    public class ProgressTraitment
    {
        private ULog _Logs;
        private volatile bool _NeedCancel;
        private readonly ProgressStats _Stats = new ProgressStats();

        /// <summary>
        /// Log of the work; the thread's log when none was given.
        /// </summary>
        public ULog Logs
        {
            get { return _Logs ?? ULog.ThreadLog; }
            set { _Logs = value; }
        }

        public ProgressStats Stats { get { return _Stats; } }

        public bool NeedCancel { get { return _NeedCancel; } }

        /// <summary>
        /// Asks the work to stop at its next check.
        /// </summary>
        public void Cancel()
        {
            _NeedCancel = true;
        }

        /// <summary>
        /// Throws CancelException once cancellation has been asked.
        /// </summary>
        public void CancelCheck()
        {
            if (_NeedCancel) throw new CancelException();
        }
    }

    /// <summary>
    /// Thrown when a work is cancelled.
    /// </summary>
    public class CancelException : Exception
    {
        public CancelException() : base(LoadPack.Translate("Traitement annulé"))
        {
        }
    }

    /// <summary>
    /// Ordered steps of a work; the overall progress (0-100) is the mean of the steps' progress.
    /// </summary>
    public class ProgressStats
    {
        public delegate void ChangeGeneralProgressionEventHandler(ProgressStats stat, int perc);

        public event ChangeGeneralProgressionEventHandler ChangeGeneralProgression;

        private readonly List<ProgressData> _Steps = new List<ProgressData>();
        private int _CurrentStep;
        private int _GeneralProgression;

        public ProgressData this[int i] { get { return _Steps[i]; } }

        public void AddStep(ProgressStep step)
        {
            step._Owner = this;
            _Steps.Add(step);
            Update();
        }

        public void ClearSteps()
        {
            foreach (ProgressData step in _Steps) step._Owner = null;
            _Steps.Clear();
            _CurrentStep = 0;
            Update();
        }

        /// <summary>
        /// Makes the step given current and sets its total.
        /// </summary>
        public void ChangeToStep(int index, long total)
        {
            _CurrentStep = index;
            _Steps[index].PrepareData(total);
        }

        /// <summary>
        /// Amount done in the current step.
        /// </summary>
        public long CurrentNbMade
        {
            get { return _Steps.Count == 0 ? 0 : (long)_Steps[_CurrentStep].Data; }
            set { _Steps[_CurrentStep].Data = value; }
        }

        internal void Update()
        {
            int perc = 0;
            if (_Steps.Count > 0)
            {
                double sum = 0;
                foreach (ProgressData step in _Steps) sum += step.Percentage;
                perc = (int)(sum / _Steps.Count);
            }
            if (perc != _GeneralProgression)
            {
                _GeneralProgression = perc;
                ChangeGeneralProgressionEventHandler handler = ChangeGeneralProgression;
                if (handler != null) handler(this, perc);
            }
        }
    }

    /// <summary>
    /// Progress of one part of a work: an amount done against a total, and a label.
    /// </summary>
    public class ProgressData
    {
        internal ProgressStats _Owner;
        private double _Data;
        private double _LastProData;

        public string Libelle { get; private set; }

        /// <summary>
        /// Total to reach.
        /// </summary>
        public double LastProData { get { return _LastProData; } }

        public double Data
        {
            get { return _Data; }
            set
            {
                _Data = value;
                if (_Owner != null) _Owner.Update();
            }
        }

        /// <summary>
        /// Progress between 0 and 100.
        /// </summary>
        public double Percentage
        {
            get { return _LastProData > 0 ? Math.Max(0, Math.Min(100, _Data * 100 / _LastProData)) : 0; }
        }

        public void PrepareData(double total)
        {
            _LastProData = total;
            Data = 0;
        }

        public void AddLib(string label)
        {
            Libelle = label;
        }
    }

    /// <summary>
    /// A named step of a work.
    /// </summary>
    public class ProgressStep : ProgressData
    {
        public readonly string Name;
        public readonly bool ShowProgression;

        public ProgressStep(string name, string libelle, bool showProgression)
        {
            Name = name;
            ShowProgression = showProgression;
            AddLib(libelle);
        }
    }

    /// <summary>
    /// Business context through which parameters are saved.
    /// </summary>
    public interface IContexteMetier
    {
    }
}
