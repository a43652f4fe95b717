/*
 * Declares a captioned options workspace that adds a Save call.
 */
using Utilities.MVVM;

namespace Utilities.ModuleStructure.Modules
{
    public interface IOptionsWorkspace : IMultiViewWorkspace
    {
        void Save();
    }
}
