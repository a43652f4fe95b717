/*
 * Holds per-channel processing settings in a string-keyed dictionary. Each channel entry keeps a
 * calculation-settings string, the methodic IDs that use the channel, and a map from tube position
 * to methodic ID, all seeded from one methodic.
 */
using CalculationLib;
using System.Collections.Generic;

namespace RotorGeneBase
{
    public class RotorGeneProcessing
    {
        public Dictionary<string, RotorGeneChannelSettings> ChannelsSettings { get { return channelsSettings; } set { channelsSettings = value; } }

        private Dictionary<string, RotorGeneChannelSettings> channelsSettings = new Dictionary<string, RotorGeneChannelSettings>();
    }

    public class RotorGeneChannelSettings
    {
        /// <summary>
        /// The collections have no setters, but their contents stay mutable, so callers can add
        /// further methodics and positions.
        /// </summary>
        public List<long> MethodicIds { get { return methodicIds; } }
        public Dictionary<int, long> Positions { get { return positions; } }
        
        public string CalculationSettings { get { return calculationSettings; } set { calculationSettings = value; } }

        private List<long> methodicIds = new List<long>();
        private Dictionary<int, long> positions = new Dictionary<int, long>();
        private string calculationSettings;

        /// <summary>
        /// Records the methodic's ID once and maps each of its positions to that ID; a position
        /// listed twice makes Dictionary.Add throw.
        /// </summary>
        public RotorGeneChannelSettings( MethodicProcessingSettings methodicProcessingSettings, MethodicChannelProcessingSettings methodicChannelProcessingSettings )
        {
            CalculationSettings = methodicChannelProcessingSettings.CalculationSettings;
            MethodicIds.Add(methodicProcessingSettings.Id);

            foreach (int pos in methodicProcessingSettings.Positions)
            {
                Positions.Add(pos, methodicProcessingSettings.Id);
            }
        }
    }
}
