using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;

namespace MinLMProcessor
{
    /// <summary>
    /// Fits a sigmoid to an amplification curve by Levenberg–Marquardt least squares.
    /// </summary>
    public class LMProcessor
    {
        /// <summary>
        /// The settings of the curve processing.
        /// </summary>
        [Serializable]
        public class ProcessingParams
        {
            /// <summary>
            /// The most Levenberg–Marquardt iterations of one fit.
            /// </summary>
            public int MaximumIterations { get; set; } = 200;

            /// <summary>
            /// A curve counts as amplified when its fitted rise within the run is more than this many
            /// times the root mean square of the fit's residuals.
            /// </summary>
            public double MinSignalToNoise { get; set; } = 10;
        }

        /// <summary>
        /// A fit needs more readings than the sigmoid has parameters.
        /// </summary>
        public const int MinimalReadingCount = 5;

        private readonly ProcessingParams parameters;

        public LMProcessor(ProcessingParams parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// Fits the readings, the first at cycle 1; null when there are fewer than
        /// MinimalReadingCount readings or the fit gives no finite curve.
        /// </summary>
        public SigmoidCurve Fit(double[] values)
        {
            if (values.Length < MinimalReadingCount)
                return null;

            // Start from a step of the full height at the first cycle past half of it.
            double min = values.Min();
            double max = values.Max();
            int half = Array.FindIndex(values, v => v >= (min + max) / 2) + 1;
            var start = Vector<double>.Build.DenseOfArray(new[] { min, max - min, (double)half, 0.5 });

            var cycles = Vector<double>.Build.Dense(values.Length, i => i + 1);
            var model = ObjectiveFunction.NonlinearModel(
                (p, x) => SigmoidCurve.Value(p[0], p[1], p[2], p[3], x),
                (p, x) => SigmoidCurve.Gradient(p[1], p[2], p[3], x),
                cycles, Vector<double>.Build.DenseOfArray(values), null);
            var minimizer = new LevenbergMarquardtMinimizer(1e-3, 1e-15, 1e-15, 1e-15, parameters.MaximumIterations);
            Vector<double> fitted = minimizer.FindMinimum(model, start, null, null, null, null).MinimizingPoint;
            if (fitted.Any(p => double.IsNaN(p) || double.IsInfinity(p)))
                return null;

            var curve = new SigmoidCurve(fitted[0], fitted[1], fitted[2], fitted[3]);
            curve.ResidualRms = Math.Sqrt(values.Select((v, i) => Math.Pow(v - curve.ValueAt(i + 1), 2)).Average());
            return curve;
        }
    }

    /// <summary>
    /// y(x) = Baseline + Amplitude / (1 + exp(-Rate * (x - Midpoint))), x the cycle number.
    /// </summary>
    public class SigmoidCurve
    {
        public SigmoidCurve(double baseline, double amplitude, double midpoint, double rate)
        {
            // A negative rate describes the same curve with the step the other way round; keep
            // the form in which the rate is positive.
            if (rate < 0)
            {
                baseline += amplitude;
                amplitude = -amplitude;
                rate = -rate;
            }
            Baseline = baseline;
            Amplitude = amplitude;
            Midpoint = midpoint;
            Rate = rate;
        }

        public double Baseline { get; }

        public double Amplitude { get; }

        public double Midpoint { get; }

        public double Rate { get; }

        /// <summary>
        /// Root mean square of the readings less the curve.
        /// </summary>
        public double ResidualRms { get; set; }

        /// <summary>
        /// The cycle where the curve's second derivative peaks, where a rising curve leaves its
        /// baseline: Midpoint - ln(2 + sqrt 3) / Rate.
        /// </summary>
        public double SecondDerivativeMaximum
        {
            get { return Midpoint - Math.Log(2 + Math.Sqrt(3)) / Rate; }
        }

        public double ValueAt(double cycle)
        {
            return Value(Baseline, Amplitude, Midpoint, Rate, cycle);
        }

        internal static double Value(double baseline, double amplitude, double midpoint, double rate, double cycle)
        {
            return baseline + amplitude * Step(midpoint, rate, cycle);
        }

        /// <summary>
        /// The derivatives of the value by baseline, amplitude, midpoint and rate.
        /// </summary>
        internal static Vector<double> Gradient(double amplitude, double midpoint, double rate, double cycle)
        {
            double s = Step(midpoint, rate, cycle);
            double slope = amplitude * s * (1 - s);
            return Vector<double>.Build.DenseOfArray(new[] { 1, s, -rate * slope, (cycle - midpoint) * slope });
        }

        private static double Step(double midpoint, double rate, double cycle)
        {
            return 1 / (1 + Math.Exp(-rate * (cycle - midpoint)));
        }
    }
}
