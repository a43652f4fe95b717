using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using CommonLib;
using RGProject;
using RotorGeneBase.XmlParsing;

namespace RotorGeneBase
{
    /// <summary>
    /// Drives one instance of the Rotor-Gene software through its automation (RGProject). The main
    /// instance runs the analyses; a second instance recalculates a results file or opens it for
    /// editing, and its caller shuts it down. The program's appSettings name the software:
    /// RotorGeneProgramPath (its program, relative to the application folder),
    /// RotorGeneApplicationType (the automation class to create, by default the COM class
    /// clsApplicationClass) and RotorGeneVirtualMode (true when no instrument is attached).
    /// </summary>
    public class RotorGeneLowerDriverBase
    {
        public const string ProgramPathSetting = "RotorGeneProgramPath";
        public const string ApplicationTypeSetting = "RotorGeneApplicationType";
        public const string VirtualModeSetting = "RotorGeneVirtualMode";

        private static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

        private clsApplication application;
        private clsAutomation automation;
        private ISimpleLogger log;
        private readonly ManualResetEvent runStopped = new ManualResetEvent(false);
        private object stoppedExperiment;

        /// <summary>
        /// The run really started in the software.
        /// </summary>
        public event Action AnalisysStarted;

        /// <summary>
        /// The software cannot be controlled any more: its automation failed or its main program
        /// exited.
        /// </summary>
        public event Action<string> ControlError;

        public bool IsVirtualMode { get; private set; }

        public Process Process { get; private set; }

        public object Context { get; set; }

        /// <summary>
        /// Starts the main instance; its exit is a control error.
        /// </summary>
        public bool InitializeMain(ISimpleLogger logger)
        {
            log = logger;
            if (!Start())
                return false;
            Process.Exited += Process_Exited;
            return true;
        }

        public bool InitializeSecond()
        {
            return Start();
        }

        private bool Start()
        {
            try
            {
                bool isVirtualMode;
                IsVirtualMode = bool.TryParse(ConfigurationManager.AppSettings[VirtualModeSetting], out isVirtualMode) && isVirtualMode;
                string programPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[ProgramPathSetting]);
                Process = Process.Start(new ProcessStartInfo(programPath) { UseShellExecute = false, RedirectStandardInput = true });
                Process.EnableRaisingEvents = true;
                string typeName = ConfigurationManager.AppSettings[ApplicationTypeSetting];
                application = (clsApplication)Activator.CreateInstance(typeName == null ? typeof(clsApplicationClass) : Type.GetType(typeName, true));
                application.ExperimentChanged += Application_ExperimentChanged;
                automation = application.Automation();
                automation.Use(Path.Combine(Path.GetTempPath(), "RotorGeneAutomation" + Process.Id + ".log"));
                return true;
            }
            catch (Exception e)
            {
                new UnknownException(e);
                return false;
            }
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            ControlError?.Invoke(Properties.Resources.NeedToKillRotorGenesMessage);
        }

        private void Application_ExperimentChanged(bool experimentReferenceDifferent, object newExperiment)
        {
            try
            {
                // The interop has no experiment interface: its State and Save are late-bound.
                var state = (AutomationExperimentState)((dynamic)newExperiment).State;
                if (state == AutomationExperimentState.AEXP_Running)
                    AnalisysStarted?.Invoke();
                else if (state == AutomationExperimentState.AEXP_Stopped)
                {
                    stoppedExperiment = newExperiment;
                    runStopped.Set();
                }
            }
            catch (COMException e)
            {
                ControlError?.Invoke(e.Message);
            }
        }

        /// <summary>
        /// Runs the template and returns when the software has stopped the run and saved it to
        /// pathToResults.
        /// </summary>
        public void StartRun(string analisysTemplatePath, string pathToResults, int unitIndex)
        {
            log?.Log(string.Format("RotorGene driver: run of \"{0}\" on unit {1}", analisysTemplatePath, unitIndex));
            runStopped.Reset();
            automation.OpenExperiment(analisysTemplatePath);
            while (!runStopped.WaitOne(1000))
            {
                if (Process.HasExited)
                    throw new InvalidOperationException(Properties.Resources.NeedToKillRotorGenesMessage);
            }
            ((dynamic)stoppedExperiment).Save(pathToResults);
        }

        /// <summary>
        /// Opens the file and leaves the software to its user; the caller waits for Process to exit.
        /// </summary>
        public void OpenRun(string pathToResults)
        {
            automation.OpenExperiment(pathToResults);
            Release(false);
        }

