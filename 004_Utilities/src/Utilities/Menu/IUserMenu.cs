/*
 * Declares a user menu as a list of its top-level groups.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using CommonLib;

namespace Utilities.Menu
{
    public interface IUserMenu
    {
        List<IUserMenuGroup> Groups { get; }
    }
}
