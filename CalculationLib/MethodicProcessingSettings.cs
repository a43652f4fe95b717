using System.Collections.Generic;

namespace CalculationLib
{
    /// <summary>
    /// The host's processing settings of one method: where its run data lies, which positions it
    /// covers and how each channel is calculated.
    /// </summary>
    public class MethodicProcessingSettings
    {
        public MethodicProcessingSettings()
        {
            Positions = new List<int>();
            ChannelProcessingSettings = new List<MethodicChannelProcessingSettings>();
        }

        public long Id { get; set; }

        public string SrcDataFolderPath { get; set; }

        public List<int> Positions { get; }

        public List<MethodicChannelProcessingSettings> ChannelProcessingSettings { get; }

        public bool IsNeedToRecalculateProcessedResults { get; set; }
    }

    public class MethodicChannelProcessingSettings
    {
        /// <summary>
        /// DeviceChannel.Name of the channel.
        /// </summary>
        public string ChannelName { get; set; }

        /// <summary>
        /// The driver's calculation settings as text.
        /// </summary>
        public string CalculationSettings { get; set; }
    }
}
