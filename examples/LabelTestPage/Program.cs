// Example of the label library: prints the EPL2 test page to the printer queue named on the command line.
using System;
using Epl2Printer;

namespace LabelTestPage
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var printer = new Epl2LanguagePrinter();
            printer.PrintTestPage(args[0]);
            Console.WriteLine($"{printer.Name}: test page sent to {args[0]}");
        }
    }
}
