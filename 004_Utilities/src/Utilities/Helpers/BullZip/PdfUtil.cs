/*
 * Static helpers around an installed printer: they read values from the printer's key under the
 * local machine's print registry, locate and version its gui.exe, guess an INI file's encoding,
 * send a file to a printer through the shell, and poll for a file to appear.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Microsoft.Win32;

    namespace Utilities.Helpers.BullZip
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class PdfUtil
	{
		/// <summary>
		/// Without a byte order mark the reader reports UTF-8; if the first line's second character
		/// is '\0', as happens when UTF-16 LE text without a mark is read as UTF-8, UTF-16 LE
		/// without a mark is returned instead.
		/// </summary>
		internal static Encoding DetectIniEncoding(string fileName)
		{
			var streamReader = new StreamReader(fileName, true);
			var value = streamReader.ReadLine();
			var currentEncoding = streamReader.CurrentEncoding;

			if (currentEncoding == Encoding.UTF8 && value != null && value.Length > 1 && value[1] == '\0')
			{
				currentEncoding = new UnicodeEncoding(false, false);
			}

			streamReader.Close();

			return currentEncoding;
		}

		public static string DefaultPrinterName
		{
			get { return "Bullzip PDF Printer"; }
		}

		public static string GetPrinterAppFolder(string printerName)
		{
			return GetRegistrySetting("AppFolder", printerName);
		}

		public static string GetPrinterVersion(string printerName)
		{
			var printerVersionInfo = GetPrinterVersionInfo(printerName);
			return printerVersionInfo == null ? "" : printerVersionInfo.FileVersion;
		}

		public static FileVersionInfo GetPrinterVersionInfo(string printerName)
		{
			var printerAppFolder = GetPrinterAppFolder(printerName);

			if (string.IsNullOrEmpty(printerAppFolder))
			{
				throw new Exception(
					$"Unable to determine the application folder of the printer '{printerName}'. Reinstalling the printer using the setup program may fix the problem.");
			}

			// Trimming first means "C:\App\" and "C:\App" both give "C:\App\gui.exe".
			printerAppFolder = printerAppFolder.TrimEnd('\\') + "\\gui.exe";

			if (!File.Exists(printerAppFolder))
			{
				throw new Exception(
					$"Unable to determine the application folder. The file '{printerAppFolder}' was not found. Reinstalling the printer using the setup program may fix the problem.");
			}

			return FileVersionInfo.GetVersionInfo(printerAppFolder);
		}

		/// <summary>
		/// A missing printer key or a missing value yields an empty string.
		/// </summary>
		public static string GetRegistrySetting(string settingName, string printerName)
		{
			var result = "";
			var registryKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Print\Printers\" + printerName);

			if (registryKey != null)
			{
				result = registryKey.GetValue(settingName, "").ToString();
				registryKey.Close();
			}

			return result;
		}

		/// <summary>
		/// Opens the file with its shell "printto" verb and blocks until the handler exits. Quotes
		/// are stripped from the printer name so that it stays one quoted argument. A handler that
		/// is already running takes the request without a new process; there is then nothing to
		/// wait for and the request counts as handed over.
		/// </summary>
		public static bool PrintFile(string fileName, string printerName)
		{
			using (var process = new Process
			{
				StartInfo =
				{
					FileName = fileName,
					Arguments = "\"" + (printerName ?? "").Replace("\"", "") + "\"",
					Verb = "printto"
				}
			})
			{
				if (!process.Start())
					return true;
				process.WaitForExit();

				return process.ExitCode == 0;
			}
		}

		/// <summary>
		/// Polls every 100 ms until the file exists or the timeout passes, then checks once more,
		/// so a file arriving at the deadline still counts; a timeout of 0 or less makes it a
		/// single check.
		/// </summary>
		public static bool WaitForFile(string path, int timeoutMilliseconds)
		{
			var start = DateTime.Now;

			while (DateTime.Now - start < new TimeSpan(0, 0, 0, 0, timeoutMilliseconds) && !File.Exists(path))
			{
				Thread.Sleep(100);
			}

			return File.Exists(path);
		}
	}
}
