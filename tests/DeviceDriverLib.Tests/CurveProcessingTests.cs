using System;
using System.Linq;
using CalculationLib;
using DeviceDriverLib;
using MinLMProcessor;
using Xunit;

namespace DeviceDriverLib.Tests
{
    public class CurveProcessingTests
    {
        /// <summary>
        /// Shared by every test. The result names are the keys NormalizeData writes into
        /// ChannelContext.Values, and NtcFilter below is given the same names.
        /// </summary>
        private static readonly DataProcessingHelper.NormalizeDataParams Params = new DataProcessingHelper.NormalizeDataParams
        {
            DeviceType = DataProcessingHelper.DeviceType.Pcr,
            ProcessingParams = new LMProcessor.ProcessingParams(),
            MRParameters = new MRParameters(),
            CtResultName = "Ct",
            FluorescenceValuesResultName = "FluorescenceValues",
            EstimationResultName = "Estimation",
            EstimationDescriptionName = "EstimationDescription"
        };

        /// <summary>
        /// 40 cycles at 1000 with noise of +-10, rising by amplitude around the midpoint.
        /// </summary>
        private static double[] Curve(double amplitude, double midpoint)
        {
            // A fixed seed keeps the noise, and so the asserted ranges, the same on every run.
            // Next(-10, 11) gives -10 to 10 inclusive.
            var noise = new Random(7);
            return Enumerable.Range(1, 40)
                .Select(x => 1000 + amplitude / (1 + Math.Exp(-0.6 * (x - midpoint))) + noise.Next(-10, 11))
                .ToArray();
        }

        [Fact]
        public void RisingCurveGetsItsCtWhereItLeavesTheBaseline()
        {
            var channel = new ChannelContext();
            DataProcessingHelper.NormalizeData(Curve(5000, 25), E_PointType.Unknown, channel, Params);

            // The second derivative of that sigmoid peaks at 25 - ln(2 + sqrt 3) / 0.6 = 22.8.
            Assert.InRange((double)channel.Values["Ct"], 22.5, 23.1);
            Assert.Equal(E_Estimation.Positive, channel.Values["Estimation"]);
            var normalized = (double[])channel.Values["FluorescenceValues"];
            Assert.Equal(40, normalized.Length);
            // The 1000 baseline is removed. Cycle 1 lands near 0, and cycle 40 lands near the 5000
            // amplitude (5000 / (1 + e^-9) is about 4999.4), within noise and fit.
            Assert.InRange(normalized[0], -20, 20);
            Assert.InRange(normalized[39], 4950, 5050);
        }

        [Fact]
        public void FlatCurveGetsNoCtAndANegativeEstimation()
        {
            var channel = new ChannelContext();
            DataProcessingHelper.NormalizeData(Curve(0, 25), E_PointType.Unknown, channel, Params);

            Assert.True(double.IsNaN((double)channel.Values["Ct"]));
            Assert.Equal(E_Estimation.Negative, channel.Values["Estimation"]);
            // With amplitude 0 only the +-10 noise is left. The wider range allows for what the
            // fit adds.
            Assert.InRange(((double[])channel.Values["FluorescenceValues"]).Max(), -30, 30);
        }

        [Fact]
        public void NtcFilterMakesOnlyCurvesBelowTheThresholdNegative()
        {
            // The third point has no PointResults, and NtcFilter must pass over it.
            PointInfo[] points = { new PointInfo(), new PointInfo(), new PointInfo() };
            foreach (var point in points.Take(2))
            {
                point.PointResults = new PointContext();
                point.PointResults.Channels.Add("Green", new ChannelContext());
            }
            DataProcessingHelper.NormalizeData(Curve(80, 25), E_PointType.Unknown, points[0].PointResults.Channels["Green"], Params);
            DataProcessingHelper.NormalizeData(Curve(5000, 25), E_PointType.Unknown, points[1].PointResults.Channels["Green"], Params);
            // On its own the 80 curve is Positive, so any Negative after the filter comes from
            // NtcFilter.
            Assert.Equal(E_Estimation.Positive, points[0].PointResults.Channels["Green"].Values["Estimation"]);

            // 200 is the threshold. The 80 curve is below it and the 5000 curve is not.
            DataProcessingHelper.NtcFilter(points, "Green", 200, "Ct", "FluorescenceValues", "Estimation", "EstimationDescription");

            var low = points[0].PointResults.Channels["Green"].Values;
            Assert.True(double.IsNaN((double)low["Ct"]));
            Assert.Equal(E_Estimation.Negative, low["Estimation"]);
            var high = points[1].PointResults.Channels["Green"].Values;
            Assert.InRange((double)high["Ct"], 22.5, 23.1);
            Assert.Equal(E_Estimation.Positive, high["Estimation"]);
        }
    }
}
