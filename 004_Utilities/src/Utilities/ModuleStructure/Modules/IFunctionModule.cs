/*
 * Declares a module that exposes its functions as a sequence of function groups.
 */
using System.Collections.Generic;
using Utilities.ModuleStructure.Functions;

namespace Utilities.ModuleStructure.Modules
{
    public interface IFunctionModule : IModule
    {
        IEnumerable<IModuleFunctionGroup> ModuleFunctionGroups { get; }
    }
}
