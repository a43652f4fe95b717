using CalculationLib;
using DeviceDriverLib;
using RotorGeneBase.XmlParsing;
using System;

namespace RotorGeneBase
{
    /// <summary>
    /// Интерфейс моста между консолью главного контроллера и консолью драйвера термоциклера
    /// </summary>
    public interface IRotorGeneBase
    {
        /// <summary>
        /// произошла передача данных анализа от консоли термоциклера в консоль главного контроллера
        /// параметры: объект оборудования, результат вычислений, результат анализа
        /// </summary>
        event Action<DeviceModel, RunInfo, DeviceResultStatus> AnalisysFinished;
        /// <summary>
        /// Raises AnalisysFinished, which also passes the device object to subscribers.
        /// </summary>
        void RaiseAnalisysFinished( RunInfo info, DeviceResultStatus status );

        /// <summary>
        /// unitIndex and totalPositionCount mark the rotor and the number of tube positions to
        /// fill. The result reports whether the run was started.
        /// </summary>
        bool StartRun( RunInfo info, int unitIndex, int totalPositionCount, string analisysTemplatePath, string pathToResults );

        /// <param name="context">имя каталога эксперимента</param>
        /// <param name="pathToResults">путь к папке эксперимента</param>
        void OpenRun(object context, string pathToResults);

        /// <summary>
        /// Выбрали положение и запущен обработчик эксперимента
        /// </summary>
        event Action RunStarted;

        /// <summary>
        /// Включен ли режим работы драйвера без RGQ
        /// </summary>
        bool IsVirtualMode { get; }

        /// <summary>
        /// Check experiment result file and return status code
        /// </summary>
        /// <param name="path">path to experiment results file</param>
        /// <returns>status code: return 'true' if ct values are absent in results file in channels which is processing</returns>
        string CheckResultsFile( string path );

        /// <summary>
        /// Перезапуск драйвера
        /// </summary>
        void RestartMainInstanceAfterExit();
    }
}
