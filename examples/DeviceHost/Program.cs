using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CalculationLib;
using Cfx96;
using CommonLib;
using DeviceDriverLib;
using DeviceDriverLib.RunInfos;
using RotorGeneBase;

// The host's part for the two instrument drivers, as the program that loads them does it (that
// program is not in the project), on the stand-ins of the instruments' software:
//   DeviceHost <CFX96 template.zip> <points> <methodic> <Rotor-Gene template.ret> <Rotor-Gene results.rex>
// points: a line "position<TAB>name<TAB>type" per point; methodic: a line "channel<TAB>settings text"
// per channel. Each step is a method of its own: a method that names a WPF type fails as a whole
// under Mono.
class Program
{
    static void Main(string[] args)
    {
        // Each run gets a new folder, named by a GUID, so runs never overwrite each other. The
        // folder is not deleted afterwards.
        string work = Path.Combine(Path.GetTempPath(), "DeviceHost-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(work);
        Console.WriteLine("work folder {0}", work);
        // Five arguments are required; fewer throws IndexOutOfRangeException here.
        Cfx96(args[0], args[1], args[2], work);
        RotorGene(args[3], args[4], work);
    }

    static void Cfx96(string template, string points, string methodic, string work)
    {
        var driver = new BioRadCfx96Lower();
        var finished = new ManualResetEvent(false);
        driver.RunStarted += () => Console.WriteLine("RunStarted");
        driver.RunFinished += (device, info, status) => { Console.WriteLine("RunFinished {0}, run {1}", status, info.RunId); finished.Set(); };
        driver.IsInEmulationMode = true;
        driver.Initialize(new TextFileLogger(Path.Combine(work, "cfx96.log"), LogLevel.Debug));
        Describe(driver);

        var run = (PlateRunInfo)driver.CreateRunInfo(0);
        run.RunId = 1;
        // Each line needs three tab-separated fields, so a blank line throws. The type must be an
        // E_PointType name, or a number, matched case-sensitively.
        foreach (string[] point in File.ReadAllLines(points).Select(o => o.Split('\t')))
            run.Points.Add(new PointInfo { Position = int.Parse(point[0]), Name = point[1], PointType = (E_PointType)Enum.Parse(typeof(E_PointType), point[2]) });
        string results = Path.Combine(work, "cfx96-run", "results.pcrd");
        Console.WriteLine("StartRun: {0}", driver.StartRun(run, 0, 96, template, results));
        // Waits with no timeout: if RunFinished is never raised, the program blocks here.
        finished.WaitOne();

        string source = Path.Combine(work, "cfx96-data");
        Directory.CreateDirectory(source);
        driver.CreateSourceData(source, results);
        driver.FillSrcRunResults(source, run);
        // The key must match the driver's key exactly. The cast fails if that entry is not a
        // Dictionary<string, double>.
        Console.WriteLine("raw results in {0}, threshold {1}", source, string.Join(", ", ((Dictionary<string, double>)run.RunValues["Threashold"]).Select(o => o.Key + " " + o.Value)));
        PrintReadings(run.Points);

        var settings = new MethodicProcessingSettings { Id = 1, SrcDataFolderPath = source };
        settings.Positions.AddRange(run.Points.Select(o => o.Position));
        foreach (string[] channel in File.ReadAllLines(methodic).Select(o => o.Split('\t')))
            settings.ChannelProcessingSettings.Add(new MethodicChannelProcessingSettings { ChannelName = channel[0], CalculationSettings = channel[1] });
        Console.WriteLine("processed results, methodic {0}:", settings.Id);
        // The result is indexed by the methodic's Id, so Id must be the one set above. Every
        // channel must carry "Ct" and "Estimation", or a KeyNotFoundException is thrown.
        foreach (PointInfo point in driver.GetProcessedRunResults(results, new[] { settings }, false, run)[settings.Id].Points)
            Console.WriteLine("  {0} {1} ({2}): {3}", point.Position, point.Name, point.PointType, string.Join(", ", point.PointResults.Channels.Select(o =>
                o.Key + " Ct " + o.Value.Values["Ct"] + " " + o.Value.Values["Estimation"])));

        // OpenRun returns only once the editor has closed, so Dispose follows the editing.
        driver.OpenRun(source);
        Console.WriteLine("OpenRun: the editor has closed");
        driver.Dispose();
    }

    static void RotorGene(string template, string resultsFile, string work)
    {
        var driver = new RotorGeneQ();
        driver.RunStarted += () => Console.WriteLine("RunStarted");
        driver.AnalisysFinished += (device, info, status) => Console.WriteLine("AnalisysFinished {0}", status);
        driver.Initialize(new TextFileLogger(Path.Combine(work, "rotorgene.log"), LogLevel.Debug));
        Describe(driver);
        Console.WriteLine("initialised {0}, virtual {1}", driver.IsInitialized, driver.IsVirtualMode);

        // A run of the template without points: the points' colours need WPF.
        string run = Path.Combine(work, "rotorgene-run.rex");
        Console.WriteLine("StartRun: {0}, {1}", driver.StartRun(driver.CreateRunInfo(0), 0, 36, template, run), File.Exists(run) ? run : "no results");

        string source = Path.Combine(work, "rotorgene-data");
        Directory.CreateDirectory(source);
        driver.CreateSourceData(source, resultsFile);
        RunInfo info = driver.CreateDebuggerRunInfo();
        driver.FillSrcRunResults(source, info);
        Console.WriteLine("raw results in {0}:", source);
        PrintReadings(info.Points);

        // The handlers are attached before OpenRun so they see the edit's events.
        driver.ExternalEditPrepared += device => Console.WriteLine("ExternalEditPrepared");
        driver.ExternalEditFinished += (device, context) => Console.WriteLine("ExternalEditFinished");
        driver.OpenRun(source);

        // The recalculation of the edited results, through a second instance of the software.
        var second = new RotorGeneLowerDriverBase();
        // The second instance is shut down right after FillValues, before the main driver is
        // disposed.
        second.InitializeSecond();
        var ct = new Dictionary<string, Dictionary<int, double>>();
        var fluorescence = new Dictionary<string, Dictionary<int, List<double>>>();
        string ctFile, fluorescenceFile;
        second.FillValues(Path.Combine(source, "results.rex"), ct, fluorescence, out ctFile, out fluorescenceFile);
        second.Shutdown();
        Console.WriteLine("recalculated Ct:");
        foreach (var curve in ct)
            Console.WriteLine("  {0}: {1}", curve.Key, string.Join(", ", curve.Value.Select(o => o.Key + " " + o.Value)));
        driver.Dispose();
    }

    static void PrintReadings(IEnumerable<PointInfo> points)
    {
        foreach (PointInfo point in points)
            Console.WriteLine("  {0} {1}: {2}", point.Position, point.Name, string.Join(", ", point.PointResults.Channels.Select(o =>
            {
                var values = (double[])o.Value.Values["FluorescenceValues"];
                // First and Last throw on a channel with no readings. "0.##" keeps at most two
                // decimals, so 1234.567 prints as 1234.57 and 3.0 as 3.
                return o.Key + " " + values.Length + " readings " + values.First().ToString("0.##") + " .. " + values.Last().ToString("0.##");
            })));
    }

    static void Describe(DeviceModel driver)
    {
        Console.WriteLine("{0}: channels {1}", driver.Name, string.Join(", ", driver.Channels.Select(o => o.Name + "/" + o.Designation)));
        Console.WriteLine("  values per point {0}; per run {1}", string.Join(", ", driver.MeasuredValuesForPoint.Select(o => o.Name)), string.Join(", ", driver.MeasuredValuesForRun.Select(o => o.Name)));
        Console.WriteLine("  units {0}", string.Join(", ", driver.Units.Select(o => o.Name + " " + o.RowCount + "x" + o.ColumnCount + " (" + o.Capacity + ")")));
    }
}
