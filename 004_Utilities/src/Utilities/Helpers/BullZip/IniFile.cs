/*
 * Reads and writes an INI-style file held in memory as a dictionary of sections, each a dictionary
 * of key/value pairs, plus top-level values that come before any section tag. FileName must be set
 * before Load or Save. Load adds to whatever the collections already hold, so loading the same
 * file twice on one instance throws on the repeated section unless Clear runs in between. The
 * typed ReadSetting and WriteSetting overloads convert numbers with the invariant culture and then
 * go through the string overloads, which look only at sections and never at the top-level values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Utilities.Helpers.BullZip
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class IniFile
	{
		[System.Runtime.InteropServices.ComVisible(false)]
		internal class SectionCollection : Dictionary<string, ValueCollection>
		{
			/// <summary>
			/// Section names and keys compare case-insensitively under the current culture, so
			/// "[Pdf Printer]" and "[PDF Printer]" are the same section, and a file holding both
			/// throws on Add.
			/// </summary>
			public SectionCollection() : base(StringComparer.CurrentCultureIgnoreCase) { }
		}

		[System.Runtime.InteropServices.ComVisible(false)]
		internal class ValueCollection : Dictionary<string, string>
		{
			public ValueCollection() : base(StringComparer.CurrentCultureIgnoreCase) { }
		}

		private readonly Encoding _default_encoding = Encoding.Unicode;
		/// <summary>
		/// Null means Load detects the encoding and Save falls back to _default_encoding.
		/// </summary>
		private Encoding _encoding = null;
		private string _FileName;
		private SectionCollection _sections = new SectionCollection();
		private ValueCollection _values = new ValueCollection();

		public void Clear()
		{
			_values.Clear();
			_sections.Clear();
		}

		/// <summary>
		/// Throws if FileName is unset or the file is missing. A duplicate section or a duplicate
		/// key within one section makes Dictionary.Add throw, so such a file cannot be loaded.
		/// </summary>
		public void Load()
		{
			if (string.IsNullOrEmpty(_FileName))
			{
				throw new Exception("You must set the FilePath property before you try to load the ini file.");
			}

			if (!File.Exists(_FileName))
			{
				throw new FileNotFoundException(string.Format("The ini file '{0}' does not exist.", _FileName));
			}

			var lineNumber = 0;

			// Without an explicit Encoding the encoding comes from the byte order mark, and a file
			// without one is read as UTF-8 unless it is UTF-16 LE (as written for printers before
			// version 7).
			using TextReader textReader = _encoding != null ? new StreamReader(_FileName, _encoding, false) : new StreamReader(_FileName, PdfUtil.DetectIniEncoding(_FileName), false);

			// Keys read before the first section tag go into the top-level Values.
			var activeCollection = _values;

			while (textReader.Peek() >= 0)
			{
				lineNumber++;

				// Only leading whitespace is dropped here, which strips the two-space indent Save
				// puts on section keys; trailing spaces stay part of the value.
				var text = textReader.ReadLine().TrimStart();

				// Lines starting with ';' are comments; a blank line trims to empty and later
				// yields an empty name, so it is skipped too.
				if (!text.Trim().StartsWith(";"))
				{
					string name;
					string value = null;

					if (text.StartsWith("["))
					{
						text = text.Trim();

						if (!text.EndsWith("]", StringComparison.Ordinal))
						{
							throw new Exception(string.Format("Unfinished section tag in ini file '{0}' line {1}: {2}", _FileName, lineNumber, text));
						}

						name = text.Substring(1, text.Length - 2);

						if (string.IsNullOrEmpty(name))
						{
							throw new Exception(string.Format("Section tag is blank in ini file '{0}' line {1}: {2}", _FileName, lineNumber, text));
						}

						activeCollection = new ValueCollection();
						_sections.Add(name, activeCollection);
					}
					else
					{
						// The split is at the first '=', so "a=b=c" gives name "a" and value
						// "b=c"; spaces around '=' are kept, so "a = b" gives name "a " and value
						// " b".
						var equalsIndex = text.IndexOf('=');

						if (equalsIndex >= 0)
						{
							name = text.Substring(0, equalsIndex);
							value = text.Substring(equalsIndex + 1);
						}
						else
						{
							// A line without '=' is stored as a key with a null value.
							name = text;
						}

						if (name != "")
						{
							activeCollection.Add(name, value);
						}
					}
				}
			}

			textReader.Close();
		}

		public double ReadSetting(string section, string name, double defaultValue)
		{
			double num;
			var text = ReadSetting(section, name, null);

			// Parsing uses the invariant culture, so "1.5" parses while "1,5" falls back to
			// defaultValue.
			if (text != null && Double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
			{
				return num;
			}

			return defaultValue;
		}

		public int ReadSetting(string section, string name, int defaultValue)
		{
			int num;
			var text = ReadSetting(section, name, null);

			if (text != null && Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out num))
			{
				return num;
			}

			return defaultValue;
		}

		/// <summary>
		/// A missing section or key returns defaultValue; a key loaded without '=' returns null,
		/// which the numeric overloads turn into their default.
		/// </summary>
		public string ReadSetting(string section, string name, string defaultValue)
		{
			if (!_sections.ContainsKey(section))
			{
				return defaultValue;
			}

			var sectionValues = _sections[section];

			if (!sectionValues.ContainsKey(name))
			{
				return defaultValue;
			}

			return sectionValues[name];
		}

		/// <summary>
		/// Overwrites the file. Top-level Values come first, then each section followed by a blank
		/// line. Section keys are indented by two spaces, which Load strips again. Without an
		/// explicit Encoding this writes UTF-16 little-endian with a byte order mark.
		/// </summary>
		public void Save()
		{
			if (_FileName == null)
			{
				throw new Exception("You must set the FilePath property before you try to load the ini file.");
			}

			var writer = _encoding != null ? new StreamWriter(_FileName, false, _encoding) : new StreamWriter(_FileName, false, _default_encoding);

			// Each top-level pair becomes "key=value"; a null value formats as empty, so a key
			// loaded without '=' is saved as "key=".
			var text = _values.Aggregate("", (current, pair) => current + string.Format("{0}={1}" + writer.NewLine, pair.Key, pair.Value));

			foreach (var kvp in _sections)
			{
				text = text + "[" + kvp.Key + "]" + writer.NewLine;
				text = kvp.Value.Aggregate(text, (current, pair) => current + string.Format("  {0}={1}" + writer.NewLine, pair.Key, pair.Value));

				text += writer.NewLine;
			}

			writer.Write(text);
			writer.Close();
		}

		public void WriteSetting(string section, string name, double value)
		{
			WriteSetting(section, name, value.ToString(CultureInfo.InvariantCulture));
		}

		public void WriteSetting(string section, string name, int value)
		{
			WriteSetting(section, name, value.ToString(CultureInfo.InvariantCulture));
		}

		public void WriteSetting(string section, string name, string value)
		{
			if (!_sections.ContainsKey(section))
			{
				_sections.Add(section, new ValueCollection());
			}

			var sectionValues = _sections[section];

			if (!sectionValues.ContainsKey(name))
			{
				sectionValues.Add(name, value);
			}
			else
			{
				sectionValues[name] = value;
			}
		}


		public Encoding Encoding
		{
			get { return _encoding; }
			set { _encoding = value; }
		}

		public string FileName
		{
			get { return _FileName; }
			set { _FileName = value; }
		}

		/// <summary>
		/// Assigning replaces the whole collection; callers may also add sections to it directly
		/// before Save.
		/// </summary>
		public SectionCollection Sections
		{
			get { return _sections; }
			set { _sections = value; }
		}

		public ValueCollection Values
		{
			get { return _values; }
			set { _values = value; }
		}
	}
}
