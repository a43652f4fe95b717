/*
 * Turns embedded resources, GDI+ icons and bitmaps into WPF image objects, and loads embedded XAML
 * resource dictionaries. Each conversion encodes into a memory stream, rewinds it, then lets WPF
 * decode from it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Utilities.Utils
{
    public static class ModuleUtilites
    {
        #region Images
        public static BitmapImage LoadEmbeddedBitmap(Assembly assembly, string embeddedResourceName)
        {
            var bmp = new BitmapImage();
            using (var stream = assembly.GetManifestResourceStream(embeddedResourceName))
            {
                bmp.BeginInit();
                bmp.StreamSource = stream;
                // OnLoad makes EndInit read all the pixels now, so the image stays usable after
                // the using block disposes the stream.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();
            }
            return bmp;
        }

        public static BitmapFrame GetBitmapFrame(this Icon icon)
        {
            var ico = new MemoryStream();
            icon.Save(ico);
            // Save leaves the position at the end, so rewinding lets BitmapFrame.Create read the
            // icon from its first byte.
            ico.Seek(0, SeekOrigin.Begin);
            return BitmapFrame.Create(ico);
        }

        public static BitmapImage ConvertToBitmapImage(this Icon icon)
        {
            Bitmap bmp = icon.ToBitmap();
            MemoryStream ms = new MemoryStream();
            // PNG keeps the icon's transparency, and the temporary GDI+ bitmap is disposed once
            // its bytes are in memory.
            bmp.Save(ms, ImageFormat.Png);
            bmp.Dispose();

            BitmapImage img = new BitmapImage();
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.BeginInit();
            ms.Seek(0, SeekOrigin.Begin);
            img.StreamSource = ms;
            img.EndInit();

            return img;
        }

        /// <summary>
        /// Uses the same PNG round trip as the Icon overload, but leaves the caller's bitmap
        /// undisposed.
        /// </summary>
        public static BitmapImage ConvertToBitmapImage(this Bitmap bmp)
        {
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, ImageFormat.Png);

            BitmapImage img = new BitmapImage();
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.BeginInit();
            ms.Seek(0, SeekOrigin.Begin);
            img.StreamSource = ms;
            img.EndInit();

            return img;
        }
        #endregion

        #region Dictionary helper methods
        public static System.Windows.ResourceDictionary LoadResourceDictionaryFromXaml(System.Reflection.Assembly assembly,
            string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                // An unknown resource name yields a null stream, so the method returns null
                // instead of parsing.
                if (stream != null)
                {
                    // The cast throws if the XAML root is not a ResourceDictionary.
                    return (System.Windows.ResourceDictionary) XamlReader.Load(stream);
                }
            }
            return null;
        }
        #endregion
    }
}
