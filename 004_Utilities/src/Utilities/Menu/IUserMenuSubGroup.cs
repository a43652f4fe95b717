/*
 * Declares a named list of menu items with an initialization step.
 */
using System.Collections.Generic;

namespace Utilities.Menu
{
    public interface IUserMenuSubGroup
    {
        string DisplayName { get; }
        List<IUserMenuItem> Items { get; }

        void Init();
    }
}
