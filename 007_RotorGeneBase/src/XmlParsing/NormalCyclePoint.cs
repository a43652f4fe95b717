/*
 * Describes one point of a normal cycle as eight nullable integers plus an optional AcquireTo
 * child. ReadXml fills each integer from the child element of the same name, then reads AcquireTo
 * only when that element is found. WriteXml emits the integers in the same order, followed by
 * AcquireTo only when it is set. Cycle creates one instance per NormalCyclePoint element and calls
 * these methods on it, so this class never sees the surrounding cycle.
 */
using System;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    public class NormalCyclePoint
    {
        public NormalCyclePoint()
        {

        }

        private Nullable<int> TemperatureField;
        public Nullable<int> Temperature
        {
            get { return TemperatureField; }
            set { TemperatureField = value; }
        }

        private Nullable<int> RemainForField;
        public Nullable<int> RemainFor
        {
            get { return RemainForField; }
            set { RemainForField = value; }
        }

        private Nullable<int> AcquirePeriodField;
        public Nullable<int> AcquirePeriod
        {
            get { return AcquirePeriodField; }
            set { AcquirePeriodField = value; }
        }

        private Nullable<int> RotorSpeedField;
        public Nullable<int> RotorSpeed
        {
            get { return RotorSpeedField; }
            set { RotorSpeedField = value; }
        }

        private Nullable<int> TouchdownDegreesField;
        public Nullable<int> TouchdownDegrees
        {
            get { return TouchdownDegreesField; }
            set { TouchdownDegreesField = value; }
        }

        private Nullable<int> TouchdownCyclesField;
        public Nullable<int> TouchdownCycles
        {
            get { return TouchdownCyclesField; }
            set { TouchdownCyclesField = value; }
        }

        private Nullable<int> LongRangeTimeField;
        public Nullable<int> LongRangeTime
        {
            get { return LongRangeTimeField; }
            set { LongRangeTimeField = value; }
        }

        private Nullable<int> LongRangeCyclesField;
        public Nullable<int> LongRangeCycles
        {
            get { return LongRangeCyclesField; }
            set { LongRangeCyclesField = value; }
        }

        /// <summary>
        /// Null until an AcquireTo element is read or a value is assigned, and a null value means
        /// no AcquireTo element is written.
        /// </summary>
        private AcquireTo AcquireToField;
        public AcquireTo AcquireTo
        {
            get { return AcquireToField; }
            set { AcquireToField = value; }
        }

        public void ReadXml(XContainer normalCyclePoint)
        {
            if (normalCyclePoint == null)
                return;

            this.Temperature = LinqSerilizationUtils.GetElementIntValue(normalCyclePoint, "Temperature");

            this.RemainFor = LinqSerilizationUtils.GetElementIntValue(normalCyclePoint, "RemainFor");

            this.AcquirePeriod = LinqSerilizationUtils.GetElementIntValue(normalCyclePoint, "AcquirePeriod");

            this.RotorSpeed = LinqSerilizationUtils.GetElementIntValue(normalCyclePoint, "RotorSpeed");

            this.TouchdownDegrees = LinqSerilizationUtils.GetElementIntValue(normalCyclePoint, "TouchdownDegrees");

            this.TouchdownCycles = LinqSerilizationUtils.GetElementIntValue(normalCyclePoint, "TouchdownCycles");

            this.LongRangeTime = LinqSerilizationUtils.GetElementIntValue(normalCyclePoint, "LongRangeTime");

            this.LongRangeCycles = LinqSerilizationUtils.GetElementIntValue(normalCyclePoint, "LongRangeCycles");

            // When no AcquireTo element turns up, any existing AcquireTo is left as it was rather
            // than cleared, so a point read twice keeps the earlier one.
            var acquireToElement = LinqSerilizationUtils.GetElementByName(normalCyclePoint, "AcquireTo");
            if (acquireToElement != null)
            {
                // An existing AcquireTo is reused. Its ReadXml overwrites the ID and clears
                // ChannelTypeRefs before adding, so the old references are replaced.
                if (this.AcquireTo == null)
                    this.AcquireTo = new AcquireTo();
                this.AcquireTo.ReadXml(acquireToElement);
            }
        }

        public void WriteXml(XContainer normalCyclePoint)
        {
            if (normalCyclePoint == null)
                return;

            // Null integers become empty elements, since XElement ignores null content, so all
            // eight names are always present in the output.
            normalCyclePoint.Add(new XElement("Temperature", this.Temperature));

            normalCyclePoint.Add(new XElement("RemainFor", this.RemainFor));

            normalCyclePoint.Add(new XElement("AcquirePeriod", this.AcquirePeriod));

            normalCyclePoint.Add(new XElement("RotorSpeed", this.RotorSpeed));

            normalCyclePoint.Add(new XElement("TouchdownDegrees", this.TouchdownDegrees));

            normalCyclePoint.Add(new XElement("TouchdownCycles", this.TouchdownCycles));

            normalCyclePoint.Add(new XElement("LongRangeTime", this.LongRangeTime));

            normalCyclePoint.Add(new XElement("LongRangeCycles", this.LongRangeCycles));

            // Skipping a null AcquireTo means a fresh point read without that element writes none
            // back.
            if (this.AcquireTo != null)
            {
                // The empty element is attached first and then filled by AcquireTo.WriteXml with
                // the ID and each ChannelTypeRef.
                var el = new XElement("AcquireTo");
                normalCyclePoint.Add(el);
                this.AcquireTo.WriteXml(el);
            }
        }
    }
}
