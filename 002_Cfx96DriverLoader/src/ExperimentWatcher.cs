/*
 * Watches one experiment on the machine whose base name matches the given parameters and turns its
 * broadcast messages into events for a caller. StartWatch listens for machine-collection changes
 * and attaches to the matching connected machine; if none is found, a one-shot timer reports a
 * failed finish after the timeout. Status and data messages go to one handler, which raises status
 * events when a field changes and builds the analysis engine once from the run folder. It then
 * queues a real-time analysis whenever the plate-read file count grows. The quantification
 * object's update event turns results into measure data, and StopWatch detaches everything.
 */
using BioRad.Common;
using BioRad.Common.DiagnosticsLogger;
using BioRad.Common.Enumeration;
using BioRad.PCR.Analysis;
using BioRad.PCR.Analysis.CoreAnalysisEngine;
using BioRad.PCR.Data.ExperimentalData2;
using BioRad.PCR.Glob;
using BioRad.PCR.Machine;
using BioRad.PCR.RunControl;
using Cfx96DriverLoader.DataExchange;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Point = System.Windows.Point;

namespace Cfx96DriverLoader
{
    public class ExperimentWatcher : IDisposable
    {
        /// <summary>
        /// The bool is true only when the run state reported completion; a cancelled or failed run,
        /// or the connect timeout, passes false with a status text.
        /// </summary>
        public event Action<ExperimentWatcher, bool, string> RunFinished;
        public event Action<ExperimentWatcher> RunPaused;
        public event Action<ExperimentWatcher> RunResumed;
        /// <summary>
        /// Every diagnostic line from this class goes through Log, so nothing is written when this
        /// has no subscriber.
        /// </summary>
        public event Action<string> NeedLog;
        public event Action<ExperimentWatcher, BioRadCfx96ExperimentStatusData> RunStatusChanged;
        public event Action<ExperimentWatcher, BioRadCfx96MeasureData> MeasureDataChanged;

        private PrepareRunInstrumentParameters _currentExperimentParameters;
        private string _machineBaseName;
        private IMachine _machine;
        private bool _finished;
        /// <summary>
        /// Timer.Change takes milliseconds, so 100000 gives the machine 100 seconds to appear
        /// before the run is reported as failed.
        /// </summary>
        private int _connectTimeout = 100000;
        /// <summary>
        /// Non-null only while waiting for the machine; StartConnectTimer creates it and
        /// StopConnectTimer clears it.
        /// </summary>
        private Timer _connectTimer;

        //Tracking of changed information in event to skip updating of UI
        private float _prevRemainingEstProtocolTime;
        /// <summary>
        /// All of these start at zero, so a first status whose fields are all zero raises no status
        /// event; any non-zero field raises one.
        /// </summary>
        private float _prevStepElapsedTime;
        private int _prevStepsCount;
        private int _prevCyclesCount;
        private int _prevStepNumber;
        private int _prevCycleNumber;

        //For plate reading tracking
        private int _runningPlateReadCount;

        #region Analysis objects

        /// <summary>
        /// Filled by the partial glob; it is set to null when the glob fails, and that stops
        /// analysis from being queued later.
        /// </summary>
        private ExperimentalData2 _realTimeEdo2;
        /// <summary>
        /// The same dictionary is handed to the engine when it is built and passed again to every
        /// AsynchUpdate call.
        /// </summary>
        private ListDictionary _globalData;
        private DataAnalysisEngine _dataAnalysisEngine;
        private DataAccessHelper _realTimeDataAccessHelper;
        private DiagnosticsLog _diagnosticsLog;
        /// <summary>
        /// Guards only the null check and creation of the engine, so two status messages on
        /// different threads cannot both build it.
        /// </summary>
        private object _engineInitializeLock = new object();
        /// <summary>
        /// Replaced by a fresh folder listing on each status message that carries a folder path
        /// while the run is not paused.
        /// </summary>
        private List<FileInfo> _realTimePlateReadFiles;
        private IAnalysisObject _pcrQuantAnalysisObject;
        #endregion
        //Init
        public ExperimentWatcher(PrepareRunInstrumentParameters instrumentParameters)
        {
            // Both checks run up front because the machine's base name is read at once and its
            // device is used later for the instrument type.
            if (instrumentParameters == null)
            {
                throw new ArgumentNullException("instrumentParameters");
            }
            if (instrumentParameters.Machine == null)
            {
                throw new ArgumentNullException("instrumentParameters.Machine");
            }
            _currentExperimentParameters = instrumentParameters;
            // The base name is copied because StopWatch clears the parameters, while matching
            // against connected machines still needs it.
            _machineBaseName = instrumentParameters.Machine.BaseName;
        }

