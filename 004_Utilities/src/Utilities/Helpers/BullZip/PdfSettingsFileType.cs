/*
 * Enumerates five settings file kinds as plain, non-flag values numbered from zero.
 */
using System.Xml.Serialization;
using System.Windows;
using System.Drawing.Imaging;
using System.Windows.Controls;
using Utilities.Helpers.BullZip;
using System.Security.Principal;

namespace Utilities.Helpers.BullZip
{
	public enum PdfSettingsFileType {Settings, User, RunOnce, Global, Defaults}
}
