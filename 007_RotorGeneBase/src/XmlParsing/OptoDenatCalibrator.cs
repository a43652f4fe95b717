/*
 * Holds the five nullable integer settings of an OptoDenatCalibrator element: tube position, start
 * and end temperature, hold time and temperature offset. ReadXml and WriteXml map each setting to
 * a child element of the same name. SharedData creates an instance on every read and writes it
 * back unconditionally, so these methods run inside SharedData's own read and write.
 */
using System;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    public class OptoDenatCalibrator
    {
        public OptoDenatCalibrator()
        {
        }

        /// <summary>
        /// The explicit null initializers match the default of Nullable&lt;int&gt;, so each value
        /// stays null until read or assigned.
        /// </summary>
        private Nullable<int> TubePositionField = null;
        public Nullable<int> TubePosition
        {
            get { return TubePositionField; }
            set { TubePositionField = value; }
        }

        private Nullable<int> StartTempField = null;
        public Nullable<int> StartTemp
        {
            get { return StartTempField; }
            set { StartTempField = value; }
        }

        private Nullable<int> EndTempField = null;
        public Nullable<int> EndTemp
        {
            get { return EndTempField; }
            set { EndTempField = value; }
        }

        private Nullable<int> HoldForField = null;
        public Nullable<int> HoldFor
        {
            get { return HoldForField; }
            set { HoldForField = value; }
        }

        private Nullable<int> TempOffsetField = null;
        public Nullable<int> TempOffset
        {
            get { return TempOffsetField; }
            set { TempOffsetField = value; }
        }

        /// <summary>
        /// A null container leaves all five values unchanged. Otherwise each value is replaced by
        /// what the helper returns for its name, so a second read overwrites the first.
        /// </summary>
        public void ReadXml(XContainer optoDenatCalibrator)
        {
            if (optoDenatCalibrator == null)
                return;

            this.TubePosition = LinqSerilizationUtils.GetElementIntValue(optoDenatCalibrator, "TubePosition");

            this.StartTemp = LinqSerilizationUtils.GetElementIntValue(optoDenatCalibrator, "StartTemp");

            this.EndTemp = LinqSerilizationUtils.GetElementIntValue(optoDenatCalibrator, "EndTemp");

            this.HoldFor = LinqSerilizationUtils.GetElementIntValue(optoDenatCalibrator,"HoldFor");

            this.TempOffset = LinqSerilizationUtils.GetElementIntValue(optoDenatCalibrator, "TempOffset");

        }
        public void WriteXml(XContainer optoDenatCalibrator)
        {
            if (optoDenatCalibrator == null)
                return;

            // The values are written in the same order they are read, and null values give empty
            // elements because XElement ignores null content.
            optoDenatCalibrator.Add(new XElement("TubePosition", this.TubePosition));

            optoDenatCalibrator.Add(new XElement("StartTemp", this.StartTemp));

            optoDenatCalibrator.Add(new XElement("EndTemp", this.EndTemp));

            optoDenatCalibrator.Add(new XElement("HoldFor", this.HoldFor));

            optoDenatCalibrator.Add(new XElement("TempOffset", this.TempOffset));
        }
    }
}
