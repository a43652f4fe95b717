using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalculationLib;
using CommonLib;
using DeviceDriverLib;
using RotorGeneBase;
using RotorGeneBase.XmlParsing;
using Xunit;

namespace RotorGeneBase.Tests
{
    public class RotorGeneBaseTests
    {
        /// <summary>
        /// Sample run and template files are expected in a data folder next to the test assembly.
        /// </summary>
        private static readonly string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        /// <summary>
        /// A new folder for each call, so tests never share files.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static ISimpleLogger Log()
        {
            return new TextFileLogger(Path.Combine(NewFolder(), "log.txt"), LogLevel.Debug);
        }

        private static string GreenSettings()
        {
            // These are the fields that ReplaceOrAddSettings copies into a channel's analysis.
            // SettingsTextIsWrittenIntoTheChannelsAnalysis checks them.
            var settings = new RotorGeneBase.CalculationSettings.CalculationSettings(null)
            {
                Threshold = 0.1,
                InvertSignal = false,
                NormalisationSettings = new NormalisationSettings { NormaliseIgnoreFirst = 2, NormaliseSlopeCorrection = true }
            };
            return settings.ToString();
        }

        [Fact]
        public void InitializeStartsTheSoftwareAndDisposeEndsIt()
        {
            var driver = new RotorGeneQ();
            driver.Initialize(Log());
            // Taken before Dispose so the test can still wait on the process afterwards.
            var process = driver.MainInstance.Process;
            Assert.True(driver.IsInitialized);
            Assert.True(driver.IsVirtualMode);
            Assert.False(process.HasExited);

            driver.Dispose();
            // Dispose must make the started program exit within 5 seconds.
            Assert.True(process.WaitForExit(5000));
        }

        [Fact]
        public void RunInfoDescribesTheRotor()
        {
            var driver = new RotorGeneQ();
            var info = (RunTaskInfo)driver.CreateRunInfo(1);
            Assert.Equal(1, info.UnitIndex);
            Assert.Equal(72, info.TotalPositionCount);
            Assert.Same(driver, info.DeviceModel);
        }

        [Fact]
        public void StartRunRunsTheFilledTemplateAndDeletesIt()
        {
            string folder = NewFolder();
            string results = Path.Combine(folder, "run.rex");
            var driver = new RotorGeneQ();
            bool started = false;
            DeviceResultStatus? finished = null;
            driver.RunStarted += () => started = true;
            driver.AnalisysFinished += (device, info, status) => finished = status;
            driver.Initialize(Log());
            try
            {
                // A run without points: FillData makes every tube Empty and converts no colour.
                Assert.True(driver.StartRun(driver.CreateRunInfo(0), 0, 36, Path.Combine(data, "sample.ret"), results));

                // Both events are checked as soon as StartRun returns, so they must be raised
                // before it returns.
                Assert.True(started);
                Assert.Equal(DeviceResultStatus.NotDefined, finished);
                var run = Experiment.LoadFrom(results);
                Assert.Equal(2, run.Rotor);
                // The tube count follows the 36 passed to StartRun.
                Assert.Equal(36, run.Samples.Pages[0].Samples.Count(o => o.Type == E_SampleType.Empty));
                Assert.Equal(new[] { "Cycling A.Green", "Cycling A.Yellow" }, run.RawChannels.Select(o => o.Name));
                // The automation log in the temp folder is named after the process id. The
                // template path is read from its OpenExperiment line.
                string log = Path.Combine(Path.GetTempPath(), "RotorGeneAutomation" + driver.MainInstance.Process.Id + ".log");
                string template = File.ReadAllLines(log).First(o => o.Contains("OpenExperiment")).Split(new[] { "OpenExperiment " }, StringSplitOptions.None)[1];
                // The filled template is a temporary file and must be gone once the run has been
                // started.
                Assert.False(File.Exists(template));
            }
            finally
            {
                driver.Dispose();
            }
        }

        [Fact]
        public void SourceDataGivesEachSelectedTubeItsOwnReadings()
        {
            string folder = NewFolder();
            var driver = new RotorGeneQ();
            driver.CreateSourceData(folder, Path.Combine(data, "sample.rex"));
            var info = driver.CreateDebuggerRunInfo();

            driver.FillSrcRunResults(folder, info);

            // Tube 1 has readings but is not selected: tubes 3 and 4 still get the second and
            // third readings.
            Assert.Equal(new[] { 3, 4 }, info.Points.Select(o => o.Position));
            Assert.Equal(1.01, ((double[])info.Points[0].PointResults.Channels["Green"].Values["FluorescenceValues"])[2]);
            Assert.Equal(11.40, ((double[])info.Points[1].PointResults.Channels["Green"].Values["FluorescenceValues"])[11]);
        }

        [Fact]
        public void OpenRunCopiesBackTheEditedResults()
        {
            string folder = NewFolder();
            var driver = new RotorGeneQ();
            driver.CreateSourceData(folder, Path.Combine(data, "sample.rex"));
            bool prepared = false, finished = false;
            driver.ExternalEditPrepared += o => prepared = true;
            driver.ExternalEditFinished += (o, context) => finished = true;

            driver.OpenRun(folder);

            Assert.True(prepared);
            Assert.True(finished);
            // The edited results file must be back in the folder by the time OpenRun returns.
            Assert.Equal(0.2, Experiment.LoadFrom(Path.Combine(folder, "results.rex")).Analyses[0].Threshold);
        }

