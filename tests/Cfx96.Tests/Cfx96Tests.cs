using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CalculationLib;
using Cfx96.CalculationSettings;
using CommonLib;
using DeviceDriverLib;
using DeviceDriverLib.RunInfos;
using Xunit;

namespace Cfx96.Tests
{
    /// <summary>The driver with its protected loader and editor call in view.</summary>
    internal class Cfx96Driver : BioRadCfx96Lower
    {
        /// <summary>
        /// Set by OnRunOpened. The OpenRun test clears it before the call, because the driver is
        /// shared by the fixture.
        /// </summary>
        public bool Opened;

        /// <summary>
        /// Exposes the protected loader so tests can ask it about the device and check that it
        /// fails once its domain is unloaded.
        /// </summary>
        public Cfx96DriverLoader.BioRadCfx96DriverLoader DriverLoader { get { return Loader; } }

        protected override void OnRunOpened()
        {
            Opened = true;
        }
    }

    /// <summary>
    /// One driver initialised in emulation on the Bio-Rad stand-in (the Bio-Rad folder is the test's own
    /// folder, where the build puts the stand-ins), and one run of the sample template to its end.
    /// </summary>
    public sealed class Cfx96Host : IDisposable
    {
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        /// <summary>
        /// Unique per fixture, so runs never share files. Dispose deletes it with everything in it,
        /// including the log.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "Cfx96.Tests-" + Guid.NewGuid().ToString("N"));
        internal readonly Cfx96Driver Driver;
        public readonly PlateRunInfo Run;
        public readonly string Results;
        public readonly List<string> Events = new List<string>();
        public readonly List<string> BesideTemp = new List<string>();
        public readonly bool Started;

        public Cfx96Host()
        {
            Directory.CreateDirectory(Folder);
            // Must be set before Initialize. This is a process-wide setting, so any test that
            // changes it has to restore it to this value.
            Properties.Settings.Default["BioRadPath"] = AppDomain.CurrentDomain.BaseDirectory;
            Driver = new Cfx96Driver();
            Driver.RunStarted += () => Add("RunStarted");
            // Compares by reference. A finish for any other run info is labelled, so the exact
            // event sequence checked later fails.
            Driver.RunFinished += (driver, info, status) => Add("RunFinished " + status + (info == Run ? "" : " of another run"));
            Driver.Initialize(Logger());

            Run = (PlateRunInfo)Driver.CreateRunInfo(0);
            Run.RunId = 42;
            // Each line is position, name and an E_PointType name, separated by tabs. Enum.Parse
            // throws on a name the enum lacks.
            foreach (string[] point in File.ReadAllLines(Path.Combine(Data, "points.txt")).Select(l => l.Split('\t')))
                Run.Points.Add(new PointInfo { Position = int.Parse(point[0]), Name = point[1], PointType = (E_PointType)Enum.Parse(typeof(E_PointType), point[2]) });
            Results = Path.Combine(Folder, "run", "results.pcrd");
            // Files made during the run beside the temp folder, under a name that starts as its name.
            string temp = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar);
            // Watches the temp folder's parent for names that start with the temp folder's name.
            // For "C:\Temp" it watches "C:\" for "Temp*". Files inside the temp folder itself
            // don't match, because subfolders are not watched.
            using (var watcher = new FileSystemWatcher(Path.GetDirectoryName(temp), Path.GetFileName(temp) + "*"))
            {
                watcher.Created += (s, e) => { lock (BesideTemp) BesideTemp.Add(e.Name); };
                // Enabled before StartRun, so files made as the run starts are seen.
                watcher.EnableRaisingEvents = true;
                Started = Driver.StartRun(Run, 0, 96, Path.Combine(Data, "template.zip"), Results);
                // Loops because a pulse also comes for RunStarted. Wait releases the lock so the
                // event handler can add. A failed start also raises RunFinished, so the wait ends
                // either way. A timeout fails the constructor and with it every test.
                lock (Events)
                    while (!Events.Any(e => e.StartsWith("RunFinished")))
                        Assert.True(Monitor.Wait(Events, 60000), "no RunFinished");
            }
        }

        public ISimpleLogger Logger()
        {
            return new TextFileLogger(Path.Combine(Folder, "log.txt"), LogLevel.Debug);
        }

        /// <summary>The run's raw results filled into a new data folder.</summary>
        public string SourceData(RunInfo info)
        {
            // A new folder on each call, so tests never read each other's source data.
            string folder = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The source data is created before the point results are filled into it.
            Driver.CreateSourceData(folder, Results);
            Driver.FillSrcRunResults(folder, info);
            return folder;
        }

