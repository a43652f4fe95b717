using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Utilities.XmlParsing
{
    /// <summary>
    /// Reads the direct child elements of a container by name. A missing or empty element, or text
    /// that does not parse in the invariant culture, gives null, so a null value written as an
    /// empty element reads back as null.
    /// </summary>
    public static class LinqSerilizationUtils
    {
        public static XElement GetElementByName(XContainer parent, string name)
        {
            return parent?.Element(name);
        }

        /// <summary>
        /// In document order; empty for a null container.
        /// </summary>
        public static IEnumerable<XElement> GetElementsByName(XContainer parent, string name)
        {
            return parent?.Elements(name) ?? Enumerable.Empty<XElement>();
        }

        public static string GetElementStringValue(XContainer parent, string name)
        {
            var value = GetElementByName(parent, name)?.Value;
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public static int? GetElementIntValue(XContainer parent, string name)
        {
            int value;
            return int.TryParse(GetElementStringValue(parent, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        public static long? GetElementLongValue(XContainer parent, string name)
        {
            long value;
            return long.TryParse(GetElementStringValue(parent, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (long?)null;
        }

        public static double? GetElementDoubleValue(XContainer parent, string name)
        {
            double value;
            return double.TryParse(GetElementStringValue(parent, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
        }

        /// <summary>
        /// True for the text trueValue, false for falseValue, null for anything else.
        /// </summary>
        public static bool? GetElementBoolValue(XContainer parent, string name, string trueValue, string falseValue)
        {
            var value = GetElementStringValue(parent, name);
            if (value == trueValue)
                return true;
            if (value == falseValue)
                return false;
            return null;
        }
    }
}