        /// <summary>
        /// Pause and resume become events, and status and data broadcasts share one handler; the
        /// other listed names are ignored. Every message, handled or not, is logged afterwards.
        /// </summary>
        private void OnMachineDataEvent(object sender, IMachineDataEventArgs args)
        {
            switch (args.Message.Name)
            {
                case MessageNameTag.RUN_PAUSE_BC:
                    if (RunPaused != null)
                    {
                        RunPaused(this);
                    }
                    break;

                case MessageNameTag.RUN_RESUME_BC:
                    if (RunResumed != null)
                    {
                        RunResumed(this);
                    }
                    break;

                case MessageNameTag.RUN_STATUS_BC:
                // Both names go to the same handler, which decides what to do from the parts the
                // message carries rather than from its name.
                case MessageNameTag.DATA_BC:
                    MachineDataEventHandler(args);
                    break;

                case MessageNameTag.USER_NAV_TO_BC:
                    break;

                case MessageNameTag.LAMP_RECEIPT_BC:
                    break;

                case MessageNameTag.MACHINE_CONFIGURATION_BC:
                    break;
            }

            Log(String.Format("BIO-RAD CFX96 DEVICE MESSAGE: Name = {0}", args.Message.Name));
        }

        /// <summary>
        /// Truncates to whole seconds and does not wrap hours. For example 3725.9 becomes 3725:
        /// hours 1, minutes 125/60 = 2, seconds 5, giving "01:02:05"; 90000 gives "25:00:00".
        /// </summary>
        internal static string ConvertTohhmmss(float duration)
        {
            long hours = (long)duration / 3600;
            long mins = ((long)duration - hours * 3600) / 60;
            long secs = (long)duration - hours * 3600 - mins * 60;
            return string.Format("{0:d2}:{1:d2}:{2:d2}", hours, mins, secs);
        }

        /// <summary>
        /// Block1 selects TOne, and every other block type stays RealTime; the result steers the
        /// glob, the plate-read file ordering and the real-time input.
        /// </summary>
        private Glob.RIPFolderInstrumentType GetInstrumentType()
        {
            Glob.RIPFolderInstrumentType instrumentType = Glob.RIPFolderInstrumentType.RealTime;
            if (_currentExperimentParameters.Machine.BaseUnitDevice.BlockType == BioRad.Common.Enumeration.Blocks.Block1)
            {
                instrumentType = Glob.RIPFolderInstrumentType.TOne;
            }
            return instrumentType;
        }

        /// <summary>
        /// Builds the analysis data from the run folder and hooks the quantification object. Any
        /// exception is logged; on failure the data object is cleared so later analysis is
        /// skipped, but the engine may still be null, letting a later message retry.
        /// </summary>
        private void InitializeEngine(string ripFolder)
        {
            // Starts as null so the finally block can tell that an exception came before the glob
            // returned.
            Results results = null;
            try
            {
                this._realTimeEdo2 = new ExperimentalData2();
                if (this._realTimeEdo2 == null)
                {
                    return;
                }

                Glob.RIPFolderInstrumentType instrumentType = GetInstrumentType();
                Glob.PartialGlobDifference difference = null;
                // Fills _realTimeEdo2 by reference with whatever the run folder holds so far.
                results = Glob.GlobRIPFolderPartial(ripFolder, instrumentType, ref this._realTimeEdo2, out difference);
                difference = null;

                // Returning here leaves the engine null, so the next message with a folder path
                // tries again.
                if (!results.IsSuccess())
                {
                    return;
                }

                // The diagnostics log is fetched once per watcher and reused on later retries.
                if (this._diagnosticsLog == null)
                {
                    this._diagnosticsLog = DiagnosticsLogService.GetService.GetDiagnosticsLog(_currentExperimentParameters.Machine.BaseName);
                }
                this._realTimeDataAccessHelper = new DataAccessHelper(this._realTimeEdo2);
                // The engine receives this dictionary when it is built, so these entries must be
                // present before the constructor call.
                this._globalData = new ListDictionary();
                this._globalData.Add("DataAccessHelper", this._realTimeDataAccessHelper);
                this._globalData.Add("DiagnosticsLogger", this._diagnosticsLog);
                this._globalData.Add("EDO", this._realTimeEdo2);
                this._globalData.Add("PCRD", null);
                this._globalData.Add("RealTime", null);
                this._dataAnalysisEngine = new DataAnalysisEngine(this._globalData);
                if (this._dataAnalysisEngine != null)
                {
                    this._globalData.Add("DataAnalysis", this._dataAnalysisEngine);
                    this._globalData.Add("DataAnalysisEngine", this._dataAnalysisEngine);
                    // The quantification object is looked up by name; if it is missing, the engine
                    // still runs but no measure data events are ever raised.
                    this._pcrQuantAnalysisObject = this._dataAnalysisEngine["MyPCRQuant1"] as IAnalysisObject;
                    if (_pcrQuantAnalysisObject != null)
                    {
                        // A dirty notification starts an asynchronous update, and the update's
                        // completion is what produces measure data for the caller.
                        this._pcrQuantAnalysisObject.DataUpdatedEvent += OnPcrQuantAnalysisObjectDataUpdatedEvent;
                        _pcrQuantAnalysisObject.DataDirtyEvent += OnPcrQuantAnalysisObjectDataDirtyEvent;
                    }
                }
            }
            catch (Exception ex)
            {
                Log(String.Format("ERROR: {0}", ex.Message));
            }
            finally
            {
                // Runs on every return and on exceptions, so the data object is dropped whenever
                // the glob gave no result or a failed one.
                if (results == null || results.IsFailed())
                {
                    _realTimeEdo2 = null;
                }
            }
        }

