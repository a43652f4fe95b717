using System;
using System.Collections.Generic;

namespace CalculationLib
{
    /// <summary>
    /// The results of one point, by channel key.
    /// </summary>
    [Serializable]
    public class PointContext
    {
        public PointContext()
        {
            Channels = new Dictionary<string, ChannelContext>();
        }

        public Dictionary<string, ChannelContext> Channels { get; }
    }

    /// <summary>
    /// The values of one channel of a point by name, e.g. "Ct" (double, NaN for none) and
    /// "FluorescenceValues" (double[]).
    /// </summary>
    [Serializable]
    public class ChannelContext
    {
        public ChannelContext()
        {
            Values = new Dictionary<string, object>();
        }

        public Dictionary<string, object> Values { get; }
    }
}
