/*
 * Extension methods that copy a file into a SharpZipLib output archive as a new entry, or copy the
 * rest of a stream into a file. Both copy through a 2048-byte buffer.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Utilities.Helpers
{
	/// <summary>
	/// Хелпер для записи и чтения данных из zip-архивов.
	/// </summary>
	public static class ZipHelper
	{

		#region Methods

		public static ZipEntry PutNextFile(this ZipOutputStream archive, string entryName, string filePath)
		{
			var entry = new ZipEntry(entryName);
			// The bytes written after PutNextEntry become the data of this entry.
			archive.PutNextEntry(entry);

			using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			{
				var buffer = new byte[2048];
				int bytesUnpacked;
				do
				{
					// The loop stops after a read returns 0. That last pass writes zero bytes,
					// which changes nothing.
					bytesUnpacked = fs.Read(buffer, 0, buffer.Length);
					archive.Write(buffer, 0, bytesUnpacked);
				} while (bytesUnpacked > 0);
			}

			return entry;
		}

		public static void PutNextFile(this ZipOutputStream stream, string filePath)
		{
			// The entry name is the file name alone, so folders are dropped: C:\data\a.txt is
			// stored as a.txt.
			PutNextFile(stream, Path.GetFileName(filePath), filePath);
		}

		public static void PutNextFileIsExists(this ZipOutputStream stream, string filePath)
		{
			if (File.Exists(filePath))
				PutNextFile(stream, filePath);
		}

		public static void ExtractFile(this Stream stream, string filePath)
		{
			var directoryPath = Path.GetDirectoryName(filePath);

			// GetDirectoryName is empty for a bare file name, so no folder is made then.
			// FileMode.Create overwrites an existing file.
			if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
				Directory.CreateDirectory(directoryPath);

			using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
			{
				var buffer = new byte[2048];
				int bytesUnpacked;

				do
				{
					bytesUnpacked = stream.Read(buffer, 0, buffer.Length);
					fs.Write(buffer, 0, bytesUnpacked);
				} while (bytesUnpacked > 0);
			}
		}
		#endregion
	}
}
