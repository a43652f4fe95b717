using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    /// <summary>
    /// One quantitation analysis of a raw channel: its threshold and normalisation.
    /// </summary>
    public class Quantitate
    {
        public long? ID { get; set; }
        public string RawChannelRef { get; set; }
        public int? Page { get; set; }
        public double? Threshold { get; set; }
        public double? LeftThreshold { get; set; }
        public bool? InvertSignal { get; set; }
        public NormalisationSettings NormalisationSettings { get; set; }

        /// <summary>
        /// Every scalar property is overwritten, and a missing element gives null.
        /// NormalisationSettings is replaced only when its element is present.
        /// </summary>
        public void ReadXml(XContainer quantitate)
        {
            ID = LinqSerilizationUtils.GetElementLongValue(quantitate, "ID");
            RawChannelRef = LinqSerilizationUtils.GetElementStringValue(quantitate, "RawChannelRef");
            Page = LinqSerilizationUtils.GetElementIntValue(quantitate, "Page");
            Threshold = LinqSerilizationUtils.GetElementDoubleValue(quantitate, "Threshold");
            LeftThreshold = LinqSerilizationUtils.GetElementDoubleValue(quantitate, "LeftThreshold");
            // Reading compares against Utils.TrueValue/FalseValue, while writing goes through
            // ConvertBoolToRotorGene3000String. The two must agree for a written file to read
            // back.
            InvertSignal = LinqSerilizationUtils.GetElementBoolValue(quantitate, "InvertSignal", Utils.TrueValue, Utils.FalseValue);
            var settings = LinqSerilizationUtils.GetElementByName(quantitate, "NormalisationSettings");
            if (settings != null)
            {
                NormalisationSettings = new NormalisationSettings();
                NormalisationSettings.ReadXml(settings);
            }
        }

        public void WriteXml(XContainer quantitate)
        {
            // Each element is written even when its value is null; null content gives an empty
            // element such as <ID />.
            quantitate.Add(new XElement("ID", ID));
            quantitate.Add(new XElement("RawChannelRef", RawChannelRef));
            quantitate.Add(new XElement("Page", Page));
            quantitate.Add(new XElement("Threshold", Threshold));
            quantitate.Add(new XElement("LeftThreshold", LeftThreshold));
            quantitate.Add(new XElement("InvertSignal", Utils.ConvertBoolToRotorGene3000String(InvertSignal)));
            // NormalisationSettings is omitted when null, matching the reader's null check.
            if (NormalisationSettings != null)
                quantitate.Add(NormalisationSettings.WriteXml());
        }
    }
}
