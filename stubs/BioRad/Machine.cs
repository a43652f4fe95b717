// Stand-in for Bio-Rad's CFX Manager software: the connected instruments (the machine collection,
// its status thread, instrument messages) and an emulated CFX96, with only the members that the CFX96
// loader (002) calls. Written from those callers; plain, for emulation only: no real instrument is
// driven. The emulated instrument runs one protocol step per tick of the status thread and computes
// its readings from the plate setup it was given: a rising amplification curve in a well that holds a
// named sample, a flat line in an empty well or a no-template control.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BioRad.Common;
using BioRad.Common.Enumeration;
using BioRad.Persistence;
using BioRad.PCR.Data.ExperimentalData2;
using BioRad.PCR.Data.PlateSetups;
using BioRad.WinCE.PCR.InstrumentData;
using BioRad.WinCE.PCR.RemoteCommands;

namespace BioRad.PCR.Machine
{
    using Glob = BioRad.PCR.Glob.Glob;

    public class CyclerStatus
    {
        public bool IsLidOpen, HasValue, IsServerRunning, IsLocalProtocolRunning, IsPlateReadStep, IsPaused;
        public int Hc12SelfTestErrorNumber, OrmPostSelfTestErrorNumber;
        /// <summary>Seconds of protocol left, the current step's length and extension per cycle, and its elapsed seconds.</summary>
        public float RemainingEstProtocolTime, TemperatureStepDuration, TemperatureStepExtend, StepElapsedTime;
        /// <summary>The step is counted from 0, the cycle from 1.</summary>
        public int NumberSteps, NumberCycles, StepNumber, CycleNumber;
    }

    public class BaseUnitDevice
    {
        internal BaseUnitDevice(ConnectedInstrument instrument)
        {
            Func<DeviceContext.Query, string> parameter = q =>
            {
                string value;
                return instrument.CyclerConnectionParameters.TryGetValue(q.ToString(), out value) ? value : null;
            };
            int number;
            BlockType = instrument.Block;
            ProductId = int.TryParse(parameter(DeviceContext.Query.c_Pid), out number) ? number : 0;
            AlphaId = new AlphaId(int.TryParse(parameter(DeviceContext.Query.c_IDAlphaUnit), out number) ? number : 0);
            LidForce = (RemoteCommand.LidForceOptions)Enum.Parse(typeof(RemoteCommand.LidForceOptions),
                parameter(DeviceContext.Query.c_ForceLidState) ?? RemoteCommand.LidForceOptions.LID_FORCE_NONE.ToString());
            LidPosition = (RemoteCommand.LidPositions)Enum.Parse(typeof(RemoteCommand.LidPositions),
                parameter(DeviceContext.Query.c_LidControlState) ?? RemoteCommand.LidPositions.LID_DOWN.ToString());
        }

        public Blocks BlockType { get; private set; }
        public int ProductId { get; private set; }
        public AlphaId AlphaId { get; private set; }
        public bool IsRealTimeBlock { get { return BlockType == Blocks.RealTime; } }
        public RemoteCommand.LidForceOptions LidForce { get; private set; }
        public RemoteCommand.LidPositions LidPosition { get; private set; }
    }

    /// <summary>Names of the messages an instrument broadcasts (_BC) and of the commands posted to it.</summary>
    public static class MessageNameTag
    {
        public const string RUN_PAUSE_BC = "RUN_PAUSE_BC", RUN_RESUME_BC = "RUN_RESUME_BC", RUN_STATUS_BC = "RUN_STATUS_BC",
            DATA_BC = "DATA_BC", USER_NAV_TO_BC = "USER_NAV_TO_BC", LAMP_RECEIPT_BC = "LAMP_RECEIPT_BC",
            MACHINE_CONFIGURATION_BC = "MACHINE_CONFIGURATION_BC", RUN_APP_ABORT_BC = "RUN_APP_ABORT_BC";
    }

    public static class MessagePartTag
    {
        public const string RUN_STATUS = "RUN_STATUS", RIP_FOLDER_PATH = "RIP_FOLDER_PATH", RUN_STATE = "RUN_STATE", ENGINE_STATUS_MSG = "ENGINE_STATUS_MSG";
    }

    public class MessageParts
    {
        private readonly Dictionary<string, object> parts = new Dictionary<string, object>();

        public bool Contains(string tag) { return parts.ContainsKey(tag); }

