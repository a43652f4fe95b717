using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MinLMProcessor;

namespace DeviceDriverLib
{
    /// <summary>
    /// A channel's calculation settings. Stored as text (ToString) in the method's settings and
    /// read back with CreateFromString; a driver's subclass adds its own properties.
    /// </summary>
    [Serializable]
    public class CalculationSettings
    {
        public CalculationSettings()
        {
            ProcessingParams = new LMProcessor.ProcessingParams();
        }

        /// <summary>
        /// Curves that stay below it are negative when IsCalculateThreasholdNtc is set.
        /// </summary>
        public double ThreasholdNtc { get; set; }

        public bool IsCalculateThreasholdNtc { get; set; }

        public LMProcessor.ProcessingParams ProcessingParams { get; set; }

        /// <summary>
        /// Reads settings written by ToString; null for null, empty or unreadable text.
        /// </summary>
        public static T CreateFromString<T>(string settings) where T : CalculationSettings, new()
        {
            if (string.IsNullOrEmpty(settings))
                return null;
            try
            {
                using (var reader = new StringReader(settings))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// The settings of the runtime type as XML text; equal settings give equal text.
        /// </summary>
        public override string ToString()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    new XmlSerializer(GetType()).Serialize(writer, this, namespaces);
                }
                return text.ToString();
            }
        }
    }
}
