/*
 * Finds public, non-abstract classes of type T in plugin assemblies, one assembly per
 * subdirectory, and hands out cached instances of them. Load clears all state and runs LoadModule
 * on each subdirectory; LoadModule opens the dll named after its folder only when its assembly
 * name is in the filter, and records every matching class with its assembly. GetType and
 * GetAllTypes create instances on first request and keep them, so later requests for the same or a
 * compatible type get the same object. Logging goes through ApplicationLogger and the current WPF
 * Application, which must implement ISimpleLogger or the cast throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Windows;
using CommonLib;

namespace Utilities.Utils
{
    public class TypeLoader<T>
    {

        /// <summary>
        /// Candidate classes found by LoadModule, mapped to the assembly used to create them;
        /// Dictionary.Add lets each type be recorded only once.
        /// </summary>
        private readonly Dictionary<Type, Assembly> availableTypes = new Dictionary<Type, Assembly>();
        /// <summary>
        /// Created instances keyed by the requested type; one instance can sit under several keys,
        /// such as an interface and its concrete class.
        /// </summary>
        private readonly Dictionary<Type, T> cachedInstances = new Dictionary<Type, T>();

        private readonly string[] _typeNameFilter;

        /// <summary>
        /// A null filter becomes empty, and with an empty filter NeedAssembly rejects every
        /// assembly, so nothing is loaded.
        /// </summary>
        public TypeLoader(string[] typeNameFilter = null)
        {
            _typeNameFilter = typeNameFilter;
            if (_typeNameFilter == null) _typeNameFilter = new string[] { };
            ApplicationLogger.Log(" Attempt to load following types (by filter): ");
            foreach (string s in _typeNameFilter) ApplicationLogger.Log(s);
        }

        public void Load(string dirPath)
        {
            Load(dirPath, true);
        }

        /// <summary>
        /// Clearing first makes each call a full reload that drops earlier types and cached
        /// instances. Only immediate subdirectories are scanned, not files in dirPath itself or
        /// deeper folders.
        /// </summary>
        public void Load(string dirPath, bool isUseLoadFrom)
        {

            availableTypes.Clear();
            cachedInstances.Clear();

            ((ISimpleLogger)System.Windows.Application.Current).Log(dirPath); 
            string[] dirs = Directory.GetDirectories(dirPath);
            foreach (String dir in dirs)
            {
                ((ISimpleLogger)System.Windows.Application.Current).Log(dir); 
                LoadModule(Path.GetFullPath(dir), isUseLoadFrom);
            }

        }

        public void LoadModule(string modulePath)
        {
            LoadModule(modulePath, true);
        }



        /// <summary>
        /// Accepts a file only when its assembly simple name exactly matches a filter entry, case
        /// included; the name is read from the file's metadata before any load.
        /// </summary>
        private bool NeedAssembly(String filePath)
        {
            if (!File.Exists(filePath)) return false;

            if (_typeNameFilter.Any(o => o == AssemblyName.GetAssemblyName(filePath).Name))
            {
                ApplicationLogger.Log(" Load YES: " + filePath);
                return true;
            }
            else
            {
                ApplicationLogger.Log(" Load NO: " + filePath);
                return false;
            }
        }

        /// <summary>
        /// Expects the folder's dll to share the folder's name. With isUseLoadFrom false the folder
        /// is appended to the AppDomain private path so Assembly.Load can find the file by name;
        /// otherwise the file is loaded from its path.
        /// </summary>
        public void LoadModule(string modulePath, bool isUseLoadFrom)
        {
            try
            {                
                if (!isUseLoadFrom)
                {
                    AppDomain.CurrentDomain.AppendPrivatePath(modulePath);
                }

                ((ISimpleLogger)System.Windows.Application.Current).Log("LoadModule" + typeof(T).FullName); 


                // For modulePath C:\Plugins\Reports this builds C:\Plugins\Reports\Reports.dll.
                string filePath = string.Format("{0}\\{1}.dll", modulePath, Path.GetFileNameWithoutExtension(modulePath));
                ((ISimpleLogger)System.Windows.Application.Current).Log("LoadModule" + filePath); 
                if (File.Exists(filePath) && NeedAssembly(filePath))
                {
 
                    var assembly = isUseLoadFrom ?
                                    Assembly.LoadFrom(filePath) :
                                    Assembly.Load(AssemblyName.GetAssemblyName(filePath));
                    ((ISimpleLogger)System.Windows.Application.Current).Log("LoadModule" + assembly.FullName); 
                    foreach (Type type in assembly.GetTypes())
                    {
                        ((ISimpleLogger)System.Windows.Application.Current).Log("LoadModule" + type.FullName); 
                        // A class qualifies if it implements T as an interface, matched by full
                        // name, or is assignable to T.
                        if (type.IsClass && type.IsPublic && !type.IsAbstract
                            && (type.GetInterface(typeof(T).FullName) != null
                            || (typeof(T).IsAssignableFrom(type))))
                        {
                            // Loading the same module twice without Load's clear adds an existing
                            // key and throws ArgumentException.
                            availableTypes.Add(type, assembly);
                        }
                    }
                }
            }
            catch (ReflectionTypeLoadException e)
            {
                // Each loader exception is logged before rethrowing, since the outer exception
                // alone does not say which types failed; other exceptions pass up unlogged.
                foreach (Exception ex in e.LoaderExceptions)
                {
                    ((ISimpleLogger)System.Windows.Application.Current).Log(ex);
                }
                throw;
            }
        }

        private object GetTypeInstance(Type typeToFind)
        {
            // Returns a new instance of the first match in the dictionary's enumeration, or null
            // when nothing matches.
            foreach (KeyValuePair<Type, Assembly> type in availableTypes)
            {
                //to allow "switch" not only by T, but by derived class if T.IsAssignableFrom
                if (IsValidType(type.Key, typeToFind))
                {
                    // CreateInstance by full name needs a public parameterless constructor.
                    return type.Value.CreateInstance(type.Key.FullName);
                }
            }
            return null;
        }

        /// <summary>
        /// True for the same type, an implemented interface with the same full name, or any type
        /// assignable to typeToFind.
        /// </summary>
        static bool IsValidType(Type sourceType, Type typeToFind)
        {
            return sourceType == typeToFind                  
                                || sourceType.GetInterface(typeToFind.FullName) != null
                                || typeToFind.IsAssignableFrom(sourceType);
        }


        /// <summary>
        /// Throws NotSupportedException when no recorded class matches, so GetType never returns
        /// null.
        /// </summary>
        private void CacheTypeInstance(Type typeToFind)
        {
            object instance = GetTypeInstance(typeToFind);
            if(instance == null)
            {
                throw new NotSupportedException(string.Format("Type {0} not found!", typeToFind.FullName));
            }
            cachedInstances.Add(typeToFind, (T)instance);
        }     

        public TType GetType<TType>() where TType : T
        {
            System.Type typeToFind = typeof(TType);
            // Lookup is two-step: the exact key, then any cached instance whose class fits, which
            // ContainsInValues stores under the new key. Example: after GetType<IReport>() caches
            // a ReportModule, GetType<ReportModule>() reuses that object instead of creating
            // another.
            if (!cachedInstances.ContainsKey(typeToFind) && !ContainsInValues(typeToFind))
            {
                CacheTypeInstance(typeToFind);
            }
            return (TType)cachedInstances[typeToFind];
        }

        private bool ContainsInValues(System.Type typeToFind)
        {
            foreach (KeyValuePair<Type, T> o in cachedInstances)
            {
                if (IsValidType(o.Value.GetType(), typeToFind))
                {
                    // Returns straight after Add, so the loop never advances over the changed
                    // dictionary, which would throw InvalidOperationException.
                    cachedInstances.Add(typeToFind, o.Value);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns one instance per recorded class matching TType, creating and caching any not yet
        /// made, keyed by the concrete class.
        /// </summary>
        public List<TType> GetAllTypes<TType>() where TType : T
        {
            Type typeToFind = typeof(TType);
            var types = new List<TType>();
            foreach (var type in availableTypes)
            {
                //to allow "switch" not only by T, but by derived class if T.IsAssignableFrom
                if (IsValidType(type.Key, typeToFind))
                {
                    // A cached instance of a derived class can be reused here for its base class,
                    // since ContainsInValues accepts assignable types.
                    if (cachedInstances.ContainsKey(type.Key) || ContainsInValues(type.Key))
                    {
                        types.Add((TType)cachedInstances[type.Key]);
                    }
                    else
                    {
                        var t = (T)type.Value.CreateInstance(type.Key.FullName);
                        cachedInstances.Add(type.Key, t);
                        types.Add((TType)t);
                    }
                }
            }
            return types;
        }




    }
}
