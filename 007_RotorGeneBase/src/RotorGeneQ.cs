using System.Collections.Generic;
using CalculationLib;
using DeviceDriverLib;

namespace RotorGeneBase
{
    /// <summary>
    /// The Rotor-Gene Q: five channels, named as the software names them, and its rotors.
    /// </summary>
    public class RotorGeneQ : RotorGeneBase<RotorGeneLowerDriverBase>
    {
        private static readonly DeviceUnit[] units =
        {
            new DeviceUnit { Name = "36-Well Rotor", Capacity = 36 },
            new DeviceUnit { Name = "72-Well Rotor", Capacity = 72 }
        };

        public RotorGeneQ()
        {
            Name = RotorGeneModel;
            foreach (string channel in new[] { "Green", "Yellow", "Orange", "Red", "Crimson" })
                Channels.Add(new DeviceChannel(channel, channel));
        }

        protected override string RotorGeneModel { get { return "Rotor-Gene Q"; } }

        public override DeviceUnit[] Units { get { return units; } }

        /// <summary>
        /// The program's call; the intermediate files are not expanded and are tab-separated.
        /// </summary>
        public override Dictionary<long, RunInfo> GetProcessedRunResults(string taskResultsFilePath, IEnumerable<MethodicProcessingSettings> methodicsSettings,
            bool isNeedToUpdateNormalisationSettings, RunInfo srcRunInfo)
        {
            return GetProcessedRunResults(taskResultsFilePath, methodicsSettings, isNeedToUpdateNormalisationSettings, srcRunInfo, false, '\t');
        }
    }
}
