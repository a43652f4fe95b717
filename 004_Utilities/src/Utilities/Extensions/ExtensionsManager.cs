/*
 * Routes extension composition and module lookup through one process-wide IExtensionsManager
 * instance. Initialize stores that instance in a static field, and every static method below
 * passes its arguments unchanged to it. Initialize must therefore run before any other call: until
 * then the field is null, and any forwarded call throws NullReferenceException. The Compose
 * methods are extension methods on object, so any object can call Compose on itself.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Utilities.Extensions
{
    public interface IExtensionsManager
    {
        bool Compose(object exportsLoader, string path);
        bool Compose(object Me, string[] directories);
        bool Compose(object Me, string[] directories, Assembly[] assemblies);
        T GetModule<T>();
        IEnumerable<T> GetAllModules<T>();
        void AddDirectory(string path);
        void AddDirectoryOfType<T>(string path);        
        void RemoveDirectory(string path);        
    }
    
    public static class ExtensionsManager
    {
        /// <summary>
        /// Set only by Initialize. A later Initialize call replaces it for all callers, since every
        /// forwarding method reads it through the manager property.
        /// </summary>
        private static IExtensionsManager themanager;

        public static void Initialize(IExtensionsManager amanager)
        {
            themanager = amanager;
        }

        private static IExtensionsManager manager
        {
            get
            {
                return themanager;
            }
        }

        #region Methods

        /// <summary>
        /// As an extension method, the object it is called on becomes the first argument of the
        /// manager's single-path Compose.
        /// </summary>
        public static bool Compose(this object Me, string directory)
        {
            return manager.Compose(Me, directory);
        }

        public static bool Compose(this object Me, string[] directories)
        {
            return manager.Compose(Me, directories);
        }

        public static bool Compose(this object Me, string[] directories, Assembly[] assemblies)
        {
            return manager.Compose(Me, directories, assemblies);
        }

        public static void AddDirectory(string path)
        {
            manager.AddDirectory(path);
        }

        public static void AddDirectoryOfType<T>(string path)
        {
            manager.AddDirectoryOfType<T>(path);
        }

        public static void RemoveDirectory(string path)
        {
            manager.RemoveDirectory(path);
        }

        public static IEnumerable<T> GetAllModules<T>()
        {
            return manager.GetAllModules<T>();
        }

        public static T GetModule<T>()
        {
            return manager.GetModule<T>();
        }

        #endregion
    }
}
