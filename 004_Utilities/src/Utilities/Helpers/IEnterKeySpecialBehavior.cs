/*
 * Lets an object report whether it needs the Enter key itself.
 */
using CommonLib;

namespace Utilities.Helpers
{
   public interface IEnterKeySpecialBehavior
    {
        bool IsNeedEnterKey { get;  }
    }
}
