using System.Collections.Generic;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    /// <summary>
    /// The Samples element: the ID format and one Page element per page of samples.
    /// </summary>
    public class SamplesDescription
    {
        public SamplesDescription()
        {
            Pages = new List<PageDescription>();
        }

        public int? IDFormat { get; set; }

        public List<PageDescription> Pages { get; private set; }

        public void ReadXml(XContainer samples)
        {
            // With a null container nothing is read, and IDFormat and Pages keep what they held.
            if (samples == null)
                return;

            IDFormat = LinqSerilizationUtils.GetElementIntValue(samples, "IDFormat");
            // Pages are appended, not replaced, so reading twice into one object doubles them.
            foreach (var p in LinqSerilizationUtils.GetElementsByName(samples, "Page"))
            {
                var page = new PageDescription();
                page.ReadXml(p);
                Pages.Add(page);
            }
        }

        public void WriteXml(XContainer samples)
        {
            if (samples == null)
                return;

            samples.Add(new XElement("IDFormat", IDFormat));
            foreach (var page in Pages)
            {
                // Page elements come out in list order, and each is attached to its parent before
                // being filled.
                var el = new XElement("Page");
                samples.Add(el);
                page.WriteXml(el);
            }
        }
    }

    /// <summary>
    /// One page: its samples in tube order.
    /// </summary>
    public class PageDescription
    {
        public PageDescription()
        {
            Samples = new List<Sample>();
        }

        public List<Sample> Samples { get; private set; }

        public void ReadXml(XContainer page)
        {
            // Samples are appended, in document order, onto whatever the list already holds.
            foreach (var s in LinqSerilizationUtils.GetElementsByName(page, "Sample"))
            {
                var sample = new Sample();
                sample.ReadXml(s);
                Samples.Add(sample);
            }
        }

        public void WriteXml(XContainer page)
        {
            foreach (var sample in Samples)
            {
                var el = new XElement("Sample");
                page.Add(el);
                sample.WriteXml(el);
            }
        }
    }

    /// <summary>
    /// One tube. Type is written as its number; Color is 0xBBGGRR.
    /// </summary>
    public class Sample
    {
        public long? ID { get; set; }
        public string Name { get; set; }
        public E_SampleType Type { get; set; }
        public double? GivenConc { get; set; }
        public bool? Selected { get; set; }
        public int TubePosition { get; set; }
        public int? LinePattern { get; set; }
        public int? Color { get; set; }

        public void ReadXml(XContainer sample)
        {
            ID = LinqSerilizationUtils.GetElementLongValue(sample, "ID");
            Name = LinqSerilizationUtils.GetElementStringValue(sample, "Name");
            // Type is not nullable, so a missing element reads as E_SampleType value 0. Writing
            // then emits 0, and the missing element and an explicit 0 cannot be told apart
            // afterwards.
            Type = (E_SampleType)(LinqSerilizationUtils.GetElementIntValue(sample, "Type") ?? 0);
            GivenConc = LinqSerilizationUtils.GetElementDoubleValue(sample, "GivenConc");
            Selected = LinqSerilizationUtils.GetElementBoolValue(sample, "Selected", Utils.TrueValue, Utils.FalseValue);
            // A missing TubePosition likewise becomes 0, and it is always written.
            TubePosition = LinqSerilizationUtils.GetElementIntValue(sample, "TubePosition") ?? 0;
            LinePattern = LinqSerilizationUtils.GetElementIntValue(sample, "LinePattern");
            Color = LinqSerilizationUtils.GetElementIntValue(sample, "Color");
        }

        public void WriteXml(XContainer sample)
        {
            sample.Add(new XElement("ID", ID));
            sample.Add(new XElement("Name", Name));
            // Written as its number, so a read back through the int cast gives the same member.
            sample.Add(new XElement("Type", (int)Type));
            sample.Add(new XElement("GivenConc", GivenConc));
            sample.Add(new XElement("Selected", Utils.ConvertBoolToRotorGene3000String(Selected)));
            sample.Add(new XElement("TubePosition", TubePosition));
            sample.Add(new XElement("LinePattern", LinePattern));
            sample.Add(new XElement("Color", Color));
        }
    }
}
