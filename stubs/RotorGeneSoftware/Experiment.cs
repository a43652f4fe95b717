// Stand-in for an experiment of the Rotor-Gene software (the object its automation hands out with
// ExperimentChanged; the driver reads State and calls Save late-bound); not the maker's code.
// A run of a template gives each non-empty sample one reading per cycle and acquiring channel: a
// slowly drifting baseline, plus a sigmoid for every sample but a negative control (type 6),
// placed by the sample's given concentration or, without one, by its tube. Quantitation subtracts
// each tube's own baseline (after the ignored first cycles, optionally slope-corrected), divides
// by it and gives the cycle where the curve crosses the threshold.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using RGProject;

namespace RotorGeneSoftware
{
    public class Experiment
    {
        private readonly XDocument document;

        internal Experiment(string path, bool isTemplate)
        {
            document = XDocument.Load(path);
            Path = isTemplate ? null : path;
            State = isTemplate ? AutomationExperimentState.AEXP_NotBegun : AutomationExperimentState.AEXP_Stopped;
        }

        /// <summary>
        /// The run file it was opened from; null for a run of a template.
        /// </summary>
        internal string Path { get; private set; }

        public AutomationExperimentState State { get; internal set; }

        public void Save(string Filename)
        {
            lock (document)
                document.Save(Filename);
        }

        private IEnumerable<XElement> Samples
        {
            get
            {
                var page = document.Root.Element("Samples")?.Element("Page");
                return page == null ? Enumerable.Empty<XElement>() : page.Elements("Sample").Where(o => Number(o, "Type") != 0);
            }
        }

        private static double Number(XElement parent, string name)
        {
            double value;
            return double.TryParse(parent?.Element(name)?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        internal void Run()
        {
            var rawChannels = new XElement("RawChannels");
            char cycling = 'A';
            foreach (var cycle in document.Root.Element("Profile")?.Elements("Cycle") ?? Enumerable.Empty<XElement>())
            {
                int count = (int)Number(cycle, "RepeatCount");
                var channelTypeRefs = cycle.Elements("NormalCyclePoint").Elements("AcquireTo").Elements("ChannelTypeRef").Select(o => o.Value).Distinct().ToList();
                for (int channel = 0; channel < channelTypeRefs.Count; channel++)
                {
                    rawChannels.Add(new XElement("RawChannel",
                        new XElement("Name", "Cycling " + cycling + "." + channelTypeRefs[channel].Trim('[', ']')),
                        new XElement("StartX", 1), new XElement("StepX", 1),
                        Samples.Select(o => new XElement("Reading", string.Join(" ", Enumerable.Range(1, count)
                            .Select(c => Reading(o, channel, c).ToString("0.####", CultureInfo.InvariantCulture))))),
                        new XElement("UserChannel", "False"), new XElement("Hidden", "False"),
                        new XElement("ChannelTypeRef", channelTypeRefs[channel])));
                }
                if (channelTypeRefs.Count > 0)
                    cycling++;
            }
            lock (document)
            {
                document.Root.Elements("RawChannels").Remove();
                document.Root.Add(rawChannels);
            }
        }

        private static double Reading(XElement sample, int channel, int cycle)
        {
            double concentration = Number(sample, "GivenConc");
            double middle = (concentration > 0 ? 35 - 3.3 * Math.Log10(concentration) : 18 + Number(sample, "TubePosition") % 10) + channel;
            double amplitude = Number(sample, "Type") == 6 ? 0 : 10;
            return 1 + 0.001 * cycle + amplitude / (1 + Math.Exp((middle - cycle) / 1.5));
        }

        internal object[] Quantitate(string rawChannelName, double threshold)
        {
            var rawChannel = document.Root.Element("RawChannels")?.Elements("RawChannel").FirstOrDefault(o => (string)o.Element("Name") == rawChannelName);
            if (rawChannel == null)
                return new object[0];
            var settings = document.Root.Element("Analyses")?.Elements("Quantitate")
                .FirstOrDefault(o => (string)o.Element("RawChannelRef") == rawChannelName)?.Element("NormalisationSettings");
            int ignoreFirst = (int)Number(settings, "NormaliseIgnoreFirst");
            bool slopeCorrection = (string)settings?.Element("NormaliseSlopeCorrection") == "True";
            return Samples.Zip(rawChannel.Elements("Reading"), (sample, reading) =>
            {
                double[] readings = reading.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(o => double.Parse(o, CultureInfo.InvariantCulture)).ToArray();
                double[] curve = Normalise(readings, Math.Min(ignoreFirst, readings.Length - 1), slopeCorrection);
                return (object)new object[] { (int)Number(sample, "TubePosition"), Ct(curve, ignoreFirst, threshold), curve };
            }).ToArray();
        }

        /// <summary>
        /// The baseline is fitted to the five cycles after the ignored ones.
        /// </summary>
        private static double[] Normalise(double[] readings, int start, bool slopeCorrection)
        {
            int end = Math.Min(start + 5, readings.Length);
            double meanX = (start + end - 1) / 2.0;
            double meanY = readings.Skip(start).Take(end - start).Average();
            double slope = 0;
            if (slopeCorrection && end - start > 1)
                slope = Enumerable.Range(start, end - start).Sum(i => (i - meanX) * (readings[i] - meanY))
                    / Enumerable.Range(start, end - start).Sum(i => (i - meanX) * (i - meanX));
            return readings.Select((r, i) => i < start ? 0 : (r - meanY - slope * (i - meanX)) / meanY).ToArray();
        }

        /// <summary>
        /// Cycles count from 1; the crossing is interpolated between two cycles.
        /// </summary>
        private static double Ct(double[] curve, int ignoreFirst, double threshold)
        {
            for (int i = Math.Max(ignoreFirst, 0) + 1; i < curve.Length; i++)
                if (curve[i] >= threshold && curve[i - 1] < threshold)
                    return i + (threshold - curve[i - 1]) / (curve[i] - curve[i - 1]);
            return double.NaN;
        }

        internal void EditThresholdsAndSave()
        {
            foreach (var threshold in document.Root.Element("Analyses")?.Elements("Quantitate").Elements("Threshold") ?? Enumerable.Empty<XElement>())
                if (threshold.Value != "")
                    threshold.Value = (2 * double.Parse(threshold.Value, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
            Save(Path);
        }
    }
}
