using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows;

namespace Utilities.Helpers
{
    /// <summary>
    /// Вспомогательный класс, предоставляющий набор методов для решения 
    /// наиболее распространенных задач и синтаксического сахара.
    /// </summary>
    public static class Shugar
    {
        /// <summary>
        /// Parsing with NumberStyles.Float uses NumberDecimalSeparator, which a new
        /// NumberFormatInfo also sets to ".". Input is therefore parsed with "." whatever the
        /// current culture.
        /// </summary>
        private static IFormatProvider formatProvider;
        static Shugar()
        {
            formatProvider = new NumberFormatInfo() { CurrencyDecimalSeparator = "." };
        }

        /// <summary>
        /// Хелпер для работы с буфером обмена, позволяет получить объект из буфера соответствующий заданному формату.
        /// </summary>
        /// <typeparam name="T">Тип данных объекта вкладываемого в буфер обмена.</typeparam>
        /// <param name="dataFormatName">Формат с которым была помещена информация в буффер обмена.</param>
        /// <returns>Объект или неопределенное значение в случае ошибки.</returns>
        public static T GetDataFromClipboard<T>(string dataFormatName) where T : class
        {
            var clipData = Clipboard.GetDataObject();
            if (clipData == null) return default(T);

            var formats = clipData.GetFormats();

            // Format names are matched exactly and case-sensitively. The cast throws if the
            // clipboard holds an object of another type under that name. Returns null when the
            // clipboard is empty or has no such format.
            return formats.Where(format => format.Equals(dataFormatName))
                .Select(format => (T) clipData.GetData(format))
                .FirstOrDefault();
        }

        /// <summary>
        /// The program's own part of a data path: Company\Product, and \Version after it when
        /// byVersion is set, from the attributes of the program's entry assembly.
        /// </summary>
        public static string DataPathTail(bool byVersion)
        {
            var assembly = Assembly.GetEntryAssembly();
            var company = assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? "";
            var product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly.GetName().Name;
            var tail = Path.Combine(company, product);
            return byVersion ? Path.Combine(tail, assembly.GetName().Version.ToString()) : tail;
        }

        /// <summary>
        /// Проверяет наличие прав на запись в заданную директорию
        /// </summary>
        /// <param name="directory">Путь до каталога.</param>
        /// <returns>true, если доступ на запись и append разрешен; иначе - false.</returns>
        public static bool CheckAccess(string directory)
        {
            // Both rights must be granted by the same rule. A rule that grants only WriteData does
            // not count.
            return CheckAccess(FileSystemRights.WriteData | FileSystemRights.AppendData, directory);
        }

        /// <summary>
        /// Проверяет наличие заданных прав на запись в заданную директорию
        /// </summary>
        /// <param name="rights">Проверяемые права доступа.</param>
        /// <param name="directory">Путь до каталога.</param>
        /// <returns>true, если указанные права разрешены; иначе - false.</returns>
        public static bool CheckAccess(FileSystemRights rights, string directory)
        {
            var currentIdentity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(currentIdentity);

            return CheckAccess(currentIdentity, principal, rights, directory);
        }

