using System;
using System.Xml.Linq;
using Utilities.Helpers;
using Utilities.XmlParsing;

// A few lines of the Utilities library: a parameter string and the fields of an XML run profile.
class Program
{
    static void Main()
    {
        var settings = "printer=Zebra;copies=1;";
        Shugar.SetParameterIn(ref settings, "copies", "3");
        Console.WriteLine("settings: {0} (copies = {1})", settings, Shugar.GetParameterValue(settings, "copies"));

        var cycle = XElement.Parse("<Cycle><RepeatCount>40</RepeatCount><HoldFor/><Threshold>0.05</Threshold></Cycle>");
        Console.WriteLine("repeat {0}, hold {1}, threshold {2}",
            LinqSerilizationUtils.GetElementIntValue(cycle, "RepeatCount"),
            LinqSerilizationUtils.GetElementIntValue(cycle, "HoldFor")?.ToString() ?? "none",
            LinqSerilizationUtils.GetElementDoubleValue(cycle, "Threshold"));
    }
}
