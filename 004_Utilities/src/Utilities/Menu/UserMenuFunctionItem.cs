/*
 * A leaf menu entry that persists only its display name and function name. Init recovers the
 * function, images and item type by searching MenuModules through the chain subgroup, group, menu.
 * IsValid then reports whether a function was found, so the subgroup can drop the item.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Utilities.MVVM;
using CommonLib;
using Utilities.ModuleStructure.Functions;
using Utilities.Menu.Functions;

namespace Utilities.Menu
{
	public class UserMenuFunctionItem : IUserMenuItem, IXmlSerializable
	{
		[XmlIgnore()]
		public Function MenuFunction { get; set; }
		[XmlAttribute()]
		public string DisplayName { get; set; }
		[XmlIgnore]
		public BitmapImage LargeImageSource { get; set; }
		[XmlIgnore]
		public BitmapImage SmallImageSource { get; set; }
		[XmlIgnore]
		public UserMenuSubGroup ParentGroup { get; set; }
        [XmlIgnore]
        public RelayCommand<IUserMenuItem> Command { get; set; }

        /// <summary>
        /// Requires ParentGroup, its ParentGroup and that group's ParentMenu to be set, and
        /// MenuModules to be non-null. An empty name clears MenuFunction, which makes the item
        /// invalid.
        /// </summary>
        public void Init()
        {
            if (String.IsNullOrEmpty(FunctionName))
            {
                MenuFunction = null;
                return;
            }
            // Flattens each module into its groups, each group member cast to ItemsGroup, and that
            // subgroup's functions, then takes the first whose SystemName matches. The casts
            // assume every second-level member is an ItemsGroup and the match is a FunctionItem.
            var result = ParentGroup.ParentGroup.ParentMenu.MenuModules.SelectMany(fm => fm.ModuleFunctionGroups, (fm, group) => new { fm, group })
                .SelectMany(a => a.group.FunctionGroup, (a, menuSubGroup) => new { a, menuSubGroup })
            .SelectMany(a => ((ItemsGroup)a.menuSubGroup).FunctionGroup, (a, item) => new { a, item })
            .Where(a => a.item.SystemName == FunctionName)
            .Select(a => (FunctionItem)a.item).FirstOrDefault();
            // With no match, MenuFunction keeps its prior value, which is null for an item just
            // read from XML.
            if (result != null)
            {
                MenuFunction = result.Function;
                LargeImageSource = result.BigImage;
                SmallImageSource = result.SmallImage;
                MenuItemType = result.MenuItemType;
            }
        }
        
        public MenuItemType MenuItemType { get; set; }

        [XmlAttribute()]
        public string FunctionName{get;set;}

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Only attributes are read and the reader is not advanced; the caller's loop moves on past
        /// the element.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            try
            {
                FunctionName = reader.GetAttribute("FunctionName");
                DisplayName = reader.GetAttribute("DisplayName");
            }
            catch (Exception ex)
            {
                ApplicationLogger.Log(ex);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Unlike UserMenu, this writes its own element, because UserMenuSubGroup calls it
            // directly.
            writer.WriteStartElement("UserMenuItem");
            writer.WriteAttributeString("DisplayName", DisplayName);
            writer.WriteAttributeString("FunctionName", FunctionName);
            writer.WriteEndElement();
        }

        #endregion
        public virtual bool IsValid()
        {
            return (MenuFunction != null);
        }
    }
}
