using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BioRad.Common;
using BioRad.PCR.Data.ExperimentalData2;
using BioRad.PCR.Machine;
using BioRad.PCR.RunControl;
using CalculationLib;
using Cfx96DriverLoader.DataExchange;
using Cfx96DriverLoader.Emulation;
using DeviceDriverLib.RunInfos;
using Xunit;

namespace Cfx96DriverLoader.Tests
{
  /// <summary>
  /// The loader in its own application domain, its events received through the monitor, as the
  /// CFX96 driver joins them; started in emulation. Input files are in the stand-in's plain format.
  /// </summary>
  public sealed class LoaderHost : IDisposable
  {
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "Cfx96DriverLoader.Tests-" + Guid.NewGuid().ToString("N"));
    public readonly AppDomain Domain;
    public readonly BioRadCfx96DriverLoader Loader;
    public readonly BioRadCfx96DriverMonitor Monitor;
    public readonly bool Started;
    public readonly string Plate;
    private readonly Lazy<Recorder> firstRun;

    public LoaderHost()
    {
      Directory.CreateDirectory(Folder);
      Plate = Path.Combine(Folder, "plate.xml");
      // Two fluors, so each measurement carries 96 × 2 series.
      File.WriteAllText(Plate, "<PlateSetup2 Rows=\"8\" Columns=\"12\"><Experiment Name=\"template\">"
        + "<Fluor Name=\"FAM\" Id=\"1\" /><Fluor Name=\"HEX\" Id=\"2\" /></Experiment></PlateSetup2>");
      // The same base directory, so the new domain loads the same assemblies as the tests.
      Domain = AppDomain.CreateDomain("BioRadCfx96", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
      // Gives a proxy: every call on Loader runs inside Domain.
      Loader = (BioRadCfx96DriverLoader)Domain.CreateInstanceAndUnwrap(typeof(BioRadCfx96DriverLoader).Assembly.FullName, typeof(BioRadCfx96DriverLoader).FullName);
      Monitor = new BioRadCfx96DriverMonitor(Loader);
      Started = Loader.Start(true, "CFX96-0001");
      // The first run is made once, on first use, and shared by the tests that read it. Lazy's
      // default mode lets only one thread create it.
      firstRun = new Lazy<Recorder>(() =>
      {
        var run = new Recorder(this, "first");
        // StartRun gives null when the run starts and the refusal text otherwise.
        run.Refusal = Loader.StartRun(RunInfo(), Protocol(30, 25), Plate, run.ResultsPath);
        run.WaitFor("RunFinished");
        // Unsubscribed so that later runs do not add to this record.
        run.Dispose();
        return run;
      });
    }

    /// <summary>A run of 30 cycles on the plate with four named points, to its end.</summary>
    public Recorder FirstRun { get { return firstRun.Value; } }

    public string Protocol(int cycles, double volume)
    {
      // Named by cycles and volume: Protocol(30, 25) writes "protocol30-25.xml".
      string file = Path.Combine(Folder, "protocol" + cycles + "-" + volume + ".xml");
      // Two steps with a plate read on the second, so the last status shows step 2 of 2.
      File.WriteAllText(file, "<Protocol2 Volume=\"" + volume + "\" LidTemperature=\"105\" Cycles=\"" + cycles + "\">"
        + "<Step Temperature=\"95\" Hold=\"10\" /><Step Temperature=\"60\" Hold=\"30\" PlateRead=\"true\" /></Protocol2>");
      return file;
    }

    public static PlateRunInfo RunInfo()
    {
      var info = new PlateRunInfo { RunId = 7, RowCount = 8, ColumnCount = 12 };
      // Positions 1, 2, 13 and 96 are plate indexes 0, 1, 12 and 95. With 12 columns, 13 is the
      // first well of row B.
      foreach (int position in new[] { 1, 2, 13, 96 })
        info.Points.Add(new PointInfo { Position = position, Name = "S" + position });
      return info;
    }

    public void Dispose()
    {
      // The loader is stopped before its domain is unloaded.
      Loader.Stop();
      AppDomain.Unload(Domain);
      Directory.Delete(Folder, true);
    }
  }

  /// <summary>Records the monitor's events of one run.</summary>
  public sealed class Recorder : IDisposable
  {
    private readonly BioRadCfx96DriverMonitor monitor;
    public readonly List<string> Events = new List<string>();
    public readonly List<BioRadCfx96ExperimentStatusData> Statuses = new List<BioRadCfx96ExperimentStatusData>();
    public readonly List<BioRadCfx96MeasureData> Measures = new List<BioRadCfx96MeasureData>();
    public readonly string ResultsPath;
    public string Refusal;
    public bool Success;

    public Recorder(LoaderHost host, string name)
    {
      // A subfolder per recorder name, so runs never overwrite each other's results.
      ResultsPath = Path.Combine(host.Folder, name, "results.pcrd");
      monitor = host.Monitor;
      monitor.RunStarted += OnStarted;
      monitor.RunPaused += OnPaused;
      monitor.RunResumed += OnResumed;
      monitor.RunStatusChanged += OnStatus;
      monitor.MeasureDataChanged += OnMeasure;
      monitor.RunFinished += OnFinished;
    }

