using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    /// <summary>
    /// A run file (.rex): the parts the driver reads and changes. Results files are rewritten
    /// several times, so Save keeps every element of the loaded file that the model does not know.
    /// </summary>
    public class Experiment
    {
        private XElement loaded = new XElement("Experiment");

        public Experiment()
        {
            RawChannels = new List<RawChannel>();
            Analyses = new List<Quantitate>();
        }

        public int? Rotor { get; set; }

        /// <summary>
        /// After loading it holds at least one page.
        /// </summary>
        public SamplesDescription Samples { get; set; }

        public AutoGain AutoGain { get; set; }

        public List<RawChannel> RawChannels { get; private set; }

        public List<Quantitate> Analyses { get; private set; }

        public static Experiment LoadFrom(string path)
        {
            var experiment = new Experiment();
            experiment.Load(path);
            return experiment;
        }

        protected void Load(string path)
        {
            loaded = XDocument.Load(path).Root;
            Rotor = LinqSerilizationUtils.GetElementIntValue(loaded, "Rotor");
            Samples = new SamplesDescription();
            Samples.ReadXml(LinqSerilizationUtils.GetElementByName(loaded, "Samples"));
            if (Samples.Pages.Count == 0)
                Samples.Pages.Add(new PageDescription());
            var autoGain = LinqSerilizationUtils.GetElementByName(loaded, "AutoGain");
            if (autoGain != null)
            {
                AutoGain = new AutoGain();
                AutoGain.ReadXml(autoGain);
            }
            foreach (var r in LinqSerilizationUtils.GetElementsByName(LinqSerilizationUtils.GetElementByName(loaded, "RawChannels"), "RawChannel"))
            {
                var rawChannel = new RawChannel();
                rawChannel.ReadXml(r);
                RawChannels.Add(rawChannel);
            }
            foreach (var q in LinqSerilizationUtils.GetElementsByName(LinqSerilizationUtils.GetElementByName(loaded, "Analyses"), "Quantitate"))
            {
                var quantitate = new Quantitate();
                quantitate.ReadXml(q);
                Analyses.Add(quantitate);
            }
        }

        public void Save(string path)
        {
            var written = new XElement("Experiment", new XElement("Rotor", Rotor));
            if (Samples != null)
                written.Add(Written("Samples", Samples.WriteXml));
            if (AutoGain != null)
                written.Add(Written("AutoGain", AutoGain.WriteXml));
            written.Add(new XElement("RawChannels", RawChannels.Select(o => Written("RawChannel", o.WriteXml))));
            written.Add(new XElement("Analyses", Analyses.Select(o => Written("Quantitate", o.WriteXml))));
            loaded = Merge(loaded, written);
            new XDocument(loaded).Save(path);
        }

        private static XElement Written(string name, Action<XContainer> write)
        {
            var el = new XElement(name);
            write(el);
            return el;
        }

        /// <summary>
        /// The written element with the loaded one's other children kept in their places: a child
        /// name the model writes takes the written children (paired by index with the loaded ones,
        /// whose unknown children they keep); a name it does not write keeps the loaded children.
        /// </summary>
        private static XElement Merge(XElement loadedElement, XElement writtenElement)
        {
            if (!writtenElement.HasElements)
                return writtenElement;
            var result = new XElement(writtenElement.Name, loadedElement.Attributes());
            var names = new HashSet<XName>();
            foreach (var child in loadedElement.Elements())
            {
                if (!names.Add(child.Name))
                    continue;
                var written = writtenElement.Elements(child.Name).ToList();
                if (written.Count == 0)
                {
                    result.Add(loadedElement.Elements(child.Name));
                    continue;
                }
                var old = loadedElement.Elements(child.Name).ToList();
                for (int i = 0; i < written.Count; i++)
                    result.Add(i < old.Count ? Merge(old[i], written[i]) : written[i]);
            }
            result.Add(writtenElement.Elements().Where(o => !names.Contains(o.Name)));
            return result;
        }

        /// <summary>
        /// "Cycling A.Green" gives "Green", from the ChannelTypeRef of the raw channel of that name.
        /// </summary>
        public string GetChannelNameByRawChannelRef(string rawChannelRef)
        {
            var rawChannel = RawChannels.FirstOrDefault(o => o.Name == rawChannelRef);
            return rawChannel == null ? null : GetChannelNameByChannelTypeRef(rawChannel.ChannelTypeRef);
        }

        /// <summary>
        /// The name of the first raw channel of the channel, or null.
        /// </summary>
        public string GetRawChannelRefByName(string channelName)
        {
            var rawChannel = RawChannels.FirstOrDefault(o => GetChannelNameByChannelTypeRef(o.ChannelTypeRef) == channelName);
            return rawChannel == null ? null : rawChannel.Name;
        }

        /// <summary>
        /// "[Green]" gives "Green"; null when there is no name in brackets.
        /// </summary>
        public string GetChannelNameByChannelTypeRef(string channelTypeRef)
        {
            if (channelTypeRef == null)
                return null;
            string channelName = channelTypeRef.TrimStart('[');
            int pos = channelName.IndexOf(']');
            return pos > 0 ? channelName.Substring(0, pos) : null;
        }
    }

    /// <summary>
    /// An analysis template (.ret): a run file without readings, filled and saved for a run.
    /// </summary>
    public class ExperimentTemplate : Experiment
    {
        public static new ExperimentTemplate LoadFrom(string path)
        {
            var template = new ExperimentTemplate();
            template.Load(path);
            return template;
        }
    }
}
