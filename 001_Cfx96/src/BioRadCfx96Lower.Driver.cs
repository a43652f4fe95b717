using System;
using System.IO;
using System.Windows.Forms;
using CalculationLib;
using Cfx96DriverLoader;
using ControlLibrary.Popups.MessageBox;
using DeviceDriverLib;

namespace Cfx96
{
    public partial class BioRadCfx96Lower
    {
        /// <summary>
        /// Прогон, запущенный последним: его передает событие завершения прогона
        /// </summary>
        private RunInfo _currentRun;

        /// <summary>
        /// Загружает драйвер в отдельный домен с базой в папке ПО Bio-Rad, передает дальше события
        /// монитора и запускает загрузчик в текущем режиме для текущего заводского номера
        /// </summary>
        private void LoadDriver()
        {
            // A folder from the settings may be relative to the folder the program starts in.
            _bioRadPath = Path.GetFullPath(_bioRadPath);
            _driverDomain = AppDomain.CreateDomain("BioRadCfx96Driver", null, new AppDomainSetup { ApplicationBase = _bioRadPath });
            _driverLoader = (BioRadCfx96DriverLoader)_driverDomain.CreateInstanceAndUnwrap(typeof(BioRadCfx96DriverLoader).Assembly.FullName, typeof(BioRadCfx96DriverLoader).FullName);

            // The monitor lives in this domain and receives the loader's events across the boundary.
            _driverMonitor = new BioRadCfx96DriverMonitor(_driverLoader);
            Monitor.NeedLog += message => _log.Log(message);
            Monitor.RunFinished += (isSuccess, info) => RaiseRunFinished(_currentRun, isSuccess ? DeviceResultStatus.Completed : DeviceResultStatus.Failed);
            Monitor.NeedMessageShow += ShowMessage;

            StartDriverLoader(IsInEmulationMode, DeviceSerialNumber);
        }

        /// <summary>
        /// Задает пользователю вопрос загрузчика и возвращает его ответ
        /// </summary>
        private DialogResult ShowMessage(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            switch (MessageDialog.AskQuestion(message, Name, (MessageDialogButton)buttons))
            {
                case MessageDialogResult.Ok:
                    return DialogResult.OK;
                case MessageDialogResult.Yes:
                    return DialogResult.Yes;
                case MessageDialogResult.No:
                    return DialogResult.No;
                default:
                    return DialogResult.Cancel;
            }
        }
    }
}