    public void WaitFor(string name)
    {
      // Loops because every event pulses, not only the awaited one.
      lock (Events)
        while (!Events.Contains(name))
          Assert.True(Monitor.Wait(Events, 60000), "no " + name + " after " + string.Join(", ", Events));
    }

    private void Add(string name)
    {
      lock (Events)
      {
        Events.Add(name);
        Monitor.PulseAll(Events);
      }
    }

    private void OnStarted(object sender, EventArgs e) { Add("RunStarted"); }
    private void OnPaused(object sender, EventArgs e) { Add("RunPaused"); }
    private void OnResumed(object sender, EventArgs e) { Add("RunResumed"); }
    /// <summary>
    /// The list is filled under the same lock, so it is complete for anything read after WaitFor.
    /// </summary>
    private void OnStatus(BioRadCfx96ExperimentStatusData status) { lock (Events) Statuses.Add(status); Add("RunStatusChanged"); }
    private void OnMeasure(BioRadCfx96MeasureData measure) { lock (Events) Measures.Add(measure); Add("MeasureDataChanged"); }
    /// <summary>
    /// Success is set before the event is added, so it is visible once RunFinished has been waited
    /// on.
    /// </summary>
    private void OnFinished(bool success, string info) { Success = success; Add("RunFinished"); }

    public void Dispose()
    {
      // The monitor is shared across tests, so a recorder must stop listening when disposed.
      monitor.RunStarted -= OnStarted;
      monitor.RunPaused -= OnPaused;
      monitor.RunResumed -= OnResumed;
      monitor.RunStatusChanged -= OnStatus;
      monitor.MeasureDataChanged -= OnMeasure;
      monitor.RunFinished -= OnFinished;
    }
  }

  public class LoaderTests : IClassFixture<LoaderHost>
  {
    private readonly LoaderHost host;

    public LoaderTests(LoaderHost host)
    {
      this.host = host;
    }

    [Fact]
    public void EmulationConnectsAndAfterStopASecondStartConnectsAgain()
    {
      Assert.True(host.Started);
      Assert.True(host.Loader.IsDeviceConnected);

      host.Loader.Stop();
      // After Stop, a run is refused with exactly this text until Start is called again.
      Assert.Equal("Instrument not found & connected", host.Loader.StartRun(LoaderHost.RunInfo(), host.Protocol(30, 25), host.Plate, Path.Combine(host.Folder, "r.pcrd")));

      Assert.True(host.Loader.Start(true, "CFX96-0001"));
      // The instrument is found again: the run is refused only for its volume.
      string refusal = host.Loader.StartRun(LoaderHost.RunInfo(), host.Protocol(30, 500), host.Plate, Path.Combine(host.Folder, "r.pcrd"));
      // The prefix must match exactly, and the refusal must name the volume.
      Assert.StartsWith("Возникли следующие ошибки при запуске постановки: ", refusal);
      Assert.Contains("500", refusal);
    }

    [Fact]
    public void RunReportsStatusAndMeasurementsAndFinishesWithTheDataFile()
    {
      Recorder run = host.FirstRun;

      Assert.Null(run.Refusal);
      Assert.Equal(new[] { "RunStarted", "RunFinished" }, run.Events.Where(e => e == "RunStarted" || e == "RunFinished"));
      Assert.True(run.Success);
      Assert.True(File.Exists(run.ResultsPath));
      BioRadCfx96ExperimentStatusData last = run.Statuses.Last();
      Assert.Equal(new object[] { 2, 2, 30, 30, "00:00:30", "00:00:30" },
        new object[] { last.CurrentStep, last.StepsCount, last.CurrentRepeat, last.RepeatCount, last.StepRemainingTime, last.RemainingTime });
      Assert.NotEmpty(run.Measures);
      // 96 wells × 2 fluors = 192 series.
      Assert.All(run.Measures, m => Assert.Equal(96 * 2, m.Series.Count));
      Assert.All(run.Measures, m => Assert.Equal(30, m.CyclesCount));
    }

    [Fact]
    public void ReadExperimentDataGivesThePlateAndEachFluorsSeriesWithTheNamesInTheirWells()
    {
      BioRadCfx96ExperimentData data = host.Loader.ReadExperimentData(host.FirstRun.ResultsPath);

      Assert.Equal(8, data.RowCount);
      Assert.Equal(12, data.ColumnCount);
      Assert.Equal(new[] { "FAM", "HEX" }, data.Fluors.Select(f => f.FluorName));
      foreach (BioRadCfx96FluorExperimentData fluor in data.Fluors)
      {
        Assert.Equal(Enumerable.Range(0, 96), fluor.Samples.Select(s => s.PlateIndex).OrderBy(i => i));
        Assert.All(fluor.Samples, s => Assert.Equal(30, s.FluorValues.Length));
        // Position 3 (index 2) has no point, so its SampleId is null.
        Assert.Equal(new[] { "S1", "S2", null, "S13", "S96" },
          new[] { 0, 1, 2, 12, 95 }.Select(i => fluor.Samples.Single(s => s.PlateIndex == i).SampleId));
        double[] sample = fluor.Samples.Single(s => s.PlateIndex == 0).FluorValues;
        double[] empty = fluor.Samples.Single(s => s.PlateIndex == 2).FluorValues;
        Assert.True(sample.Last() > sample.First() + 1000, "a sample amplifies");
        // An empty well repeats one value through all cycles.
        Assert.Single(empty.Distinct());
      }
    }

