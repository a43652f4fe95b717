/*
 * Converts an AcquireTo XML element to and from an optional long ID and a list of ChannelTypeRef
 * strings, writing the same element names that ReadXml reads.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    public class AcquireTo
    {
        public AcquireTo()
        {
            this.ChannelTypeRefs = new List<string>();
        }

        private Nullable<long> IDField = null;
        public Nullable<long> ID
        {
            get { return IDField; }
            set { IDField = value; }
        }

        private List<string> ChannelTypeRefsField;
        public List<string> ChannelTypeRefs
        {
            get { return ChannelTypeRefsField; }
            set { ChannelTypeRefsField = value; }
        }

        public void ReadXml(XContainer acquireTo)
        {
            if (acquireTo == null)
                return;

            this.ID = LinqSerilizationUtils.GetElementLongValue(acquireTo, "ID");

            // Clearing first makes a repeated read replace the references, so reading refs A and B
            // twice still leaves two entries.
            this.ChannelTypeRefs.Clear();
            var channelTypeRefs = LinqSerilizationUtils.GetElementsByName(acquireTo, "ChannelTypeRef");
            foreach (var c in channelTypeRefs)
            {
                this.ChannelTypeRefs.Add(c.Value);
            }
        }

        public void WriteXml(XContainer acquireTo)
        {
            if (acquireTo == null)
                return;

            // A null ID still yields an empty ID element, because XElement ignores null content.
            acquireTo.Add(new XElement("ID", this.ID));

            // The public setter allows the list to be set to null; writing then emits only the ID.
            if (this.ChannelTypeRefs != null)
            {
                foreach (var c in this.ChannelTypeRefs)
                {
                    acquireTo.Add(new XElement("ChannelTypeRef", c));
                }
            }
        }
    }
}
