/*
 * Declares a module function that groups further functions and carries an order.
 */
using System.Collections.Generic;

namespace Utilities.ModuleStructure.Functions
{
    public interface IModuleFunctionGroup : IModuleFunction
    {
        IEnumerable<IModuleFunction> FunctionGroup { get; }
        int Order { get; }
    }
}
