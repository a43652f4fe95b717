// Stand-in for the Rotor-Gene software's automation server (the RGProject coclasses clsApplication
// and clsAutomation); not the maker's code. Only the members the driver calls do anything.
// Opening a template (.ret) runs it on a simulated instrument: the experiment goes Running, gets
// raw readings computed from the template, then Stopped. Opening a run file (.rex) shows it.
using System;
using System.IO;
using RGProject;

namespace RotorGeneSoftware
{
    public class Application : clsApplication
    {
        private readonly Automation automation;

        public Application()
        {
            automation = new Automation(this);
        }

        public event __clsApplication_ExperimentChangedEventHandler ExperimentChanged;

        public clsAutomation Automation()
        {
            return automation;
        }

        /// <summary>
        /// With EndProcess false the program stays with its user, who edits the open run (doubles
        /// every analysis threshold) and saves it.
        /// </summary>
        public void Quit(bool EndProcess = false)
        {
            if (!EndProcess && automation.Current != null && automation.Current.Path != null)
                automation.Current.EditThresholdsAndSave();
        }

        public void ShowNewChanges()
        {
            throw new NotSupportedException();
        }

        internal void RaiseExperimentChanged(bool referenceDifferent, Experiment experiment)
        {
            automation.WriteLog("State " + experiment.State);
            var handler = ExperimentChanged;
            if (handler != null)
                handler(referenceDifferent, experiment);
        }
    }

    public class Automation : clsAutomation
    {
        private readonly Application application;
        private string logFile;

        internal Automation(Application application)
        {
            this.application = application;
        }

        internal Experiment Current { get; private set; }

        public void Use(string LogFile)
        {
            logFile = LogFile;
        }

        /// <summary>
        /// A template starts a run on a worker thread; a run file is shown as it is.
        /// </summary>
        public void OpenExperiment(string Filename)
        {
            WriteLog("OpenExperiment " + Filename);
            bool isTemplate = string.Equals(System.IO.Path.GetExtension(Filename), ".ret", StringComparison.OrdinalIgnoreCase);
            Current = new Experiment(Filename, isTemplate);
            var experiment = Current;
            if (!isTemplate)
            {
                application.RaiseExperimentChanged(true, experiment);
                return;
            }
            new System.Threading.Thread(() =>
            {
                experiment.State = AutomationExperimentState.AEXP_Running;
                application.RaiseExperimentChanged(true, experiment);
                experiment.Run();
                experiment.State = AutomationExperimentState.AEXP_Stopped;
                application.RaiseExperimentChanged(false, experiment);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Rows of the open run's quantitation of a raw channel: { tube, Ct (NaN for none),
        /// normalised curve }.
        /// </summary>
        public object GetQuantAnalysis(string ChannelName, double Threshold)
        {
            return Current.Quantitate(ChannelName, Threshold);
        }

        public void StopRun()
        {
            throw new NotSupportedException();
        }

        public void AutoTest()
        {
            throw new NotSupportedException();
        }

        internal void WriteLog(string line)
        {
            if (logFile != null)
                lock (this)
                    File.AppendAllText(logFile, DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
        }
    }
}
