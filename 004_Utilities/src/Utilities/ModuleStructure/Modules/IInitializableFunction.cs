/*
 * Declares a single parameterless Initialize call for functions needing setup.
 */
namespace Utilities.ModuleStructure.Modules
{
    public interface IInitializableFunction
    {
        void Initialize();
    }
}
