/*
 * Models one raw data channel: its name, integer X layout values, axis labels, an external source
 * string, a list of Reading entries, two flags and a channel type reference. ReadXml fills every
 * field from the child element of the same name, creating one Reading per Reading element and
 * handing that element to it. WriteXml writes the fields back in the same order, with the readings
 * placed between ExternalSource and UserChannel. String and integer fields go through the plain
 * element helpers. The two flags use Utils.TrueValue and Utils.FalseValue on read and
 * Utils.ConvertBoolToRotorGene3000String on write.
 */
using System;
using System.Xml.Linq;
using Utilities.XmlParsing;
using System.Collections.Generic;

namespace RotorGeneBase.XmlParsing
{
    public class RawChannel
    {
        public RawChannel()
        {
            // Readings starts empty, and its setter is private and used only here, so the list is
            // never null and WriteXml can loop over it without a check.
            this.Readings = new List<Reading>();
        }

        private string nameField;
        /// <summary>
        /// Название канала
        /// </summary>
        public string Name
        {
            get { return nameField; }
            set { nameField = value; }
        }

        ///<summary>
        /// Номер первого канала потора, считаются от  0
        ///</summary>
        private Nullable<int> StartXField = null;
        public Nullable<int> StartX
        {
            get { return StartXField; }
            set { StartXField = value; }
        }

        ///<summary>
        /// Длина шага канала потока, считаются от 0
        ///</summary>
        private Nullable<int> StepXField = null;
        public Nullable<int> StepX
        {
            get { return StepXField; }
            set { StepXField = value; }
        }

        /// <summary>
        /// Минимальное количество точек
        /// </summary>
        private Nullable<int> minXPointsField = null;
        public Nullable<int> MinXPoints
        {
            get { return minXPointsField; }
            set { minXPointsField = value; }
        }

        /// <summary>
        /// Надпись для оси X
        /// </summary>
        private string XAxisLabelField;
        public string XAxisLabel
        {
            get { return XAxisLabelField; }
            set { XAxisLabelField = value; }
        }

        /// <summary>
        /// Надпись для оси Y
        /// </summary>
        private string YAxisLabelField;
        public string YAxisLabel
        {
            get { return YAxisLabelField; }
            set { YAxisLabelField = value; }
        }

        /// <summary>
        /// Внешний ресурс для того чтобы загрузить значения для текущего канала
        /// </summary>
        private string ExternalSourceField;
        public string ExternalSource
        {
            get { return ExternalSourceField; }
            set { ExternalSourceField = value; }
        }

        private List<Reading> _Readings;
        public List<Reading> Readings
        {
            get { return _Readings; }
            private set { _Readings = value; }
        }

        ///<summary>
        /// Индикатор того, что данный флуоресцентный канал был создан пользователем
        ///</summary>
        private Nullable<bool> UserChannelField = null;
        public Nullable<bool> UserChannel
        {
            get { return UserChannelField; }
            set { UserChannelField = value; }
        }


        private Nullable<bool> HiddenField = null;
        /// <summary>
        /// Если поставлено значение "истина", то канал не отображается.
        /// </summary>
        public Nullable<bool> Hidden
        {
            get { return HiddenField; }
            set { HiddenField = value; }
        }

        ///<summary>
        /// Ссылка на тип канала
        ///</summary>
        private string ChannelTypeRefField;
        public string ChannelTypeRef
        {
            get { return ChannelTypeRefField; }
            set { ChannelTypeRefField = value; }
        }

        /// <summary>
        /// A null container leaves the channel untouched, including its readings.
        /// </summary>
        public void ReadXml(XContainer rawChannel)
        {
            if (rawChannel == null)
                return;

            // Each scalar field is assigned from the helper unconditionally, so a repeated read
            // overwrites earlier values.
            this.Name = LinqSerilizationUtils.GetElementStringValue(rawChannel, "Name");

            this.StartX = LinqSerilizationUtils.GetElementIntValue(rawChannel, "StartX");

            this.StepX = LinqSerilizationUtils.GetElementIntValue(rawChannel, "StepX");

            this.MinXPoints = LinqSerilizationUtils.GetElementIntValue(rawChannel, "MinXPoints");

            this.XAxisLabel = LinqSerilizationUtils.GetElementStringValue(rawChannel, "XAxisLabel");

            this.YAxisLabel = LinqSerilizationUtils.GetElementStringValue(rawChannel, "YAxisLabel");

            this.ExternalSource = LinqSerilizationUtils.GetElementStringValue(rawChannel, "ExternalSource");

            // Readings are appended in document order, and each Reading parses the space-separated
            // numbers in its own element.
            var readings = LinqSerilizationUtils.GetElementsByName(rawChannel, "Reading");
            foreach (var r in readings)
            {
                var reading = new Reading();
                reading.ReadXml(r);
                this.Readings.Add(reading);
            }

            // The two flags are read through the helper, which is given Utils.TrueValue and
            // Utils.FalseValue as their text forms; the other fields need no such pair.
            this.UserChannel = LinqSerilizationUtils.GetElementBoolValue(rawChannel, "UserChannel",
                Utils.TrueValue, Utils.FalseValue);

            this.Hidden = LinqSerilizationUtils.GetElementBoolValue(rawChannel, "Hidden",
                Utils.TrueValue, Utils.FalseValue);

            this.ChannelTypeRef = LinqSerilizationUtils.GetElementStringValue(rawChannel, "ChannelTypeRef");
        }

        public void WriteXml(XContainer rawChannel)
        {
            if (rawChannel == null)
                return;

            // Null strings and integers still produce empty elements, since XElement ignores null
            // content, so all ten named elements appear even for a fresh channel.
            rawChannel.Add(new XElement("Name", this.Name));

            rawChannel.Add(new XElement("StartX", this.StartX));

            rawChannel.Add(new XElement("StepX", this.StepX));

            rawChannel.Add(new XElement("MinXPoints", this.MinXPoints));

            rawChannel.Add(new XElement("XAxisLabel", this.XAxisLabel));

            rawChannel.Add(new XElement("YAxisLabel", this.YAxisLabel));

            rawChannel.Add(new XElement("ExternalSource", this.ExternalSource));

            foreach (var reading in this.Readings)
            {
                // Each reading gets an empty element attached to the channel, which
                // Reading.WriteXml then fills with its values as text. An empty Readings list
                // writes no Reading elements.
                var el = new XElement("Reading");
                rawChannel.Add(el);
                reading.WriteXml(el);
            }

            // The flags go through Utils.ConvertBoolToRotorGene3000String instead of being passed
            // to XElement as bools, which XElement would write as true or false.
            rawChannel.Add(new XElement("UserChannel", Utils.ConvertBoolToRotorGene3000String(UserChannel)));

            rawChannel.Add(new XElement("Hidden", Utils.ConvertBoolToRotorGene3000String(Hidden)));

            rawChannel.Add(new XElement("ChannelTypeRef", this.ChannelTypeRef));
        }
    }
}
