/*
 * Holds a fixed menu group description: display name, sort order and system name.
 */
namespace Utilities.Menu.Functions
{
    public class GroupName
    {
        readonly private string name;
        readonly private int order;
        readonly private string systemName;

        public string Name { get { return name; } }
        public int Order { get { return order; } }
        public string SystemName { get { return systemName; } }

        public override string ToString()
        {
            // Formats name and order, e.g. "Tools (3)".
            return string.Format("{0} ({1})", name, order);
        }

        public GroupName(string groupName, int orderNumber, string systemGroupName)
        {
            name = groupName;
            order = orderNumber;
            systemName = systemGroupName;
        }

        /// <summary>
        /// Without an order, the group takes int.MaxValue, the largest possible order, and prints
        /// as e.g. "Tools (2147483647)".
        /// </summary>
        public GroupName(string groupName, string systemGroupName)
            : this(groupName, int.MaxValue, systemGroupName)
        {
        }
    }
}
