using System;
using BioRad.PCR.Data.PlateSetups;

namespace Cfx96DriverLoader.DataExchange
{
    /// <summary>
    /// Data for Sample in Cfx experiment 
    /// </summary>
    [Serializable]
    public class BioRadCfx96SampleExperimentData
    {
        private string                          sampleId;
        private int                             plateIndex;
        private string                          color;
        private double                          ct;
        private PlateSetupConventions.SampleType sampleType;
        private double[]                        fluorValues;

        #region Properties

        /// <summary>
        /// Sample Id
        /// </summary>
        public string SampleId
        {
            get {  return this.sampleId; }
            set {  this.sampleId = value; }
        }

        /// <summary>
        /// Plate well index
        /// </summary>
        public int PlateIndex
        {
            get { return this.plateIndex; }
            set { this.plateIndex = value; }
        }

        /// <summary>
        /// Well color description
        /// </summary>
        public string Color  
        {
            get { return this.color; }
            set { this.color = value; }
        }

        /// <summary>
        /// Experiment Ct cycle value
        /// </summary>
        public double Ct   
        {
            get { return this.ct; }
            set { this.ct = value; }
        }

        /// <summary>
        /// Sample type
        /// </summary>
        public PlateSetupConventions.SampleType SampleType   
        {
            get { return this.sampleType; }
            set { this.sampleType = value; }
        }

        /// <summary>
        /// Exact sample fluor values
        /// </summary>
        public double[] FluorValues
        {
            get { return fluorValues; }
            set { fluorValues = value; }
        }
        #endregion
    }
}