        /// <summary>
        /// Recalculates using the shared dictionary; errors are only logged, so a failed update
        /// raises nothing.
        /// </summary>
        private void OnPcrQuantAnalysisObjectDataDirtyEvent(object sender, DataChangedEventArgs args)
        {
            try
            {
                _pcrQuantAnalysisObject.AsynchUpdate(_globalData);
            }
            catch (Exception ex)
            {
                Log(String.Format("ERROR: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds a single measure data object from every fluor. CyclesCount is overwritten per
        /// fluor, so the value from the last one in the array is kept.
        /// </summary>
        private void OnPcrQuantAnalysisObjectDataUpdatedEvent(object sender, DataChangedEventArgs args)
        {
            try
            {
                if (!_pcrQuantAnalysisObject.IsValidDataEmpty && MeasureDataChanged!=null)
                {
                    // The keys name the items requested from GetData; the returned dictionary is
                    // read back by the same key.
                    ListDictionary listDictionary = new ListDictionary();

                    listDictionary.Add("AnalysisMode", null);
                    listDictionary.Clear();
                    listDictionary.Add("CtDetectionAlgorithm", null);
                    listDictionary.Add("IPCRDataArray", null);
                    ListDictionary data = this._pcrQuantAnalysisObject.GetData(listDictionary);
                    // If the entry is not an IPCRData array, the cast gives null, the loop throws,
                    // and the catch only logs it with no event raised.
                    IPCRData[] iPCRDataArray = data["IPCRDataArray"] as IPCRData[];
                    BioRadCfx96MeasureData measureData = new BioRadCfx96MeasureData();
                    foreach (IPCRData iPCRData in iPCRDataArray)
                    {
                        measureData.CyclesCount = iPCRData.NumberCycles;
                        foreach (ISeries series in iPCRData.SeriesArray)
                        {
                            // The well color comes from the access helper, keyed by fluor and
                            // plate index, and is copied into the series channel by channel.
                            var wellDataAnalysisParams = _realTimeDataAccessHelper.GetWellDataAnalysisParams("", iPCRData.FluorID, series.WellPlateIndex);
                            var measureSerieData = new BioRadCfx96MeasureSerieData()
                                                       {
                                                           A = wellDataAnalysisParams.WellColor.A,
                                                           R = wellDataAnalysisParams.WellColor.R,
                                                           G = wellDataAnalysisParams.WellColor.G,
                                                           B = wellDataAnalysisParams.WellColor.B
                                                       };
                            // Points pair time and amplitude by index and stop at the shorter
                            // vector. With 40 amplitudes and 39 time values, 39 points are added.
                            for (int i = 0; i < series.AmplitudeVector.ScalarArray.Length; i++)
                            {
                                if (i<series.TimebaseVector.ScalarArray.Length)
                                {
                                    measureSerieData.Points.Add(new Point(series.TimebaseVector.ScalarArray[i], series.AmplitudeVector.ScalarArray[i]));
                                }
                            }
                            measureData.Series.Add(measureSerieData);
                        }
                    }
                    MeasureDataChanged(this, measureData);
                }
                
            }
            catch (Exception ex)
            {
                Log(String.Format("ERROR: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns the folder's files as ordered by Glob for this instrument type; their count is
        /// what decides when new analysis is queued.
        /// </summary>
        private List<FileInfo> GetPlateReadFiles(string ripFolder)
        {
            if (string.IsNullOrEmpty(ripFolder))
            {
                throw new ArgumentNullException("ripFolder");
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(ripFolder);
            return Glob.GetOrderedPlateReadFiles(directoryInfo.GetFiles(), GetInstrumentType());
        }

        #region Event handlers
        /// <summary>
        /// A message may carry a status part, a run state part or both; each is handled on its own.
        /// </summary>
        private void MachineDataEventHandler(IMachineDataEventArgs args)
        {
            if (args.Message.Parts.Contains(MessagePartTag.RUN_STATUS))
            {
                CyclerStatus runStatus = (CyclerStatus)args.Message.Parts[MessagePartTag.RUN_STATUS];
                Log(String.Format("BIO-RAD CFX96 DEVICE MESSAGE (CyclerStatus Part): RemainingEstProtocolTime = {0}, StepElapsedTime = {1}, NumberSteps = {2}, NumberCycles = {3}, StepNumber = {4}, CycleNumber = {5}",
                    runStatus.RemainingEstProtocolTime, runStatus.StepElapsedTime, runStatus.NumberSteps, runStatus.NumberCycles, runStatus.StepNumber, runStatus.CycleNumber));
                if (RunStatusChanged != null)
                {
                    // The status event is raised only when at least one of the six tracked fields
                    // differs from what was last reported.
                    if (_prevRemainingEstProtocolTime != runStatus.RemainingEstProtocolTime
                        || _prevStepElapsedTime != runStatus.StepElapsedTime
                        || _prevStepsCount != runStatus.NumberSteps
                        || _prevCyclesCount != runStatus.NumberCycles
                        || _prevStepNumber != runStatus.StepNumber
                        || _prevCycleNumber != runStatus.CycleNumber)
                    {
                        // Step time left is the step duration plus the extension for each cycle
                        // after the first, minus the elapsed time. With duration 30, extend 2,
                        // cycle 3 and elapsed 10, that is 30 + 2*2 - 10 = 24, shown as "00:00:24".
                        float stepRemainingTime = runStatus.TemperatureStepDuration + runStatus.TemperatureStepExtend *
                                                  (runStatus.CycleNumber - 1) - runStatus.StepElapsedTime;
                        var experimentStatusData = new BioRadCfx96ExperimentStatusData()
                        {
                            RemainingTime = ConvertTohhmmss(runStatus.RemainingEstProtocolTime),
                            CurrentStep = runStatus.StepNumber + 1,
                            StepsCount = runStatus.NumberSteps,
                            CurrentRepeat = runStatus.CycleNumber,
                            RepeatCount = runStatus.NumberCycles,
                            StepRemainingTime = ((stepRemainingTime < 0) ? (runStatus.IsPlateReadStep  ?   MessagesRes.PlateReadText : "") : ConvertTohhmmss(stepRemainingTime)) 
                        };

                        RunStatusChanged(this, experimentStatusData);

                        // The snapshot is taken only after an event is raised, so while there is
                        // no status subscriber nothing is tracked.
                        _prevRemainingEstProtocolTime = runStatus.RemainingEstProtocolTime;
                        _prevStepElapsedTime = runStatus.StepElapsedTime;
                        _prevStepsCount = runStatus.NumberSteps;
                        _prevCyclesCount = runStatus.NumberCycles;
                        _prevStepNumber = runStatus.StepNumber;
                        _prevCycleNumber = runStatus.CycleNumber;
                    }
                }

                //Analysis engine init & calculation
                if (args.Message.Parts.Contains(MessagePartTag.RIP_FOLDER_PATH))
                {
                    // Every status message with a folder path reaches the engine check, and the
                    // engine is built only once per watcher.
                    string ripFolderPath = args.Message.Parts[MessagePartTag.RIP_FOLDER_PATH] as string;
                    lock (_engineInitializeLock)
                        if (_dataAnalysisEngine==null)
                        {
                            // The count is reset before the engine is built, so the first listing
                            // after initialization counts as new.
                            _runningPlateReadCount = 0;
                            InitializeEngine(ripFolderPath);
                        }

                    // While paused the folder is not listed, so no analysis is queued until the
                    // run resumes.
                    if (!runStatus.IsPaused)
                    {
                        //Plate read tracking
                        if (_realTimePlateReadFiles != null && _realTimePlateReadFiles.Count > 0)
                        {
                            _realTimePlateReadFiles.Clear();
                        }
                        //Experiment running
                        _realTimePlateReadFiles = GetPlateReadFiles(ripFolderPath);
                        // Analysis is queued only when the count grows: going from 3 to 4 files
                        // queues one run, and later messages still showing 4 queue none.
                        if (_realTimePlateReadFiles.Count > _runningPlateReadCount)
                        {
                            // The new count is stored even when analysis cannot be queued, so
                            // those files do not trigger a run later.
                            _runningPlateReadCount = _realTimePlateReadFiles.Count;
                            var machine = _currentExperimentParameters.Machine;
                            if (machine != null && _realTimeEdo2 != null && _dataAnalysisEngine != null)
                            {
                                // The input uses the machine's RipDirectory rather than the folder
                                // path from the message, together with the same data object and
                                // instrument type.
                                RealTimeInputData data = new RealTimeInputData(machine.RipDirectory, ref _realTimeEdo2, this.GetInstrumentType());
                                Dictionary<int, object> parms = new Dictionary<int, object>();
                                parms.Add(6, data);
                                // The scenario receives the parameter dictionary wrapped as the
                                // single element of an object array.
                                _dataAnalysisEngine.QueueUpScenario(BioRad.PCR.Analysis.PCR_Constants.ScenarioID.CoreAnalysisRealtime, "CoreAnalysisEngine",
                                    new object[]
                                        {
                                            parms
                                        });
                            }
                        }
                    }

                }
            }

            if (args.Message.Parts.Contains(MessagePartTag.RUN_STATE))
            {
                MachineRunState runState = (MachineRunState)args.Message.Parts[MessagePartTag.RUN_STATE];
                Log(String.Format("BIO-RAD CFX96 OnRunHandler: PreviousState = {0}, CurrentState = {1}", runState.PreviousState, runState.CurrentState));
                // Once finished, later run state messages are only logged: the first completed,
                // cancelled or failed state sets the flag and raises the event.
                if (_finished)
                {
                    return;
                }
                // Several end flags may be set at once; any one of them ends the run, but only
                // completion makes the reported result true.
                var isFinished = false;
                if (runState.RunningNowCompleted)
                {
                    isFinished = true;
                    Log(String.Format("BIO-RAD CFX96 OnRunHandler: RUN COMPLETED"));
                }
                if (runState.RunningNowCancelled)
                {
                    isFinished = true;
                    Log(String.Format("BIO-RAD CFX96 OnRunHandler: RUN CANCELLED"));
                }
                if (runState.RunningNowFailed)
                {
                    isFinished = true;
                    Log(String.Format("BIO-RAD CFX96 OnRunHandler: RUN FAILED"));
                }
                // The flag is set even when no one listens for RunFinished, so the finish is never
                // reported later.
                _finished = isFinished;
                if (isFinished && RunFinished!=null)
                {
                    var statusMessage=String.Empty;
                    // The status text stays empty when the part is missing; a part that is not a
                    // string gives null.
                    if (args.Message.Parts.Contains(MessagePartTag.ENGINE_STATUS_MSG))
                    {
                        statusMessage = args.Message.Parts[MessagePartTag.ENGINE_STATUS_MSG] as string;
                    }
                    RunFinished(this, runState.RunningNowCompleted, statusMessage);
                }
            }
        }

        /// <summary>
        /// The change event is subscribed before the first attempt, so a machine that connects
        /// afterwards is still picked up.
        /// </summary>
        public void StartWatch()
        {
            _finished = false;
            MachineCollection.Instance.MachineChangeEvent += OnMachineChangeEvent;
            TryConnectToDevice();
        }

        private void TryConnectToDevice()
        {
            // Takes the first connected machine whose base name matches; when there is none, the
            // timeout wait begins.
            var element = MachineCollection.Instance.GetAllConnectedMachines().FirstOrDefault(o => o.Machine.BaseName == _machineBaseName);
            if (element == null)
            {
                StartConnectTimer();
                return;
            }
            _machine = element.Machine;
            _machine.MachineDataEvent += OnMachineDataEvent;
        }

        private void StartConnectTimer()
        {
            Log("ERROR: Can not connect to device.");
            // A period of Infinite makes the timer fire once after the timeout.
            _connectTimer = new Timer(OnConnectTimerTick);
            _connectTimer.Change(_connectTimeout, Timeout.Infinite);   
        }

        private void StopConnectTimer()
        {
            // The tick and a machine change may stop the timer at once on two threads: only one
            // of them takes it.
            Timer connectTimer = Interlocked.Exchange(ref _connectTimer, null);
            if (connectTimer == null)
                return;
            connectTimer.Change(Timeout.Infinite, Timeout.Infinite); 
            connectTimer.Dispose();
        }

        /// <summary>
        /// Fires only if no matching machine turned up in time: it detaches, stops the timer and
        /// reports a failed finish with the not-found text.
        /// </summary>
        private void OnConnectTimerTick(object state)
        {
            if (_machine != null)
            {
                _machine.MachineDataEvent -= OnMachineDataEvent;
            }
            StopConnectTimer();
            if (RunFinished != null)
            {
                RunFinished(this, false, MessagesRes.InstrumentNotFound);
            }
        }

        /// <summary>
        /// When the machine disappears, the handler is detached and the timeout starts again; when
        /// it is present, any pending timeout is cancelled.
        /// </summary>
        private void OnMachineChangeEvent(object sender, EventArgs args)
        {
            var element = MachineCollection.Instance.GetAllConnectedMachines().FirstOrDefault(o => o.Machine.BaseName == _machineBaseName);
            if (element == null)
            {
                // The timer restarts only if a machine was attached, so repeated change events
                // while the machine is absent do not create more timers.
                if (_machine != null)
                {
                    _machine.MachineDataEvent -= OnMachineDataEvent;
                    _machine = null;
                    StartConnectTimer();
                }
                return;
            }

            if (_connectTimer!=null)
            {
                StopConnectTimer();
            }
            // An existing attachment is kept, which prevents subscribing the handler twice on
            // repeated change events.
            if (_machine==null)
            {
                _machine = element.Machine;
                _machine.MachineDataEvent += OnMachineDataEvent;
            }
        }
        #endregion

        /// <summary>
        /// Detaches all handlers and stops the connect timer. Afterward the parameters are null, so
        /// the stop, pause and resume commands would throw; calling StopWatch again does nothing.
        /// </summary>
        public void StopWatch()
        {
            // The handler is on the machine attached last, which after a reconnection is not the
            // one in the parameters.
            if (_machine != null)
                _machine.MachineDataEvent -= OnMachineDataEvent;
            // After this, later machine connections are no longer picked up.
            MachineCollection.Instance.MachineChangeEvent -= OnMachineChangeEvent;
            StopConnectTimer();
            // Only the handlers are removed; the engine and its data objects are left in place.
            if (_pcrQuantAnalysisObject!=null)
            {
                _pcrQuantAnalysisObject.DataDirtyEvent -= OnPcrQuantAnalysisObjectDataDirtyEvent;
                _pcrQuantAnalysisObject.DataUpdatedEvent -= OnPcrQuantAnalysisObjectDataUpdatedEvent;
            }
            _currentExperimentParameters = null;
        }
        //Stop running
        public void StopExperiment()
        {
            // Commands go to the machine held in the parameters, not to the machine the handler is
            // attached to.
            var engineCommandMessage = new MachineMessage(MessageNameTag.RUN_APP_ABORT_BC);
            _currentExperimentParameters.Machine.PostMessage(engineCommandMessage);
        }
        //Pause running
        public void PauseExperiment()
        {
            // The RUN_PAUSE_BC tag is also the name handled in OnMachineDataEvent, which raises
            // RunPaused.
            var engineCommandMessage = new MachineMessage(MessageNameTag.RUN_PAUSE_BC);
            _currentExperimentParameters.Machine.PostMessage(engineCommandMessage);
        }
        //Resume
        public void ResumeExperiment()
        {
            var engineCommandMessage = new MachineMessage(MessageNameTag.RUN_RESUME_BC);
            _currentExperimentParameters.Machine.PostMessage(engineCommandMessage);
        }

        /// <summary>
        /// Disposing only detaches handlers and the timer; the analysis objects are not released
        /// here.
        /// </summary>
        public void Dispose()
        {
            StopWatch();
        }

        /// <summary>
        /// Copies the delegate reference nowhere, so the subscriber check and the call read the
        /// event field separately.
        /// </summary>
        private void Log(string s)
        {
            if (NeedLog!=null)
            {
                NeedLog(s);
            }
        }
    }
}
