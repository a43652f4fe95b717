/*
 * The middle menu level: a named list of function items, stored as a UserMenuSubGroup element with
 * UserMenuItem children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Utilities.XmlParsing;
using CommonLib;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Xml;

namespace Utilities.Menu
{
	public class UserMenuSubGroup : IUserMenuSubGroup, IXmlSerializable
	{
		[XmlAttribute()]
		public string DisplayName{get;set;}
		[XmlIgnore]
		public UserMenuGroup ParentGroup { get; set; }
		public UserMenuSubGroup()
		{
			Items = new List<IUserMenuItem>();
		}
		[XmlIgnore]
		public List<IUserMenuItem> Items { get; set; }

		public void Init()
		{
			// Iterating over a copy lets invalid items be removed from Items without breaking the
			// enumeration.
			foreach (IUserMenuItem item in Items.ToArray())
			{
				item.Init();
				if (!item.IsValid())
					Items.Remove(item);
			}
		}
		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Loops until LocalName is UserMenuSubGroup again, which is its end element, and leaves
		/// the reader there for the parent's loop. An empty element has no end tag, hence the
		/// IsEmptyElement check. Errors are logged, and the items read so far are kept.
		/// </summary>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			try
			{
				Items.Clear();
				DisplayName = reader.GetAttribute("DisplayName");
				if (!reader.IsEmptyElement)
				do
				{
					reader.Read();
					if (reader.LocalName.Equals("UserMenuItem"))
					{
						reader.MoveToContent();
						UserMenuFunctionItem item = new UserMenuFunctionItem() { ParentGroup = this };
						item.ReadXml(reader);
						Items.Add(item);
					}
				}
				while (!reader.LocalName.Equals("UserMenuSubGroup"));
			}
			catch (Exception ex)
			{
				ApplicationLogger.Log(ex);
			}
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("UserMenuSubGroup");
			writer.WriteAttributeString("DisplayName", DisplayName);
			foreach (UserMenuFunctionItem item in Items)
				item.WriteXml(writer);
			writer.WriteEndElement();
		}

		#endregion
	}
}