        public object this[string tag] { get { return parts[tag]; } internal set { parts[tag] = value; } }
    }

    public class MachineMessage
    {
        public MachineMessage(string name)
        {
            Name = name;
            Parts = new MessageParts();
        }

        public string Name { get; private set; }
        public MessageParts Parts { get; private set; }
    }

    public interface IMachineDataEventArgs
    {
        MachineMessage Message { get; }
    }

    internal class MachineDataEventArgs : EventArgs, IMachineDataEventArgs
    {
        public MachineDataEventArgs(MachineMessage message) { Message = message; }

        public MachineMessage Message { get; private set; }
    }

    public delegate void MachineDataEventHandler(object sender, IMachineDataEventArgs args);

    public class MachineRunState
    {
        public object PreviousState, CurrentState;
        public bool RunningNowCompleted, RunningNowCancelled, RunningNowFailed;
    }

    public interface IMachine : IDisposable
    {
        CyclerStatus CyclerStatus { get; }
        BaseUnitDevice BaseUnitDevice { get; }
        bool IsRunningProtocol { get; }
        bool IsCalibrating { get; }
        bool IsSynchronizing { get; }
        bool IsBusy { get; }
        string DisplayableName { get; }
        string BaseName { get; }
        string RipDirectory { get; }
        string RunDataFile { get; set; }
        event MachineDataEventHandler MachineDataEvent;
        void PostMessage(MachineMessage message);
    }

    public class SerialNumberInfo
    {
        internal SerialNumberInfo(string serialNumber) { SerialNumber = serialNumber; }

        public string SerialNumber { get; private set; }
    }

    public class Element
    {
        internal Element(string serialNumber, IMachine machine)
        {
            SerialNumber = new SerialNumberInfo(serialNumber);
            Machine = machine;
        }

        public SerialNumberInfo SerialNumber { get; private set; }
        public IMachine Machine { get; private set; }
    }

    /// <summary>
    /// The connected instruments, built from the instrument lists, and the status thread that keeps
    /// them going. It can be closed and filled again; a list read before it was closed is ignored.
    /// </summary>
    public class MachineCollection
    {
        /// <summary>Milliseconds between two ticks of the status thread; an emulated protocol step takes one tick.</summary>
        internal const int TickMilliseconds = 20;

        private static readonly MachineCollection instance = new MachineCollection();
        private readonly List<Element> elements = new List<Element>();
        private Thread statusThread;
        private ManualResetEvent statusStop;
        private int session;

        public event EventHandler MachineChangeEvent;

        public static MachineCollection Instance { get { return instance; } }

        public int BusyCount { get { return GetAllConnectedMachines().Count(e => e.Machine.IsBusy); } }

        /// <summary>Counts the closings; an instrument list carries the count it was read in.</summary>
        internal int Session { get { lock (elements) return session; } }

        public List<Element> GetAllConnectedMachines()
        {
            lock (elements)
                return new List<Element>(elements);
        }

        /// <summary>Makes the connected instruments of the list's kind those the list names.</summary>
        public void UpdateConnectedMachines(NewEnumerationInfoEventArgs e)
        {
            List<ConnectedInstrument> listed = EnumerationIO.Deserialize(e.m_enumerationInfo).Where(i => i.IsEmulated).ToList();
            bool changed = false;
            lock (elements)
            {
                if (e.Session != session)
                    return;
                foreach (Element gone in elements.Where(x => ((EmulatedCycler)x.Machine).Source == e.Blocks
                    && listed.All(i => i.SerialNumber != x.SerialNumber.SerialNumber)).ToList())
                {
                    gone.Machine.Dispose();
                    elements.Remove(gone);
                    changed = true;
                }
                foreach (ConnectedInstrument added in listed.Where(i => elements.All(x => x.SerialNumber.SerialNumber != i.SerialNumber)))
                {
                    elements.Add(new Element(added.SerialNumber, new EmulatedCycler(added, e.Blocks)));
                    changed = true;
                }
                if (elements.Count > 0 && statusThread == null)
                {
                    ManualResetEvent stop = statusStop = new ManualResetEvent(false);
                    statusThread = new Thread(() => StatusLoop(stop)) { IsBackground = true, Name = "CFX status" };
                    statusThread.Start();
                }
            }
            EventHandler handler = MachineChangeEvent;
            if (changed && handler != null)
                handler(this, EventArgs.Empty);
        }

