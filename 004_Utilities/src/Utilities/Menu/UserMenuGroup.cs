/*
 * Represents one named user menu group that holds sub-groups and reads and writes itself as XML
 * through IXmlSerializable. ReadXml clears any existing sub-groups and takes DisplayName from the
 * element's attribute. It then hands the reader to a new UserMenuSubGroup for each child element
 * of that name and keeps only the sub-groups that end up with items. WriteXml emits the same
 * element shape in reverse, and Init passes initialization down to every sub-group.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CommonLib;

namespace Utilities.Menu
{
    public interface IUserMenuGroup
    {
        string DisplayName { get; }
        List<IUserMenuSubGroup> SubGroups { get; }

        void Init();
    }

    public class UserMenuGroup : IUserMenuGroup, IXmlSerializable
    {
        #region Properties

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlIgnore]
        public UserMenu ParentMenu { get; set; }

        #endregion


        #region Constructors

        public UserMenuGroup()
        {
            SubGroups = new List<IUserMenuSubGroup>();
        }

        #endregion

        #region UserMenuGroup Members

        [XmlIgnore]
        public List<IUserMenuSubGroup> SubGroups { get; set; }

        #endregion

        #region IUserMenuGroup Members

        public void Init()
        {
            foreach (IUserMenuSubGroup group in SubGroups)
            {
                group.Init();
            }
        }

        #endregion

        #region IXmlSerialiable Members

        /// <summary>
        /// No schema is supplied; null is the customary IXmlSerializable return.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            try
            {
                SubGroups.Clear();
                DisplayName = reader.GetAttribute("DisplayName");

                // Reads forward until the reader reaches a node named UserMenuGroup, meaning this
                // group's end element; a self-closed group has none and nothing to read.
                if (!reader.IsEmptyElement)
                do
                {
                    reader.Read();
                    if (reader.LocalName.Equals("UserMenuSubGroup"))
                    {
                        // Keeps the reader on the sub-group's start element, so the sub-group
                        // reads its own attributes and children.
                        reader.MoveToContent();
                        var subGroup = new UserMenuSubGroup {ParentGroup = this};
                        subGroup.ReadXml(reader);
                        // Empty sub-groups are dropped, so reading never adds a sub-group without
                        // items.
                        if (subGroup.Items.Count > 0)
                            SubGroups.Add(subGroup);
                    }
                } while (!reader.LocalName.Equals("UserMenuGroup"));
            }
            catch (Exception ex)
            {
                // A parse error is logged and swallowed, and the group keeps the sub-groups added
                // before the failure.
                ApplicationLogger.Log(ex);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes the UserMenuGroup element, the node name that ends ReadXml's loop.
            writer.WriteStartElement("UserMenuGroup");
            writer.WriteAttributeString("DisplayName", DisplayName);
            // Each entry must be a UserMenuSubGroup; the foreach cast throws InvalidCastException
            // for any other implementation.
            foreach (UserMenuSubGroup subGroup in SubGroups)
            {
                subGroup.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        #endregion
    }
}
