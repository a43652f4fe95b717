/*
 * A static registry of loaded modules. Each Initialize overload differs only in how composition is
 * run. After composing, it collects all IModuleOptions and IFunctionModule instances from
 * ExtensionsManager. ModulesOptions and FunctionModules stay null until an Initialize call has
 * run, and a later call replaces both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using CommonLib;
using Utilities.Extensions;
using Utilities.ModuleStructure.Modules;
using Utilities.XmlParsing;

namespace Utilities.ModuleStructure
{
	public class ModuleManager
	{
		private static ModuleManager _moduleManager;
		public static bool IsCheckConfiguration = false;
		private static IEnumerable<IModuleOptions> modulesOptions
		{
			get;
			set;
		}
		public static IEnumerable<IModuleOptions> ModulesOptions
		{
			get { return modulesOptions; }
		}
		private static IEnumerable<IFunctionModule> functionModules
		{
			get;
			set;
		}
		public static IEnumerable<IFunctionModule> FunctionModules
		{
			get { return functionModules; }
		}
		public static void Initialize(string directory)
		{
			Initialize(() => _moduleManager.Compose(directory));
		}
		public static void Initialize(string[] directories)
		{
			Initialize(() => _moduleManager.Compose(directories));
		}
		public static void Initialize(string[] directories, Assembly[] assemblies)
		{
			Initialize(() => _moduleManager.Compose(directories, assemblies));
		}
		private static void Initialize(Action compose)
		{
			// The instance must exist before compose runs, because each lambda calls Compose on
			// this field.
			_moduleManager = new ModuleManager();
			compose();
			// A List is stored behind the IEnumerable property, which is what lets the IList cast
			// below succeed.
			modulesOptions = new List<IModuleOptions>();
			try
			{
				foreach (var item in ExtensionsManager.GetAllModules<IModuleOptions>())
					((IList)modulesOptions).Add(item);
				// ToList takes a snapshot, so later enumeration does not query ExtensionsManager
				// again.
				functionModules = ExtensionsManager.GetAllModules<IFunctionModule>().ToList();
			}
			catch (ReflectionTypeLoadException ex)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("While trying to load composable parts the follwing loader exceptions were found: ");
				foreach (Exception exSub in ex.LoaderExceptions)
				{
					sb.AppendLine(exSub.Message);
				}

				ApplicationLogger.Log(ex.Message);
				ApplicationLogger.Log(sb.ToString());
				throw;
			}
			catch (Exception ex)
			{
				ApplicationLogger.Log(ex.Message);
				throw;
			}
		}
	}
}
