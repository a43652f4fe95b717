using System;
using System.Runtime.Remoting.Lifetime;
using System.Windows.Forms;
using Cfx96DriverLoader.DataExchange;


namespace Cfx96DriverLoader
{
    /// <summary>
    /// Методы и события для Биорада.
    /// </summary>
    [Serializable]
    public class BioRadCfx96DriverMonitor : MarshalByRefObject
    {
        #region delegates

        /// <summary>
        /// The handler's answer is returned to the caller, and false is returned when nobody
        /// subscribes.
        /// </summary>
        public delegate bool CanDoDelegate(string message);

        #endregion

        #region events

        /// <summary>
        /// Происходит, когда нужна запись лога.
        /// </summary>
        public event Action<string> NeedLog;

        /// <summary>
        /// Происходит, когда эксперимент завершен.
        /// </summary>
        public event Action<bool, string> RunFinished;

        /// <summary>
        /// Происходит, когда эксперимент приостановлен.
        /// </summary>
        public event EventHandler RunPaused;

        /// <summary>
        /// Происходит, когда эксперимент возобновлен.
        /// </summary>
        public event EventHandler RunResumed;

        /// <summary>
        /// Происходит, когда эксперимент запущен.
        /// </summary>
        public event EventHandler RunStarted;

        /// <summary>
        /// Происходит, когда истек срок данных калибровки.
        /// </summary>
        public event CanDoDelegate CalibrationDataExpired;

        /// <summary>
        /// Происходит, когда истек срок данных факторов лунок.
        /// </summary>
        public event CanDoDelegate WellFactorDataExpired;

        /// <summary>
        /// Возникает при смене состояния эксперимента.
        /// </summary>
        public event Action<BioRadCfx96ExperimentStatusData> RunStatusChanged;

        /// <summary>
        /// Возникает при получении текущих данных измерения.
        /// </summary>
        public event Action<BioRadCfx96MeasureData> MeasureDataChanged;

        /// <summary>
        /// Происходит, когда нужно показать сообщение.
        /// </summary>
        public event Func<string, MessageBoxButtons, MessageBoxIcon, DialogResult> NeedMessageShow;

        #endregion

        #region object used methods

        /// <summary>
        /// This object is handed out through .NET Remoting, and a zero lease time means the lease
        /// never expires. Without this override the client would lose the proxy after the default
        /// lease ran out during a long run.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();

            // RenewOnCallTime is zero as well, since there is no expiry to extend.
            lease.RenewOnCallTime = TimeSpan.FromSeconds(0);
            lease.InitialLeaseTime = TimeSpan.FromSeconds(0);

            return lease;
        }

        /// <summary>
        /// Инициализация класса.
        /// </summary>
        /// <param name="driverLoader">Коммуникационный класс.</param>
        public BioRadCfx96DriverMonitor(BioRadCfx96DriverLoader driverLoader)
        {
            // The loader's events are forwarded so that remote clients subscribe to this monitor
            // and not to the loader itself. The loader keeps a reference to this monitor through
            // these handlers.
            driverLoader.RunFinished += driverLoader_RunFinished;
            driverLoader.RunPaused += driverLoader_RunPaused;
            driverLoader.RunResumed += driverLoader_RunResumed;
            driverLoader.RunStarted += driverLoader_RunStarted;

            driverLoader.RunStatusChanged += driverLoader_RunStatusChanged;
            driverLoader.MeasureDataChanged += driverLoader_MeasureDataChanged;

            driverLoader.NeedMessageShow += driverLoader_NeedMessageShow;
            // Log lines are relayed too, and they are dropped when no client listens.
            driverLoader.NeedLog += Log;
        }

        private void Log(string message)
        {
            if (NeedLog != null)
            {
                NeedLog(message);
            }
        }

        #endregion

        #region calls from loader and redirect to client

        /// <summary>
        /// When no client handles the prompt, DialogResult.No is returned, so an unanswered
        /// question counts as a refusal.
        /// </summary>
        private DialogResult driverLoader_NeedMessageShow(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (NeedMessageShow != null)
            {
                return NeedMessageShow(message, buttons, icon);
            }
            return DialogResult.No;
        }

        private void driverLoader_MeasureDataChanged(BioRadCfx96MeasureData measureData)
        {
            if (MeasureDataChanged != null)
            {
                MeasureDataChanged(measureData);
            }
        }

        /// <summary>
        /// The expiry handlers here are not attached to the loader in the constructor. With no
        /// subscriber they return false, meaning the run should not go ahead.
        /// </summary>
        private bool driverLoader_CalibrationDataExpired(string message)
        {
            if (CalibrationDataExpired != null)
            {
                return CalibrationDataExpired(message);
            }
            return false;
        }

        private bool driverLoader_WellFactorDataExpired(string message)
        {
            if (WellFactorDataExpired != null)
            {
                return WellFactorDataExpired(message);
            }
            return false;
        }

        private void driverLoader_RunStatusChanged(BioRadCfx96ExperimentStatusData statusData)
        {
            if (RunStatusChanged != null)
            {
                RunStatusChanged(statusData);
            }
        }

        /// <summary>
        /// Возникает при запуске нового эксперимента.
        /// </summary>
        private void driverLoader_RunStarted(object sender, EventArgs e)
        {
            if (RunStarted != null)
            {
                // The sender becomes this monitor and not the loader, and any incoming event
                // arguments are replaced with EventArgs.Empty.
                RunStarted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Возникает при возобновлении эксперимента.
        /// </summary>
        private void driverLoader_RunResumed(object sender, EventArgs e)
        {
            if (RunResumed != null)
            {
                RunResumed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Возникает при остановке эксперимента.
        /// </summary>
        private void driverLoader_RunPaused(object sender, EventArgs e)
        {
            if (RunPaused != null)
            {
                RunPaused(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Возникает при завершении эксперимента.
        /// </summary>
        private void driverLoader_RunFinished(bool isSuccess, string info)
        {
            if (RunFinished != null)
            {
                // The success flag and info text are passed on unchanged.
                RunFinished(isSuccess, info);
            }
        }

        #endregion
    }
}
