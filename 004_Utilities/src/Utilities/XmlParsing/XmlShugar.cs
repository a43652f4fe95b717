/*
 * Extension helpers that read and write lists of IXmlSerializable components. The writers wrap
 * each component in its tag inside a group element, and the readers mirror that layout.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Utilities.XmlParsing
{
    public static class XmlShugar
    {
        public static void ReadComponentGroup<T>(this XmlReader reader, string tagGroup, string tag, ref List<T> list)
            where T : IXmlSerializable, new()
            => ReadComponentGroup(reader, tagGroup, tag, ref list, null);
        public static void ReadComponentGroup<T>(this XmlReader reader, string tagGroup, string tag, ref List<T> list, System.Action onStartGroupRead)
            where T : IXmlSerializable, new()
        {
            // Does nothing unless the reader is on the group element. The callback runs before any
            // child is read, for example to reset state.
            if (reader.LocalName.Equals(tagGroup))
            {
                onStartGroupRead?.Invoke();
                // An empty group element has no end tag, so the loop is skipped. Otherwise it
                // reads until LocalName equals tagGroup again, which is the closing tag.
                if (!reader.IsEmptyElement)
                do
                {
                    reader.Read();
                    ReadComponent(reader, tag, ref list);
                }
                while (!reader.LocalName.Equals(tagGroup));
            }
        }
        public static void ReadComponent<T>(this XmlReader reader, string tag, ref List<T> list)
            where T : IXmlSerializable, new()
        {
            // IsStartElement moves to content and tests the name, so whitespace and other elements
            // are skipped.
            if (reader.IsStartElement(tag))
            {
                reader.MoveToContent();
                var component = new T();
                // ReadXml must leave the reader within or on its own element, or the group loop's
                // next Read skips siblings.
                component.ReadXml(reader);
                list.Add(component);
            }
        }

        public static void WriteComponentGroup<T>(this XmlWriter writer, string tagGroup, string tag, IEnumerable<T> list)
            where T : IXmlSerializable
        {
            writer.WriteStartElement(tagGroup);
            foreach (var component in list)
            {
                WriteComponent(writer, tag, component);
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// The element is written here, so component.WriteXml must write only attributes and
        /// content.
        /// </summary>
        public static void WriteComponent<T>(this XmlWriter writer, string tag, T component) where T : IXmlSerializable
        {
            writer.WriteStartElement(tag);
            component.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