        /// <summary>
        /// Проверяет наличие заданных прав на запись в заданную директорию
        /// </summary>
        /// <param name="user">Запрашивающий учетной записи</param>
        /// <param name="principal">Учетная запись, для которой производится проверка.</param>
        /// <param name="rights">Проверяемые права доступа.</param>
        /// <param name="directory">Путь до каталога.</param>
        /// <returns>true, если указанные права разрешены; иначе - false.</returns>
        public static bool CheckAccess(WindowsIdentity user, WindowsPrincipal principal, FileSystemRights rights, string directory)
        {
            // A missing directory reports no access rather than throwing.
            if (!Directory.Exists(directory))
                return false;

            // Includes inherited rules and resolves identities to SIDs, which the cast to
            // SecurityIdentifier below relies on.
            var accessRules = Directory.GetAccessControl(directory)
                .GetAccessRules(true, true, typeof(SecurityIdentifier));

            bool result = false;
            for (int i = 0; i < accessRules.Count; ++i)
            {
                var currentRule = (FileSystemAccessRule) accessRules[i];

                // A rule applies if it names the user directly or a group the user belongs to.
                if (user.User.Equals(currentRule.IdentityReference) ||
                    principal.IsInRole((SecurityIdentifier) currentRule.IdentityReference))
                {
                    // Rules that cover only some of the requested rights are skipped. A matching
                    // Deny rule takes precedence over any Allow rule, wherever it stands in the
                    // list. With no matching rule the result stays false.
                    if ((currentRule.FileSystemRights & rights) == rights)
                    {
                        if (currentRule.AccessControlType.Equals(AccessControlType.Deny))
                            return false;
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Устанавливает значение параметра. Пример формата параметров "paramName1=paramValue1;paramName2=paramValue2;paramName3=paramValue3;" .
        /// </summary>
        /// <param name="parametersString"></param>
        /// <param name="paramName"></param>
        /// <param name="paramValue"></param>
        public static void SetParameterIn(ref string parametersString, string paramName, string paramValue)
        {
            // A value runs from "=" to the first ";" or the end of the string. Values therefore
            // must not contain whitespace or ";". Every match is replaced, and a missing name is
            // appended. Example: "a=1;b=2;" with a set to 5 gives "a=5;b=2;".
            Regex rgx = ParameterRegex(paramName);
            Match match = rgx.Match(parametersString);

            if (match.Success)
                parametersString = rgx.Replace(parametersString, String.Format("{0}={1};", paramName, paramValue));
            else 
                parametersString += String.Format("{0}={1};", paramName, paramValue);
        }
        
        private static Regex ParameterRegex(string paramName)
        {
            return new Regex(String.Format(@"(?<=^|;)\s*{0}\s*=\s*\S*?(;|\Z)+", Regex.Escape(paramName)));
        }

        /// <summary>
        /// Получение значения параметра. Пример формата параметров "paramName1=paramValue1;paramName2=paramValue2;paramName3=paramValue3;" .
        /// </summary>
        /// <param name="parametersString"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        public static string GetParameterValue(string parametersString, string paramName)
        {
            Regex rgx = ParameterRegex(paramName);
            Match match = rgx.Match(parametersString);

            // Returns the text after the first "=" with ";" removed. Example: "a=1;b=2;" for b
            // gives "2". Returns null when the name is absent.
            return match.Success ? match.Value.Remove(0, match.Value.IndexOf("=") + 1).Replace(";", "") : null;
        }

        /// <summary>
        /// Перевод в экспоненциальную форму.
        /// </summary>
        /// <remarks>
        /// <para>Алгоритм:</para>
        /// <para>1. Парсинг значения.</para>
        /// <para>2. Перевод в .Net формат числа.</para>
        /// <para>3. сравнение с пределами.</para>
        /// </remarks>
        /// <param name="value">Исходное значение.</param>
        /// <returns>Отформатированное значение.</returns>
        public static string ToExponentialFormIfNumber(this string value)
        {
            // By default, numbers with magnitude 1000 or more, or below 0.001, are converted.
            return ToExponentialFormIfNumber(value, 1000, .001);
        }

        /// <summary>
        /// Перевод в экспоненциальную форму.
        /// </summary>
        /// <remarks>
        /// <para>Алгоритм:</para>
        /// <para>1. Парсинг значения.</para>
        /// <para>2. Перевод в .Net формат числа.</para>
        /// <para>3. сравнение с пределами.</para>
        /// </remarks>
        /// <param name="value">Исходное значение.</param>
        /// <param name="upperLimin">Верхний предел.</param>
        /// <param name="lowerLimit">Нижний предел.</param>
        /// <returns>Отформатированное значение.</returns>
        public static string ToExponentialFormIfNumber(this string value, double upperLimin, double lowerLimit)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            double val;

            var index = 0;
            // Split() with no arguments splits on whitespace, so the number must be a separate
            // word.
            var splitedStr = value.Split();

            // The number is taken from the second word if the text starts with whitespace or with
            // a comparison sign. Example: "< 0.0005" becomes "< 5.00E-04".
            if (splitedStr[0] == "" || (splitedStr.Length > 1 && (splitedStr[0] == "<" || splitedStr[0] == "<=" || splitedStr[0] == ">" || splitedStr[0] == ">=")))
                index = 1;

            if (double.TryParse(splitedStr[index], NumberStyles.Float, formatProvider, out val))
            {
                var absValue = Math.Abs(val);
                // Zero is never converted. Values inside the limits are returned unchanged,
                // including unparseable text.
                if (!absValue.Equals(0) && (absValue >= upperLimin || absValue < lowerLimit))
                {
                    splitedStr[index] = val.ToStringInExponentialForm();
                    return string.Join(" ", splitedStr);
                }
            }

            return value;
        }

        /// <summary>
        /// Трансформирует double в string в экспоненциальной форме.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToStringInExponentialForm(this double value)
        {
            // "E2" gives a three-digit exponent, for example 12345 gives "1.23E+004". One leading
            // exponent zero is dropped, giving "1.23E+04".
            var str = value.ToString("E2");
            var index = str.IndexOf("E");
            if (index >= 0)
            {
                if (str.Substring(index + 2, 1) == "0")
                    str = str.Substring(0, index + 2) + str.Substring(index + 3);
            }

            return str;
        }
    }
}
