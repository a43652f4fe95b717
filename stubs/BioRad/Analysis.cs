// Stand-in for Bio-Rad's CFX Manager software: its data analysis engine (analysis scenarios on a
// worker, the quantitation object, data access), with only the members that the CFX96 loader (002)
// calls. Written from those callers; plain: the quantitation gives each well's fluorescence per cycle
// and per fluor, as read; the stand-in computes no Cq.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Threading;
using BioRad.PCR.Analysis.CoreAnalysisEngine;
using BioRad.PCR.Data.ExperimentalData2;
using BioRad.PCR.Data.PlateSetups;

namespace BioRad.PCR.Analysis
{
    using Glob = BioRad.PCR.Glob.Glob;

    public class ScalarVector
    {
        internal ScalarVector(double[] values) { ScalarArray = values; }

        public double[] ScalarArray { get; private set; }
    }

    public interface ISeries
    {
        int WellPlateIndex { get; }
        ScalarVector AmplitudeVector { get; }
        ScalarVector TimebaseVector { get; }
    }

    internal class Series : ISeries
    {
        public int WellPlateIndex { get; set; }
        public ScalarVector AmplitudeVector { get; set; }
        public ScalarVector TimebaseVector { get; set; }
    }

    public interface IPCRData
    {
        Fluorophor Fluorophor { get; }
        IEnumerable<WellSample> WellSamples { get; }
        IEnumerable<ISeries> SeriesArray { get; }
        int NumberCycles { get; }
        int FluorID { get; }
    }

    internal class PCRData : IPCRData
    {
        public Fluorophor Fluorophor { get; set; }
        public IEnumerable<WellSample> WellSamples { get; set; }
        public IEnumerable<ISeries> SeriesArray { get; set; }
        public int NumberCycles { get; set; }
        public int FluorID { get { return Fluorophor.FluorId; } }
    }

    public class DataChangedEventArgs : EventArgs { }

