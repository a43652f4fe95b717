/*
 * Lists beep kinds as fixed integers: Default is -1 and the rest step by 0x10.
 */
using System.Security.Permissions;

namespace Utilities.Helpers.NativeHelpers
{
    public enum MessageBeepType
    {
        Default = -1,
        Ok = 0x00000000,
        Error = 0x00000010,
        Question = 0x00000020,
        Warning = 0x00000030,
        Information = 0x00000040
    }
}
