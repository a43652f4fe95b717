namespace Utilities.ModuleStructure.Modules
{
    /// <summary>
    /// Module that handles one printer type, which settings identify by Name.
    /// </summary>
    public interface ICustomPrinterModule : IModule
    {
        /// <summary>
        /// Name of the printer type (e.g. Rezemin, Tornado).
        /// Should not be localized (used in settings).
        /// </summary>
        string Name { get; } 

        // Without guaranty that the printer is alive!
        void PrintTestPage(string printerName);
    }
}
