namespace Cfx96DriverLoader.DataExchange
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Wrapper for the fluor experiment data 
    /// </summary>
    [Serializable]
    public class BioRadCfx96FluorExperimentData
    {
        private string fluorName;
        /// <summary>
        /// The field and property keep this spelling; serialized data depends on the member names.
        /// </summary>
        private double threashold;

        /// <summary>
        /// Gets or sets the Fluor name
        /// </summary>
        /// <value>The name.</value>
        public string FluorName
        {
            get { return fluorName; }
            set { fluorName = value; }
        }

        /// <summary>
        /// Gets or sets the threashold.
        /// </summary>
        /// <value>The threashold.</value>
        public double Threashold
        {
            get { return threashold; }
            set { threashold = value; }
        }

        /// <summary>
        /// The samples
        /// </summary>
        private List<BioRadCfx96SampleExperimentData> samples = new List<BioRadCfx96SampleExperimentData>();
        /// <summary>
        /// Gets or sets the samples.
        /// </summary>
        /// <value>The samples.</value>
        public List<BioRadCfx96SampleExperimentData> Samples
        {
            // Starts as an empty list, but the setter may replace it with null.
            get { return samples; }
            set { samples = value; }
        }

    }
}
