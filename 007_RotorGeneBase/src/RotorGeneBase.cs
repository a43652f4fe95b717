/*
 * Drives a rotor device through a lower driver of type T. InitializeDriver creates the main T
 * instance, wires its start and control-error events into this model, and rebuilds it when it
 * reports a control error or its process has exited. StartRun fills an experiment template from
 * the run data, saves it to a temporary file and hands it to that main instance. Results live in
 * an experiment file in a source data folder. GetProcessedRunResults writes each methodic's
 * calculation settings into that file, then loadCt gets Ct and fluorescence values, either from a
 * separate T instance or from files exported earlier. Points come from the first sample page, and
 * curves are matched to Channels by name, so InitializeDriver must run before any member that uses
 * MainInstance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CalculationLib;
using CommonLib;
using DeviceDriverLib;
using RotorGeneBase.AnalisysTemplate;
using RotorGeneBase.CalculationSettings;
using RotorGeneBase.Properties;
using System.Windows;
using System.Windows.Threading;
using ControlLibrary.Popups.MessageBox;
using RotorGeneBase.XmlParsing;
using System.Windows.Media;

namespace RotorGeneBase
{
    /// <summary>
    /// Управляющий класс драйвера для ротора с двумя сервисными процессами.
    /// </summary>
    public abstract class RotorGeneBase<T> : DeviceModel, IRotorGeneBase where T : RotorGeneLowerDriverBase, new()
    {
        /// <summary>
        /// Kept so that RestartMainInstance can call InitializeDriver again with the same logger.
        /// </summary>
        private ISimpleLogger loger;
        /// <summary>
        /// Backing delegate for AnalisysFinished. The add and remove accessors lock on this
        /// instance, so concurrent subscriptions do not lose each other.
        /// </summary>
        private Action<DeviceModel, RunInfo, DeviceResultStatus> analisysFinished;
        /// <summary>
        /// Событие возникает когда завершился анализ
        /// </summary>
        public event Action<DeviceModel, RunInfo, DeviceResultStatus> AnalisysFinished
        {
            // Combining the delegate under the lock keeps the read-modify-write of the field from
            // interleaving with another add or remove.
            add { lock (this) { analisysFinished += value; } }
            remove { lock (this) { analisysFinished -= value; } }
        }

        /// <summary>
        /// Calls the subscribers synchronously on the calling thread, with this model as sender.
        /// With no subscribers it does nothing. StartRun calls it with
        /// DeviceResultStatus.NotDefined as soon as MainInstance.StartRun returns.
        /// </summary>
        public void RaiseAnalisysFinished(RunInfo info, DeviceResultStatus status)
        {
            if (analisysFinished != null)
                analisysFinished(this, info, status);
        }
                
        /// <summary>
        /// Replaced by a new T on every InitializeDriver call, including the calls made by
        /// RestartMainInstance.
        /// </summary>
        private T mainInstance;
        /// <summary>
        /// The model name that RestartMainInstanceAfterExit places into the exit error message.
        /// </summary>
        protected abstract string RotorGeneModel { get; }

        /// <summary>
        /// Основной драйвер ротора.
        /// </summary>
        public T MainInstance { get { return mainInstance; } private set { mainInstance = value; } }

        /// <summary>
        /// Событие возникает при готовности драйвера продолжить действия после состояния auto
        /// </summary>
        event Action IRotorGeneBase.RunStarted
        {
            // Forwards the interface event to the base RunStarted event, so a handler added
            // through IRotorGeneBase goes on the same list that MainInstance.AnalisysStarted
            // triggers through RaiseRunStarted.
            add { base.RunStarted += value; }
            remove { base.RunStarted -= value; }
        }

        /// <summary>
        /// Инициализация драйвера
        /// </summary>
        /// <param name="_loger"></param>
        protected override void InitializeDriver(ISimpleLogger _loger)
        {
            // Each call creates a fresh T. A caller that reinitializes must first detach the
            // handlers from the old instance, as RestartMainInstance does.
            loger = _loger;
            MainInstance = new T();
            // Если не удачно, то драйвер не инициализирован
            if (!MainInstance.InitializeMain(loger))
                IsInitialized = false;
            // The handlers are attached and IsVirtualMode is copied even when InitializeMain
            // failed. IsInitialized is only ever set to false here, never to true.
            MainInstance.AnalisysStarted += base.RaiseRunStarted;

            // Taken from the new instance after InitializeMain, so a restart can change the mode.
            IsVirtualMode = MainInstance.IsVirtualMode;

            // A control error reported by the main instance leads to a full restart through
            // MainInstance_ControlError.
            MainInstance.ControlError += MainInstance_ControlError;
        }

        /// <summary>
        /// Перезапуск программы ротора после ее закрытия
        /// </summary>
        public void RestartMainInstanceAfterExit()
        {
            // Does nothing while the process is still running. It expects MainInstance and its
            // Process to exist, so InitializeDriver must have run first.
            if (MainInstance.Process.HasExited)
                RestartMainInstance(string.Format(RotorGeneBase.Properties.Resources.MainInstanceExitedErrorMessage, RotorGeneModel),
                    RotorGeneBase.Properties.Resources.MainInstanceExitedErrorCaption);
        }

        /// <summary>
        /// Перезапуск программы ротора с указанием причины перезапуска
        /// </summary>
        /// <param name="restartMessage"></param>
        /// <param name="restartMessageCaption"></param>
        protected void RestartMainInstance(string restartMessage, string restartMessageCaption)
        {
            // Any failure in the dialog or the reinitialization is wrapped in UnknownException and
            // not rethrown, so the caller never learns that the restart failed.
            try
            {
                // The application window is first taken off top-most and then maximized on the UI
                // thread. Dispatcher.Invoke blocks until each step completes.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<bool>(topMostAppWindow), false);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(maximizeAppWindow));

                // The message box runs synchronously on the UI thread, so reinitialization starts
                // only after the user dismisses it. The dialog result is ignored.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Func<string, string, MessageDialogResult>(MessageDialog.Show),
                    restartMessage, restartMessageCaption);

                // Detaching from the old instance first keeps a replaced instance from still
                // raising RunStarted or triggering another restart. InitializeDriver then attaches
                // the same handlers to the new instance.
                MainInstance.AnalisysStarted -= base.RaiseRunStarted;
                MainInstance.ControlError -= MainInstance_ControlError;
                InitializeDriver(loger);
            }
            catch (Exception e)
            {
                // The exception object is only constructed. Whatever the UnknownException
                // constructor does with it is all the handling there is.
                new UnknownException(e);
            }
        }

        /// <summary>
        /// The restart text is formatted with the literal "6000" as the first argument and the
        /// driver's message as the second.
        /// </summary>
        private void MainInstance_ControlError(string message)
        {
            RestartMainInstance(string.Format(RotorGeneBase.Properties.Resources.ControlErrorMessage, "6000", message),
                RotorGeneBase.Properties.Resources.ControlErrorCaption);
        }

        /// <summary>
        /// Количество доступных устройств
        /// </summary>
        public override int AvailableDeviceCount { get { return 1; } }

        /// <summary>
        /// Максимальное количество одновременно запущенных заданий
        /// </summary>
        public override int MaximumRunnedDeviceTaskCount
        {
            // Only one task may run at a time. This matches the single device reported by
            // AvailableDeviceCount.
            get { return 1; }
        }
        
        /// <summary>
        /// Конструктор
        /// </summary>
        protected RotorGeneBase()
        {
            // The keys "Ct" and "FluorescenceValues" are the same strings that loadCt,
            // CopyPointsValues and GetPointsFromExperimentWithFValues write into
            // ChannelContext.Values, so renaming one requires renaming all of them.
            MeasuredValuesForPoint.Add(new DeviceMeasuredValueDescription("Ct", "Ct", E_ValueType.Double, E_ValueDimension.OnlyValue, true, true));
            MeasuredValuesForPoint.Add(new DeviceMeasuredValueDescription("Набор замеров флуоресценции", "FluorescenceValues", E_ValueType.Double, E_ValueDimension.SetValues, true, true));

            // The per-run key "Threashold", with this spelling, must match the key loadCt uses in
            // RunValues.
            MeasuredValuesForRun.Add(new DeviceMeasuredValueDescription("Порог", "Threashold", E_ValueType.Double, E_ValueDimension.OnlyValue, false, true));


        }

        /// <summary>
        /// Создание данных о серии тестов
        /// </summary>
        /// <returns></returns>
        public override RunInfo CreateRunInfo(int rotorIndex)
        {
            // TotalPositionCount comes from the selected unit's Capacity. For example, a unit with
            // capacity 72 gives a run with 72 positions.
            return new RunTaskInfo()
            {
                UnitIndex = rotorIndex,
                TotalPositionCount = Units[rotorIndex].Capacity,
                DeviceModel = this
            };
        }

        /// <summary>
        /// Создать данные источника
        /// </summary>
        /// <param name="dataFolderPath"></param>
        /// <param name="taskResultsFilePath"></param>
        public override void CreateSourceData(string dataFolderPath, string taskResultsFilePath)
        {
            // The task's results file becomes the source data file, overwriting any earlier copy
            // in that folder.
            string sourceFilePath = RotorGeneBaseHelper.GetSourceDataResultsFilePath(dataFolderPath);
            File.Copy(taskResultsFilePath, sourceFilePath, true);
        }

        /// <summary>
        /// Заполнить результаты тестов из файла с результатами
        /// </summary>
        /// <param name="srcDataFolderPath"></param>
        /// <param name="info"></param>
        public override void FillSrcRunResults(string srcDataFolderPath, RunInfo info)
        {
            try
            {
                // A RunInfo that is not a RunTaskInfo makes this cast throw, and the catch below
                // absorbs it.
                var runInfo = (RunTaskInfo)info;
                string pathToFile = RotorGeneBaseHelper.GetSourceDataResultsFilePath(srcDataFolderPath);
                var experiment = Experiment.LoadFrom(pathToFile);
                // An empty point list is the debugger case: IDFormat is reset and saved, and
                // points are generated from the selected samples before the readings are attached.
                if (runInfo.Points.Count == 0)
                {
                    experiment.Samples.IDFormat = 0;
                    experiment.Save(pathToFile);
                    GenerateDebuggerRunInfo(experiment, runInfo);
                }
                // Attaches raw fluorescence readings only to points whose Position matches a
                // sample's tube position.
                GetPointsFromExperimentWithFValues(experiment, runInfo.Points);
            }
            catch (Exception ex)
            {
                // Any load or parse failure is wrapped and swallowed, so the run keeps whatever
                // points it had.
                new UnknownException(ex);
            }
        }

        /// <summary>
        /// Копировать точку
        /// </summary>
        /// <param name="pointsDict"></param>
        /// <param name="point"></param>
        /// <param name="methodicRunInfo"></param>
        /// <param name="channelName"></param>
        protected void CopyPointsValues(Dictionary<int, PointInfo> pointsDict, PointInfo point, RunInfo methodicRunInfo, string channelName)
        {
            // Merges one source point into methodicRunInfo. pointsDict must mirror
            // methodicRunInfo.Points by position, so each position is copied into the list only
            // once. Later calls for other channels reuse that copy.
            PointInfo currPoint;
            if (pointsDict.ContainsKey(point.Position))
                currPoint = pointsDict[point.Position];
            else
            {
                currPoint = DeviceDriverHelper.CopyPoint(point);
                pointsDict.Add(point.Position, currPoint);
                methodicRunInfo.Points.Add(currPoint);
            }

            //копируем каналы
            if (point.PointResults.Channels.ContainsKey(channelName))
            {
                // Channels are merged one name at a time. A destination channel that already
                // exists is updated in place rather than replaced.
                ChannelContext srcChannel = point.PointResults.Channels[channelName];
                ChannelContext destChannel;
                if (currPoint.PointResults.Channels.ContainsKey(channelName))
                {
                    destChannel = currPoint.PointResults.Channels[channelName];
                }
                else
                {
                    destChannel = new ChannelContext();
                    currPoint.PointResults.Channels.Add(channelName, destChannel);
                }

                // Only the fluorescence set and Ct are copied. Other values in the source channel
                // are left behind.
                DeviceDriverHelper.CopyValue(srcChannel, destChannel, "FluorescenceValues");
                DeviceDriverHelper.CopyValue(srcChannel, destChannel, "Ct");
            }
        }

        /// <summary>
        /// Создать обработки
        /// </summary>
        /// <param name="methodicsProcessingSettings"></param>
        /// <returns></returns>
        private IEnumerable<RotorGeneProcessing> CreateProcessings(IEnumerable<MethodicProcessingSettings> methodicsProcessingSettings)
        {
            // Groups methodic channel settings into processings, each holding at most one settings
            // object per channel name. A channel joins an existing processing when that processing
            // has the same channel with equal calculation settings. Otherwise it goes to the first
            // processing that lacks the channel, or to a new one. For example, methodics A and B
            // with Green at S1 share processing 1, and methodic C with Green at S2 starts
            // processing 2.
            List<RotorGeneProcessing> processings = new List<RotorGeneProcessing>();
            foreach (var methodicProcessingSettings in methodicsProcessingSettings)
            {
                foreach (var methodicChannelProcessingSettings in methodicProcessingSettings.ChannelProcessingSettings)
                {
                    // Entries without a channel name are ignored entirely.
                    if (string.IsNullOrEmpty(methodicChannelProcessingSettings.ChannelName))
                        continue;
                    RotorGeneChannelSettings rotorGeneChannelSettings;
                    bool isAdded = false;
                    foreach (var processing in processings)
                    {
                        if (processing.ChannelsSettings.ContainsKey(methodicChannelProcessingSettings.ChannelName))
                        {
                            rotorGeneChannelSettings = processing.ChannelsSettings[methodicChannelProcessingSettings.ChannelName];
                            // Equal settings are merged into the existing entry. Unequal settings
                            // fall through to the next processing in the list.
                            if (rotorGeneChannelSettings.CalculationSettings.Equals(methodicChannelProcessingSettings.CalculationSettings))
                            {
                                rotorGeneChannelSettings.MethodicIds.Add(methodicProcessingSettings.Id);
                                foreach (var position in methodicProcessingSettings.Positions)
                                {
                                    // Each position of the methodic is recorded against that
                                    // methodic's Id in the shared channel settings.
                                    rotorGeneChannelSettings.Positions.Add(position, methodicProcessingSettings.Id);
                                }

                                isAdded = true;
                                break;
                            }
                        }
                        else
                        {
                            // Processings are scanned in order, so the first one without this
                            // channel takes it, even if a later processing holds equal settings.
                            rotorGeneChannelSettings = new RotorGeneChannelSettings(methodicProcessingSettings, methodicChannelProcessingSettings);
                            processing.ChannelsSettings.Add(methodicChannelProcessingSettings.ChannelName, rotorGeneChannelSettings);
                            isAdded = true;
                            break;
                        }
                    }

                    // No existing processing could take the channel, so a new processing is
                    // started with it alone.
                    if (!isAdded)
                    {
                        var newProcessing = new RotorGeneProcessing();
                        newProcessing.ChannelsSettings.Add(methodicChannelProcessingSettings.ChannelName, new RotorGeneChannelSettings(methodicProcessingSettings, methodicChannelProcessingSettings));
                        processings.Add(newProcessing);
                    }
                }
            }

            return processings;
        }

        /// <summary>
        /// Получить обработанные результаты выполнения программы ПЦР
        /// </summary>
        /// <param name="taskResultsFilePath">Полный путь к файлу с результатами выполнения программы ПЦР, установленной в ROTORGENE</param>
        /// <param name="methodicsProcessingSettings"></param>
        /// <param name="isNeedToUpdateNormalisationSettings">Необходимо ли пересчитать результаты с учетом новых настроек нормализации</param>
        /// <param name="asrcRunResults">Необработанные результаты расчета</param>
        /// <param name="isExpand">Вывод в промежуточные файлы</param>
        /// <param name="separator">Разделитель в промежуточных файлах</param>
        /// <returns>Результаты выполнения ПЦР с установленными параметрами нормировки</returns>
        public Dictionary<long, RunInfo> GetProcessedRunResults(string taskResultsFilePath, IEnumerable<MethodicProcessingSettings> methodicsProcessingSettings,
            bool isNeedToUpdateNormalisationSettings, RunInfo asrcRunResults, bool isExpand, char separator)
        {
            // Only the file path and the global update flag are logged. The path itself is not
            // otherwise used in this method.
            ApplicationLogger.Log(string.Format("RotorGene driver: GetProcessedRunResults() started [taskResultsFilePath = \"{0}\"; updateSettings = \"{1}\"]", 
                taskResultsFilePath, isNeedToUpdateNormalisationSettings));

            // Only UnitIndex is read from the source run. Everything else is rebuilt from each
            // methodic's experiment file.
            var srcRunResults = (RunTaskInfo)asrcRunResults;
            Dictionary<long, RunInfo> runResults = new Dictionary<long, RunInfo>();
            
            foreach (var methodicProcessingSettings in methodicsProcessingSettings)
            {
                #region prepare data
                // Methodics without an existing source data folder are skipped and get no entry in
                // the returned dictionary.
                if (string.IsNullOrEmpty(methodicProcessingSettings.SrcDataFolderPath) || !Directory.Exists(methodicProcessingSettings.SrcDataFolderPath))
                    continue;

                string sourceFilePath = RotorGeneBaseHelper.GetSourceDataResultsFilePath(methodicProcessingSettings.SrcDataFolderPath);
                Experiment experiment = Experiment.LoadFrom(sourceFilePath);
                string ctValuesFilePath = RotorGeneBaseHelper.GetProcessedCtValuesFilePath(methodicProcessingSettings.SrcDataFolderPath);
                string fluorValuesFilePath = RotorGeneBaseHelper.GetProcessedFluorValuesFilePath(methodicProcessingSettings.SrcDataFolderPath);
                // Results are recalculated when either the caller or the methodic requests it.
                // loadCt additionally forces recalculation when an exported file is missing.
                bool recalculateProcessedResults = isNeedToUpdateNormalisationSettings || methodicProcessingSettings.IsNeedToRecalculateProcessedResults;

                if (recalculateProcessedResults)
                {
                    foreach (MethodicChannelProcessingSettings mcps in methodicProcessingSettings.ChannelProcessingSettings)
                    {
                        // Each channel's calculation settings are written into the experiment and
                        // then saved, so the recalculation in loadCt reads the updated file.
                        RotorGeneBaseHelper.ReplaceOrAddSettings(experiment, mcps.ChannelName, mcps.CalculationSettings);
                    }

                    experiment.Samples.IDFormat = 0;
                    experiment.Save(sourceFilePath);
                }

                // Each methodic gets its own RunTaskInfo keyed by its Id. Two methodics with the
                // same Id would make Dictionary.Add throw.
                RunTaskInfo runResult = (RunTaskInfo)CreateRunInfo(srcRunResults.UnitIndex);
                runResult.RunId = methodicProcessingSettings.Id;
                runResult.PathToResults = sourceFilePath;
                // Rebuilds the point list from the experiment's non-empty samples before loadCt
                // attaches values to those points.
                GetPointsFromExperiment(experiment, runResult.Points);

                loadCt(sourceFilePath, experiment, runResult, ctValuesFilePath, fluorValuesFilePath, isExpand, separator, recalculateProcessedResults);
                runResults.Add(runResult.RunId, runResult);
                #endregion
            }
            
            ApplicationLogger.Log(string.Format("RotorGene driver: GetProcessedRunResults() finished [taskResultsFilePath = \"{0}\"]", taskResultsFilePath));

            return runResults;
        }

        /// <summary>
        /// Extracts the channel name from an analysis name. For example, "Cycling A.Green (Page 1)"
        /// leaves "Green (Page 1)" after the marker, is cut before '(' and trimmed to "Green".
        /// Returns null when the marker is absent and expects a '(' somewhere after it.
        /// </summary>
        protected string GetChannelNameFromAnalisysName(string analisysName)
        {
            int pos = analisysName.IndexOf("Cycling A.");
            if (pos != -1)
            {
                string channelNameStr = analisysName.Substring(pos + "Cycling A.".Length);
                pos = channelNameStr.IndexOf('(');
                channelNameStr = channelNameStr.Substring(0, pos).TrimEnd(' ');

                return channelNameStr;
            }

            return null;
        }

        /// <summary>
        /// Static wrapper so the helper can be passed to Dispatcher.Invoke as an Action.
        /// </summary>
        protected static void maximizeAppWindow()
        {
            RotorGeneBaseHelper.MaximizeAppWindow();
        }

        /// <param name="set"></param>
        protected static void topMostAppWindow(bool set)
        {
            // Static wrapper so the helper can be passed to Dispatcher.Invoke as an Action<bool>.
            RotorGeneBaseHelper.TopMostAppWindow(set);
        }

        /// <summary>
        /// Загрузка значений Ct и флуоресценции
        /// </summary>
        private void loadCt(string pathToFile, Experiment experiment, RunTaskInfo run,
            string ctValuesFilePath, string fluorValuesFilePath, bool isExpand, char separator, bool recalculateProcessedResults)
        {
            // Recalculation is also forced when either exported file is missing, so the else
            // branch below only runs when both files exist.
            recalculateProcessedResults = recalculateProcessedResults || !File.Exists(ctValuesFilePath) || !File.Exists(fluorValuesFilePath);
            // The application window stays top-most while values load. The finally block turns
            // this off again even when loading fails.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<bool>(topMostAppWindow), true);
            try
            {
                #region параметры анализа сохраним
                // One threshold per channel. The first analysis with a resolvable channel and a
                // non-null threshold wins, and later ones for the same channel are ignored.
                Dictionary<string, double> thresholds = new Dictionary<string, double>();
                foreach (Quantitate q in experiment.Analyses)
                {
                    string channelName = experiment.GetChannelNameByRawChannelRef(q.RawChannelRef);
                    if (!string.IsNullOrEmpty(channelName) && q.Threshold != null && !thresholds.ContainsKey(channelName))
                        thresholds.Add(channelName, q.Threshold.Value);
                }
                run.RunValues.Add("Threashold", thresholds);
                #endregion
                Dictionary<string, Dictionary<int, double>> curvesCt = new Dictionary<string, Dictionary<int, double>>();
                Dictionary<string, Dictionary<int, List<double>>> curvesFl = new Dictionary<string, Dictionary<int,List<double>>>();
                // A separate T instance is started with InitializeSecond to compute the curves.
                // The files it exports are copied into the source folder, so later calls can read
                // them without recalculating.
                if (recalculateProcessedResults)
                {
                    T driver = new T();
                    driver.InitializeSecond();
                    try
                    {
                        string ctValuesFilePathR, fluorValuesFilePathR;
                        driver.FillValues(pathToFile, curvesCt, curvesFl, out ctValuesFilePathR, out fluorValuesFilePathR);
                        File.Copy(ctValuesFilePathR, ctValuesFilePath, true);
                        File.Copy(fluorValuesFilePathR, fluorValuesFilePath, true);
                    }
                    finally
                    {
                        // The helper instance is shut down even when FillValues or a copy fails.
                        // That exception still propagates to the caller.
                        driver.Shutdown();
                    }
                }
                else
                {
                    // The fast path reads the files exported earlier, using the caller's isExpand
                    // and separator settings.
                    RotorGeneLowerDriverBase.GetCtValuesFromExportedFile(ctValuesFilePath, curvesCt, isExpand, separator);
                    RotorGeneLowerDriverBase.GetFluorescenseValuesFromExportedFile(fluorValuesFilePath, curvesFl, isExpand, separator);
                }

                ChannelContext channelContext;
                // Ct curve keys are analysis names, mapped to a device channel with
                // GetChannelNameFromAnalisysName. Keys without that name match no channel.
                foreach (KeyValuePair<string, Dictionary<int, double>> curveCt in curvesCt)
                {
                    string channelName = GetChannelNameFromAnalisysName(curveCt.Key);
                    foreach (DeviceChannel channel in Channels)
                    {
                        if (channelName != null && channelName.Equals(channel.Name))
                        {
                            foreach (PointInfo point in run.Points)
                            {
                                if (!point.PointResults.Channels.ContainsKey(channel.Name))
                                {
                                    channelContext = new ChannelContext();
                                    point.PointResults.Channels.Add(channel.Name, channelContext);
                                }
                                else
                                    channelContext = point.PointResults.Channels[channel.Name];

                                // Only positions present in the curve get a value. A Ct that is
                                // already set is kept, so the first curve for a channel wins.
                                if (curveCt.Value.ContainsKey(point.Position) && !channelContext.Values.ContainsKey("Ct"))
                                {
                                    channelContext.Values.Add("Ct", curveCt.Value[point.Position]);
                                }
                            }
                            // Stops at the first matching channel, so each curve fills at most one
                            // channel.
                            break;
                        }
                    }
                }

                // Fluorescence keys are matched by substring, so the first channel in Channels
                // whose name appears anywhere in the key receives the curve.
                foreach (KeyValuePair<string, Dictionary<int, List<double>>> curveFl in curvesFl)
                {
                    foreach (DeviceChannel channel in Channels)
                    {
                        if (curveFl.Key.Contains(channel.Name))
                        {
                            foreach (PointInfo point in run.Points)
                            {
                                if (!point.PointResults.Channels.ContainsKey(channel.Name))
                                {
                                    channelContext = new ChannelContext();
                                    point.PointResults.Channels.Add(channel.Name, channelContext);
                                }
                                else
                                    channelContext = point.PointResults.Channels[channel.Name];

                                if (curveFl.Value.ContainsKey(point.Position) && !channelContext.Values.ContainsKey("FluorescenceValues"))
                                {
                                    // The readings list is stored as an array. An existing
                                    // FluorescenceValues entry is not overwritten.
                                    channelContext.Values.Add("FluorescenceValues", curveFl.Value[point.Position].ToArray());
                                }
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                // No catch block here, so exceptions reach GetProcessedRunResults after top-most
                // is reset.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<bool>(topMostAppWindow), false);
            }

        }

        /// <summary>
        /// Получить точки теста из эксперимента с полученными флуоресценсиями
        /// </summary>
        /// <param name="experiment"></param>
        /// <param name="points"></param>
        protected void GetPointsFromExperimentWithFValues(Experiment experiment, List<PointInfo> points)
        {
            // Attaches raw readings to the predefined points. A raw channel reference such as
            // "[Green]..." becomes "Green" by trimming '[' and cutting at ']'. Only names that
            // exist in Channels are kept. One reading enumerator per channel advances once for
            // each non-empty sample on the first page, pairing samples with readings by order.
            if (experiment.Samples.Pages.Count > 0)
            {
                Dictionary<string, List<Reading>.Enumerator> channelNameEnums = new Dictionary<string, List<Reading>.Enumerator>();
                List<string> namesOfChannels = new List<string>();
                foreach (RawChannel rawChannel in experiment.RawChannels)
                {
                    string channelName = rawChannel.ChannelTypeRef.TrimStart('[');
                    int pos = channelName.IndexOf(']');
                    // A ']' at position 0 or no ']' at all means there is no usable name, so that
                    // raw channel is skipped.
                    if (pos > 0)
                    {
                        channelName = channelName.Substring(0, pos);
                        if (Channels.Exists(o => o.Name == channelName))
                        {
                            // Two raw channels resolving to the same name would make this Add
                            // throw.
                            channelNameEnums.Add(channelName, rawChannel.Readings.GetEnumerator());
                            namesOfChannels.Add(channelName);
                        }
                    }
                }
                // Keyed by position. Duplicate positions in the point list make ToDictionary
                // throw.
                Dictionary<int, PointInfo> pointsDict = points.ToDictionary((pointInfo) => pointInfo.Position);
                foreach (Sample sample in experiment.Samples.Pages[0].Samples)
                {
                    if (sample.Type != E_SampleType.Empty)
                    {
                        // Readings advance for every non-empty sample, also for one without a
                        // matching point in the predefined list, so later samples keep their own readings.
                        PointInfo point;
                        if (pointsDict.TryGetValue(sample.TubePosition, out point))
                        {
                            if (sample.Color != null)
                                point.Color = ConvertColorFromRotorGeneFormat((int)sample.Color);
                            // Any earlier results on the matched point are replaced by an empty
                            // context.
                            point.PointResults = new PointContext();
                        }
                        foreach (string channelName in namesOfChannels)
                        {
                            ChannelContext channelContext = new ChannelContext();
                            // List<T>.Enumerator is a struct. MoveNext advances this local copy,
                            // so writing it back to the dictionary is what carries the position on
                            // to the next sample.
                            List<Reading>.Enumerator e = channelNameEnums[channelName];
                            if (e.MoveNext())
                                if (e.Current != null)
                                    channelContext.Values.Add("FluorescenceValues", e.Current.Values.ToArray());
                            channelNameEnums[channelName] = e;
                            // The reading was consumed even when no point matches, keeping later
                            // samples aligned with their own readings.
                            if (point != null)
                                point.PointResults.Channels.Add(channelName, channelContext);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Получить точки теста из эксперимента
        /// </summary>
        /// <param name="experiment"></param>
        /// <param name="points"></param>
        protected static void GetPointsFromExperiment(Experiment experiment, List<PointInfo> points)
        {
            // The list is cleared first, so it ends up empty when the experiment has no sample
            // pages.
            points.Clear();
            if (experiment.Samples.Pages.Count > 0)
            {
                foreach (Sample sample in experiment.Samples.Pages[0].Samples)
                {
                    if (sample.Type != E_SampleType.Empty)
                    {
                        // Samples of type Sample become Unknown points. Every other non-empty type
                        // becomes a Control point.
                        var point = new PointInfo()
                        {
                            Position = sample.TubePosition,
                            PositionName=sample.TubePosition.ToString(),
                            Name = sample.Name,
                            PointType = sample.Type == E_SampleType.Sample ? E_PointType.Unknown : E_PointType.Control,
                            PointResults = new PointContext()
                        };
                        if (sample.Color != null)
                            point.Color = ConvertColorFromRotorGeneFormat((int)sample.Color);
                        points.Add(point);
                    }
                }
            }
        }

        /// <summary>
        /// Создать viewModel окна настроек драйвера
        /// </summary>
        /// <returns></returns>
        public override ICalculationSettings CreateSettingsViewModel()
        {
            return new vmSettings();
        }

        /// <summary>
        /// Создать viewModel шаблона анализа
        /// </summary>
        /// <returns></returns>
        public override IAnalisysTemplateEdit CreateAnalisysTemplateViewModel()
        {
            return new vmRotorGeneAnalisysTemplate();
        }

        /// <summary>
        /// Запуск анализа на переданном шаблоне
        /// </summary>
        /// <param name="runInfo"></param>
        /// <param name="unitIndex"></param>
        /// <param name="totalPositionCount"></param>
        /// <param name="analisysTemplatePath"></param>
        /// <param name="pathToResults"></param>
        /// <returns></returns>
        public bool StartRun(RunInfo runInfo, int unitIndex, int totalPositionCount, string analisysTemplatePath, string pathToResults)
        {
            // The template is filled from the run data and saved under the temp file's name with
            // ".tmp" replaced by ".ret". Both candidate names are removed beforehand, because
            // GetTempFileName creates the .tmp file.
            string tempFileName = null;
            try
            {
                ExperimentTemplate experiment = ExperimentTemplate.LoadFrom(analisysTemplatePath);
                var runTaskInfo = runInfo as RunTaskInfo;
                RotorGeneBaseHelper.FillData(experiment, runTaskInfo);
                tempFileName = Path.GetTempFileName();
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);
                tempFileName = tempFileName.Replace(".tmp", ".ret");
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);
                experiment.Save(tempFileName);
                // AnalisysFinished is raised with NotDefined as soon as this call returns.
                MainInstance.StartRun(tempFileName, pathToResults, unitIndex);
                RaiseAnalisysFinished(runTaskInfo, DeviceResultStatus.NotDefined);
            }
            catch (Exception ex)
            {
                // On any failure the run is reported as finished with Failed status. The method
                // still returns true in every case.
                new UnknownException(ex);
                RaiseRunFinished(runInfo, DeviceResultStatus.Failed);
            }
            finally
            {
                // The temporary experiment file is removed whether or not the run started.
                if (!string.IsNullOrEmpty(tempFileName) && File.Exists(tempFileName))
                    File.Delete(tempFileName);
            }

            return true;
        }

        /// <summary>
        /// Открыть файл результатов
        /// </summary>
        /// <param name="context"></param>
        /// <param name="pathToResults"></param>
        public void OpenRun(object context, string pathToResults)
        {
            // Opens a copy of the results file in a second T instance and blocks until that
            // program exits. The copy is written back only when its last write time has changed.
            string tempFileName = null;
            try
            {
                tempFileName = Path.GetTempFileName().Replace(".tmp", ".rex");
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);
                File.Copy(pathToResults, tempFileName, true);
                // The context travels with the driver and is passed back through
                // RaiseExternalEditFinished.
                T driver = new T() { Context = context };
                driver.InitializeSecond();
                OpenedRunContext openedContext = new OpenedRunContext(driver, tempFileName);
                driver.OpenRun(tempFileName);
                RaiseExternalEditPrepared();
                // Blocks the calling thread until the external program is closed.
                driver.Process.WaitForExit();
                // Change is detected by comparing hashes of the write time. A write whose time
                // hashes to the same value counts as no change.
                if (openedContext.Hash != File.GetLastWriteTime(tempFileName).GetHashCode())
                {
                    File.Copy(tempFileName, pathToResults, true);
                    RaiseExternalEditFinished(openedContext.Driver.Context);
                }
            }
            finally
            {
                try
                {
                    if (tempFileName != null && File.Exists(tempFileName))
                        File.Delete(tempFileName);
                }
                catch (Exception e)
                {
                    // A failure to delete the copy is only logged. Exceptions from the try block
                    // still propagate after this cleanup.
                    ApplicationLogger.Logger.Log(e);
                }
            }

        }
        /// <summary>
        /// Pairs the editing driver with the hash of the file's write time, taken before the editor
        /// opens it.
        /// </summary>
        private class OpenedRunContext
        {
            private T driver;
            private int hash;

            public OpenedRunContext(T driver, string resultsFile)
            {
                Driver = driver;
                Hash = File.GetLastWriteTime(resultsFile).GetHashCode();
            }

            public T Driver { get { return driver; } private set { driver = value; } }
            public int Hash { get { return hash; } private set { hash = value; } }
        }

        /// <summary>
        /// Открыть файл результатов в папке данных источника
        /// </summary>
        /// <param name="srcDataFolderPath"></param>
        public override void OpenRun(string srcDataFolderPath)
        {
            // Nothing happens when the folder has no results file. No context is passed in this
            // case.
            string pathToFile = RotorGeneBaseHelper.GetSourceDataResultsFilePath(srcDataFolderPath);
            if (File.Exists(pathToFile))
                OpenRun(null, pathToFile);
        }

        /// <summary>
        /// Создать данные запуска для отладчика
        /// </summary>
        /// <returns></returns>
        public override RunInfo CreateDebuggerRunInfo()
        {
            // Debugger runs always target unit 0.
            return CreateRunInfo(0);
        }

        /// <summary>
        /// Сгенерировать информацию о точках запуска из эксперимента
        /// </summary>
        /// <param name="experiment"></param>
        /// <param name="info"></param>
        private static void GenerateDebuggerRunInfo(Experiment experiment, RunTaskInfo info)
        {
            // Only samples explicitly marked Selected become points. These points have no
            // PointResults until GetPointsFromExperimentWithFValues sets them.
            if (experiment.Samples.Pages.Count > 0)
            {
                foreach (Sample sample in experiment.Samples.Pages[0].Samples)
                {
                    if (sample.Selected != null && sample.Selected == true)
                    {
                        PointInfo point = new PointInfo();
                        point.Position = sample.TubePosition;
                        point.Name = sample.Name;
                        point.PositionName = sample.TubePosition.ToString();
                        info.Points.Add(point);
                    }
                }
            }
        }

        /// <summary>
        /// Проверить переданный файл на возможность быть результатом эксперимента для отладчика
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual string CheckResultsFile(string path)
        {
            // The base implementation accepts every path by returning null. Derived models can
            // override it to return a message.
            return null;
        }

        /// <summary>
        /// Обновить сохраненные данные
        /// </summary>
        /// <param name="newInfo"></param>
        /// <param name="srcDataFolderPath"></param>
        public void UpdateSavedData(RunInfo newInfo, string srcDataFolderPath)
        {
            // A missing source file is ignored. Otherwise the new run data is written into the
            // experiment and saved over the original.
            string sourceFilePath = RotorGeneBaseHelper.GetSourceDataResultsFilePath(srcDataFolderPath);
            if (!File.Exists(sourceFilePath))
                return;
            Experiment experiment = Experiment.LoadFrom(sourceFilePath);
            var runTaskInfo = newInfo as RunTaskInfo;
            RotorGeneBaseHelper.FillData(experiment, runTaskInfo);
            experiment.Save(sourceFilePath);
        }

        private static string ConvertColorFromRotorGeneFormat(int color)
        {
            // The integer packs red in the low byte, then green, then blue. For example, 0x0000FF
            // yields red 255 and the string "#FFFF0000".
            return System.Windows.Media.Color.FromRgb((byte)color, (byte)(color >> 8), (byte)(color >> 16)).ToString();
        }

        /// <summary>
        /// Остановить приложение ротора и закрыть его
        /// </summary>
        public override void Dispose()
        {
            try
            {
                // Any failure, including one where MainInstance was never created, is wrapped in
                // UnknownException and not rethrown.
                MainInstance.Shutdown();
            }
            catch (Exception e)
            {
                new UnknownException(e);
            }
        }
    }
}