    [Fact]
    public void ARunPausesResumesAndStops()
    {
      using (var run = new Recorder(host, "paused"))
      {
        Assert.Null(host.Loader.StartRun(LoaderHost.RunInfo(), host.Protocol(40, 25), host.Plate, run.ResultsPath));
        host.Loader.PauseRun();
        run.WaitFor("RunPaused");
        host.Loader.ResumeRun();
        run.WaitFor("RunResumed");
        host.Loader.StopRun();
        run.WaitFor("RunFinished");

        Assert.False(run.Success);
        Assert.Equal(new[] { "RunStarted", "RunPaused", "RunResumed", "RunFinished" },
          run.Events.Where(e => e != "RunStatusChanged" && e != "MeasureDataChanged"));
      }
    }

    [Fact]
    public void StartRunDuringARunIsRefusedWithTheInstrumentsState()
    {
      using (var run = new Recorder(host, "refused"))
      {
        Assert.Null(host.Loader.StartRun(LoaderHost.RunInfo(), host.Protocol(40, 25), host.Plate, run.ResultsPath));
        Assert.Equal("CFX96-SIM00 в состояние (RunningProtocol)",
          host.Loader.StartRun(LoaderHost.RunInfo(), host.Protocol(40, 25), host.Plate, Path.Combine(host.Folder, "r.pcrd")));
        // Stopped so that the instrument is idle for the next test.
        host.Loader.StopRun();
        run.WaitFor("RunFinished");
      }
    }

    [Fact]
    public void AStartWhoseFlagshipServerCannotBeLaunchedReturnsFalse()
    {
      host.Loader.Stop();
      // Runs in the loader's domain, where that setting lives. The callbacks are static, so no
      // target object crosses domains.
      host.Domain.DoCallBack(NameAMissingFlagshipServer);
      try
      {
        Assert.False(host.Loader.Start(true, "CFX96-0001"));
      }
      finally
      {
        // Restores the server name and restarts, so the shared loader is connected for the other
        // tests.
        host.Domain.DoCallBack(NameTheFlagshipServer);
        host.Loader.Stop();
        Assert.True(host.Loader.Start(true, "CFX96-0001"));
      }
    }

    private static void NameAMissingFlagshipServer()
    {
      ApplicationStateData.GetInstance[ApplicationStateData.Setting.StartFlagshipServerCommand] = "NoFlagshipServer.exe";
    }

    private static void NameTheFlagshipServer()
    {
      ApplicationStateData.GetInstance[ApplicationStateData.Setting.StartFlagshipServerCommand] = "FlagshipServer.exe";
    }

    [Fact]
    public void AWatcherDisposedAfterItsWatchStoppedThrowsNothing()
    {
      host.Domain.DoCallBack(StopAWatchThenDisposeTheWatcher);
    }

    private static void StopAWatchThenDisposeTheWatcher()
    {
      IMachine machine = MachineCollection.Instance.GetAllConnectedMachines().First().Machine;
      var watcher = new ExperimentWatcher(new PrepareRunInstrumentParameters { Machine = machine });
      watcher.StartWatch();
      watcher.StopWatch();
      watcher.Dispose();
    }

    [Fact]
    public void AnalysedDataOfTheNewerFormatIsTypedPcrd()
    {
      Assert.Equal(BioRadCfx96StandaloneAnalyzeEngine.FileType.PCRD, BioRadCfx96StandaloneAnalyzeEngine.GetFileType(new ExperimentalData2()));
    }

    [Fact]
    public void EmulationWritesAMiniOpticonBesideTheCfx96()
    {
      string miniOpticons = Path.Combine(ApplicationPath.SimulatedConnectedInstrumentsFolderPath(), ApplicationPath.MiniOpticonConnectedInstrumentsFilename());
      var builder = new EmulationBuilder();
      builder.AddCfx96Instrument("CFX96-SIM00");
      builder.RootNodes.Add(new TreeNode { NodeType = NodeTypes.MO, Text = "MO-01" });
      try
      {
        Assert.True(builder.WriteSimulatedConnectedInstruments());
        Assert.Contains("Serial=\"MO-01\"", File.ReadAllText(miniOpticons));
      }
      finally
      {
        // Deleted so that later emulation starts don't find the extra instrument.
        File.Delete(miniOpticons);
      }
    }
  }
}
