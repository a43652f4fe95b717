/*
 * A named, ordered group of module functions. It is also an IModuleFunction, so one group can sit
 * inside another's FunctionGroup; the menu builder reads exactly two such levels.
 */
using System.Collections.Generic;
using System.Linq;
using Utilities.ModuleStructure.Functions;

namespace Utilities.Menu.Functions
{
	public class ItemsGroup : ItemBase, IModuleFunctionGroup, IModuleFunction
	{
		public string SystemName { get; private set; }
		public IEnumerable<IModuleFunction> FunctionGroup { get; private set; }
		#region IModuleFunctionGroup Members
		private readonly int orderNumber;
		public int Order { get { return orderNumber; } }
		/// <summary>
		/// Without an explicit order the group gets int.MaxValue, so OrderBy(o =&gt; o.Order) puts
		/// it after every explicitly ordered group.
		/// </summary>
		public ItemsGroup(string caption, string systemName, IEnumerable<IModuleFunction> functionGroup)
			: this(caption, int.MaxValue, systemName, functionGroup)
		{
		}
		public ItemsGroup(string caption, int order, string systemName, IEnumerable<IModuleFunction> functionGroup)
			: base(caption)
		{
			SystemName = systemName;
			FunctionGroup = functionGroup;
			orderNumber = order;
		}
		#endregion
		public ItemsGroup(GroupName id, IEnumerable<IModuleFunction> functionGroup) : this (id.Name, id.Order, id.SystemName, functionGroup) { }
	}
}