    public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);

    public interface IAnalysisObject
    {
        event DataChangedEventHandler DataUpdatedEvent;
        event DataChangedEventHandler DataDirtyEvent;
        void AsynchUpdate(ListDictionary globalData);
        bool IsValidDataEmpty { get; }
        ListDictionary GetData(ListDictionary request);
    }

    public class WellGroupPlateSetupInfo
    {
        internal WellGroupPlateSetupInfo(int rows, int columns)
        {
            RowsCount = rows;
            ColumnsCount = columns;
        }

        public int RowsCount { get; private set; }
        public int ColumnsCount { get; private set; }
    }

    /// <summary>The quantitation: per fluor, each well's readings of the data-reading step, cycle by cycle.</summary>
    public class PCRQuant : IAnalysisObject
    {
        private readonly DataAnalysisEngine engine;
        private IPCRData[] data;

        public event DataChangedEventHandler DataUpdatedEvent;
        public event DataChangedEventHandler DataDirtyEvent;

        internal PCRQuant(DataAnalysisEngine engine) { this.engine = engine; }

        /// <summary>The data-reading step analysed, counted from 1; 0 takes every plate read.</summary>
        internal int StepNumber { get; set; }

        public WellGroupPlateSetupInfo WellGroupPlateSetup { get; private set; }

        public bool IsValidDataEmpty { get { return data == null || data.Length == 0; } }

        public void AsynchUpdate(ListDictionary globalData)
        {
            engine.Enqueue(Update);
        }

        /// <summary>Answers the keys asked: "IPCRDataArray" gives the IPCRData[]; the stand-in has no Ct algorithm.</summary>
        public ListDictionary GetData(ListDictionary request)
        {
            ListDictionary result = new ListDictionary();
            foreach (object key in request.Keys)
                result.Add(key, "IPCRDataArray".Equals(key) ? data : null);
            return result;
        }

        internal void MarkDirty()
        {
            DataChangedEventHandler handler = DataDirtyEvent;
            if (handler != null)
                handler(this, new DataChangedEventArgs());
        }

        internal void Update()
        {
            ExperimentalData2 edo = engine.Data;
            lock (edo)
            {
                PlateSetup2 plate = edo.PlateSetup;
                if (plate == null)
                    return;
                List<PlateRead> reads = edo.PlateReads.Where(r => StepNumber == 0 || r.Step == StepNumber).OrderBy(r => r.Cycle).ToList();
                double[] cycles = reads.Select(r => (double)r.Cycle).ToArray();
                List<Dictionary<string, double>> values = reads.Select(r => r.Readings.ToDictionary(x => x.Well + "/" + x.Fluor, x => x.Value)).ToList();
                ILookup<string, WellSample> samples = plate.Experiments.SelectMany(e => e.Wells).SelectMany(w => w.Samples).ToLookup(s => s.FluorName);
                WellGroupPlateSetup = new WellGroupPlateSetupInfo(plate.Rows, plate.Columns);
                data = plate.AllFluors().Select(fluor => (IPCRData)new PCRData
                {
                    Fluorophor = fluor,
                    NumberCycles = edo.Protocol.Cycles,
                    WellSamples = samples[fluor.FluorName].ToList(),
                    SeriesArray = samples[fluor.FluorName].Select(s => s.PlateIndex).Distinct().Select(well => (ISeries)new Series
                    {
                        WellPlateIndex = well,
                        TimebaseVector = new ScalarVector(cycles),
                        AmplitudeVector = new ScalarVector(values.Select(v =>
                        {
                            double value;
                            return v.TryGetValue(well + "/" + fluor.FluorName, out value) ? value : double.NaN;
                        }).ToArray()),
                    }).ToList(),
                }).ToArray();
            }
            DataChangedEventHandler handler = DataUpdatedEvent;
            if (handler != null)
                handler(this, new DataChangedEventArgs());
        }
    }

    public class ErrorReportingEventArgs : EventArgs
    {
        internal ErrorReportingEventArgs(Exception error) { Error = error; }

        public Exception Error { get; private set; }
    }

    public static class PCR_Constants
    {
        public enum ScenarioID { Calibration, BaselineCalculation, WellGroup, CqDetermination, MeltCurveCalculation, CoreAnalysisRealtime }
    }

    public class DataAnalysis : Hashtable
    {
        public delegate void ErrorReportingEventHandler(object sender, ErrorReportingEventArgs args);

        public event ErrorReportingEventHandler ErrorReportingEvent;

        protected void ReportError(Exception error)
        {
            ErrorReportingEventHandler handler = ErrorReportingEvent;
            if (handler != null)
                handler(this, new ErrorReportingEventArgs(error));
        }
    }

    /// <summary>
    /// The analysis engine: its analysis objects by name ("MyPCRQuant1"), and a worker that runs the
    /// queued scenarios and updates one after another.
    /// </summary>
    public class DataAnalysisEngine : DataAnalysis
    {
        private readonly ListDictionary globalData;
        private readonly Queue<Action> queue = new Queue<Action>();
        private bool working;

        public DataAnalysisEngine(ListDictionary globalData)
        {
            this.globalData = globalData;
            this["MyPCRQuant1"] = new PCRQuant(this);
        }

        internal ExperimentalData2 Data { get { return (ExperimentalData2)globalData["EDO"]; } }
        internal PCRQuant Quant { get { return (PCRQuant)this["MyPCRQuant1"]; } }

        public void QueueUpScenario(PCR_Constants.ScenarioID scenario, string analysisObject, object[] arguments)
        {
            Enqueue(() => Run(scenario, arguments));
        }

        internal void Enqueue(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                if (working)
                    return;
                working = true;
            }
            ThreadPool.QueueUserWorkItem(o => Work());
        }

        private void Work()
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        working = false;
                        return;
                    }
                    action = queue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
            }
        }

        // Calibration, baseline and melt curve scenarios change nothing: the emulated readings need no
        // calibration, are reported as read, and hold no melt curve. The stand-in's one well group holds every well.
        private void Run(PCR_Constants.ScenarioID scenario, object[] arguments)
        {
            if (scenario == PCR_Constants.ScenarioID.CqDetermination)
            {
                Quant.StepNumber = (int)arguments[0];
            }
            else if (scenario == PCR_Constants.ScenarioID.CoreAnalysisRealtime)
            {
                RealTimeInputData input = (RealTimeInputData)((Dictionary<int, object>)arguments[0])[6];
                ExperimentalData2 data = input.Data;
                Glob.PartialGlobDifference difference;
                Glob.GlobRIPFolderPartial(input.RipFolder, input.InstrumentType, ref data, out difference);
                Quant.MarkDirty();
            }
        }
    }

    public class QueuedForceDataUpdate
    {
        public delegate void LoadDataCallback();

        private readonly ListDictionary globalData;
        private readonly LoadDataCallback callback;

        public QueuedForceDataUpdate(ListDictionary globalData, LoadDataCallback callback)
        {
            this.globalData = globalData;
            this.callback = callback;
        }

        /// <summary>After the scenarios queued so far, brings the quantitation up to date, then calls back, whatever happened.</summary>
        public void AsynchUpdate()
        {
            DataAnalysisEngine engine = (DataAnalysisEngine)globalData["DataAnalysisEngine"];
            engine.Enqueue(() =>
            {
                try
                {
                    engine.Quant.Update();
                }
                finally
                {
                    callback();
                }
            });
        }
    }

    public class WellColorInfo
    {
        internal WellColorInfo(Color color) { WellColor = color; }

        public Color WellColor { get; private set; }
    }

    public class DataAccessHelper
    {
        private const string AllWellsGuid = "00000000-0000-0000-0000-000000000001";
        private static readonly Color[] FluorColors = { Color.Green, Color.Goldenrod, Color.OrangeRed, Color.Red, Color.Purple, Color.Blue };
        private readonly ExperimentalData2 data;

        public DataAccessHelper(object edo) { data = edo as ExperimentalData2; }

        /// <summary>The stand-in's one well group, which holds every well.</summary>
        public IList<string> WellGroupGuidStrings { get { return new[] { AllWellsGuid }; } }

        /// <summary>The protocol's plate-read steps, counted from 1.</summary>
        public IList<int> DataReadingStepNumbers
        {
            get
            {
                return data == null || data.Protocol == null ? new List<int>()
                    : Enumerable.Range(1, data.Protocol.Steps.Count).Where(s => data.Protocol.Steps[s - 1].PlateRead).ToList();
            }
        }

        public string GetWellGroupName(string guid) { return guid == AllWellsGuid ? "All Wells" : null; }

        /// <summary>A well's trace is drawn in its fluor's colour.</summary>
        public WellColorInfo GetWellDataAnalysisParams(string wellGroup, int fluorId, int plateIndex)
        {
            return new WellColorInfo(FluorColors[Math.Abs(fluorId) % FluorColors.Length]);
        }
    }
}

namespace BioRad.PCR.Analysis.CoreAnalysisEngine
{
    using Glob = BioRad.PCR.Glob.Glob;

    /// <summary>The input of the real-time scenario: the run folder to gather into the run's data.</summary>
    public class RealTimeInputData
    {
        public RealTimeInputData(string ripFolder, ref ExperimentalData2 data, Glob.RIPFolderInstrumentType type)
        {
            RipFolder = ripFolder;
            Data = data;
            InstrumentType = type;
        }

        internal string RipFolder { get; private set; }
        internal ExperimentalData2 Data { get; private set; }
        internal Glob.RIPFolderInstrumentType InstrumentType { get; private set; }
    }
}
