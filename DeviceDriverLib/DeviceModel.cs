using System;
using System.Collections.Generic;
using CalculationLib;
using CommonLib;

namespace DeviceDriverLib
{
    /// <summary>
    /// An instrument driver as the program sees it: the device's description, run creation, result
    /// processing and the run events. Each driver also has its own public StartRun.
    /// </summary>
    public abstract class DeviceModel : IDisposable
    {
        protected DeviceModel()
        {
            Channels = new List<DeviceChannel>();
            MeasuredValuesForPoint = new List<DeviceMeasuredValueDescription>();
            MeasuredValuesForRun = new List<DeviceMeasuredValueDescription>();
        }

        public string Name { get; protected set; }

        public List<DeviceChannel> Channels { get; }

        /// <summary>
        /// The values each point's channels carry; Name is the key in ChannelContext.Values.
        /// </summary>
        public List<DeviceMeasuredValueDescription> MeasuredValuesForPoint { get; }

        /// <summary>
        /// The values a run carries; Name is the key in RunInfo.RunValues.
        /// </summary>
        public List<DeviceMeasuredValueDescription> MeasuredValuesForRun { get; }

        public bool IsInitialized { get; protected set; }

        public bool IsVirtualMode { get; protected set; }

        public abstract DeviceUnit[] Units { get; }

        public abstract int AvailableDeviceCount { get; }

        public abstract int MaximumRunnedDeviceTaskCount { get; }

        /// <summary>
        /// Starts the driver. The driver may set IsInitialized back to false; if it throws, the
        /// driver is not initialized and the exception goes on to the caller.
        /// </summary>
        public void Initialize(ISimpleLogger logger)
        {
            IsInitialized = true;
            try
            {
                InitializeDriver(logger);
            }
            catch
            {
                IsInitialized = false;
                throw;
            }
        }

        protected abstract void InitializeDriver(ISimpleLogger logger);

        public abstract ICalculationSettings CreateSettingsViewModel();

        public abstract IAnalisysTemplateEdit CreateAnalisysTemplateViewModel();

        public abstract RunInfo CreateRunInfo(int rotorIndex);

        public abstract RunInfo CreateDebuggerRunInfo();

        /// <summary>
        /// Copies the run's results file into the method's data folder.
        /// </summary>
        public abstract void CreateSourceData(string dataFolderPath, string taskResultsFilePath);

        /// <summary>
        /// Fills the run's points with the raw results kept in the data folder.
        /// </summary>
        public abstract void FillSrcRunResults(string srcDataFolderPath, RunInfo runInfo);

        /// <summary>
        /// Processes the run's results once per method; the result is keyed by run id.
        /// </summary>
        public abstract Dictionary<long, RunInfo> GetProcessedRunResults(string taskResultsFilePath, IEnumerable<MethodicProcessingSettings> methodicsSettings, bool isNeedToUpdateNormalisationSettings, RunInfo srcRunInfo);

        /// <summary>
        /// Opens the run's results in the instrument's own software and returns when it closes.
        /// </summary>
        public abstract void OpenRun(string srcDataFolderPath);

        public virtual void Dispose()
        {
        }

        public event Action RunStarted;

        public event Action<DeviceModel, RunInfo, DeviceResultStatus> RunFinished;

        public event Action<DeviceModel> ExternalEditPrepared;

        public event Action<DeviceModel, object> ExternalEditFinished;

        protected void RaiseRunStarted()
        {
            RunStarted?.Invoke();
        }

        protected void RaiseRunFinished(RunInfo info, DeviceResultStatus status)
        {
            RunFinished?.Invoke(this, info, status);
        }

        protected void RaiseExternalEditPrepared()
        {
            ExternalEditPrepared?.Invoke(this);
        }

        protected void RaiseExternalEditFinished(object context)
        {
            ExternalEditFinished?.Invoke(this, context);
        }
    }
}
