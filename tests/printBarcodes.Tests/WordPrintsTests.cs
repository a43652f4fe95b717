using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using printBarcodes;
using Xunit;

namespace printBarcodes.Tests
{
    public class WordPrintsTests
    {
        /// <summary>
        /// Word's stand-in writes the document to the console when WordPrints makes Word visible.
        /// </summary>
        [Fact]
        public void PrintBarcodes_writes_headings_series_values_and_barcodes_and_restores_the_culture()
        {
            // The document is written to the console. Console output and the culture are put back
            // in finally, even if PrintBarcodes throws.
            var output = new StringWriter();
            var console = Console.Out;
            var culture = Thread.CurrentThread.CurrentCulture;
            // Setting a non-invariant culture first lets the test see that PrintBarcodes puts back
            // the culture it found.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            Console.SetOut(output);
            try
            {
                new WordPrints().PrintBarcodes(new[] { "Lab X" },
                    new List<SerieHeader> { new SerieHeader("Serie: ", "42", SerieHeaderColor.Red, SerieHeaderColor.Yellow), new SerieHeader("Kit: ", "A") },
                    new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Param", "Value"), new KeyValuePair<string, string>("Ct", "23.5") },
                    new List<string> { "<c128>", "SER42" }, "Parameters:", "Barcodes:");
                Assert.Equal("ru-RU", Thread.CurrentThread.CurrentCulture.Name);
            }
            finally
            {
                Console.SetOut(console);
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // Each name is a bold 14pt line followed by an empty paragraph. A header made without
            // colours prints its value plain. The parameter table's first row is bold. In the
            // barcode table, only the first row has an exact height.
            Assert.Equal(string.Join(Environment.NewLine,
                "center: \"Lab X\" Times New Roman 14 bold",
                "center:",
                "left: \"Serie: \" Times New Roman 12 bold + \"42\" Times New Roman 12 Red on Yellow",
                "left: \"Kit: \" Times New Roman 12 bold + \"A\" Times New Roman 12",
                "left:",
                "left: \"Parameters:\" Times New Roman 12 bold",
                "table 2x2, borders 1, outside LineStyleSingle, AutoFitContent, column 2 70pt",
                "  row 1: left: \"Param\" Times New Roman 11 bold | left: \"Value\" Times New Roman 11 bold",
                "  row 2: left: \"Ct\" Times New Roman 11 | left: \"23.5\" Times New Roman 11",
                "left:",
                "left: \"Barcodes:\" Times New Roman 12 bold",
                "table 2x1, borders 0, outside LineStyleNone, AutoFitContent",
                "  row 1, RowHeightExactly 35.43pt: left: \"<c128>\" Code 128 32",
                "  row 2: center: \"SER42\" Arial 8",
                "left:", ""), output.ToString());
        }
    }
}