        private void Add(string e)
        {
            lock (Events)
            {
                Events.Add(e);
                Monitor.PulseAll(Events);
            }
        }

        public void Dispose()
        {
            // The driver is disposed first, because its log is written into Folder.
            Driver.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class Cfx96Tests : IClassFixture<Cfx96Host>
    {
        private readonly Cfx96Host host;

        public Cfx96Tests(Cfx96Host host)
        {
            this.host = host;
        }

        [Fact]
        public void DescribesFiveChannelsTheirValuesAndOne96WellPlate()
        {
            // A new driver that is not initialised: channels, values and units are described
            // without Initialize.
            var driver = new BioRadCfx96Lower();

            Assert.Equal(new[] { "FAM Green", "HEX Yellow", "ROX Orange", "Cy5 Red", "Quasar 705 Crimson" }, driver.Channels.Select(c => c.Name + " " + c.Designation));
            Assert.Equal(new[] { "Ct", "FluorescenceValues" }, driver.MeasuredValuesForPoint.Select(v => v.Name));
            // The name must match the driver's spelling exactly.
            Assert.Equal("Threashold", driver.MeasuredValuesForRun.Single().Name);
            DeviceUnit unit = driver.Units.Single();
            Assert.Equal(new[] { 96, 8, 12 }, new[] { unit.Capacity, unit.RowCount, unit.ColumnCount });
        }

        [Fact]
        public void InitializeInEmulationConnectsTheSimulatedInstrument()
        {
            Assert.True(host.Driver.IsInitialized);
            Assert.True(host.Driver.DriverLoader.IsDeviceConnected);
        }

        [Fact]
        public void InitializeWithoutBioRadsFolderFails()
        {
            Properties.Settings.Default["BioRadPath"] = Path.Combine(host.Folder, "none");
            var driver = new BioRadCfx96Lower();
            try
            {
                // A failed Initialize must throw and also leave IsInitialized false.
                Assert.Throws<DriverInitializationException>(() => driver.Initialize(host.Logger()));
                Assert.False(driver.IsInitialized);
            }
            finally
            {
                Properties.Settings.Default["BioRadPath"] = AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        [Fact]
        public void ARunStartsAndFinishesCompletedWithItsDataFile()
        {
            Assert.True(host.Started);
            Assert.Equal(new[] { "RunStarted", "RunFinished Completed" }, host.Events);
            Assert.True(File.Exists(host.Results));
            // The template's two files are unpacked inside the temp folder.
            Assert.Empty(host.BesideTemp);
        }

        [Fact]
        public void RawResultsGiveEachPointsFluorescencePerChannelAndTheRunThreshold()
        {
            // This run info is filled from the results rather than from host.Run, so all 96
            // positions are expected.
            PlateRunInfo info = (PlateRunInfo)host.Driver.CreateDebuggerRunInfo();
            host.SourceData(info);

            Assert.Equal(Enumerable.Range(1, 96), info.Points.Select(p => p.Position).OrderBy(p => p));
            PointInfo sample = info.Points.Single(p => p.Position == 1);
            Assert.Equal("Sample 1", sample.Name);
            Assert.Equal("A1", sample.PositionName);
            foreach (string channel in new[] { "Green", "Yellow" })
            {
                double[] values = (double[])sample.PointResults.Channels[channel].Values["FluorescenceValues"];
                Assert.Equal(30, values.Length);
                Assert.True(values.Last() > values.First() + 1000, "a sample amplifies");
            }
            Assert.Equal(new[] { "Green", "Yellow" }, ((Dictionary<string, double>)info.RunValues["Threashold"]).Keys);
        }

        [Fact]
        public void ProcessedResultsGiveACtForAmplifyingWellsAndNaNForTheNtc()
        {
            // Id 5 is the key the processed results are looked up by below.
            var methodic = new MethodicProcessingSettings { Id = 5, SrcDataFolderPath = host.SourceData(host.Run) };
            methodic.Positions.AddRange(host.Run.Points.Select(p => p.Position));
            // Each line is a channel name and its calculation settings text, separated by a tab.
            foreach (string[] channel in File.ReadAllLines(Path.Combine(Cfx96Host.Data, "methodic.txt")).Select(l => l.Split('\t')))
                methodic.ChannelProcessingSettings.Add(new MethodicChannelProcessingSettings { ChannelName = channel[0], CalculationSettings = channel[1] });

            RunInfo result = host.Driver.GetProcessedRunResults(host.Results, new[] { methodic }, false, host.Run)[5];

            foreach (PointInfo point in result.Points)
                foreach (string channel in new[] { "Green", "Yellow" })
                {
                    double ct = (double)point.PointResults.Channels[channel].Values["Ct"];
                    if (point.PointType == E_PointType.NTC)
                        Assert.True(double.IsNaN(ct));
                    else
                        Assert.InRange(ct, 5, 25);
                }
            // Makes sure the NaN branch above really ran for at least one point.
            Assert.Contains(result.Points, p => p.PointType == E_PointType.NTC);
        }

        [Fact]
        public void AMethodWithoutPositionsIsProcessedOnTheFilesWellsAndTheirTypes()
        {
            // Well 3 marked as a standard in the results file, as Bio-Rad's software marks one.
            XDocument file = XDocument.Load(host.Results);
            // PlateIndex is zero-based: index 2 is position 3, which is checked below.
            foreach (XElement sample in file.Descendants("Sample").Where(s => (string)s.Attribute("PlateIndex") == "2"))
                sample.SetAttributeValue("Type", "Standard");
            // Saved as a copy, so host.Results stays unchanged for the other tests.
            string results = Path.Combine(host.Folder, "standard.pcrd");
            file.Save(results);
            // No positions and an empty source folder: the wells and their types must come from
            // the results file.
            var methodic = new MethodicProcessingSettings { Id = 6, SrcDataFolderPath = Directory.CreateDirectory(Path.Combine(host.Folder, "no-positions")).FullName };
            // Only the first line of methodic.txt, the channel read back as Green below.
            string[] fam = File.ReadAllLines(Path.Combine(Cfx96Host.Data, "methodic.txt"))[0].Split('\t');
            methodic.ChannelProcessingSettings.Add(new MethodicChannelProcessingSettings { ChannelName = fam[0], CalculationSettings = fam[1] });

            RunInfo result = host.Driver.GetProcessedRunResults(results, new[] { methodic }, false, host.Run)[6];

            Assert.Equal(96, result.Points.Count);
            PointInfo standard = result.Points.Single(p => p.Position == 3);
            Assert.Equal(E_PointType.Standard, standard.PointType);
            Assert.InRange((double)standard.PointResults.Channels["Green"].Values["Ct"], 5, 25);
        }

        [Fact]
        public void ATemplateWithoutPlateSetupFailsTheRun()
        {
            string template = Path.Combine(host.Folder, "protocol-only.zip");
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(template)))
            {
                zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("protocol.prcl"));
                byte[] protocol = System.Text.Encoding.UTF8.GetBytes("<Protocol2 Volume=\"25\" LidTemperature=\"105\" Cycles=\"3\" />");
                zip.Write(protocol, 0, protocol.Length);
            }
            // A separate driver, so this failure leaves the fixture's run and events untouched.
            var driver = new Cfx96Driver();
            var finished = new List<DeviceResultStatus>();
            driver.RunFinished += (d, info, status) => finished.Add(status);
            driver.Initialize(host.Logger());
            try
            {
                Assert.False(driver.StartRun(driver.CreateRunInfo(0), 0, 96, template, Path.Combine(host.Folder, "failed", "results.pcrd")));
                // RunFinished must already have fired once, with Failed, by the time StartRun
                // returns.
                Assert.Equal(DeviceResultStatus.Failed, Assert.Single(finished));
            }
            finally
            {
                driver.Dispose();
            }
        }

        [Fact]
        public void OpenRunStartsTheEditorWithTheDataFileAndWaitsForIt()
        {
            string folder = host.SourceData(host.Driver.CreateDebuggerRunInfo());
            host.Driver.Opened = false;

            host.Driver.OpenRun(folder);

            Assert.True(host.Driver.Opened);
            // A folder without the data file throws.
            Assert.Throws<FileNotFoundException>(() => host.Driver.OpenRun(host.Folder));
        }

        [Fact]
        public void DisposeStopsTheLoaderAndUnloadsItsDomain()
        {
            var driver = new Cfx96Driver();
            driver.Initialize(host.Logger());
            Cfx96DriverLoader.BioRadCfx96DriverLoader loader = driver.DriverLoader;

            driver.Dispose();

            // After Dispose the loader is a proxy into an unloaded domain, so any call on it
            // throws.
            Assert.Throws<AppDomainUnloadedException>(() => loader.IsDeviceConnected);
        }

        [Fact]
        public void CalculationSettingsTextReadsBackEqual()
        {
            var settings = new BioRadCfx96CalculationSettings { ThreasholdNtc = 250, IsCalculateThreasholdNtc = true };
            string text = settings.ToString();

            var read = DeviceDriverLib.CalculationSettings.CreateFromString<BioRadCfx96CalculationSettings>(text);

            Assert.Equal(text, read.ToString());
            Assert.Equal(250, read.ThreasholdNtc);
            // MRParameters is set when read back, although it was never given.
            Assert.NotNull(read.MRParameters);
        }
    }
}
