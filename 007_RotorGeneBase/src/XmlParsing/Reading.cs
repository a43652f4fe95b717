/*
 * Stores one reading as a list of doubles held in an element's text as space-separated numbers.
 * ReadXml parses that text, and WriteXml writes it back as one text node.
 */
using System;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Globalization;

namespace RotorGeneBase.XmlParsing
{
    public class Reading
    {
        public Reading()
        {
            this.Values = new List<Double>();
        }

        private List<Double> _Values;
        /// <summary>
        /// XmlIgnore keeps XmlSerializer from handling the list, so it travels only through ReadXml
        /// and WriteXml.
        /// </summary>
        [XmlIgnore()]
        public List<Double> Values
        {
            get { return _Values; }
            private set { _Values = value; }
        }

        public void ReadXml(XContainer reading)
        {
            if (reading == null)
                return;
            Values.Clear();
            // The container must be an XElement, since the cast throws for any other XContainer.
            var el = (XElement)reading;
            var text = el.Value;
            var splits = text.Split(' ');
            double readingValue;
            // "." is always used as the decimal point, independent of the
            // system decimal separator
            NumberFormatInfo format = new NumberFormatInfo { NumberDecimalSeparator = "." };

            foreach (var d in splits)
            {
                // Tokens that fail to parse are skipped. For example, "1.5 2 " splits into "1.5",
                // "2" and an empty token, giving 1.5 and 2.
                if (Double.TryParse(d, NumberStyles.Float, format, out readingValue))
                    this.Values.Add(readingValue);
            }
        }

        public void WriteXml(XContainer reading)
        {
            if (reading == null)
                return;

            var sb = new StringBuilder();

            // "." is always used as the decimal point, independent of the
            // system decimal separator
            NumberFormatInfo format = new NumberFormatInfo { NumberDecimalSeparator = "." };

            foreach (var v in this.Values)
            {
                // Each value gets a trailing space, so 1.5 and 2 become "1.5 2 ", which ReadXml
                // reads back unchanged.
                sb.AppendFormat("{0} ", v.ToString(format));
            }

            reading.Add(sb.ToString());
        }
    }
}
