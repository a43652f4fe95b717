using System;
using System.Collections.Generic;
using System.Linq;
using CalculationLib;
using MinLMProcessor;

namespace DeviceDriverLib
{
    /// <summary>
    /// The verdict on a curve, stored as a channel's estimation.
    /// </summary>
    public enum E_Estimation
    {
        Negative,
        Positive
    }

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

        /// <summary>
        /// Fits the readings (LMProcessor) and writes to the channel: the curve less its baseline
        /// (the fitted lower level of a rising curve, the mean of any other), the Ct (NaN unless
        /// the curve rises within the run), the estimation and its description.
        /// </summary>
        public static void NormalizeData(double[] fluorValues, E_PointType pointType, ChannelContext channel, NormalizeDataParams p)
        {
            double[] values = fluorValues ?? new double[0];
            SigmoidCurve curve = new LMProcessor(p.ProcessingParams).Fit(values);
            // Ct at the second derivative maximum, where the curve leaves its baseline; it counts when
            // it lies within the run and the rise stands out of the readings' scatter about the curve.
            double ct = curve == null ? double.NaN : curve.SecondDerivativeMaximum;
            bool isRising = curve != null && ct >= 1 && ct <= values.Length
                && curve.ValueAt(values.Length) - curve.ValueAt(1) > p.ProcessingParams.MinSignalToNoise * curve.ResidualRms;

            double baseline = isRising ? curve.Baseline : values.DefaultIfEmpty().Average();
            channel.Values[p.FluorescenceValuesResultName] = values.Select(v => v - baseline).ToArray();
            if (isRising)
            {
                channel.Values[p.CtResultName] = Math.Round(ct, 2);
                channel.Values[p.EstimationResultName] = E_Estimation.Positive;
                channel.Values[p.EstimationDescriptionName] = Amplified;
            }
            else
            {
                SetNegative(channel, p.CtResultName, p.EstimationResultName, p.EstimationDescriptionName,
                    values.Length < LMProcessor.MinimalReadingCount ? TooFewReadings : NotAmplified);
            }
        }

        /// <summary>
        /// Marks as negative, with no Ct, every curve of the channel that stays below ntcThreshold.
        /// </summary>
        public static void NtcFilter(IEnumerable<PointInfo> points, string channelKey, double ntcThreshold, string ctName, string fluorescenceValuesName, string estimationName, string estimationDescriptionName)
        {
            foreach (PointInfo point in points)
            {
                ChannelContext channel;
                object values;
                if (point.PointResults != null && point.PointResults.Channels.TryGetValue(channelKey, out channel)
                    && channel.Values.TryGetValue(fluorescenceValuesName, out values)
                    && ((double[])values).All(v => v < ntcThreshold))
                {
                    SetNegative(channel, ctName, estimationName, estimationDescriptionName, BelowNtcThreshold);
                }
            }
        }

        private const string Amplified = "Есть рост флуоресценции";
        private const string NotAmplified = "Нет роста флуоресценции";
        private const string TooFewReadings = "Недостаточно замеров флуоресценции";
        private const string BelowNtcThreshold = "Флуоресценция ниже порога NTC";

        private static void SetNegative(ChannelContext channel, string ctName, string estimationName, string estimationDescriptionName, string description)
        {
            channel.Values[ctName] = double.NaN;
            channel.Values[estimationName] = E_Estimation.Negative;
            channel.Values[estimationDescriptionName] = description;
        }
    }
}
