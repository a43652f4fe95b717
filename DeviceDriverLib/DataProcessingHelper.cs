using System;
using System.Collections.Generic;
using CalculationLib;
using MinLMProcessor;

namespace DeviceDriverLib
{
    /// <summary>
    /// The processing of fluorescence curves: raw readings to the normalised curve, Ct and estimation.
    /// </summary>
    public static class DataProcessingHelper
    {
        public enum DeviceType
        {
            Pcr
        }

        public class NormalizeDataParams
        {
            public DeviceType DeviceType { get; set; }

            public LMProcessor.ProcessingParams ProcessingParams { get; set; }

            public MRParameters MRParameters { get; set; }

            public string CtResultName { get; set; }

            public string FluorescenceValuesResultName { get; set; }

            public string EstimationResultName { get; set; }

            public string EstimationDescriptionName { get; set; }
        }

        public static void NormalizeData(double[] fluorValues, E_PointType pointType, ChannelContext channel, NormalizeDataParams p)
        {
            throw new NotImplementedException();
        }

        public static void NtcFilter(IEnumerable<PointInfo> points, string channelKey, double ntcThreshold, string ctName, string fluorescenceValuesName, string estimationName, string estimationDescriptionName)
        {
            throw new NotImplementedException();
        }
    }
}
