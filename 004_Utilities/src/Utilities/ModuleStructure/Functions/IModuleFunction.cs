/*
 * Declares the one member every module function exposes: its system name.
 */
namespace Utilities.ModuleStructure.Functions
{
    public interface IModuleFunction
    {
        string SystemName { get; }
    }
}
