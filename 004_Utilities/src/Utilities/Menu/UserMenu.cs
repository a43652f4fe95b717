/*
 * Builds, loads and saves a three-level user menu of groups, subgroups and function items as XML.
 * GetMenu deserializes the file, or builds a default menu from the function modules when that
 * fails and writes it back. It then attaches the modules and calls Init, so each item can resolve
 * its function through its parent chain and invalid items are dropped. Each level reads and writes
 * its own children through IXmlSerializable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Utilities.XmlParsing;
using CommonLib;
using Utilities.ModuleStructure.Modules;
using Utilities.Menu.Functions;
using Utilities.ModuleStructure.Functions;
using System.ComponentModel;
using System.Xml;
using System.Reflection;

namespace Utilities.Menu
{
	[Serializable]
	public class UserMenu : XmlSerializableBase<UserMenu>, IUserMenu, IXmlSerializable
	{
		public UserMenu()
		{
			Groups = new List<IUserMenuGroup>();
		}
		public List<IUserMenuGroup> Groups { get; set; }
		public XmlSchema GetSchema() { return null; }
		public string Name { get; set; }
		private IEnumerable<IFunctionModule> _menuModules;
		public IEnumerable<IFunctionModule> MenuModules { get { return _menuModules; } }
		/// <summary>
		/// Only CreateDefaultMenu uses this constructor; it supplies MenuModules, which item lookup
		/// reaches through ParentMenu.
		/// </summary>
		private UserMenu(string menuName, IEnumerable<IFunctionModule> functionModules)
			: this()
		{
			Name = menuName;
			_menuModules = functionModules;
		}
		/// <summary>
		/// Exceptions are logged and swallowed, so a malformed file yields a menu holding whatever
		/// groups were read before the failure rather than a thrown error. The loop runs until the
		/// reader's LocalName is UserMenu again, which is the closing element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			try
			{
				Groups.Clear();
				reader.MoveToContent();
				if (reader.LocalName.Equals("UserMenu"))
				{
					Name = reader.GetAttribute("DisplayName");
					// An empty UserMenu element has no end tag, so without this check the loop
					// would read past it.
					if (!reader.IsEmptyElement)
					do
					{
						reader.Read();
						if (reader.LocalName.Equals("UserMenuGroup"))
						{
							reader.MoveToContent();
							UserMenuGroup grp = new UserMenuGroup() { ParentMenu = this };
							grp.ReadXml(reader);
							// Groups that end up with no subgroups are discarded.
							if (grp.SubGroups.Count > 0)
								Groups.Add(grp);
						}
					}
					while (!reader.LocalName.Equals("UserMenu"));
				}
			}
			catch (Exception ex)
			{
				ApplicationLogger.Log(ex);
			}
		}
		public void WriteXml(XmlWriter writer)
		{
			// The serializer writes the root UserMenu element itself, so only the attribute and
			// the children are written here.
			writer.WriteAttributeString("DisplayName", Name);
			foreach (UserMenuGroup item in Groups)
				item.WriteXml(writer);
		}

		public static UserMenu GetMenu(string filePath, IEnumerable<IFunctionModule> functionModules)
		{
			UserMenu menu;
			// OpenOrCreate creates a missing file empty. Deserializing it then fails, and a
			// default menu is written into it.
			using (FileStream stream = new FileStream(filePath, FileMode.OpenOrCreate))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserMenu));
				try
				{
					menu = (UserMenu)xmlSerializer.Deserialize(stream);
				}
				catch (Exception)
				{
					menu = null;
				}
				if (menu == null)
				{
					menu = UserMenu.CreateDefaultMenu(functionModules);
					// Truncating first stops bytes of the old, unreadable content from trailing
					// the new XML.
					stream.SetLength(0);
					xmlSerializer.Serialize(stream, menu);
				}
				else
				{
					// A deserialized menu has no modules, and Init needs them, so they must be
					// attached before the call below.
					menu._menuModules = functionModules;
				}
				menu.Init();
				stream.Close();
				return menu;
			}
		}
		void Init()
		{
			foreach (var item in Groups)
				item.Init();
		}
		/// <summary>
		/// FileMode.Create truncates any existing file, and the same menu instance is returned.
		/// </summary>
		public static UserMenu SaveMenu(string filePath, UserMenu menu)
		{
			using (FileStream stream = new FileStream(filePath, FileMode.Create))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(UserMenu));
				xmlSerializer.Serialize(stream, menu);
				stream.Close();
				return menu;
			}
		}

		/// <summary>
		/// Walks each module's groups in Order. A top-level ItemsGroup becomes a menu group, a
		/// nested ItemsGroup becomes a subgroup, and each FunctionItem inside that becomes a menu
		/// item; all other kinds are skipped. The dictionaries keyed by SystemName merge across
		/// modules. For example, if two modules both contain subgroup "Reports", their items land
		/// in one subgroup whose caption is taken from the first module.
		/// </summary>
		public static UserMenu CreateDefaultMenu(IEnumerable<IFunctionModule> functionModules)
		{
			UserMenu menu = new UserMenu("DefaultMenu", functionModules);
			try
			{
				Dictionary<string, UserMenuGroup> menuGroups = new Dictionary<string, UserMenuGroup>();
				Dictionary<string, UserMenuSubGroup> menuSubGroups = new Dictionary<string, UserMenuSubGroup>();
				foreach (IFunctionModule module in functionModules)
				{
					foreach (IModuleFunctionGroup group in module.ModuleFunctionGroups.OrderBy(o => o.Order))
					{
						ItemsGroup itemsGroup = group as ItemsGroup;
						if (itemsGroup != null)
						{
							foreach (IModuleFunction subgroup in itemsGroup.FunctionGroup)
							{
								ItemsGroup subItemsGroup = subgroup as ItemsGroup;
								if (subItemsGroup != null)
								{
									UserMenuSubGroup subMenu;
									// Subgroups are keyed globally, so a SystemName seen again
									// under another top group stays attached to its first parent.
									if (menuSubGroups.ContainsKey(subItemsGroup.SystemName))
										subMenu = menuSubGroups[subItemsGroup.SystemName];
									else
									{
										subMenu = new UserMenuSubGroup() { DisplayName = subItemsGroup.MenuCaption };
										menuSubGroups.Add(subItemsGroup.SystemName, subMenu);
										// A menu group is created only together with its first
										// subgroup, so a top group holding no nested ItemsGroup
										// never appears.
										UserMenuGroup menuGroup;
										if (menuGroups.ContainsKey(itemsGroup.SystemName))
											menuGroup = menuGroups[itemsGroup.SystemName];
										else
										{
											menuGroup = new UserMenuGroup() { DisplayName = itemsGroup.MenuCaption, ParentMenu = menu };
											menuGroups.Add(itemsGroup.SystemName, menuGroup);
											menu.Groups.Add(menuGroup);
										}
										menuGroup.SubGroups.Add(subMenu);
										subMenu.ParentGroup = menuGroup;
									}
									foreach (IModuleFunction item in subItemsGroup.FunctionGroup)
									{
										FunctionItem functionItem = item as FunctionItem;
										if (functionItem != null)
											subMenu.Items.Add(new UserMenuFunctionItem()
											{
												ParentGroup = subMenu,
												FunctionName = functionItem.SystemName,
												DisplayName = functionItem.MenuCaption,
												MenuFunction = functionItem.Function,
												LargeImageSource = functionItem.BigImage,
												SmallImageSource = functionItem.SmallImage,
                                                MenuItemType = functionItem.MenuItemType
											});
									}
								}
							}
						}
					}
				}
				return menu;
			}
			catch (ReflectionTypeLoadException ex)
			{
				// Only type-load failures are caught here; each loader exception is logged before
				// the original is rethrown.
				foreach (Exception exSub in ex.LoaderExceptions)
				{
					ApplicationLogger.Log(exSub);
				}
				throw;
			}
		}
	}
}