        [Fact]
        public void RecalculationOfARunGivesCtPerTubeAndNaNForTheNtc()
        {
            string folder = NewFolder();
            string results = Path.Combine(folder, "results.rex");
            var main = new RotorGeneLowerDriverBase();
            bool started = false;
            main.AnalisysStarted += () => started = true;
            Assert.True(main.InitializeMain(Log()));
            // The main instance runs the template to make a results file for the second instance
            // to recalculate.
            main.StartRun(Path.Combine(data, "sample.ret"), results, 0);
            main.Shutdown();
            Assert.True(started);
            var experiment = Experiment.LoadFrom(results);
            // The Green analysis gets threshold 0.1 before the file is read again.
            RotorGeneBaseHelper.ReplaceOrAddSettings(experiment, "Green", GreenSettings());
            experiment.Save(results);

            var second = new RotorGeneLowerDriverBase();
            second.InitializeSecond();
            var ct = new Dictionary<string, Dictionary<int, double>>();
            var fl = new Dictionary<string, Dictionary<int, List<double>>>();
            string ctFile, flFile;
            second.FillValues(results, ct, fl, out ctFile, out flFile);
            second.Shutdown();

            var green = ct["Cycling A.Green (Page 1)"];
            // Tube 3 gets no key. Tube 2 keeps its key with NaN instead of being left out.
            Assert.Equal(new[] { 1, 2, 4 }, green.Keys.OrderBy(o => o));
            Assert.InRange(green[1], 10, 40);
            Assert.True(double.IsNaN(green[2]));
            Assert.InRange(green[4], 10, 40);
            Assert.Equal(40, fl["Cycling A.Green (Page 1)"][4].Count);
            // Shutdown must end the second instance's process.
            Assert.True(second.Process.HasExited);

            var ctRead = new Dictionary<string, Dictionary<int, double>>();
            var flRead = new Dictionary<string, Dictionary<int, List<double>>>();
            // Read on their own, the exported files must give the same values that FillValues
            // filled in.
            RotorGeneLowerDriverBase.GetCtValuesFromExportedFile(ctFile, ctRead, false, '\t');
            RotorGeneLowerDriverBase.GetFluorescenseValuesFromExportedFile(flFile, flRead, false, '\t');
            Assert.Equal(green, ctRead["Cycling A.Green (Page 1)"]);
            Assert.Equal(fl["Cycling A.Green (Page 1)"][1], flRead["Cycling A.Green (Page 1)"][1]);
        }

        [Fact]
        public void AnExitOfTheMainProgramIsAControlError()
        {
            var driver = new RotorGeneLowerDriverBase();
            string error = null;
            var raised = new System.Threading.ManualResetEvent(false);
            driver.ControlError += o => { error = o; raised.Set(); };
            driver.InitializeMain(Log());

            // An exit the driver did not ask for must raise ControlError with a message. The event
            // may come on another thread, so the test waits on a signal.
            driver.Process.Kill();

            Assert.True(raised.WaitOne(5000));
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void SavingARunFileKeepsWhatTheModelDoesNotKnow()
        {
            string file = Path.Combine(NewFolder(), "run.rex");
            var experiment = Experiment.LoadFrom(Path.Combine(data, "sample.rex"));
            experiment.Samples.Pages[0].Samples[0].Name = "Renamed";
            experiment.Analyses[0].Threshold = 0.3;
            experiment.Save(file);

            // Elements the model does not read (Operator, a cycle's RepeatCount, a sample's
            // Comment, a Report) must survive a save.
            var root = XDocument.Load(file).Root;
            Assert.Equal("lab", (string)root.Element("Operator"));
            Assert.Equal("12", (string)root.Element("Profile").Element("Cycle").Element("RepeatCount"));
            Assert.Equal("not in this run", (string)root.Element("Samples").Element("Page").Element("Sample").Element("Comment"));
            Assert.Equal("Quant", (string)root.Element("Analyses").Element("Quantitate").Element("Report"));
            var reloaded = Experiment.LoadFrom(file);
            Assert.Equal("Renamed", reloaded.Samples.Pages[0].Samples[0].Name);
            Assert.Equal(0.3, reloaded.Analyses[0].Threshold);
            Assert.Equal(12, reloaded.RawChannels[0].Readings[2].Values.Count);
            Assert.Equal("Green", reloaded.GetChannelNameByRawChannelRef("Cycling A.Green"));
        }

        [Fact]
        public void ATemplateWithoutSamplesLoadsWithOnePage()
        {
            string file = Path.Combine(NewFolder(), "empty.ret");
            // A template with no Samples element still gets exactly one page.
            File.WriteAllText(file, "<Experiment><Profile /></Experiment>");
            Assert.Single(ExperimentTemplate.LoadFrom(file).Samples.Pages);
        }

        [Fact]
        public void SettingsTextIsWrittenIntoTheChannelsAnalysis()
        {
            var experiment = Experiment.LoadFrom(Path.Combine(data, "sample.rex"));

            RotorGeneBaseHelper.ReplaceOrAddSettings(experiment, "Yellow", GreenSettings());
            // Text that does not parse as settings leaves the Green analysis as it was: threshold
            // 0.1 and NormaliseIgnoreFirst 0.
            RotorGeneBaseHelper.ReplaceOrAddSettings(experiment, "Green", "not settings");

            // Yellow gets a new analysis with ID 2 and a RawChannelRef taken from its raw channel.
            var added = experiment.Analyses[1];
            Assert.Equal(2, added.ID);
            Assert.Equal("Cycling A.Yellow", added.RawChannelRef);
            Assert.Equal(0.1, added.Threshold);
            Assert.Equal(2, added.NormalisationSettings.NormaliseIgnoreFirst);
            Assert.Equal(true, added.NormalisationSettings.NormaliseSlopeCorrection);
            Assert.Equal(0, experiment.Analyses[0].NormalisationSettings.NormaliseIgnoreFirst);
            Assert.Equal(0.1, experiment.Analyses[0].Threshold);
        }
    }
}
