/*
 * Abstract base for module functions, holding a system name fixed at construction.
 */
namespace Utilities.ModuleStructure.Functions
{
    public abstract class Function : IModuleFunction
    {
        public string SystemName { get; private set; }

        protected Function(string systemName)
        {
            SystemName = systemName;
        }
    }
}