        public void StopStatusThread()
        {
            Thread thread;
            ManualResetEvent stop;
            lock (elements)
            {
                thread = statusThread;
                stop = statusStop;
                statusThread = null;
            }
            if (thread == null)
                return;
            stop.Set();
            if (thread != Thread.CurrentThread)
                thread.Join();
        }

        public void Close()
        {
            StopStatusThread();
            lock (elements)
            {
                foreach (Element element in elements)
                    element.Machine.Dispose();
                elements.Clear();
                session++;
            }
        }

        private void StatusLoop(ManualResetEvent stop)
        {
            while (!stop.WaitOne(TickMilliseconds))
            {
                foreach (Element element in GetAllConnectedMachines())
                    ((EmulatedCycler)element.Machine).Tick();
            }
        }
    }

    public static class Rip
    {
        /// <summary>Leaves an empty marker file, such as "stop", in a run folder.</summary>
        public static void CreateMarker(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Create(path).Dispose();
        }
    }

    /// <summary>An emulated CFX96: it runs a protocol in its run folder and broadcasts its status.</summary>
    internal sealed class EmulatedCycler : IMachine
    {
        private readonly object sync = new object();
        private Protocol2 protocol;
        private PlateSetup2 plate;
        private string runDataFile;
        private bool running, held, paused, pauseAsked, resumeAsked, abortAsked, disposed;
        private int cycle, step, reads;

        public event MachineDataEventHandler MachineDataEvent;

        internal EmulatedCycler(ConnectedInstrument instrument, Blocks source)
        {
            Source = source;
            BaseUnitDevice = new BaseUnitDevice(instrument);
            BaseName = instrument.SerialNumber;
            DisplayableName = instrument.Name;
            RipDirectory = Path.Combine(ApplicationPath.InstrumentDirectory, BaseName, "RIP");
        }

        internal Blocks Source { get; private set; }
        public BaseUnitDevice BaseUnitDevice { get; private set; }
        public string BaseName { get; private set; }
        public string DisplayableName { get; private set; }
        public string RipDirectory { get; private set; }
        public bool IsRunningProtocol { get { lock (sync) return running; } }
        public bool IsCalibrating { get { return false; } }
        public bool IsSynchronizing { get { return false; } }
        public bool IsBusy { get { return IsRunningProtocol; } }
        public CyclerStatus CyclerStatus { get { lock (sync) return Status(); } }

        public string RunDataFile
        {
            get { lock (sync) return runDataFile; }
            set { lock (sync) runDataFile = value; }
        }

        /// <summary>Takes a pause, resume or abort command; the next tick carries it out.</summary>
        public void PostMessage(MachineMessage message)
        {
            lock (sync)
            {
                pauseAsked |= message.Name == MessageNameTag.RUN_PAUSE_BC;
                resumeAsked |= message.Name == MessageNameTag.RUN_RESUME_BC;
                abortAsked |= message.Name == MessageNameTag.RUN_APP_ABORT_BC;
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                disposed = true;
                running = false;
            }
        }

        internal void StartProtocol(Protocol2 protocol, PlateSetup2 plate, string dataFile)
        {
            lock (sync)
            {
                if (Directory.Exists(RipDirectory))
                    Directory.Delete(RipDirectory, true);
                PersistenceUtility.PersistableDataStoreWrite(Path.Combine(RipDirectory, Glob.ProtocolFile), protocol);
                if (plate != null)
                    PersistenceUtility.PersistableDataStoreWrite(Path.Combine(RipDirectory, Glob.PlateSetupFile), plate);
                this.protocol = protocol;
                this.plate = plate;
                runDataFile = dataFile;
                cycle = 1;
                step = reads = 0;
                held = paused = pauseAsked = resumeAsked = abortAsked = false;
                running = true;
            }
        }

        /// <summary>One tick of the status thread: a command, or the end of the step held and the status of the next.</summary>
        internal void Tick()
        {
            MachineMessage message;
            lock (sync)
            {
                if (!running || disposed)
                    return;
                if (abortAsked)
                {
                    message = Finish(false);
                }
                else if (pauseAsked && !paused)
                {
                    pauseAsked = false;
                    paused = true;
                    message = new MachineMessage(MessageNameTag.RUN_PAUSE_BC);
                }
                else if (resumeAsked && paused)
                {
                    resumeAsked = false;
                    paused = false;
                    message = new MachineMessage(MessageNameTag.RUN_RESUME_BC);
                }
                else
                {
                    if (!paused && held)
                        CompleteStep();
                    held = true;
                    message = cycle > protocol.Cycles ? Finish(true) : StatusMessage();
                }
            }
            MachineDataEventHandler handler = MachineDataEvent;
            if (handler != null)
                handler(this, new MachineDataEventArgs(message));
        }

