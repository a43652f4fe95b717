/*
 * Composes an extensions manager against a path and then takes modules of a requested type from
 * it. Every query calls Compose first, and the manager is built once per loader from the generic
 * type. Run either passes the module to a callback or launches the assembly file that holds the
 * module's type.
 */
using System;
using System.Collections.Generic;
using Utilities.Extensions;
using Utilities.Utils;

namespace Utilities.AssemblyUtils
{
    public class ExportsLoader<TExtensionsManager> : Loader
       where TExtensionsManager : IExtensionsManager, new()
    {
        private readonly IExtensionsManager manager;

        public void Run<T>(string path)
        {
            Run<T>(path, null);
        }

        public void Run<T>(string path, Action<T> run)
        {
            manager.Compose(this, path);
            var exportClass = manager.GetModule<T>();
            if (run != null)
                run(exportClass);
            else
            {
                Type t= exportClass.GetType();
                var cl = new CommandLine {File = t.Assembly.Location};
                // With no callback, the module's own assembly file is run as a command line, the
                // path is passed to it, and the call waits for it to finish.
                cl.RunAndWait(path);
            }
        }

        public IEnumerable<T> GetInstancies<T>(string path)
        {
            manager.Compose(this, path);
            return manager.GetAllModules<T>();
        }

        public ExportsLoader()
        {
            manager = new TExtensionsManager();
        }
    }
}
