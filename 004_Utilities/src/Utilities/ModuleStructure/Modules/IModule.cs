namespace Utilities.ModuleStructure.Modules
{
    /// <summary>
    /// Marks a type as a module that the module manager can compose.
    /// </summary>
    public interface IModule
    {
    }
}