        private void CompleteStep()
        {
            if (protocol.Steps[step].PlateRead && plate != null)
            {
                PlateRead read = new PlateRead { Cycle = cycle, Step = step + 1 };
                List<Fluorophor> fluors = plate.AllFluors().ToList();
                foreach (Well well in plate.Experiments.SelectMany(e => e.Wells).GroupBy(w => w.PlateIndex).Select(g => g.First()))
                    for (int fluor = 0; fluor < fluors.Count; fluor++)
                        read.Readings.Add(new Reading { Well = well.PlateIndex, Fluor = fluors[fluor].FluorName, Value = Fluorescence(well, fluor) });
                reads++;
                PersistenceUtility.PersistableDataStoreWrite(Path.Combine(RipDirectory, Glob.PlateReadPrefix + reads.ToString("D4") + ".xml"), read);
            }
            if (++step == protocol.Steps.Count)
            {
                step = 0;
                cycle++;
            }
        }

        /// <summary>
        /// A well holding a named sample amplifies: a sigmoid that rises half way at a cycle that comes
        /// later down the plate and in later fluors. An empty well or a no-template control stays at the
        /// fluor's background.
        /// </summary>
        private double Fluorescence(Well well, int fluor)
        {
            double background = 100 + 20 * fluor;
            bool template = !string.IsNullOrEmpty(well.WellName) && well.Samples.All(s =>
                s.WellSampleType != PlateSetupConventions.SampleType.NTC && s.WellSampleType != PlateSetupConventions.SampleType.NoTemplateControl);
            if (!template)
                return background;
            double halfCycle = 15 + well.PlateIndex % 8 + fluor;
            return background + 3000 / (1 + Math.Exp((halfCycle - cycle) / 1.5));
        }

        private CyclerStatus Status()
        {
            CyclerStatus status = new CyclerStatus { HasValue = true, IsServerRunning = true, IsPaused = paused };
            if (running && cycle <= protocol.Cycles)
            {
                double cycleTime = protocol.Steps.Sum(s => s.Hold);
                status.NumberSteps = protocol.Steps.Count;
                status.NumberCycles = protocol.Cycles;
                status.StepNumber = step;
                status.CycleNumber = cycle;
                status.TemperatureStepDuration = (float)protocol.Steps[step].Hold;
                status.IsPlateReadStep = protocol.Steps[step].PlateRead;
                status.RemainingEstProtocolTime = (float)(protocol.Steps.Skip(step).Sum(s => s.Hold) + (protocol.Cycles - cycle) * cycleTime);
            }
            return status;
        }

        private MachineMessage StatusMessage()
        {
            MachineMessage message = new MachineMessage(MessageNameTag.RUN_STATUS_BC);
            message.Parts[MessagePartTag.RUN_STATUS] = Status();
            message.Parts[MessagePartTag.RIP_FOLDER_PATH] = RipDirectory;
            return message;
        }

        /// <summary>Ends the run: the data file is gathered from the run folder, then the run state is broadcast.</summary>
        private MachineMessage Finish(bool completed)
        {
            running = false;
            string failure = null;
            try
            {
                ExperimentalData2 data = new ExperimentalData2();
                Glob.PartialGlobDifference difference;
                Glob.GlobRIPFolderPartial(RipDirectory, Glob.RIPFolderInstrumentType.RealTime, ref data, out difference);
                if (!string.IsNullOrEmpty(runDataFile))
                    PersistenceUtility.PersistableDataStoreWrite(runDataFile, data);
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            MachineMessage message = new MachineMessage(MessageNameTag.RUN_STATUS_BC);
            message.Parts[MessagePartTag.RUN_STATE] = new MachineRunState
            {
                PreviousState = "Running",
                CurrentState = "Idle",
                RunningNowCompleted = completed && failure == null,
                RunningNowCancelled = !completed,
                RunningNowFailed = completed && failure != null,
            };
            message.Parts[MessagePartTag.ENGINE_STATUS_MSG] = failure ?? (completed ? "Run completed" : "Run cancelled");
            return message;
        }
    }
}
