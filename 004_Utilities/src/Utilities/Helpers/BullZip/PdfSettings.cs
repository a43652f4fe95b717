/*
 * Keeps one "PDF Printer" section of string settings in memory and moves it to and from
 * per-printer INI files. GetSettingsFilePath maps a PdfSettingsFileType to a path under an
 * application data folder, preferring folders named in the printer's registry key over the Windows
 * defaults, and the file name depends on the installed printer's major version. PrinterName must
 * be set before any path, load or write call, and Init clears it. Under the system account,
 * WriteSettings moves an existing file to a "_temp" copy that RemoveSettings later restores.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using CommonLib;


namespace Utilities.Helpers.BullZip
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class PdfSettings
	{
		/// <summary>
		/// The loaded section; LoadSettings replaces it with the IniFile's own dictionary, and
		/// WriteSettings hands this same instance to the IniFile it saves.
		/// </summary>
		private IniFile.ValueCollection _cfg;
		private string _printername;
		private readonly Encoding _encoding = Encoding.Unicode;

		public PdfSettings()
		{
			Init();
		}

		/// <summary>
		/// A registry value on the printer wins; only an empty value falls back to the user's
		/// roaming application data folder.
		/// </summary>
		private string GetApplicationDataFolder()
		{
			var result = PdfUtil.GetRegistrySetting("Application Data", PrinterName);

			if (string.IsNullOrEmpty(result))
			{
				result = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			}

			return result;
		}

		private string GetCommonApplicationDataFolder()
		{
			var result = PdfUtil.GetRegistrySetting("Common Application Data", PrinterName);

			if (string.IsNullOrEmpty(result))
			{
				result = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			}

			return result;
		}

		private string GetLocalApplicationDataFolder()
		{
			var result = PdfUtil.GetRegistrySetting("Local Application Data", PrinterName);

			if (string.IsNullOrEmpty(result))
			{
				result = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			}

			return result;
		}

		private string GetSettingsFileName(PdfSettingsFileType settingsFileType, string documentName)
		{
			if (string.IsNullOrEmpty(_printername))
			{
				throw new Exception("The PrinterName property must be set before calling the GetSettingsFileName method.");
			}

			string fileName;
			// Throws when the printer's application folder or its gui.exe cannot be found, before
			// the file type is even checked.
			var fileVersionInfo = PdfUtil.GetPrinterVersionInfo(_printername);

			switch (settingsFileType)
			{
				case PdfSettingsFileType.Settings:
					fileName = "settings";
					break;

				case PdfSettingsFileType.User:
					fileName = "user";
					break;

				case PdfSettingsFileType.RunOnce:
					fileName = "runonce";
					break;

				case PdfSettingsFileType.Global:
					fileName = "global";
					break;
				
				case PdfSettingsFileType.Defaults:
					fileName = "defaults";
					break;

				default:
					throw new Exception("Unknown settingsFileType parameter value.");
			}

			// Before version 7 one file per printer is used and documentName is ignored, e.g. type
			// Settings and printer "A/B" give "settings@A%2fB.ini".
			if (fileVersionInfo.FileMajorPart < 7)
			{
				return fileName + "@" + ValidFileName(_printername, true) + ".ini";
			}

			if (documentName == null)
			{
				return fileName + ".ini";
			}

			// The document name is URI-escaped as data, so "/", ":", "?" and "*" are escaped too,
			// e.g. "a b/c" gives "settings_a%20b%2Fc.ini".
			return fileName + "_" + Uri.EscapeDataString(documentName) + ".ini";
		}

		public string GetSettingsFilePath(PdfSettingsFileType settingsFileType)
		{
			return GetSettingsFilePath(settingsFileType, null);
		}

		public string GetSettingsFilePath(bool isRunOnce)
		{
			return GetSettingsFilePath(isRunOnce ? PdfSettingsFileType.RunOnce : PdfSettingsFileType.Settings);
		}

		public string GetSettingsFilePath(PdfSettingsFileType settingsFileType, string documentName)
		{
			if (string.IsNullOrEmpty(_printername))
			{
				throw new Exception("The PrinterName property must be set before calling the GetSettingsFilePath method.");
			}

			var result = "";
			string folder;

			switch (settingsFileType)
			{
				case PdfSettingsFileType.Settings:
				case PdfSettingsFileType.User:
					folder = GetApplicationDataFolder();

					// The common folder is used only when both the registry value and the user
					// folder come back empty.
					if (string.IsNullOrEmpty(folder))
					{
						folder = GetCommonApplicationDataFolder();
					}

					result = folder + "\\PDF Writer\\" + ValidFolderName(_printername) + "\\" + GetSettingsFileName(settingsFileType, documentName);
					break;

				case PdfSettingsFileType.RunOnce:
					folder = GetLocalApplicationDataFolder();

					if (string.IsNullOrEmpty(folder))
					{
						folder = GetCommonApplicationDataFolder();
					}

					result = folder + "\\PDF Writer\\" + ValidFolderName(_printername) + "\\" + GetSettingsFileName(settingsFileType, documentName);
					break;

				case PdfSettingsFileType.Global:
				case PdfSettingsFileType.Defaults:
					result = GetCommonApplicationDataFolder() + "\\PDF Writer\\" + ValidFolderName(_printername) + "\\" + GetSettingsFileName(settingsFileType, documentName);
					break;

				default:
					throw new Exception("Unknown settingsFileType parameter value.");
			}

			return result;
		}

		public string GetValue(string configName)
		{
			if (_cfg.ContainsKey(configName))
			{
				return _cfg[configName];
			}

			return null;
		}

		/// <summary>
		/// Also clears PrinterName, so it must be set again before the next path-based call.
		/// </summary>
		public void Init()
		{
			_printername = null;
			_cfg = new IniFile.ValueCollection();
		}

		/// <summary>
		/// The system account gets the User file (isRunOnce false) and any other account gets
		/// RunOnce; when GetCurrent yields null nothing happens.
		/// </summary>
		public void LoadSettings()
		{
			var currentWindowsIdentity = WindowsIdentity.GetCurrent();

			if (currentWindowsIdentity != null)
			{
				LoadSettings(!currentWindowsIdentity.IsSystem);
			}
		}

		public void LoadSettings(PdfSettingsFileType settingsFileType)
		{
			LoadSettings(GetSettingsFilePath(settingsFileType));
		}

		public void LoadSettings(bool isRunOnce)
		{
			LoadSettings(isRunOnce ? PdfSettingsFileType.RunOnce : PdfSettingsFileType.User);
		}

		/// <summary>
		/// A missing file gives an empty configuration; other load errors, such as a duplicate
		/// section, propagate.
		/// </summary>
		public void LoadSettings(string fileName)
		{
			var iniFile = new IniFile { FileName = fileName };

			try
			{
				iniFile.Load();
			}
			catch (FileNotFoundException)
			{
				iniFile.Clear();
			}

			// Only the "PDF Printer" section is kept; top-level values and other sections are
			// discarded.
			_cfg = iniFile.Sections.ContainsKey("PDF Printer") ? iniFile.Sections["PDF Printer"] : new IniFile.ValueCollection();
		}

		public void RemoveSettings()
		{
			var currentWindowsIdentity = WindowsIdentity.GetCurrent();

			if (currentWindowsIdentity != null)
			{
				RemoveSettings(!currentWindowsIdentity.IsSystem);
			}
		}

		public void RemoveSettings(PdfSettingsFileType settingsFileType)
		{
			RemoveSettings(GetSettingsFilePath(settingsFileType));
		}

		public void RemoveSettings(bool isRunOnce)
		{
			RemoveSettings(isRunOnce ? PdfSettingsFileType.RunOnce : PdfSettingsFileType.User);
		}

		/// <summary>
		/// Undoes the system-account backup made by WriteSettings: after the delete, a "_temp" copy
		/// beside the file is moved back into its place.
		/// </summary>
		public void RemoveSettings(string fileName)
		{
			if (File.Exists(fileName))
			{
				File.Delete(fileName);
			}

			var currentWindowsIdentity = WindowsIdentity.GetCurrent();

			if (currentWindowsIdentity != null && currentWindowsIdentity.IsSystem && File.Exists(fileName + "_temp"))
			{
				File.Copy(fileName + "_temp", fileName, true);
				File.Delete(fileName + "_temp");
			}
		}

		public void SetValue(string configName, string configValue)
		{
			if (_cfg.ContainsKey(configName))
			{
				_cfg[configName] = configValue;
			}
			else
			{
				_cfg.Add(configName, configValue);
			}
		}

		private static void ValidateFolder(string folder, bool createIfNotExists)
		{
			if (!Directory.Exists(folder) && createIfNotExists)
			{
				Directory.CreateDirectory(folder);
			}
		}

		/// <summary>
		/// With urlStyle each of \ / : * ? " &lt; &gt; | becomes '%' plus its two-digit lowercase
		/// hex code (':' gives "%3a"), otherwise '_'; trailing dots are then trimmed, so "name."
		/// becomes "name", and null stays null.
		/// </summary>
		private static string ValidFileName(string fileName, bool urlStyle)
		{
			if (fileName == null)
			{
				return null;
			}

			var text = fileName;
			const string invalidChars = "\\/:*?\"<>|";

			for (var i = 0; i < invalidChars.Length; i++)
			{
				var replaceText = urlStyle ? $"%{(int)invalidChars[i]:x2}" : "_";
				text = text.Replace(invalidChars[i].ToString(), replaceText);
			}

			return text.TrimEnd('.');
		}

		private static string ValidFolderName(string folderName)
		{
			return ValidFileName(folderName, true);
		}

		public void WriteSettings()
		{
			var currentWindowsIdentity = WindowsIdentity.GetCurrent();

			if (currentWindowsIdentity != null)
			{
				WriteSettings(!currentWindowsIdentity.IsSystem);
			}
		}

		public void WriteSettings(PdfSettingsFileType settingsFileType)
		{
			WriteSettings(GetSettingsFilePath(settingsFileType));
		}

		public void WriteSettings(bool isRunOnce)
		{
			WriteSettings(isRunOnce ? PdfSettingsFileType.RunOnce : PdfSettingsFileType.User);
		}

		public void WriteSettings(string fileName)
		{
			var currentWindowsIdentity = WindowsIdentity.GetCurrent();

			if (currentWindowsIdentity != null && currentWindowsIdentity.IsSystem && File.Exists(fileName))
			{
				File.Copy(fileName, fileName + "_temp", true);
				File.Delete(fileName);
			}

			var iniFile = new IniFile { FileName = fileName };

			// Printers before version 7 get UTF-16 little-endian without a byte order mark, which
			// DetectIniEncoding recognises by the second character being '\0'; newer ones get
			// UTF-16 with a mark.
			if (PdfUtil.GetPrinterVersionInfo(_printername).FileMajorPart < 7)
			{
				iniFile.Encoding = new UnicodeEncoding(false, false);
			}
			else
			{
				iniFile.Encoding = _encoding;
			}

			iniFile.Sections.Add("PDF Printer", _cfg);
			// The printer's folder is created if missing so that the StreamWriter in Save can open
			// the path.
			ValidateFolder(Path.GetDirectoryName(fileName), true);

			iniFile.Save();
		}

		public string PrinterName
		{
			get { return _printername; }
			set { _printername = value; }
		}

		/// <summary>
		/// Reports this assembly's version, not the printer's.
		/// </summary>
		public string Version
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}
	}
}
