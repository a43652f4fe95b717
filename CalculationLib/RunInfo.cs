using System;
using System.Collections.Generic;

namespace CalculationLib
{
    /// <summary>
    /// A run: its points and its run-wide values. A Cfx96 PlateRunInfo is passed by value into the
    /// loader's AppDomain, so everything reachable from here is serializable.
    /// </summary>
    [Serializable]
    public class RunInfo
    {
        public RunInfo()
        {
            Points = new List<PointInfo>();
            RunValues = new Dictionary<string, object>();
        }

        public long RunId { get; set; }

        public List<PointInfo> Points { get; }

        /// <summary>
        /// Run-wide values by name, e.g. "Threashold": channel key -> threshold.
        /// </summary>
        public Dictionary<string, object> RunValues { get; }
    }
}
