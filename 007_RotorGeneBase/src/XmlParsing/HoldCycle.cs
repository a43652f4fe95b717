/*
 * Represents a hold step as four nullable values: a denature flag, temperature, hold time and
 * rotor speed. They stay null until read or set, and ReadXml and WriteXml map each one to a child
 * element of the same name.
 */
using System;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    public class HoldCycle
    {
        public HoldCycle()
        {

        }

        private Nullable<bool> IsDenatureField;
        public Nullable<bool> IsDenature
        {
            get { return IsDenatureField; }
            set { IsDenatureField = value; }
        }

        private Nullable<int> TemperatureField;
        public Nullable<int> Temperature
        {
            get { return TemperatureField; }
            set { TemperatureField = value; }
        }

        private Nullable<int> HoldForField;
        public Nullable<int> HoldFor
        {
            get { return HoldForField; }
            set { HoldForField = value; }
        }

        private Nullable<int> RotorSpeedField;
        public Nullable<int> RotorSpeed
        {
            get { return RotorSpeedField; }
            set { RotorSpeedField = value; }
        }

        public void ReadXml(XContainer holdCycle)
        {
            if (holdCycle == null)
                return;

            // The flag is read through the helper, which is given Utils.TrueValue and
            // Utils.FalseValue as its text forms, unlike the integer fields.
            this.IsDenature = LinqSerilizationUtils.GetElementBoolValue(holdCycle, "IsDenature",
                Utils.TrueValue, Utils.FalseValue);

            this.Temperature = LinqSerilizationUtils.GetElementIntValue(holdCycle, "Temperature");

            this.HoldFor = LinqSerilizationUtils.GetElementIntValue(holdCycle, "HoldFor");

            this.RotorSpeed = LinqSerilizationUtils.GetElementIntValue(holdCycle, "RotorSpeed");
        }

        public void WriteXml(XContainer holdCycle)
        {
            if (holdCycle == null)
                return;

            // The flag goes through Utils.ConvertBoolToRotorGene3000String instead of being passed
            // to XElement as a bool, which XElement would write as true or false.
            holdCycle.Add(new XElement("IsDenature", Utils.ConvertBoolToRotorGene3000String(IsDenature)));

            // Null integers come out as empty elements, since XElement ignores null content.
            holdCycle.Add(new XElement("Temperature", this.Temperature));

            holdCycle.Add(new XElement("HoldFor", this.HoldFor));

            holdCycle.Add(new XElement("RotorSpeed", this.RotorSpeed));
        }
    }
}
