using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MsiUtils
{
    /// <summary>
    /// Reads what Windows Installer records about installed products.
    /// </summary>
    public static class MSIUtils
    {
        private const int ErrorSuccess = 0;
        private const int ErrorMoreData = 234;

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string product, string property, StringBuilder valueBuffer, ref int valueBufferLength);

        /// <summary>
        /// The install folder Windows Installer records for the product ("{GUID}"); null when the
        /// product is not installed or there is no Windows Installer.
        /// </summary>
        public static string GetProductInstallLocation(string productCode)
        {
            try
            {
                int length = 260;
                var buffer = new StringBuilder(length);
                int result = MsiGetProductInfo(productCode, "InstallLocation", buffer, ref length);
                if (result == ErrorMoreData)
                {
                    // length now holds the size without the terminating null.
                    length++;
                    buffer = new StringBuilder(length);
                    result = MsiGetProductInfo(productCode, "InstallLocation", buffer, ref length);
                }
                return result == ErrorSuccess ? buffer.ToString() : null;
            }
            catch (DllNotFoundException)
            {
                return null;
            }
        }
    }
}
