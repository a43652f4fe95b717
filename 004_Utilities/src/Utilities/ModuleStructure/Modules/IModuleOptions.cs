/*
 * Declares a module that supplies its own options workspace.
 */
namespace Utilities.ModuleStructure.Modules
{
    public interface IModuleOptions : IModule
    {
        IOptionsWorkspace ModuleOptions { get; }
    }
}