        /// <summary>
        /// Recalculates every analysis of the results file that has a threshold. Ct (NaN for none)
        /// and the normalised curves go by tube under the analysis name, "Cycling A.Green (Page 1)",
        /// and into two export files, which GetCtValuesFromExportedFile and
        /// GetFluorescenseValuesFromExportedFile read (not expanded, tab-separated).
        /// </summary>
        public void FillValues(string pathToResults, Dictionary<string, Dictionary<int, double>> curvesCt,
            Dictionary<string, Dictionary<int, List<double>>> curvesFl, out string ctValuesFilePath, out string fluorValuesFilePath)
        {
            automation.OpenExperiment(pathToResults);
            foreach (Quantitate q in Experiment.LoadFrom(pathToResults).Analyses.Where(o => o.Threshold != null))
            {
                string analisysName = string.Format("{0} (Page {1})", q.RawChannelRef, q.Page ?? 1);
                curvesCt[analisysName] = new Dictionary<int, double>();
                curvesFl[analisysName] = new Dictionary<int, List<double>>();
                foreach (object[] row in (object[])automation.GetQuantAnalysis(q.RawChannelRef, q.Threshold.Value))
                {
                    int tube = Convert.ToInt32(row[0], invariant);
                    curvesCt[analisysName][tube] = Convert.ToDouble(row[1], invariant);
                    curvesFl[analisysName][tube] = ((IEnumerable<double>)row[2]).ToList();
                }
            }
            ctValuesFilePath = WriteExportedFile(curvesCt, o => new[] { o });
            fluorValuesFilePath = WriteExportedFile(curvesFl, o => o);
        }

        /// <summary>
        /// Each curve is a line "[name]", then a line per tube: the tube and its values.
        /// </summary>
        private static string WriteExportedFile<TValue>(Dictionary<string, Dictionary<int, TValue>> curves, Func<TValue, IEnumerable<double>> values)
        {
            var lines = new List<string>();
            foreach (var curve in curves)
            {
                lines.Add("[" + curve.Key + "]");
                foreach (var tube in curve.Value)
                    lines.Add(string.Join("\t", new[] { tube.Key.ToString(invariant) }.Concat(values(tube.Value).Select(o => o.ToString("R", invariant)))));
            }
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        public static void GetCtValuesFromExportedFile(string path, Dictionary<string, Dictionary<int, double>> curves, bool isExpand, char separator)
        {
            foreach (var row in ReadExportedFile(path, isExpand, separator))
            {
                if (!curves.ContainsKey(row.Item1))
                    curves.Add(row.Item1, new Dictionary<int, double>());
                curves[row.Item1][row.Item2] = row.Item3[0];
            }
        }

        public static void GetFluorescenseValuesFromExportedFile(string path, Dictionary<string, Dictionary<int, List<double>>> curves, bool isExpand, char separator)
        {
            foreach (var row in ReadExportedFile(path, isExpand, separator))
            {
                if (!curves.ContainsKey(row.Item1))
                    curves.Add(row.Item1, new Dictionary<int, List<double>>());
                if (!curves[row.Item1].ContainsKey(row.Item2))
                    curves[row.Item1].Add(row.Item2, new List<double>());
                curves[row.Item1][row.Item2].AddRange(row.Item3);
            }
        }

        /// <summary>
        /// Rows of (curve, tube, values). Expanded, every line holds one value:
        /// "name, tube[, cycle], value".
        /// </summary>
        private static IEnumerable<Tuple<string, int, double[]>> ReadExportedFile(string path, bool isExpand, char separator)
        {
            string name = null;
            foreach (string line in File.ReadAllLines(path).Where(o => o.Length > 0))
            {
                if (!isExpand && line.StartsWith("[") && line.EndsWith("]"))
                {
                    name = line.Substring(1, line.Length - 2);
                    continue;
                }
                string[] fields = line.Split(separator);
                if (isExpand)
                    yield return Tuple.Create(fields[0], int.Parse(fields[1], invariant), new[] { double.Parse(fields[fields.Length - 1], invariant) });
                else
                    yield return Tuple.Create(name, int.Parse(fields[0], invariant), fields.Skip(1).Select(o => double.Parse(o, invariant)).ToArray());
            }
        }

        /// <summary>
        /// Quits the software and ends its program, killing it if it does not end.
        /// </summary>
        public void Shutdown()
        {
            if (Process != null)
                Process.Exited -= Process_Exited;
            Release(true);
            if (Process != null && !Process.WaitForExit(10000))
                Process.Kill();
        }

        /// <summary>
        /// Ends the automation and gives up the program's input; with endProcess false the program
        /// stays open for its user.
        /// </summary>
        private void Release(bool endProcess)
        {
            if (application != null)
            {
                application.ExperimentChanged -= Application_ExperimentChanged;
                application.Quit(endProcess);
                if (Marshal.IsComObject(automation))
                    Marshal.ReleaseComObject(automation);
                if (Marshal.IsComObject(application))
                    Marshal.ReleaseComObject(application);
                application = null;
                automation = null;
            }
            if (Process != null && !Process.HasExited)
                Process.StandardInput.Close();
        }
    }
}
