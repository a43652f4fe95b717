/*
 * Connects the Bio-Rad CFX 96 PCR instrument to the DeviceModel framework. The constructor
 * declares five fluorescence channels, the measured values and one 96-well plate unit.
 * InitializeDriver finds the installed Bio-Rad software and then calls LoadDriver. Run results
 * live in a results.pcrd file inside a source data folder and are read through
 * Loader.ReadExperimentData. FillResults copies the raw Ct and fluorescence values into plate
 * points, while GetProcessedRunResults normalises them per methodic and channel. StartRun unpacks
 * an analysis-template zip for the loader, OpenRunForEdit opens a results file in CFX Manager, and
 * Loader and Monitor throw until their fields are set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BioRad.PCR.Data.PlateSetups;
using Cfx96DriverLoader;
using Cfx96DriverLoader.DataExchange;
using Cfx96.CalculationSettings;
using CommonLib;
using DeviceDriverLib;
using DeviceDriverLib.RunInfos;
using CalculationLib;
using MinLMProcessor;
using MsiUtils;
using ControlLibrary.Popups.MessageBox;
using ControlLibrary.Popups;
using ICSharpCode.SharpZipLib.Zip;

namespace Cfx96
{
    /// <summary> Общие методы и свойства для работы с приборами линейки CFX96 </summary>
    public partial class BioRadCfx96Lower : DeviceModel 
    {
        #region Private fields

        /// <summary>
        /// Продукт-код библиотеки ПО Bio-Rad
        /// </summary>
        private const string BioRadProductCode = @"{1AF8163A-EAAD-4CFF-B980-83BC84015EDA}";

        /// <summary>
        /// Путь по умолчанию 32-разрядной версии программного обеспечения прибора
        /// </summary>
        private const string BioRadX32DefaultPath = @"C:\Program Files\Bio-Rad\CFX";

        /// <summary>
        /// Путь по умолчанию 64-разрядной версии программного обеспечения прибора
        /// </summary>
        private const string BioRadX64DefaultPath = @"C:\Program Files (x86)\Bio-Rad\CFX";

        /// <summary>
        /// Логгер драйвера
        /// </summary>
        protected ISimpleLogger _log;
        
        /// <summary>
        /// Путь к установленному программному обеспечению Bio-Rad CFX
        /// </summary>
        private string _bioRadPath;

        /// <summary>
        /// Отдельный домен для загрузки драйвера библиотеки ПО Bio-Rad
        /// </summary>
        private AppDomain _driverDomain;

        /// <summary>
        /// Объект для загрузки драйвера библиотеки ПО Bio-Rad
        /// </summary>
        private BioRadCfx96DriverLoader _driverLoader;

        /// <summary>
        /// Монитор для доступа к подключению прибора
        /// </summary>
        private BioRadCfx96DriverMonitor _driverMonitor;

        /// <summary>
        /// Backing field for DeviceSerialNumber. Changing it through the property restarts an
        /// existing loader with the new number.
        /// </summary>
        private string _deviceSerialNumber;
        /// <summary>
        /// Static, so every instance shares one array, and each constructor call replaces it. It
        /// has one slot per BioRadCfx96Unit member, indexed by the member's int value.
        /// </summary>
        private static DeviceUnit[] units;

        #endregion

        #region Private properties

        /// <summary>
        /// Объект для доступа к API драйвера библиотеки ПО Bio-Rad
        /// </summary>
        protected BioRadCfx96DriverLoader Loader
        {
            get
            {
                // Every member that reads Loader fails with InvalidOperationException until
                // _driverLoader has been set, so the driver must be loaded before results are read
                // or a run is started.
                if (_driverLoader == null)
                {
                    throw new InvalidOperationException("Driver loader not initialized!");
                }
                return _driverLoader;
            }
        }
        
        /// <summary>
        /// Монитор доступа к подключению прибора
        /// </summary>
        protected BioRadCfx96DriverMonitor Monitor
        {
            get
            {
                // Same guard as Loader, with the same message, but for _driverMonitor.
                if (_driverMonitor == null)
                {
                    throw new InvalidOperationException("Driver loader not initialized!");
                }
                return _driverMonitor;
            }
        }

        #endregion



        /// <summary>
        /// Each member's int value is its index in the units array, and the number of names sets
        /// the array length, so a new member needs a matching DeviceUnit assigned in the
        /// constructor.
        /// </summary>
        protected enum BioRadCfx96Unit
        {
            WellPlate96
        }

        /// <summary>
        /// Значение, определяющее работу в режиме эмуляции драйвера
        /// </summary>
        private bool _isInEmulationMode = true;

        /// <summary>
        /// Процесс редактирования данных результатов
        /// </summary>
        private static Process _dataEditProcess;

        public BioRadCfx96Lower() 
            : base()
        {
            #region Основные параметры прибора

            // Channel names must equal the fluor names in the results file and the methodic
            // channel names, because both result readers match them by Name. Each channel's
            // Designation is the key in every point's channel dictionary and in the threshold
            // dictionary.
            Name = "Bio-Rad CFX 96";

            Channels.Add(new DeviceChannel("FAM", "Green"));
            Channels.Add(new DeviceChannel("HEX", "Yellow"));
            Channels.Add(new DeviceChannel("ROX", "Orange"));
            Channels.Add(new DeviceChannel("Cy5", "Red"));
            Channels.Add(new DeviceChannel("Quasar 705", "Crimson"));

            // The value names "Ct", "FluorescenceValues" and "Threashold" are also used as literal
            // keys in ChannelContext.Values and RunValues by the result readers, so these strings
            // and their spelling must stay in step.
            MeasuredValuesForPoint.Add(new DeviceMeasuredValueDescription("Ct", "Ct", E_ValueType.Double, E_ValueDimension.None, true, true));
            MeasuredValuesForPoint.Add(new DeviceMeasuredValueDescription("Набор замеров флуоресценции", "FluorescenceValues", E_ValueType.Double, E_ValueDimension.One, true, true));
            MeasuredValuesForRun.Add(new DeviceMeasuredValueDescription("Порог", "Threashold", E_ValueType.Double, E_ValueDimension.None, false, true));

            // With one enum member the array has length 1, and slot 0 holds the 96-well plate: 12
            // columns × 8 rows = 96 positions.
            units = new DeviceUnit[Enum.GetNames(typeof(BioRadCfx96Unit)).Length];
            units[(int)BioRadCfx96Unit.WellPlate96] = new DeviceUnit() { Name = "96-Well Plate", Capacity = 96, ColumnCount = 12, RowCount = 8 };
	        #endregion
        }

        /// <summary>
        /// Получает результаты обсчета прогона
        /// </summary>
        /// <param name="pathToTaskFile">Результаты обсчета прибора</param>
        /// <param name="methodicsSettings">Настройки для методик</param>
        /// <param name="isNeedToUpdateNormalisationSettings">Необходимо ли обновить результаты позиций, содержащих контрольные пробы</param>
        /// <param name="asrcRunInfo">Информация о прогоне</param>
        /// <returns>Результаты обсчета по методикам</returns>
        public override Dictionary<long, CalculationLib.RunInfo> GetProcessedRunResults(string pathToTaskFile, IEnumerable<MethodicProcessingSettings> methodicsSettings, bool isNeedToUpdateNormalisationSettings, CalculationLib.RunInfo asrcRunInfo)
        {
            // Словарь с результатами 
            Dictionary<long, CalculationLib.RunInfo> processedResults = new Dictionary<long, CalculationLib.RunInfo>();

            // The run info must be a PlateRunInfo. Any other type makes the cast throw
            // InvalidCastException.
            PlateRunInfo srcRunInfo = (PlateRunInfo)asrcRunInfo;

            // Осуществляем расчет по загруженным результатам
            foreach (MethodicProcessingSettings methodSettings in methodicsSettings)
            {
                // A methodic with an empty or missing data folder is skipped, so it gets no entry
                // in the returned dictionary.
                if (!string.IsNullOrEmpty(methodSettings.SrcDataFolderPath) && Directory.Exists(methodSettings.SrcDataFolderPath))
                {
                    var resultsPath = GetSourceDataResultsFilePath(methodSettings.SrcDataFolderPath);

                    // The task file is copied in only when the folder has no results file yet. An
                    // existing results.pcrd is kept and read in its place.
                    if (!File.Exists(resultsPath))
                    {
                        File.Copy(pathToTaskFile, resultsPath, true);
                    }

                    // Each methodic gets its own run info with copied points, so normalising one
                    // methodic leaves the source points and the other methodics untouched.
                    var info = new PlateRunInfo { RunId = srcRunInfo.RunId, ColumnCount = srcRunInfo.ColumnCount, RowCount = srcRunInfo.RowCount };

                    // Копируем только позиции, выбранные для данного методических настроек
                    foreach (PointInfo srcPoint in srcRunInfo.Points)
                    {
                        // Only positions listed in the methodic are copied. Each copied point gets
                        // an empty context for every methodic channel the device knows, keyed by
                        // Designation. Channel names the device does not know are skipped here.
                        if (methodSettings.Positions.Contains(srcPoint.Position))
                        {
                            PointInfo dstPoint = DeviceDriverHelper.CopyPoint(srcPoint);
                            foreach (MethodicChannelProcessingSettings channel in methodSettings.ChannelProcessingSettings)
                            {
                                DeviceChannel deviceChannel = Channels.FirstOrDefault(c => c.Name == channel.ChannelName);
                                if (deviceChannel != null && !dstPoint.PointResults.Channels.ContainsKey(deviceChannel.Designation))
                                {
                                    dstPoint.PointResults.Channels.Add(deviceChannel.Designation, new ChannelContext());
                                }
                            }
                            info.Points.Add(dstPoint);
                        }
                    }

                    // Результаты прогона
                    BioRadCfx96ExperimentData data = Loader.ReadExperimentData(resultsPath);

                    // When no position matched, for example when the methodic lists no positions,
                    // points are built from the file itself instead.
                    if (info.Points.Count == 0)
                    {
                        GenerateDebuggerRunInfo(data, info);
                        // The points built from the file get the same channel contexts as the
                        // copied ones above.
                        foreach (PointInfo point in info.Points)
                        {
                            point.PointResults = new PointContext();
                            // Only device channels named in the methodic are added, in the
                            // device's channel order.
                            foreach (DeviceChannel deviceChannel in Channels.Where(c => methodSettings.ChannelProcessingSettings.Any(o => o.ChannelName == c.Name)))
                                point.PointResults.Channels.Add(deviceChannel.Designation, new ChannelContext());
                        }
                    }

                    // When no data was read, the methodic's entry still holds the copied points,
                    // but with empty channel contexts.
                    if (data != null)
                    {
                        // Заполняем исходные данные
                        // получим набор позиций из результатов загруженных из файла
                        // придется просмотреть все результаты т.к. для одной позиции может не быть результата по одному из каналов 
                        // создадим соответствие позиции и точки прогона
                        Dictionary<int, PointInfo> pointDictionary = new Dictionary<int, PointInfo>();

                        // The grid size from the file replaces the one copied from the source run.
                        info.ColumnCount = data.ColumnCount;
                        info.RowCount = data.RowCount;
                        // RunValues is emptied here and gets the threshold map again after all
                        // channels are done.
                        info.RunValues.Clear();

                        // Maps a channel Designation to its NTC threshold. A value of 0 is stored
                        // when the settings string yields no settings. Two settings entries for
                        // the same channel make Add throw ArgumentException.
                        var threshold = new Dictionary<string, double>();

                        // Для каждого типа данных о флуоресценции заполняем соответствующие поля
                        foreach (MethodicChannelProcessingSettings channelSettings in methodSettings.ChannelProcessingSettings)
                        {
                            var calibrationSettings = DeviceDriverLib.CalculationSettings.CreateFromString<BioRadCfx96CalculationSettings>(channelSettings.CalculationSettings);
                            // Unlike the copy step above, First throws InvalidOperationException
                            // when a methodic names a channel the device does not have.
                            string channelDesignation = Channels.First(c => c.Name == channelSettings.ChannelName).Designation;
                            
                            threshold.Add(channelDesignation, calibrationSettings != null ? calibrationSettings.ThreasholdNtc : 0);

                            // Default processing parameters are used when the settings could not
                            // be parsed. The result names given here are the keys NormalizeData
                            // writes into each channel context.
                            var paramsForCallingNormalizeData = new DataProcessingHelper.NormalizeDataParams { DeviceType = DataProcessingHelper.DeviceType.Pcr, ProcessingParams = calibrationSettings != null ? calibrationSettings.ProcessingParams : new LMProcessor.ProcessingParams(), MRParameters = calibrationSettings != null ? calibrationSettings.MRParameters : new MRParameters(), CtResultName = "Ct", FluorescenceValuesResultName = "FluorescenceValues", EstimationResultName = "Estimation", EstimationDescriptionName = "EstimationDescription" };

                            foreach (PointInfo point in info.Points)
                            {
                                // Ищем данные по конкретному каналу
                                BioRadCfx96FluorExperimentData fluorData = data.Fluors.FirstOrDefault(o => o.FluorName == channelSettings.ChannelName);

                                // PlateIndex is zero-based and Position is one-based: position 1
                                // matches index 0, and position 96 (H12) matches index 95.
                                BioRadCfx96SampleExperimentData experimentData = fluorData == null ? null :
                                    fluorData.Samples.FirstOrDefault(o => o.PlateIndex == point.Position - 1);

                                // если такие данные найдены
                                if (experimentData != null)
                                {
                                    // The context already exists, because every point got one for
                                    // each known methodic channel when it was copied or built
                                    // above.
                                    ChannelContext channelConext = point.PointResults.Channels[channelDesignation];
                                    // обрабатываем и нормализуем данные
                                    DataProcessingHelper.NormalizeData(experimentData.FluorValues, point.PointType, channelConext, paramsForCallingNormalizeData);
                                }
                            }

                            // применяем фильтр NTC
                            if (calibrationSettings != null && calibrationSettings.IsCalculateThreasholdNtc)
                                DataProcessingHelper.NtcFilter(info.Points, channelDesignation, calibrationSettings.ThreasholdNtc, "Ct", "FluorescenceValues", "Estimation", "EstimationDescription");
                        }

                        // в результате может не оказаться результата по каному для данной позиции,
                        // поэтому нужно добавить это значение со значением по умолчанию
                        foreach (PointInfo point in info.Points)
                        {
                            // A channel that received no data, for example because the file has no
                            // sample for that well in that fluor, gets Ct = NaN so that readers
                            // always find a Ct key.
                            if (point.PointResults == null)
                                point.PointResults = new PointContext();
                            else
                            {
                                foreach (var channel in point.PointResults.Channels.Values.Where(c => c!= null && c.Values.Count == 0))
                                {
                                    channel.Values.Add("Ct", double.NaN);
                                }
                            }
                        }

                        //Заполняем данные для отсутствующих пробирок с PointType = Undefined
                        foreach (PointInfo point in info.Points)
                        {
                            // Adds a NaN-Ct context for any methodic channel still missing from a
                            // point, for example one whose PointResults was just created empty.
                            foreach (string channelName in methodSettings.ChannelProcessingSettings.Select(o => o.ChannelName))
                            {
                                string channelDesignation = Channels.First(c => c.Name == channelName).Designation;
                                if (!point.PointResults.Channels.Any(o => o.Key == channelDesignation))
                                {
                                    ChannelContext channel = new ChannelContext();
                                    channel.Values.Add("Ct", double.NaN);
                                    point.PointResults.Channels.Add(channelDesignation, channel);
                                }

                            }
                        }
                        //Заполняем информацию о пороге флуоресценции
                        info.RunValues.Add("Threashold", threshold);
                    }

                    // Entries are keyed by methodic Id, so two methodics with the same Id make Add
                    // throw ArgumentException.
                    processedResults.Add(methodSettings.Id, info);
                }
            }
            return processedResults;
        }

        #region Overrides

        protected override void InitializeDriver(ISimpleLogger logger)
        {
            // Search order: the MSI install location for the product code, then the Program Files
            // (x86) path, then the Program Files path, then the path from application settings.
            // The first hit wins.
            _bioRadPath = MSIUtils.GetProductInstallLocation(BioRadProductCode);

            if (String.IsNullOrEmpty(_bioRadPath))
            {
                if (Directory.Exists(BioRadX64DefaultPath))
                {
                    _bioRadPath = BioRadX64DefaultPath;
                }
                else if (Directory.Exists(BioRadX32DefaultPath))
                {
                    _bioRadPath = BioRadX32DefaultPath;
                }
                else if (Directory.Exists(Properties.Settings.Default.BioRadPath))
                {
                    _bioRadPath = Properties.Settings.Default.BioRadPath;
                }
            }

            // When nothing was found, the method throws before setting the logger or loading the
            // driver, so Loader keeps throwing afterwards.
            if (String.IsNullOrEmpty(_bioRadPath))
            {
                throw new DriverInitializationException(Properties.Resources.BioRadNotFoundErrorMessage, Properties.Resources.BioRadStartError);
            }

            // The logger is stored before LoadDriver so that it is available during loading.
            _log = logger;

            LoadDriver();
        }

        /// <summary>
        /// Returns the shared static array built by the constructor.
        /// </summary>
        public override DeviceUnit[] Units { get { return units; } }

        /// <summary>
        /// Reports a single device that runs at most one task at a time.
        /// </summary>
        public override int AvailableDeviceCount
        {
            get { return 1; }
        }

        public override int MaximumRunnedDeviceTaskCount { get { return 1; } }

        public override ICalculationSettings CreateSettingsViewModel()
        {
            return new vmSettings();
        }

        public override IAnalisysTemplateEdit CreateAnalisysTemplateViewModel()
        {
            return new AnalisysTemplate.vmBioRadCfx96AnalisysTemplate();
        }

        /// <summary>
        /// rotorIndex indexes the units array, where only 0 exists. Any other value throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override RunInfo CreateRunInfo(int rotorIndex)
        {
            return new PlateRunInfo()
            { ColumnCount = Units[rotorIndex].ColumnCount, RowCount = Units[rotorIndex].RowCount };
        }

        /// <summary>
        /// Overwrites any results.pcrd already in the folder.
        /// </summary>
        public override void CreateSourceData(string dataFolderPath, string taskResultsFilePath)
        {
            string resultsFilePath = GetSourceDataResultsFilePath(dataFolderPath);
            File.Copy(taskResultsFilePath, resultsFilePath, true);
        }

        public override void Dispose()
        {
            // Errors from stopping the loader are swallowed so that the driver domain is still
            // unloaded.
            try
            {
                if (_driverLoader != null) _driverLoader.Stop();
            }
            catch (Exception)
            {
            }

            UnloadDriver();
        }

        public override void OpenRun(string srcDataFolderPath)
        {
            // The folder must already hold results.pcrd. The call blocks until the CFX Manager
            // process exits, and whether the file changed is not passed on.
            string filePath = GetSourceDataResultsFilePath(srcDataFolderPath);
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("Data file not found.", filePath);
            }
            OpenRunForEdit(filePath);
        }


        public override RunInfo CreateDebuggerRunInfo()
        {
            // Builds an empty 12 × 8 plate run from unit 0.
            return CreateRunInfo(0);
        }

        public override void FillSrcRunResults(string srcDataFolderPath, RunInfo runInfo)
        {
            var path = GetSourceDataResultsFilePath(srcDataFolderPath);
            // runInfo must be a PlateRunInfo, or the cast throws.
            FillResults(path, (PlateRunInfo)runInfo);
        }

        #endregion

        #region API

        /// <summary>
        /// Получает или задает ориентацию программы открытия файла результатов прибора по умолчанию
        /// </summary>
        public Orientation DefaultDeviceTaskOrientation
        {
            // Stored as int and cast back to Orientation on every read.
            get { return (Orientation)_defaultDeviceTaskOrientation; }
            set { _defaultDeviceTaskOrientation = (int)value; }
        }

        /// <summary>
        /// Held as int, so that the class loads where WPF is absent
        /// </summary>
        private int _defaultDeviceTaskOrientation;

        /// <summary>
        /// Возвращает или задает значение заводского номера ПЦР-амплификатора
        /// </summary>
        public string DeviceSerialNumber
        {
            get { return _deviceSerialNumber; }
            set
            {
                // The loader restarts only on a real change and only when it already exists: it is
                // stopped first, then started with the new serial number and the current mode.
                if (_deviceSerialNumber != value)
                {
                    _deviceSerialNumber = value;

                    if (_driverLoader != null)
                    {
                        _driverLoader.Stop();
                        StartDriverLoader(IsInEmulationMode, _deviceSerialNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Получает или задает значение, определяющее режим работы драйвера
        /// </summary>
        public bool IsInEmulationMode
        {
            get
            {
                return _isInEmulationMode;
            }
            set 
            {
                // Same restart rule as DeviceSerialNumber, using the new mode and the current
                // serial number.
                if (_isInEmulationMode != value)
                {
                    _isInEmulationMode = value;

                    if (_driverLoader != null)
                    {
                        _driverLoader.Stop();
                        StartDriverLoader(_isInEmulationMode, _deviceSerialNumber);
                    }
                }
            }
        }

        protected string BioRadPath { get { return _bioRadPath; } }

        public string GetSourceDataResultsFilePath(string sourceDataFolderPath)
        {
            // The file name is fixed, so each source data folder holds one results file.
            return Path.Combine(sourceDataFolderPath, "results.pcrd");
        }

        protected bool OpenRunForEdit(string filePath)
        {
            // _dataEditProcess is static, so only one editor may be open across all instances. A
            // call made while one is open returns false at once.
            if (_dataEditProcess != null)
            {
                return false;
            }
            try
            {
                DateTime modificationTime = File.GetLastWriteTime(filePath);
                // Only the hash of the last write time is compared after the editor exits. The
                // method returns true when the hash differs, and false otherwise.
                int hashCode = modificationTime.GetHashCode();

                _dataEditProcess = new Process();
                _dataEditProcess.StartInfo.FileName = Path.Combine(BioRadPath, "BioRadCFXManager.exe");
                _dataEditProcess.StartInfo.UseShellExecute = false;
                _dataEditProcess.StartInfo.WorkingDirectory = BioRadPath;
                // The path is wrapped in quotes so that spaces in it survive argument parsing.
                _dataEditProcess.StartInfo.Arguments = string.Format("\"{0}\"", filePath);

                _dataEditProcess.Start();

                // The hook runs after the editor starts and before this thread blocks waiting for
                // it to exit.
                OnRunOpened();

                // Blocks the calling thread until CFX Manager is closed.
                _dataEditProcess.WaitForExit();
                
                int hashCodeAfter = File.GetLastWriteTime(filePath).GetHashCode();
                
                if (hashCode != hashCodeAfter)
                {
                    return true;
                }
            }
            finally
            {
                // Runs even when Start throws, so the static field is cleared and a later call can
                // open the editor again.
                if (_dataEditProcess != null)
                    _dataEditProcess.Dispose();
                _dataEditProcess = null;
            }
            return false;
        }

        /// <summary>
        /// Вызывается при открытии ПО Bio-Rad CFX Manager
        /// </summary>
        protected virtual void OnRunOpened()
        {
        }

        /// <summary>
        /// Читает результаты прогона из файла
        /// </summary>
        /// <param name="pathToFile">Путь к файлу результата прогона</param>
        /// <param name="info">Информация о прогоне</param>
        private void FillResults(string pathToFile, PlateRunInfo info)
        {
            try
            {
                // Результаты прогона
                BioRadCfx96ExperimentData data;
                try
                {
                    ApplicationLogger.Debug("before ReadExperimentData");
                    // A failed read is logged, then the error dialog is shown on the UI thread,
                    // then the failure is rethrown as BioRadCfx96Exception, which passes through
                    // the outer catch below.
                    data = this.Loader.ReadExperimentData(pathToFile);
                }
                catch (Exception ex)
                {
                    ApplicationLogger.Log(ex);
                    // The error box appears before the exception is thrown.
                    ShowBadResultFileError();
                    throw new BioRadCfx96Exception(Properties.Resources.BadResultFileError, ex);
                }

                // An empty run info is first filled with points built from the file, using the
                // grid size it already has.
                if (info.Points.Count == 0)
                {
                    GenerateDebuggerRunInfo(data, info);
                }

                if (data != null)
                {
                    // Заполняем исходные данные
                    // получим набор позиций из результатов загруженных из файла
                    // придется просмотреть все результаты т.к. для одной позиции может не быть результата по одному из каналов 
                    // создадим соответствие позиции и точки прогона
                    Dictionary<int, PointInfo> pointDictionary = new Dictionary<int, PointInfo>();

                    info.ColumnCount = data.ColumnCount;
                    info.RowCount = data.RowCount;
                    info.RunValues.Clear();

                    // The map goes into RunValues before it is filled, and the loop below fills
                    // that same dictionary object.
                    var thr = new Dictionary<string, double>();
                    info.RunValues.Add("Threashold", thr);

                    foreach (BioRadCfx96FluorExperimentData fluorData in data.Fluors)
                    {
                        var fluorName = fluorData.FluorName;
        
                        // Fluors whose name matches no device channel are skipped entirely.
                        var channel = this.Channels.Find(o => o.Name == fluorName);

                        if (channel != null)
                        {
                            var channelName = channel.Designation;

                            // When a fluor name repeats, the later threshold overwrites the
                            // earlier one.
                            if (thr.ContainsKey(channelName))
                                thr[channelName] = fluorData.Threashold;
                            else
                                thr.Add(channelName, fluorData.Threashold);

                            foreach (BioRadCfx96SampleExperimentData sampleData in fluorData.Samples)
                            {
                                // выполняем поиск точки прогона соответсвующий данному результату в созданном словаре результатов
                                PointInfo point = null;
                                // Caches PlateIndex → point, so the list search runs once per well
                                // across all fluors. Wells with no matching point are not cached
                                // and are searched again for each fluor.
                                if (pointDictionary.ContainsKey(sampleData.PlateIndex))
                                {
                                    point = pointDictionary[sampleData.PlateIndex];

                                }
                                else
                                {
                                    // если для данной позиции прогона не существовало результата
                                    // будет создана новая точка прогона
                                    int position = sampleData.PlateIndex + 1;
                                    point = info.Points.Find(o => o.Position == position);

                                    if (point != null)
                                        pointDictionary.Add(sampleData.PlateIndex, point);
                                }

                                if (point != null)
                                {
                                    // The point name is set again for every fluor, so the last
                                    // fluor in the file decides it.
                                    point.Name = sampleData.SampleId;

                                    if (point.PointResults == null)
                                        point.PointResults = new PointContext();

                                    ChannelContext channelConext;
                                    if (point.PointResults.Channels.ContainsKey(channelName))
                                        channelConext = point.PointResults.Channels[channelName];
                                    else
                                    {
                                        channelConext = new ChannelContext();
                                        point.PointResults.Channels.Add(channelName, channelConext);
                                    }

                                    // Ct is rounded to two decimals, so 23.456 becomes 23.46.
                                    // Existing keys are overwritten, so reading the file again
                                    // replaces the old values instead of failing on duplicate
                                    // keys.
                                    if (channelConext.Values.ContainsKey("Ct"))
                                        channelConext.Values["Ct"] = Math.Round(sampleData.Ct, 2);
                                    else
                                        channelConext.Values.Add("Ct", Math.Round(sampleData.Ct, 2));

                                    if (channelConext.Values.ContainsKey("FluorescenceValues"))
                                        channelConext.Values["FluorescenceValues"] = sampleData.FluorValues;
                                    else
                                        channelConext.Values.Add("FluorescenceValues", sampleData.FluorValues);
                                }
                            }
                        }
                    } // ExperimentData <-> Fluors

                    // в результате может не оказаться результата по конкному для данной позиции,
                    // поэтому нужно добавить это значение со значением по умолчанию
                    foreach (PointInfo point in info.Points)
                    {
                        // Points without any sample get an empty context only. Unlike
                        // GetProcessedRunResults, no NaN Ct is added here.
                        if (point.PointResults == null)
                            point.PointResults = new PointContext();
                    }
                }
            }
            catch (BioRadCfx96Exception)
            {
                // A bad results file reaches the caller.
                throw;
            }
            catch(Exception ex)
            {
                var exception = new UnknownException(ex);
            }
        }

        /// <summary>
        /// Показывает ошибку файла результатов через диспетчер приложения, так что окно открывается в
        /// потоке интерфейса
        /// </summary>
        private static void ShowBadResultFileError()
        {
            // Invoke is synchronous, so the calling thread waits until the dialog is closed. It
            // needs Application.Current to be set.
            Application.Current.Dispatcher.Invoke(new Func<string, MessageDialogResult>(MessageDialog.ShowError),
                                                   DispatcherPriority.Normal, Properties.Resources.BadResultFileError);
        }

        /// <summary>
        /// Создает в отладочном режиме информацию о записанном прогонe для просмотра результатов через интерфейс драйвера
        /// </summary>
        /// <param name="data">Данные результата прогона, полученных от прибора</param>
        /// <param name="info">Информация о прогоне</param>
        private static void GenerateDebuggerRunInfo(BioRadCfx96ExperimentData data, PlateRunInfo info)
        {
            // словарь позиций прогона и информации о точке прогона
            Dictionary<int, PointInfo> pointDictionary = new Dictionary<int, PointInfo>();

            // Wells are de-duplicated by position across fluors, so the first fluor that lists a
            // well sets its name, color and type.
            foreach (var fluorData in data.Fluors)
            {
                foreach (var sampleData in fluorData.Samples)
                {
                int position = sampleData.PlateIndex + 1;
                if (!pointDictionary.ContainsKey(position))
                {
                    // The label comes from the run info's current ColumnCount. With 12 columns,
                    // PlateIndex 13 gives row 13 / 12 = 1 → 'B' and column 13 % 12 + 1 = 2, so
                    // "B2" at position 14. A ColumnCount of 0 would throw DivideByZeroException.
                    char row = (char)(sampleData.PlateIndex / info.ColumnCount + 'A');
                    string column = ((sampleData.PlateIndex % info.ColumnCount) + 1).ToString();

                    PointInfo point = new PointInfo()
                    {
                        Name = sampleData.SampleId,
                        Position = position,
                        Color = sampleData.Color,
                        PositionName = string.Format("{0}{1}",row,column)
                    };

                    pointDictionary.Add(position, point);

                    // Устанавливаем для пробирки соответствующий тип точки прогона
                    switch (sampleData.SampleType)
                    {
                        // Both standard sample types map to Standard, both no-template types map
                        // to NTC, and every other type becomes Undefined.
                        case PlateSetupConventions.SampleType.QuantitationStandard:
                        case PlateSetupConventions.SampleType.Standard:
                            point.PointType = E_PointType.Standard;
                            break;
                        case PlateSetupConventions.SampleType.NTC:
                            point.PointType = E_PointType.NTC;
                            break;
                        case PlateSetupConventions.SampleType.NoTemplateControl:
                            point.PointType = E_PointType.NTC;
                            break;
                        default:
                            point.PointType = E_PointType.Undefined;
                            break;
                    }

                    // Points are added in the order they first appear in the file, not sorted by
                    // position.
                    info.Points.Add(point);
                }
            }
            }
        }
        /// <summary>
        /// Запускает прогон
        /// </summary>
        /// <param name="info">Информация о прогоне</param>
        /// <param name="unitIndex">Индекс блока прибора</param>
        /// <param name="analisysTemplatePath">Путь к шаблону анализа</param>
        /// <param name="pathToResults">Путь для сохранения результатов прогона</param>
        public bool StartRun(CalculationLib.RunInfo info, int unitIndex, int totalPositionCount, string analisysTemplatePath, string pathToResults)
        {
            // When the device is not connected, an error dialog is shown and false is returned
            // before any file is touched.
            if (!Loader.IsDeviceConnected)
            {
                MessageDialog.ShowError(Messages.DeviceNotConnected);
                return false;
            }
            string protocolFilePath = null;
            string plateSetupFilePath = null;

            try
            {
                // Any other run info type returns false. No temp paths exist yet, so the cleanup
                // below has nothing to delete.
                PlateRunInfo plateInfo = info as PlateRunInfo;
                if (plateInfo == null)
                {
                    return false;
                }

                // GetTempFileName creates both files empty. If the archive lacks an entry, the
                // matching empty file is passed to the loader.
                protocolFilePath = Path.GetTempFileName();
                plateSetupFilePath = Path.GetTempFileName();

                // extract *.zip:
                using (FileStream fs = File.Open(analisysTemplatePath, FileMode.Open, FileAccess.Read))
                using (ZipInputStream stream = new ZipInputStream(fs))
                {
                    // This 1 KB buffer is shared by both entries. Read returns 0 at the end of the
                    // current entry, which ends each copy loop.
                    byte[] buffer = new byte[1024];
                    // The first entry in the archive is taken as the protocol and the second as
                    // the plate setup, so their order inside the zip matters. Further
                    // entries are ignored.
                    ZipEntry entry = stream.GetNextEntry();
                    if (entry != null)
                    {
                        // The empty temp file is deleted and the path takes the entry's extension,
                        // for example tmp12.tmp with entry a.xyz becomes tmp12.xyz. Any existing
                        // file under the new name is removed first.
                        if (File.Exists(protocolFilePath))
                        {
                            File.Delete(protocolFilePath);
                            protocolFilePath = Path.Combine(Path.GetDirectoryName(protocolFilePath), Path.GetFileNameWithoutExtension(protocolFilePath) + Path.GetExtension(entry.Name));
                            if (File.Exists(protocolFilePath))
                            {
                                File.Delete(protocolFilePath);
                            }
                        }
                        using (FileStream str = File.Open(protocolFilePath, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            int numRead;
                            while ((numRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                str.Write(buffer, 0, numRead);
                            }
                        }
                    }
                    ZipEntry entry2 = stream.GetNextEntry();
                    if (entry2 != null)
                    {
                        // Same rename as for the protocol, using the second entry's extension.
                        if (File.Exists(plateSetupFilePath))
                        {
                            File.Delete(plateSetupFilePath);
                            plateSetupFilePath = Path.Combine(Path.GetDirectoryName(plateSetupFilePath), Path.GetFileNameWithoutExtension(plateSetupFilePath) + Path.GetExtension(entry2.Name));
                            if (File.Exists(plateSetupFilePath))
                            {
                                File.Delete(plateSetupFilePath);
                            }
                        }
                        using (FileStream str = File.Open(plateSetupFilePath, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            int numRead;
                            while ((numRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                str.Write(buffer, 0, numRead);
                            }
                        }
                    }
                }

                string jobId = null;
                
                try
                {
                    // _currentRun is set before the loader call so that it already holds this run
                    // when the call is made.
                    _currentRun = plateInfo;
                    jobId = Loader.StartRun(plateInfo, protocolFilePath, plateSetupFilePath, pathToResults);
                    // A null jobId means the run started, so RaiseRunStarted is called and true is
                    // returned.
                    if (jobId == null)
                    {
                        RaiseRunStarted();
                      
                        return true;
                    }
                    else
                    {
                        // An empty jobId finishes the run at once as Completed and returns false.
                        // Any other string is an error text, shown after the progress dialog is
                        // hidden.
                        if (jobId == "")
                        {
                            RaiseRunFinished(info, DeviceResultStatus.Completed);
                            return false; // устройство занято или в эмуляции
                        }
                        
                        if(ProgressBarDialog.IsShown)
                        {
                            ProgressBarDialog.Hide();
                        }                        
                        MessageDialog.ShowError(jobId);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // A loader exception reports the run as Failed and returns false.
                    var exception = new UnknownException(ex);
                    RaiseRunFinished(plateInfo, DeviceResultStatus.Failed);
                    return false;
                }
               

            }
            catch (Exception ex)
            {
                // Failures before the loader call, such as a missing or unreadable template zip,
                // return false without raising any run event.
                var exception = new UnknownException(ex);
                return false;
            }
            finally
            {
                // The temp files, including renamed ones, are deleted on every exit path, so
                // Loader.StartRun must finish using them before it returns.
                if (!string.IsNullOrEmpty(protocolFilePath) && File.Exists(protocolFilePath)) File.Delete(protocolFilePath);
                if (!string.IsNullOrEmpty(plateSetupFilePath) && File.Exists(plateSetupFilePath)) File.Delete(plateSetupFilePath);    
            }
        }

        /// <summary>
        /// Запускает загрузчик драйвера в заданном режиме для прибора с указанным заводским номером
        /// </summary>
        protected void StartDriverLoader(bool isEmulation, string serialNumber)
        {            
            // Uses the field directly, so callers must make sure _driverLoader is not null first.
            _driverLoader.Start(isEmulation, serialNumber);
        }

        /// <summary>
        /// Выгружает домен, содержащий драйвер
        /// </summary>
        private void UnloadDriver()
        {
            try
            {
                // Unload errors are swallowed so that Dispose completes.
                if (_driverDomain != null)
                {
                    AppDomain.Unload(_driverDomain);
                }
            }
            catch(Exception)
            {
            }
        }

        #endregion

    }
}
