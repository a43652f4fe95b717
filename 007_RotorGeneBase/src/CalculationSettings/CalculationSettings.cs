using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using RotorGeneBase.XmlParsing;

namespace RotorGeneBase.CalculationSettings
{
    /// <summary>
    /// A channel's calculation settings, kept by the program as JSON text (ToString) and written
    /// into the run file's analysis of that channel (RotorGeneBaseHelper.ReplaceOrAddSettings).
    /// </summary>
    [DataContract]
    public class CalculationSettings
    {
        private static readonly DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CalculationSettings));

        /// <summary>
        /// Reads text written by ToString. Null or unreadable text gives empty settings: no
        /// normalisation, so the analysis keeps its values.
        /// </summary>
        public CalculationSettings(string settings)
        {
            if (string.IsNullOrEmpty(settings))
                return;
            try
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(settings)))
                {
                    var read = (CalculationSettings)serializer.ReadObject(stream);
                    NormalisationSettings = read.NormalisationSettings;
                    InvertSignal = read.InvertSignal;
                    LeftThreshold = read.LeftThreshold;
                    Threshold = read.Threshold;
                }
            }
            catch (SerializationException)
            {
            }
        }

        [DataMember]
        public NormalisationSettings NormalisationSettings { get; set; }

        [DataMember]
        public bool? InvertSignal { get; set; }

        [DataMember]
        public double? LeftThreshold { get; set; }

        [DataMember]
        public double? Threshold { get; set; }

        public override string ToString()
        {
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, this);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
