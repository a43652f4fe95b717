using System;
using System.Collections.Generic;

namespace CalculationLib
{
    /// <summary>
    /// A rotor run: which rotor, how many tube positions, and the calibration tubes the host assigns.
    /// </summary>
    [Serializable]
    public class RunTaskInfo : RunInfo
    {
        public RunTaskInfo()
        {
            CalibrationPositions = new Dictionary<string, int>();
        }

        public int UnitIndex { get; set; }

        public int TotalPositionCount { get; set; }

        /// <summary>
        /// The driver that created the run. Typed object because this library sits below
        /// DeviceDriverLib; not serialized with the run.
        /// </summary>
        [field: NonSerialized]
        public object DeviceModel { get; set; }

        public string PathToResults { get; set; }

        /// <summary>
        /// Channel name -> tube position used for that channel's gain calibration.
        /// </summary>
        public Dictionary<string, int> CalibrationPositions { get; }
    }
}
