/*
 * Drives a CFX96 real-time PCR cycler through the BioRad instrument libraries and passes run
 * progress to a host through events. Start finds the instrument. It starts or attaches to the
 * flagship enumeration server, starts the MiniOpticon discovery server and, in emulation, writes
 * simulated instrument files, then waits until MachineCollection lists a machine with the wanted
 * serial number. StartRun reads the protocol and plate setup files, fills the plate from a
 * PlateRunInfo, validates the instrument and starts the run. One ExperimentWatcher then forwards
 * finish, pause, resume, status and measurement events until it reports the run finished. Stop
 * releases the machines, the enumeration watcher and the server process, while LoadDataFile and
 * ReadExperimentData turn a saved data file into per-fluor, per-well amplitude data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Diagnostics;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using System.Windows.Forms;
using BioRad.Common;
using BioRad.Common.DiagnosticsLogger;
using BioRad.Common.Enumeration;
using BioRad.Persistence;
using BioRad.PCR.Analysis;
using BioRad.PCR.Data.ExperimentalData2;
using BioRad.PCR.Data.ExperimentalDataNS;
using BioRad.PCR.Data.PlateSetups;
using BioRad.PCR.Machine;
using BioRad.PCR.RunControl;
using BioRad.WinCE.PCR.InstrumentData;
using CalculationLib;
using DeviceDriverLib.RunInfos;
using BioRad.WinCE.PCR.RemoteCommands;
using Cfx96DriverLoader.Emulation;
using Cfx96DriverLoader.DataExchange;

namespace Cfx96DriverLoader
{
    /// <summary>
    /// Calls from another application domain reach this single instance through a remoting proxy,
    /// because the class derives from MarshalByRefObject; InitializeLifetimeService sets how long
    /// that proxy stays valid.
    /// </summary>
    [Serializable]
    public class BioRadCfx96DriverLoader : MarshalByRefObject
    {
        /// <summary>
        /// Raised with a success flag and an error text when the watched run ends, and raised by
        /// StartVirtualRun with true and null without any instrument work.
        /// </summary>
        public event Action<bool, string> RunFinished;
        public event EventHandler RunPaused;
        public event EventHandler RunResumed;
        public event EventHandler RunStarted;
        /// <summary>
        /// This event and MeasureDataChanged pass on the watcher's data objects unchanged, without
        /// the watcher argument.
        /// </summary>
        public event Action<BioRadCfx96ExperimentStatusData> RunStatusChanged;
        public event Action<BioRadCfx96MeasureData> MeasureDataChanged;

        /// <summary>
        /// Lets the host show a dialog. ShowMessage returns DialogResult.None when no handler is
        /// attached, and ProcessValidationResults treats that as declining the warnings.
        /// </summary>
        public event Func<string, MessageBoxButtons, MessageBoxIcon, DialogResult> NeedMessageShow;
        /// <summary>
        /// The only log sink: Log adds a class prefix and drops the message when no handler is
        /// attached.
        /// </summary>
        public event Action<string> NeedLog;

        /// <summary>
        /// True while a machine with _deviceSerialNumber is connected. The connect loop in Start
        /// sets it, and every MachineChangeEvent refreshes it.
        /// </summary>
        private bool _isDeviceConnected;
        private bool _isInEmulationMode;
        private string _deviceSerialNumber;
        /// <summary>
        /// Milliseconds each connection try waits for the machine to appear: 10 * 1000 = 10000 ms,
        /// so two failed tries take about 20 seconds.
        /// </summary>
        private int _connectionTimeout = 10 * 1000;
        /// <summary>
        /// At most one watcher exists at a time. It is non-null from the end of StartRun until the
        /// watcher reports RunFinished, and pause, resume and stop act only while it is set.
        /// </summary>
        private ExperimentWatcher _currentExperimentWatcher;
        private EnumeratorWatcher m_WatcherFlagship;
        /// <summary>
        /// Set to -1 when the server process is launched here and to 99 when stopping finds the
        /// process still running.
        /// </summary>
        private int m_FlagshipServerExitCode;
        /// <summary>
        /// Holds either a process started by MaybeStartFlagshipServer or the first already running
        /// process with the configured name.
        /// </summary>
        private Process m_FlagshipServer;
        private DiscoveryServer _miniOpticonDiscovery;

        public bool IsDeviceConnected { get { return _isDeviceConnected; } }

        public BioRadCfx96DriverLoader()
        {
            // Application logging is set up at Warning level as soon as the loader is constructed,
            // before Start runs.
            CommonLib.ApplicationLogger.Initialize(CommonLib.LogLevel.Warning);
        }

        public override object InitializeLifetimeService()
        {
            // A zero InitialLeaseTime gives the remoting lease an infinite lifetime, so the proxy
            // the host holds does not expire between calls.
            ILease lease = (ILease) base.InitializeLifetimeService();
            lease.RenewOnCallTime = TimeSpan.FromSeconds(0);
            lease.InitialLeaseTime = TimeSpan.FromSeconds(0);

            return lease;
        }

        public bool Start(bool isInEmulationMode, string deviceSerialNumber)
        {
            Log("Start() started...");

            // Set device serial number...
            _deviceSerialNumber = deviceSerialNumber;

            // Subscribed before connecting, so connection changes during the wait are logged too;
            // Stop removes the handler, and calling Start twice adds it twice.
            MachineCollection.Instance.MachineChangeEvent += MachineCollectionOnMachineChangeEvent;

            try
            {
                _isInEmulationMode = isInEmulationMode;
                if (_isInEmulationMode)
                {
                    // In emulation the TestMode setting is written as "False" and the serial
                    // number is replaced by the simulated one, so the caller's serial number is
                    // not used.
                    ApplicationStateData.GetInstance[ApplicationStateData.Setting.TestMode] = false.ToString();
                    _deviceSerialNumber = "CFX96-SIM00";
                }

                // A user manager with no users ends the start here with false, before any file
                // copying or instrument discovery.
                int initUserCount = BioRad.UserManagement.UserAdminManager.Instance.UsersList.Count;
                if (initUserCount == 0)
                {
                    LogError("User can not be initialized.");
                    return false;
                }

                // The fluor and IST configuration files are copied only when the application state
                // allows real-time work.
                if (ApplicationStateData.GetInstance.CanDoRealTime)
                {
                    FileUtilities.CopyFluorConfigFile();
                    FileUtilities.CopyIstConfigFile();
                }
                CopyFilesToSharedDocFolder();

                // Connecting
                int retryCount = 1;

                // One stopwatch serves every try: it is restarted before each wait and stopped on
                // success or timeout.
                Stopwatch stopwatch = new Stopwatch();
                int maxRetryCount = 2;
                // Trace: retryCount starts at 1 and maxRetryCount is 2. Success on the first or
                // second try breaks out with retryCount 1 or 2, while two timeouts end the loop
                // with retryCount 3, which the check after the loop reports as failure.
                for (; retryCount <= maxRetryCount; retryCount++)
                {
                    Log(String.Format("Try №{0} connect to device with serial number \"{1}\".", retryCount, _deviceSerialNumber));

                    // The servers and emulation files are prepared again on each try.
                    // MaybeStartFlagshipServer replaces its watcher each time and attaches to a
                    // server process that is already running instead of starting a second one.
                    MaybeStartFlagshipServer(); // Prepare flagship instrument (=flagship startup)...
                    MaybeStartMiniOpticonDiscoveryServer(); // Prepare miniopticon instrument (=miniopticon startup)...
                    // Passing false queues each simulated enumeration on the thread pool instead
                    // of applying it before the wait below.
                    MaybeUpdateEmulation(false); // Prepare emulation...

                    // Prepare emulation connected instruments
                    if (_isInEmulationMode)
                    {
                        Log("Initialize emulationMode...");
                        // MaybeUpdateEmulation above runs before this file is written, so on the
                        // first try it reads whatever the simulated folder held earlier; the
                        // second try reads the file written here.
                        EmulationBuilder emulationBuilder = new EmulationBuilder();
                        emulationBuilder.AddCfx96Instrument(_deviceSerialNumber);
                        emulationBuilder.WriteSimulatedConnectedInstruments();
                    }

                    stopwatch.Restart();
                    bool currentTryOk = true;
                    // Wait all connections (iOptics reconnect (flagship in this case) could take 2-3 seconds)
                    while (!MachineCollection.Instance.GetAllConnectedMachines().Any(o => o.SerialNumber.SerialNumber == _deviceSerialNumber))
                    {
                        // The wait loop checks the connected machines repeatedly, with no sleep
                        // between checks, until the serial number appears or _connectionTimeout
                        // milliseconds have passed.
                        if (stopwatch.Elapsed.TotalMilliseconds > _connectionTimeout)
                        {
                            stopwatch.Stop();
                            LogError("Can not connect to device.");
                            currentTryOk = false;
                            break;
                        }
                    }

                    // Only a successful try sets _isDeviceConnected here. A timed-out try leaves
                    // the value MachineChangeEvent last set.
                    if (currentTryOk)
                    {
                        _isDeviceConnected = currentTryOk;
                        stopwatch.Stop();
                        break;
                    }
                }

                // retryCount only exceeds maxRetryCount when the loop ran out without a break,
                // that is when every try timed out.
                if (retryCount > maxRetryCount)
                {
                    LogError(String.Format("FAILED to connect to device with serial number \"{0}\".", _deviceSerialNumber));
                    return false;
                }

                Log(String.Format("Connected to device with serial number \"{0}\".", _deviceSerialNumber));
            }
            catch (Exception e)
            {
                // An exception thrown during the start is logged and reported as a failed start.
                LogException(e, "while loader starting");
                return false;
            }

            Log("Start() completed.");

            // True means the loader started; false is returned when there are no users, when both
            // connection tries fail or when an exception was caught and logged above.
            return true;
        }

        private void MachineCollectionOnMachineChangeEvent(object sender, EventArgs args)
        {
            // Cases traced: newly present logs a connect; absent now after being present logs a
            // disconnect; absent both times logs a failed connect; present both times logs
            // nothing.
            bool isDeviceConnectedCurr = MachineCollection.Instance.GetAllConnectedMachines().Any(o => o.SerialNumber.SerialNumber == _deviceSerialNumber);
            if (isDeviceConnectedCurr && !_isDeviceConnected)
                Log(String.Format("Connected to device \"{0}\".", _deviceSerialNumber));
            else
            {
                if (!isDeviceConnectedCurr)
                {
                    if (_isDeviceConnected)
                        Log(String.Format("Disconnected from device \"{0}\".", _deviceSerialNumber));
                    else
                        Log(String.Format("Can not connect to device \"{0}\".", _deviceSerialNumber));
                }
            }
            
            // Updated after logging so the comparisons above see the previous state.
            _isDeviceConnected = isDeviceConnectedCurr;
        }

        /// <summary>
        /// Returns null when the run was started and watched; otherwise returns a message and
        /// starts nothing. Checks run in this order: files, presence of the instrument, lid, model,
        /// busy states, self-test, validators, lid settings, data-file use, then the start itself.
        /// </summary>
        public string StartRun(PlateRunInfo runInfo, string protocolFilePath, string plateSetupFilePath, string pathToResults)
        {
            // Missing paths throw instead of returning a message like the other refusals.
            if (String.IsNullOrEmpty(protocolFilePath))
                throw new ArgumentNullException(protocolFilePath);
            if (String.IsNullOrEmpty(plateSetupFilePath))
                throw new ArgumentNullException(plateSetupFilePath);
            if (String.IsNullOrEmpty(pathToResults))
                throw new ArgumentNullException(pathToResults);
            
            // A file that does not exist yields null from OpenFile, and the start is refused.
            Protocol2 protocol = ReadProtocolFile(protocolFilePath);
            PlateSetup2 plateSetup = ReadPlateSetupFile(plateSetupFilePath);
            if (protocol == null || plateSetup == null)
                return "Файл протокола или планшета не найден.";
            // The bool result is not checked. A plate setup without an Experiment keeps its wells
            // unchanged and the run goes on with it.
            FillPlateSetup(runInfo, plateSetup);

            // The machine is looked up again by serial number, so a device that disconnected after
            // Start yields InstrumentNotFound here.
            Element connectedInstrument = MachineCollection.Instance.GetAllConnectedMachines().FirstOrDefault(o => o.SerialNumber.SerialNumber == _deviceSerialNumber);
            if (connectedInstrument == null)
                return MessagesRes.InstrumentNotFound;

            CyclerStatus cyclerStatus = connectedInstrument.Machine.CyclerStatus;
            if (cyclerStatus.IsLidOpen)
            {
                return MessagesRes.LidOpen;
            }

            // RunOption.StartAtPC makes StartAtInstrument false. A busy machine yields parameters
            // with only Machine set, and the busy-state checks below then return their messages.
            PrepareRunInstrumentParameters instrumentParameters 
                                            = GetInstrumentParameters(connectedInstrument.Machine, protocol, plateSetup, RunOption.StartAtPC, ExperimentalDataConventions.PCRExperimentType.QPCRHybOp);
            if (instrumentParameters == null)
                return MessagesRes.UnknownError;

            // Check device model
            int instrumentProductId = instrumentParameters.Machine.BaseUnitDevice.ProductId;
            
            // A base unit reporting the CFX2 cycler product id is accepted only when its alpha id
            // is AlphaId.c_96RealTime2Color.
            if (instrumentProductId.Equals(CommApi.c_CFX2Cycler_PID))
            {
                if (!instrumentParameters.Machine.BaseUnitDevice.AlphaId.AlphaIdNumber.Equals(AlphaId.c_96RealTime2Color))
                {
                    return MessagesRes.NotAValidInstrumentOrBlock;
                }
            }

            // Check device state before start
            if (instrumentParameters.Machine.IsRunningProtocol)
            {
                return String.Format(MessagesRes.BlockRunningProtocol, instrumentParameters.Machine.DisplayableName);
            }

            if (instrumentParameters.Machine.IsCalibrating)
            {
                return String.Format(MessagesRes.BlockRecalibrating, instrumentParameters.Machine.DisplayableName);
            }

            if (instrumentParameters.Machine.IsSynchronizing)
            {
                return String.Format(MessagesRes.BlockSynchronizing, instrumentParameters.Machine.DisplayableName);
            }
            
            // Self-test errors are checked only when a cycler status exists and the block is not a
            // MiniOpticon, or it is one whose server is running.
            if (instrumentParameters.Machine.CyclerStatus.HasValue
                && (instrumentParameters.Machine.BaseUnitDevice.BlockType != Blocks.MiniOpticon
                    || instrumentParameters.Machine.CyclerStatus.IsServerRunning))
            {
                if (instrumentParameters.Machine.CyclerStatus.Hc12SelfTestErrorNumber != 0)
                {
                    return "Error";
                }

                // The ORM post-self-test error counts only for a real-time protocol, while the
                // HC12 error above counts for every protocol.
                if (instrumentParameters.Protocol != null && instrumentParameters.Protocol.IsRealTime)
                {
                    if (instrumentParameters.Machine.CyclerStatus.OrmPostSelfTestErrorNumber != 0)
                    {
                        return "Error";
                    }
                }
            }

            // ProcessValidationResults reads ValidationResultsList after these two calls, and any
            // non-empty text it returns refuses the start.
            PrepareRun.ValidateRunParameters(instrumentParameters);
            PrepareRun.ValidateFirmwareVersion(instrumentParameters);

            string validationResultMessage = ProcessValidationResults(instrumentParameters);
            if (!String.IsNullOrEmpty(validationResultMessage))
            {
                return validationResultMessage;
            }

            if (protocol.IsRealTime && instrumentParameters.Machine.BaseUnitDevice.IsRealTimeBlock)
            {
                // GetInstrumentParameters filled LidForce and LidPosition from the same device's
                // values. A parsed value that differs from the device's current one refuses the
                // start, and Enum.Parse throws on text that names no enum member.
                if (!String.IsNullOrEmpty(instrumentParameters.LidForce)
                    && (RemoteCommand.LidForceOptions) Enum.Parse(typeof (RemoteCommand.LidForceOptions),
                        instrumentParameters.LidForce, true) != instrumentParameters.Machine.BaseUnitDevice.LidForce)
                {
                    return "Открыта крышка";
                }
                if (!String.IsNullOrEmpty(instrumentParameters.LidPosition)
                    && (RemoteCommand.LidPositions) Enum.Parse(typeof (RemoteCommand.LidPositions),
                        instrumentParameters.LidPosition, true) != instrumentParameters.Machine.BaseUnitDevice.LidPosition)
                {
                    return "Открыта крышка";
                }
            }

            string fileName;
            // The results path is checked for use by another run only for a real-time protocol on
            // a real-time block.
            if (protocol.IsRealTime && instrumentParameters.Machine.BaseUnitDevice.IsRealTimeBlock
                && RunManager.IsDataFileUsed(pathToResults, out fileName))
            {
                return "Файл данных уже используется.";  // " ...<filename> is in use."
            }
            instrumentParameters.DataFileName = pathToResults;

            // Prepare start
            if (!protocol.IsRealTime || !instrumentParameters.Machine.BaseUnitDevice.IsRealTimeBlock 
                || !String.IsNullOrEmpty(instrumentParameters.DataFileName))
            {
                // pathToResults was checked non-empty at the top and copied into DataFileName, so
                // the condition above always holds and this block always runs.
                instrumentParameters.MJPlateSetupFilename = string.Empty;
                
                // Start the run
                Results result = RunManager.StartRun(instrumentParameters, string.Empty, string.Empty);
                // A failed start returns its message before any watcher is created, so nothing is
                // left to stop.
                if (result.IsFailed())
                {
                    return result.Message;
                }
            }
            
            // RunStarted is set on the parameters by the RunManager call. The machine's
            // RunDataFile is set only when it is true, and GetPlateInformation runs only when a
            // plate was cloned in GetInstrumentParameters.
            if (instrumentParameters.RunStarted)
            {
                ArrayList experiments = new ArrayList();
                if (instrumentParameters.Plate != null)
                {
                    string sampleName;
                    PrepareRun.GetPlateInformation(instrumentParameters.Plate, out sampleName, out experiments);
                }

                instrumentParameters.Machine.RunDataFile = instrumentParameters.DataFileName;
            }


            // Watch after experiment
            StartExperimentWatcher(instrumentParameters);

            // The watcher is created whether or not RunStarted was set, and the RunStarted event
            // is raised only after the watcher is watching.
            if (RunStarted != null)
                RunStarted(this, EventArgs.Empty);

            return null;
        }

        /// <summary>
        /// NextStep and NextCycle return null without sending anything to the instrument.
        /// </summary>
        public string NextStep()
        {
            return null;
        }

        public string NextCycle()
        {
            return null;
        }

        public string StopRun()
        {
            try
            {
                // Stop, resume and pause all do nothing without an active watcher. They return
                // null on success and the exception's message when the command fails.
                if (_currentExperimentWatcher != null)
                    _currentExperimentWatcher.StopExperiment();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return null;
        }

        public string ResumeRun()
        {
            try
            {
                if (_currentExperimentWatcher != null)
                    _currentExperimentWatcher.ResumeExperiment();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return null;
        }

        public string PauseRun()
        {
            try
            {
                if (_currentExperimentWatcher != null)
                    _currentExperimentWatcher.PauseExperiment();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Teardown order: unsubscribe from machine changes, stop the status thread, then give each
        /// connected machine marker files in its RipDirectory before disposing it. After that the
        /// machine collection is closed, the flagship server is stopped and the temp directory is
        /// deleted.
        /// </summary>
        public void Stop()
        {
            MachineCollection.Instance.MachineChangeEvent -= MachineCollectionOnMachineChangeEvent;

            MachineCollection.Instance.StopStatusThread();
            List<Element> connectedInstruments = MachineCollection.Instance.GetAllConnectedMachines();

            foreach (Element element in connectedInstruments)
            {
                if (element != null)
                {
                    IMachine machine = element.Machine;
                    if (machine != null)
                    {
                        if (machine.CyclerStatus.HasValue)
                        {
                            // The "LocalProtocolRunExit" marker is created only while a local
                            // protocol runs, and the "stop" marker is created for every non-null
                            // machine, whether or not a status exists.
                            if (machine.CyclerStatus.IsLocalProtocolRunning)
                                Rip.CreateMarker(Path.Combine(machine.RipDirectory, "LocalProtocolRunExit"));
                        }
                        Rip.CreateMarker(Path.Combine(machine.RipDirectory, "stop"));

                        machine.Dispose();
                    }
                }
            }

            // Close iOL stuff
            MachineCollection.Instance.Close();
            // The server process is asked to stop only when MachineCollection reports no busy
            // machines; the watcher is released in either case.
            MaybeStopFlagshipServer();
            // Deletes the whole temp directory, and any error is ignored.
            DeleteAllFilesInApplicationTempDirectory();
        }

        public void StartVirtualRun()
        {
            // Reports a successful finish at once without talking to the instrument, through the
            // same RunFinished event a watched run uses.
            FinishRun(true, null);
        }

        #region Private methods

        #region Start run

        private void FinishRun(bool isSuccess, string info)
        {
            // Raises RunFinished only when a handler is attached.
            if (RunFinished != null)
                RunFinished(isSuccess, info);
        }

        /// <summary>
        /// Builds the run parameters for one machine. A null or busy machine gets only Machine set;
        /// otherwise lid, volume and protocol values are filled, and a plate is attached for
        /// real-time runs.
        /// </summary>
        private PrepareRunInstrumentParameters GetInstrumentParameters(
            IMachine machine, Protocol2 protocol, IPlateSetup plate,
            RunOption runOption, ExperimentalDataConventions.PCRExperimentType type)
        {
            PrepareRunInstrumentParameters instrumentParameters = new PrepareRunInstrumentParameters();
            instrumentParameters.Machine = machine;

            if (machine != null && !machine.IsBusy)
            {
                // The zero ramp rate, NaN step temperature and empty Id are fixed starting values,
                // and none of them comes from the protocol.
                instrumentParameters.RampRate = 0.0;
                instrumentParameters.CyclerMode = CyclerMode.RunProtocol;
                instrumentParameters.InstrumentDisplayName = machine.DisplayableName;
                instrumentParameters.Volume = protocol.Volume;
                instrumentParameters.LidTemperature = protocol.LidTemperature;
                instrumentParameters.LidForce = machine.BaseUnitDevice.LidForce.ToString();
                instrumentParameters.LidPosition = machine.BaseUnitDevice.LidPosition.ToString();
                instrumentParameters.Id = string.Empty;
                instrumentParameters.StepTemperature = double.NaN;
                instrumentParameters.ExperimentType = type;

                // True when the protocol volume differs from the block's maximum volume; for
                // example, 20 against a maximum of 50 gives true.
                instrumentParameters.SystemChangedSampleVolume
                    = machine.BaseUnitDevice.AlphaId.MaximumVolume != protocol.Volume;

                PrepareRun.GetProtocolForInstrument(protocol, instrumentParameters);

            // Reads instrumentParameters.Protocol as it stands after GetProtocolForInstrument.
            // When the block or that protocol is not real-time, Plate stays null.
            if (instrumentParameters.Machine.BaseUnitDevice.IsRealTimeBlock && instrumentParameters.Protocol.IsRealTime)
            {
                PlateSetup2 mjPlateSetup = plate as PlateSetup2;
                
                // plate must be a PlateSetup2 at this point; StartRun always passes the one read
                // from the plate setup file.
                instrumentParameters.Plate = mjPlateSetup.Clone() as IPlateSetup;

                string plateFileName 
                                = ((IPersistable)instrumentParameters.Plate).Header.FullyQualifiedName;
            }

                // Only RunOption.StartAtInstrument sets this to true; StartRun passes StartAtPC,
                // so it is false here.
                instrumentParameters.StartAtInstrument = runOption == RunOption.StartAtInstrument;
            }

            return instrumentParameters;
        }

        /// <summary>
        /// Turns the validators' results into a refusal text or null. Any failed result refuses the
        /// start outright, and warnings are shown in a dialog where only OK lets the start go on.
        /// </summary>
        private string ProcessValidationResults(PrepareRunInstrumentParameters instrumentParameters)
        {
            // An empty list means nothing was reported, and the start may continue.
            if (instrumentParameters.ValidationResultsList.Count == 0)
            {
                return null;
            }

            // The dictionary holds one key, the machine's display name, so every instrument list
            // built below names that single instrument.
            Dictionary<String, List<Results>> listOfValidationResults = new Dictionary<string, List<Results>>();
            listOfValidationResults.Add(instrumentParameters.Machine.DisplayableName, instrumentParameters.ValidationResultsList);

            Dictionary<string, List<string>> invalidParameters = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> warnings = new Dictionary<string, List<string>>();
            List<string> instrumentNames = null;

            foreach (string key in listOfValidationResults.Keys)
            {
                List<Results> results = listOfValidationResults[key];
                if (results != null)
                {
                    foreach (Results result in results)
                    {
                        if (result != null)
                        {
                            // Failed results are grouped by message. For example, two failures
                            // with the same message give one entry whose list holds the display
                            // name twice.
                            if (result.IsFailed())
                            {
                                if (invalidParameters.ContainsKey(result.Message))
                                {
                                    instrumentNames = invalidParameters[result.Message];
                                    if (instrumentNames == null)
                                        instrumentNames = new List<string>();
                                    instrumentNames.Add(key);
                                }
                                else
                                {
                                    instrumentNames = new List<string>();
                                    instrumentNames.Add(key);
                                    invalidParameters.Add(result.Message, instrumentNames);
                                }
                            }
                            else if (!result.ResultCode.Equals(ResultCode.Success) && !result.ResultCode.Equals(ResultCode.OK))
                            {
                                // A result that has not failed but whose code is neither Success
                                // nor OK counts as a warning, grouped by message the same way as
                                // the failures.
                                if (warnings.ContainsKey(result.Message))
                                {
                                    instrumentNames = warnings[result.Message];
                                    if (instrumentNames == null)
                                        instrumentNames = new List<string>();
                                    instrumentNames.Add(key);
                                }
                                else
                                {
                                    instrumentNames = new List<string>();
                                    instrumentNames.Add(key);
                                    warnings.Add(result.Message, instrumentNames);
                                }
                            }
                        }
                    }
                }
            }

            // Failures take priority: their messages are joined with line breaks and returned
            // without any dialog, so warnings are then ignored.
            if (invalidParameters.Count > 0)
            {
                StringBuilder message = new StringBuilder();

                foreach (string invalidParameter in invalidParameters.Keys)
                {
                    StringBuilder instrumentsList = new StringBuilder();
                    instrumentNames = invalidParameters[invalidParameter];
                    if (instrumentNames != null)
                    {
                        foreach (string instrument in instrumentNames)
                        {
                            if (instrumentsList.Length > 0) instrumentsList.Append(", ");
                            instrumentsList.Append(instrument);
                        }
                    }
                    if (message.Length > 0)
                    {
                        message.Append(Environment.NewLine);
                    }

                    // StringUtility.FormatString gets the message and the joined instrument names;
                    // each failure becomes one line of the returned text.
                    message
                        .Append(StringUtility.FormatString("Возникли следующие ошибки при запуске постановки: {0}", invalidParameter, instrumentsList.ToString()));
                }

                return message.ToString();
            }

            // Warnings are reached only when no result failed.
            if (warnings.Count > 0)
            {
                if (warnings.Count > 0)
                {
                    StringBuilder message = new StringBuilder();

                    foreach (string warning in warnings.Keys)
                    {
                        StringBuilder instrumentsList = new StringBuilder();
                        instrumentNames = warnings[warning];
                        if (instrumentNames != null)
                        {
                            foreach (string instrument in instrumentNames)
                            {
                                if (instrumentsList.Length > 0) instrumentsList.Append(", ");
                                instrumentsList.Append(instrument);
                            }
                        }
                        if (message.Length > 0)
                        {
                            message.Append(Environment.NewLine);
                        }
                        message
                            .Append(StringUtility.FormatString(
                                "Возникли следующие ошибки при запуске постановки:\n {0}",
                                warning,
                                instrumentsList.ToString()));
                    }

                    // Only OK lets the start continue. Cancel, and DialogResult.None when no
                    // NeedMessageShow handler is attached, both return the refusal text.
                    if (ShowMessage(message.ToString(), MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
                    .Equals(DialogResult.OK))
                    {
                        return null;
                    }
                    return "Возникли ошибки при запуске постановки!";
                }
            }

            return null;
        }

        #endregion

        #region Support methods (colapsed by default)

        /// <summary>
        /// Rebuilds the plate from the run info: the first Experiment loses all its wells and gets
        /// the Quantitation type, number 1 and the run id as name, then one well is created for
        /// each position of the geometry. Returns false, changing nothing, when there is no
        /// Experiment.
        /// </summary>
        private bool FillPlateSetup(PlateRunInfo info, PlateSetup2 plateSetup)
        {
            if (!plateSetup.Experiments.OfType<Experiment>().Any())
            {
                return false;
            }

            Experiment experiment = plateSetup.Experiments.OfType<Experiment>().First();
            Well[] wells = experiment.Wells.ToArray();
            // The wells are copied to an array first so they can be removed from the experiment
            // that is being read.
            experiment.RemoveWells(wells);
            experiment.ExperimentType = PlateSetupConventions.ExperimentTypes.Quantitation;

            experiment.Number = 1;
            experiment.Name = info.RunId.ToString();

            // Points are keyed by Position, and ToDictionary throws ArgumentException when two
            // points share a position.
            var wellInfos = info.Points.ToDictionary(p => p.Position);

            // Every well position of the geometry is created, 96 wells for a 96-well plate;
            // positions with no point get a null sample name. Point positions count from 1.
            for (int index = 0; index < plateSetup.Geometry.WellCount; index++)
            {
                string sampleName = null;
                PointInfo pointInfo;
                if (wellInfos.TryGetValue(index + 1, out pointInfo))
                {
                    sampleName = pointInfo.Name;
                }
                // Position is zero-based here: index 4 looks up the point at position 5.
                CreateWell(plateSetup, index, sampleName);
            }

            return true;
        }

        /// <summary>
        /// Redefined configuration plate.
        /// </summary>
        protected Well CreateWell(PlateSetup2 plateSetup, int position, string sampleName)
        {
            // Create a well
            Well well = plateSetup.CreateWell(position, position);
            // The well name and every sample id below are null for a position that has no point.
            well.WellName = sampleName;
            // Create wellsample and add to well and experiment
            foreach (Experiment experiment in plateSetup.Experiments.OfType<Experiment>())
            {
                foreach (Fluorophor fluor in experiment.Fluors)
                {
                    // Each well gets one sample per fluor of every experiment, with the sample id
                    // set to the sample name. For example, a well with two fluors gets two
                    // samples named after its point.
                    WellSample wellSample = plateSetup.CreateWellSample(1, fluor, well.OldWellIndex, well.PlateIndex, PlateSetupConventions.SampleType.Unknown);
                    wellSample.SampleId = sampleName;
                    well.AddWellSample(wellSample);
                }
                // The same well is added to every Experiment of the setup, not only to the one
                // FillPlateSetup cleared.
                experiment.AddWell(well);
            }

            return well;
        }

        #endregion



        #region Current experiment watching
        /// <summary>
        /// Creates the single watcher, wires its events to the relays below and starts it. Handlers
        /// are attached before StartWatch, so events raised by the first status reads are not lost.
        /// </summary>
        private void StartExperimentWatcher(PrepareRunInstrumentParameters instrumentParameters)
        {
            // A watcher is cleared only when it reports RunFinished, so a StartRun made while an
            // earlier run is still watched throws here.
            if (_currentExperimentWatcher != null)
                throw new InvalidOperationException("Only one experiment is alowed at one moment.");

            _currentExperimentWatcher = new ExperimentWatcher(instrumentParameters);

            _currentExperimentWatcher.RunFinished += CurrentExperimentWatcherRunFinished;
            _currentExperimentWatcher.RunPaused += CurrentExperimentWatcherRunPaused;
            _currentExperimentWatcher.RunResumed += CurrentExperimentWatcherRunResumed;
            _currentExperimentWatcher.RunStatusChanged += CurrentExperimentWatcherRunStatusChanged;
            _currentExperimentWatcher.MeasureDataChanged += CurrentExperimentMeasureDataChanged;
            _currentExperimentWatcher.NeedLog += CurrentExperimentWatcherOnNeedLog;

            _currentExperimentWatcher.StartWatch();
        }

        /// <summary>
        /// Watcher log lines go through Log and so get this class's prefix.
        /// </summary>
        private void CurrentExperimentWatcherOnNeedLog(string message)
        {
            Log(message);
        }

        /// <summary>
        /// This relay and the three below pass each watcher event to the host's event only when a
        /// handler is attached, dropping the watcher argument.
        /// </summary>
        private void CurrentExperimentMeasureDataChanged(ExperimentWatcher experimentWatcher,
                                                                BioRadCfx96MeasureData bioRadCfx96MeasureData)
        {
            if (MeasureDataChanged != null)
                MeasureDataChanged(bioRadCfx96MeasureData);
        }

        private void CurrentExperimentWatcherRunStatusChanged(ExperimentWatcher experimentWatcher,
                                                              BioRadCfx96ExperimentStatusData statusData)
        {
            if (RunStatusChanged != null)
                RunStatusChanged(statusData);
        }

        private void CurrentExperimentWatcherRunResumed(ExperimentWatcher experimentWatcher)
        {
            if (RunResumed != null)
                RunResumed(this, EventArgs.Empty);
        }

        private void CurrentExperimentWatcherRunPaused(ExperimentWatcher experimentWatcher)
        {
            if (RunPaused != null)
                RunPaused(this, EventArgs.Empty);
        }

        private void CurrentExperimentWatcherRunFinished(ExperimentWatcher experimentWatcher, bool success, string error)
        {
            // The watcher is detached and cleared before RunFinished is raised, so a handler can
            // call StartRun again without hitting the one-experiment check.
            StopExperimentWatcher();

            if (RunFinished != null)
                RunFinished(success, error);
        }

        private void StopExperimentWatcher()
        {
            // StopWatch runs before unsubscribing; a field left null by an earlier finish would
            // make this call throw.
            _currentExperimentWatcher.StopWatch();

            _currentExperimentWatcher.RunFinished -= CurrentExperimentWatcherRunFinished;
            _currentExperimentWatcher.RunPaused -= CurrentExperimentWatcherRunPaused;
            _currentExperimentWatcher.RunResumed -= CurrentExperimentWatcherRunResumed;
            _currentExperimentWatcher.RunStatusChanged -= CurrentExperimentWatcherRunStatusChanged;
            _currentExperimentWatcher.MeasureDataChanged -= CurrentExperimentMeasureDataChanged;
            _currentExperimentWatcher.NeedLog -= CurrentExperimentWatcherOnNeedLog;

            _currentExperimentWatcher = null;
        }
        #endregion


        #region Flagship discovery
        /// <summary>
        /// Watches the flagship enumeration file and makes sure one flagship server process exists,
        /// starting it with a quoted argument list when none runs. When a server was started or
        /// attached outside simulation, a new enumeration is requested at the end.
        /// </summary>
        private void MaybeStartFlagshipServer()
        {
            bool flag = false;          // flag for start file operation complete
            string path = string.Empty;

            bool isSimulation = false;

            if (_isInEmulationMode)
            {
                 isSimulation = true;
            }

            try
            {
                try
                {
                    // the flagship folder and file name
                    path = EnumerationUtils.GetEnumeratedConnectedInstrumentsFolderName();
                    
                    // simulating
                    if (isSimulation)
                    {
                        // In emulation the watcher watches the simulated folder instead of the
                        // enumerated one.
                        path = ApplicationPath.SimulatedConnectedInstrumentsFolderPath();       
                    }

                    // Keeps folder flagship
                    var directoryFlagship = path;

                    // Validate
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // Flagship watcher (just set event); one left by an earlier try is released first
                    if (m_WatcherFlagship != null)
                    {
                        // The handler is removed before disposal so a watcher from an earlier try
                        // no longer feeds MachineCollection.
                        m_WatcherFlagship.EnumerationEvent -= EnumerationServiceHandler;
                        m_WatcherFlagship.Dispose();
                    }
                    NewEnumerationInfoEventHandler handlerFlagship = EnumerationServiceHandler;
                    // Watches the flagship connected-instruments file in the chosen folder for the
                    // Flagship block type, and its events go to EnumerationServiceHandler.
                    m_WatcherFlagship = new EnumeratorWatcher(path, ApplicationPath.FlagshipConnectedInstrumentsFilename(), Blocks.Flagship);
                    m_WatcherFlagship.EnumerationEvent += new NewEnumerationInfoEventHandler(handlerFlagship);

                    // Check process already run
                    string flagshipCommandFileName = ApplicationStateData.GetInstance[ApplicationStateData.Setting.StartFlagshipServerCommand].ToString();
                    path = Path.Combine(ApplicationPath.DirectoryPath, flagshipCommandFileName);
                    // Running processes are matched by the configured command's file name without
                    // its extension.
                    Process[] lst = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(flagshipCommandFileName));

                    if (lst.Length == 0)
                    {
                        // deleting old file to avoid FileSystemWathes to raise EnumerationEvent
                        if (!isSimulation)
                        {
                            // Outside simulation an old enumeration file is deleted before a new
                            // server starts.
                            string fileFlagship = Path.Combine(directoryFlagship, ApplicationPath.FlagshipConnectedInstrumentsFilename());
                            if (File.Exists(fileFlagship))
                            {
                                FileUtilities.DeleteFile(fileFlagship);
                            }
                        }

                        // Sets the configuration process
                        StringBuilder arguments = new StringBuilder();

                        // Starting flagship server
                        m_FlagshipServerExitCode = -1;
                        m_FlagshipServer = new Process();
                        m_FlagshipServer.StartInfo.FileName = path;


                        // If there is no place where the configuration to written, is created the new
                        if (!Directory.Exists(ApplicationPath.InstrumentDirectory))
                        {
                            Directory.CreateDirectory(ApplicationPath.InstrumentDirectory);
                        }

                        // RepositoryFolder
                        arguments.Append('"');
                        // The command line holds six quoted, space-separated values in order:
                        // instrument directory, enumeration folder, flagship file name, emulation
                        // flag as True or False, the shared-location flag (always False), and the
                        // doNotStopUsb setting.
                        arguments.Append(ApplicationPath.InstrumentDirectory);
                        arguments.Append('"');

                        // Create if missing directory fot Flagship
                        path = EnumerationUtils.GetEnumeratedConnectedInstrumentsFolderName();
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        arguments.Append(' ');
                        arguments.Append('"');
                        arguments.Append(path);
                        arguments.Append('"');

                        // Name Flagship file
                        arguments.Append(' ');
                        arguments.Append('"');
                        arguments.Append(ApplicationPath.FlagshipConnectedInstrumentsFilename());
                        arguments.Append('"');

                        // Emulation
                        arguments.Append(' ');
                        arguments.Append('"');
                        arguments.Append(isSimulation.ToString());
                        arguments.Append('"');

                        // ArePathInSharedLocation
                        bool arePathInSharedLocation = false;
                        arguments.Append(' ');
                        arguments.Append('"');
                        arguments.Append(arePathInSharedLocation.ToString());
                        arguments.Append('"');

                        // Stop flag
                        string doNotStopUsb = ApplicationStateData.GetInstance[ApplicationStateData.Setting.doNotStopUsb];
                        if (string.IsNullOrEmpty(doNotStopUsb))
                        {
                            // An empty or missing doNotStopUsb setting is passed as "0".
                            doNotStopUsb = "0";
                        }
                        
                        arguments.Append(' ');
                        arguments.Append('"');
                        arguments.Append(doNotStopUsb);
                        arguments.Append('"');

                        m_FlagshipServer.StartInfo.Arguments = arguments.ToString();
                        // No window and no shell; EnableRaisingEvents lets the Process raise its
                        // Exited event.
                        m_FlagshipServer.StartInfo.CreateNoWindow = true;
                        m_FlagshipServer.StartInfo.UseShellExecute = false;
                        m_FlagshipServer.EnableRaisingEvents = true;
                        
                        // This is the same "shutdown" marker MaybeStopFlagshipServer creates when
                        // stopping. It is removed before the new process starts.
                        string fileName = Path.Combine(ApplicationPath.InstrumentDirectory, "shutdown");
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                        
                        // Starting command
                        flag = m_FlagshipServer.Start();
                    }
                    else
                    {
                        if (lst.Length > 0)
                        {
                            // An existing process is attached instead of starting another, and
                            // flag is set as if it had been started.
                            m_FlagshipServer = lst[0];
                            flag = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // The exception goes to Start's catch, so Start logs it and returns false. The
                    // finally still runs, with flag false, so no enumeration is requested.
                    throw;
                }
            }

            finally
            {
                if (flag && !isSimulation)
                {
                    // Requesting an enumeration here makes the watcher report the current
                    // instruments without waiting for the file to change.
                    m_WatcherFlagship.NewEnumeration();
                }
            }
        }

        /// <summary>
        /// Releases the flagship watcher and, when no machine is busy, asks the server to stop by
        /// creating the "shutdown" marker, waits for the process to leave and removes the
        /// enumeration file. Errors are ignored.
        /// </summary>
        private void MaybeStopFlagshipServer()
        {
            if (m_WatcherFlagship != null)
            {
                m_WatcherFlagship.EnumerationEvent -= EnumerationServiceHandler;
                m_WatcherFlagship.Dispose();
            }
            // Cleared even when it was already null, so MaybeStartFlagshipServer later builds a
            // new watcher.
            m_WatcherFlagship = null;
            // If there aren't running instruments then stop a process
            if (MachineCollection.Instance.BusyCount == 0)
            {
                try
                {
                    try
                    {
                        if (m_FlagshipServer != null)
                        {
                            if (!m_FlagshipServer.HasExited)
                            {
                                // Records 99 when the process is still running at the time of the
                                // stop request.
                                m_FlagshipServerExitCode = 99;
                            }

                            // Lets create a file shutdown
                            
                            // create instrument folder
                            if (!Directory.Exists(ApplicationPath.InstrumentDirectory))
                            {
                                Directory.CreateDirectory(ApplicationPath.InstrumentDirectory);
                            }

                            string fileNameFlagship = Path.Combine(ApplicationPath.InstrumentDirectory, "shutdown");
                            
                            // An empty file is enough as the marker: it is created and closed at
                            // once, and an existing one is kept.
                            if (!File.Exists(fileNameFlagship))
                            {
                                // To keep the file shutdown
                                using (File.Open(fileNameFlagship, FileMode.Create))
                                { }
                            }
                            // poll, until end of work over Flagship
                            
                            // time of poll
                            int sleepMilliseconds = 250;

                            // FlagshipHttpServer work time max 10 min
                            // 10 * 60 * 1000 = 600 000   // milliseconds  
                            int sleepCount = 2400;      
                            
                            // name of iptics flagship process
                            string processFlagship = Path.GetFileNameWithoutExtension(ApplicationStateData.GetInstance[ApplicationStateData.Setting.StartFlagshipServerCommand].ToString());
                            // Worked numbers: with sleepCount 2400 and 250 ms per sleep, the loop
                            // checks up to 2401 times, about 600 seconds, ending as soon as no
                            // process with the configured name is left.
                            do
                            {
                                if (Process.GetProcessesByName(processFlagship).Length == 0)
                                {
                                    // This return leaves the whole method, so the enumeration file
                                    // below is removed only when the poll runs out or throws, or
                                    // when m_FlagshipServer is null.
                                    return;
                                }
                                Thread.Sleep(sleepMilliseconds);
                            }
                            while (sleepCount-- > 0);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Remove file current instruments iptics
                    string directory = EnumerationUtils.GetEnumeratedConnectedInstrumentsFolderName();
                    // The path variable is reused, first for the folder and then for the flagship
                    // file inside it.
                    if (Directory.Exists(directory))
                    {
                        directory = Path.Combine(directory, ApplicationPath.FlagshipConnectedInstrumentsFilename());
                        if (File.Exists(directory))
                        {
                            FileUtilities.DeleteFile(directory);
                        }
                    }
                }
                catch
                {
                }
            }
        }
        #endregion

        #region MiniOpticon discovery
        /// <summary>
        /// Starts the MiniOpticon discovery server on the configured URI, with enumeration results
        /// going to EnumerationServiceHandler and an empty handler as the third argument. Any
        /// exception is caught and ignored, so Start continues without it.
        /// </summary>
        public void MaybeStartMiniOpticonDiscoveryServer()
        {
            NewEnumerationInfoEventHandler handlerMiniOpticon = EnumerationServiceHandler;
            string httpMessageHandlerUrl = ApplicationStateData.GetInstance[ApplicationStateData.Setting.MiniOpticonDiscoveryHttpMessageRouterUri].ToString();
            try
            {
                _miniOpticonDiscovery = new DiscoveryServer(httpMessageHandlerUrl, handlerMiniOpticon, (o, e) => { });

                // The value is read and discarded; an exception from reading it is caught by the
                // same empty handler.
                _miniOpticonDiscovery.IsServerRunning.ToString();
            }
            catch (Exception)
            {        
            }
        }
        #endregion


        #region Simulation update
        /// <summary>
        /// In emulation, reads each simulated connected-instruments file that exists and passes its
        /// text to MachineCollection as if the enumeration server had reported it. Outside
        /// emulation it does nothing.
        /// </summary>
        private void MaybeUpdateEmulation(bool waitForUpdate)
        {
            if (_isInEmulationMode)
            {
                string[] paths = new string[] {
                    Path.Combine(ApplicationPath.SimulatedConnectedInstrumentsFolderPath(), ApplicationPath.MiniOpticonConnectedInstrumentsFilename()),
                    Path.Combine(ApplicationPath.SimulatedConnectedInstrumentsFolderPath(), ApplicationPath.FlagshipConnectedInstrumentsFilename())
                };
                // Index-aligned with paths: the first file is tagged MiniOpticon and the second
                // Flagship.
                Blocks[] blocksArr = new Blocks[] { Blocks.MiniOpticon, Blocks.Flagship };
                for (int index = 0; index < paths.Length; index++)
                {
                    if (File.Exists(paths[index]))
                    {
                        string text = string.Empty;
                        // FileShare.ReadWrite lets the file be read while another writer still
                        // holds it open.
                        using (FileStream stream = File.Open(paths[index], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                text = reader.ReadToEnd();
                            }
                        }
                        NewEnumerationInfoEventArgs simulationTargetInfo = new NewEnumerationInfoEventArgs(text, blocksArr[index]);
                        // true applies the update on this thread before returning; false, as Start
                        // passes, queues it on the thread pool.
                        if (waitForUpdate)
                        {
                            this.MachineCollectionUpdate(simulationTargetInfo);
                        }
                        else
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(this.MachineCollectionUpdate), simulationTargetInfo);
                        }
                    }
                }
            }
        }

        private void EnumerationServiceHandler(object sender, NewEnumerationInfoEventArgs e)
        {
            // Queued so the thread raising the enumeration event does not wait for
            // UpdateConnectedMachines.
            ThreadPool.QueueUserWorkItem(MachineCollectionUpdate, e);
        }

        private void MachineCollectionUpdate(object stateInfo)
        {
            NewEnumerationInfoEventArgs simulationTargetInfo = stateInfo as NewEnumerationInfoEventArgs;
            // Empty or missing enumeration text is ignored, so MachineCollection keeps its current
            // machines.
            if (simulationTargetInfo.m_enumerationInfo != null && simulationTargetInfo.m_enumerationInfo.Length > 0)
            {
                MachineCollection.Instance.UpdateConnectedMachines(simulationTargetInfo);
            }
        }
        #endregion



        #region Update experiment at edit
    
        /// <summary>
        /// Picks a reader by file extension, wraps the data in a DataAccessHelper and runs the
        /// stand-alone analysis for the first well group and first data-reading step. The file must
        /// have a recognized extension and load successfully, because dataAccessHelper is indexed
        /// below.
        /// </summary>
        public DataAnalysisEngine LoadDataFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            try
            {
                DiagnosticsLog diagLog = DiagnosticsLogService.GetService.GetDiagnosticsLog(WellKnownLogName.DiagLoggerConfig);

                DataAccessHelper dataAccessHelper = null;
                ListDictionary dataMap = new ListDictionary();
                dataMap.Clear();
                dataMap.Add("DiagnosticsLogger", diagLog);
                string originalPersistenceFormat = string.Empty;
                    
                string opdExt = PersistenceUtility.MJTADFileExtension;
                string edoExt = PersistenceUtility.EDOFileExtension;
                string edo2Ext = PersistenceUtility.EDO2FileExtension;
                string myEdoExt = PersistenceUtility.MyiQEDOFileExtension;

                // Four recognized extensions map to three formats: the EDO and MyiQ EDO extensions
                // share one, and MJTAD and EDO2 each have their own.
                if (fileName.EndsWith(edoExt, StringComparison.InvariantCultureIgnoreCase) // File extension .edo (Old OMDM Format)
                    || fileName.EndsWith(myEdoExt, StringComparison.InvariantCultureIgnoreCase))// File extension .edoy (My-iQ DEMO <<--->> MyIQService)
                    originalPersistenceFormat = edoExt;
                else if (fileName.EndsWith(opdExt, StringComparison.InvariantCultureIgnoreCase)) // File extension .mjtad (Offline Program)
                    originalPersistenceFormat = opdExt;
                else if (fileName.EndsWith(edo2Ext, StringComparison.InvariantCultureIgnoreCase)) // File extension .edo2 (OMDM 6.0)
                    originalPersistenceFormat = edo2Ext;

                ExperimentalData experimentalData = null;
                object fileData = null;

                if (fileName.EndsWith(PersistenceUtility.EDOFileExtension, StringComparison.InvariantCultureIgnoreCase) // File extension .edo (Old OMDM Format)
                    || fileName.EndsWith(PersistenceUtility.MyiQEDOFileExtension, StringComparison.InvariantCultureIgnoreCase)) // File extension .edoy(My-iQ DEMO <-->> MyIQService)
                {
                    fileData = OpenFile<ExperimentalData>(fileName);
                    if (fileData != null)
                    {
                        experimentalData = fileData as ExperimentalData;
                        // Only files read through OpenFile as ExperimentalData get
                        // CompleteMappingFromLegacyVersion before the helper is built.
                        experimentalData.CompleteMappingFromLegacyVersion();
                        dataAccessHelper = new DataAccessHelper(experimentalData);

                        dataMap.Add("OPD", originalPersistenceFormat);
                        dataMap.Add("EDO", fileData);
                        dataMap.Add("DataAccessHelper", dataAccessHelper);
                    }
                }
                else if (fileName.EndsWith(PersistenceUtility.MJTADFileExtension, StringComparison.InvariantCultureIgnoreCase)) // File extension .mjtad (Offline Program)
                {
                    // MJTAD and EDO2 files are read as ExperimentalData2 and then taken as
                    // ExperimentalData through an as cast.
                    fileData = PersistenceUtility.PersistableDataStoreRead(fileName, typeof(BioRad.PCR.Data.ExperimentalData2.ExperimentalData2));
                    if (fileData != null)
                    {
                        experimentalData = fileData as ExperimentalData;
                        dataAccessHelper = new DataAccessHelper(experimentalData);

                        dataMap.Add("TAD", originalPersistenceFormat);
                        dataMap.Add("EDO", fileData);
                        dataMap.Add("DataAccessHelper", dataAccessHelper);
                    }
                }
                else if (fileName.EndsWith(PersistenceUtility.EDO2FileExtension, StringComparison.InvariantCultureIgnoreCase)) // File extension .edo2 (OMDM 6.0)
                {
                    fileData = PersistenceUtility.PersistableDataStoreRead(fileName, typeof(BioRad.PCR.Data.ExperimentalData2.ExperimentalData2));
                    if (fileData != null)
                    {
                        experimentalData = fileData as ExperimentalData;
                        if (fileData != null)
                        {
                            dataAccessHelper = new DataAccessHelper(experimentalData);

                            dataMap.Add("PCRD", originalPersistenceFormat);
                            dataMap.Add("EDO", fileData);
                            dataMap.Add("DataAccessHelper", dataAccessHelper);
                        }

                    }
                }

                // Only the first well group and the first data-reading step are analysed; an empty
                // list throws here.
                string wellGroupGuid = dataAccessHelper.WellGroupGuidStrings[0];
                int stepNumber = dataAccessHelper.DataReadingStepNumbers[0];
                int analysisCycle = 0;
                // analysisCycle starts at 0 and is passed by ref, so the engine can update it.
                DataAnalysisEngine dataAnalysisEngine = BioRadCfx96StandaloneAnalyzeEngine.StandAloneAnalyzeFile(fileName, wellGroupGuid, stepNumber, -1, ref analysisCycle);
                // The analysis engine is also stored in dataMap under two keys, but the method
                // returns only the engine.
                dataMap["DataAnalysis"] = dataAnalysisEngine;
                dataMap["DataAnalysisEngine"] = dataAnalysisEngine;

                return dataAnalysisEngine;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads a data file into row and column counts plus, for each fluor, one entry per well
        /// sample with the first matching amplitude series. Returns null when the analysis holds no
        /// PCRQuant under "MyPCRQuant1".
        /// </summary>
        public BioRadCfx96ExperimentData ReadExperimentData(string filePath)
        {
            try
            {
                DataAnalysisEngine dae = LoadDataFile(filePath);
                // The engine is read as a Hashtable. A missing key or an object of another type
                // gives null, which leads to the null return at the end.
                PCRQuant pcrQuant = ((Hashtable) dae)["MyPCRQuant1"] as PCRQuant;
                if (pcrQuant != null)
                {
                    BioRadCfx96ExperimentData data = new BioRadCfx96ExperimentData()
                    {
                        RowCount = pcrQuant.WellGroupPlateSetup.RowsCount,
                        ColumnCount = pcrQuant.WellGroupPlateSetup.ColumnsCount
                    };
                    Dictionary<string, BioRadCfx96FluorExperimentData> fluorName2FluorExpData =
                        new Dictionary<string, BioRadCfx96FluorExperimentData>();
                    Dictionary<string, Dictionary<int, BioRadCfx96SampleExperimentData>> fluorName2SamplesExpData =
                        new Dictionary<string, Dictionary<int, BioRadCfx96SampleExperimentData>>();

                    ListDictionary data2Read = new ListDictionary();
                    data2Read.Add("AnalysisMode", null);

                    // Получение данных о замере Ct для каждой пробирки и пробы (рассчитано сложным алгоритмом)
                    data2Read.Clear();
                    // The clear above removes the earlier "AnalysisMode" entry, so only the Ct
                    // detection algorithm and the IPCRData array are requested from GetData.
                    data2Read.Add("CtDetectionAlgorithm", null);
                    data2Read.Add("IPCRDataArray", null);
                    ListDictionary dataOut = (ListDictionary) pcrQuant.GetData(data2Read);
                    IPCRData[] pcrDataArray = dataOut["IPCRDataArray"] as IPCRData[];
                    if (pcrDataArray != null)
                    {
                        foreach (IPCRData pcrData in pcrDataArray)
                        {
                            // Each IPCRData gives one fluor entry, and the same fluor name is also
                            // used as the key in both dictionaries.
                            BioRadCfx96FluorExperimentData fluorData = new BioRadCfx96FluorExperimentData()
                            {
                                FluorName = pcrData.Fluorophor.FluorName
                            };
                            Dictionary<int, BioRadCfx96SampleExperimentData> plateIndex2Sample
                                                                    = new Dictionary<int, BioRadCfx96SampleExperimentData>();
                            // Dictionary.Add throws when two IPCRData share a fluor name, and the
                            // catch below logs that and rethrows.
                            fluorName2SamplesExpData.Add(pcrData.Fluorophor.FluorName, plateIndex2Sample);
                            Console.WriteLine("FLUOR: {0}", pcrData.Fluorophor.FluorName);
                            foreach (var wellSample in pcrData.WellSamples)
                            {
                                // Get well sample amplitude 
                                BioRadCfx96SampleExperimentData sampleData = new BioRadCfx96SampleExperimentData()
                                {
                                    SampleId = wellSample.SampleId,
                                    PlateIndex = wellSample.PlateIndex,
                                    SampleType = wellSample.WellSampleType
                                };
                                fluorData.Samples.Add(sampleData);
                                // Take(1) uses the first series whose well plate index matches the
                                // sample. When there is none, FluorValues keeps the value the
                                // constructor gave it.
                                foreach (var series in pcrData.SeriesArray.Where(o => o.WellPlateIndex == wellSample.PlateIndex).Take(1))
                                {
                                    sampleData.FluorValues = series.AmplitudeVector.ScalarArray.ToArray(); 
                                }
                                // Two samples of one fluor at the same plate index make Add throw.
                                plateIndex2Sample.Add(wellSample.PlateIndex, sampleData);
                            }
                            fluorName2FluorExpData.Add(pcrData.Fluorophor.FluorName, fluorData);
                            data.Fluors.Add(fluorData);
                        }
                    }
                    return data;
                }
            }
            catch (Exception e)
            {
                CommonLib.ApplicationLogger.Debug(String.Format("er.message == {0}", e.Message));
                // throw; keeps the original stack trace after the message is logged at Debug
                // level.
                throw;
            }

            return null;
        }

        /// <summary>
        /// Returns null for a missing file. Otherwise the result is cast to TData, so a file
        /// holding another type throws InvalidCastException, and read errors propagate.
        /// </summary>
        private TData OpenFile<TData>(string filename) where TData : class
        {
            TData experimentalData;

            if (File.Exists(filename))
            {
                try
                {
                    experimentalData = (TData)PersistenceUtility.PersistableDataStoreRead(filename, typeof(TData));
                }
                catch (Exception e) // FileFormatException or others
                {
                    throw e;
                }
            }
            else
            {
                return default(TData);
            }
            return experimentalData;
        }

        private Protocol2 ReadProtocolFile(string fileName)
        {
            // Returns null for a missing file, which StartRun turns into its not-found message.
            return OpenFile<Protocol2>(fileName);
        }

        private PlateSetup2 ReadPlateSetupFile(string fileName)
        {
            return OpenFile<PlateSetup2>(fileName);
        }
        #endregion


        #region Logging

        private void Log(string message)
        {
            if (NeedLog != null)
            {
                // For example, "Start() started..." is passed on as "BioRadCfx96DriverLoader:
                // Start() started...".
                NeedLog(String.Format("BioRadCfx96DriverLoader: {0}", message));
            }
        }

        private void LogError(string errorMessage)
        {
            Log(String.Format("ERROR: {0}", errorMessage));
        }

        private void LogException(Exception exception, string additionalData)
        {
            // With context the text reads "EXCEPTION ({formatted exception}): context"; without
            // it, only the formatted exception follows the prefix.
            if (String.IsNullOrEmpty(additionalData))
                Log(String.Format("EXCEPTION: {0}", FormatException(exception)));
            else
                Log(String.Format("EXCEPTION ({0}): {1}", FormatException(exception), additionalData));
        }

        private string FormatException(Exception exception)
        {
            // Recurses through inner exceptions, so each level is nested in its parent's brackets,
            // and the innermost one ends with "null". The doubled braces produce literal braces
            // around the type name.
            return String.Format("{{{0}}}, Message=\"{1}\", StackTrace=\"{2}\", InnerException=[ {3} ]",
                                 exception.GetType().FullName,
                                 exception.Message, exception.StackTrace,
                                 exception.InnerException == null
                                     ? "null"
                                     : FormatException(exception.InnerException));
        }

        private DialogResult ShowMessage(string message, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon)
        {
            if (NeedMessageShow != null)
                return NeedMessageShow(message, messageBoxButtons, messageBoxIcon);

            // None means no dialog was shown, and callers comparing against OK treat it as not
            // confirmed.
            return DialogResult.None;
        }
        #endregion

        #region File management
        private void DeleteAllFilesInApplicationTempDirectory()
        {
            try
            {
                // The whole temp directory is removed, not only its files, and every error is
                // ignored.
                DirectoryInfo directoryInfoTemp = new DirectoryInfo(ApplicationPath.TempDirectory);
                if (directoryInfoTemp.Exists)
                {
                    DirectoryUtils.DeleteDirectory(directoryInfoTemp);
                }
            }
            catch
            {
            }
        }

        private static void CopyFilesToSharedDocFolder()
        {
            try
            {
                string directoryName = Path.Combine(ApplicationPath.AllUsersSharedDocumentsPath(), "Images");
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                string destFileName = Path.Combine(directoryName, "BioRad_logo_small.gif");
                // The logo is copied once: an existing destination file is never overwritten, and
                // errors, such as a missing source file, are ignored.
                if (!File.Exists(destFileName))
                {
                    string sourceFileName = Path.Combine(ApplicationPath.DirectoryPath,
                        @"Documentation\Images\BioRad_logo_small.gif");
                    File.Copy(sourceFileName, destFileName, true);
                }
            }
            catch
            {
            }
        }
        #endregion


        #region Sim methods
        /// <summary>
        /// Writes a file from an embedded resource whose name contains the file's name with the new
        /// extension. For example, file "data.txt" with ext "xml" looks for a resource containing
        /// "data.xml" and writes it to "data.txt". A missing resource or a write error leaves the
        /// file unchanged.
        /// </summary>
        private void CreateSimulatedFile(string file, string ext)
        {
            if (string.IsNullOrEmpty(file))
                throw new ArgumentNullException("file");
            if (string.IsNullOrEmpty(ext))
                throw new ArgumentNullException("ext");

            string fileName = Path.GetFileName(Path.ChangeExtension(file, ext));
            Stream resourceStream = GetResourceStream(fileName);
            if (resourceStream != null)
            {
                try
                {
                    // The reader owns the resource stream and closes it when disposed.
                    using (StreamReader reader = new StreamReader(resourceStream))
                    {
                        string text;
                        if ((text = reader.ReadToEnd()) != null)
                        {
                            // FileMode.Create overwrites an existing file, and WriteLine adds one
                            // line break after the resource text.
                            using (FileStream stream = File.Open(file, FileMode.Create))
                            {
                                using (TextWriter writer = new StreamWriter(stream))
                                {
                                    writer.WriteLine(text);
                                    writer.Flush();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the stream of the first manifest resource whose name contains res anywhere, in
        /// the order the assembly lists them, or null when none matches.
        /// </summary>
        private Stream GetResourceStream(string res)
        {
            if (string.IsNullOrEmpty(res))
                throw new ArgumentNullException("res");

            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            foreach (string manifestResourceName in executingAssembly.GetManifestResourceNames())
            {
                if (manifestResourceName.IndexOf(res) >= 0)
                    return executingAssembly.GetManifestResourceStream(manifestResourceName);
            }
            return null;
        }
        #endregion
        #endregion
    }
}
