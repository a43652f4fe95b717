/*
 * Lists the cultures the application can show. ru-RU comes first, then one culture for each
 * subfolder of the application base directory whose name matches a known culture name; for
 * example, a folder named en-US adds en-US.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using System.Globalization;

namespace Utilities.Languages
{
    public class LocalizationHelper
    {
        public static List<CultureInfo> GetAvailableLanguages()
        {
            var availableLanguages = new List<CultureInfo>()
                                              {
                                                   new CultureInfo("ru-RU")
                                              };
            var allLanguages = new List<CultureInfo>(CultureInfo.GetCultures(CultureTypes.AllCultures));
            var baseDirs = Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory);

            // The match is an exact, case-sensitive comparison with CultureInfo.Name, so a folder
            // named ru-RU adds ru-RU a second time.
            availableLanguages
                .AddRange(baseDirs
                        .Select(dir=>Path.GetFileName(dir))
                        .Select(dirName => allLanguages.FirstOrDefault(o => o.Name == dirName))
                        .Where(findedCulture => findedCulture != null)
                        );
            
            return availableLanguages;
        }
    }
}
