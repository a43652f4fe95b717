using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Utilities.PrintHelpers;
using Xunit;

namespace Epl2Printer.Tests
{
    /// <summary>
    /// Needs the CUPS queue that capture-queue.sh adds: it appends each job's bytes to CaptureFile.
    /// </summary>
    public class PrintTests
    {
        private const string Queue = "LabelCapture";
        private const string CaptureFile = "/tmp/LabelCapture.prn";

        /// <summary>
        /// CUPS reports a raw queue's page as A4; this printer reports a 4" x 2" label at 203 dpi.
        /// </summary>
        private class LabelPrinter : Epl2LanguagePrinter
        {
            public override bool Initialize(string printerName)
            {
                bool initialized = base.Initialize(printerName);
                printerSettings.DefaultPageSettings.PaperSize = new PaperSize("4x2", 400, 200);
                printerSettings.DefaultPageSettings.PrinterResolution = new PrinterResolution { X = 203, Y = 203 };
                return initialized;
            }
        }

        private static long Captured => File.Exists(CaptureFile) ? new FileInfo(CaptureFile).Length : 0;

        /// <summary>
        /// Jobs are printed one after another by the scheduler; waits until the bytes arrive.
        /// </summary>
        private static byte[] CaptureOf(Action print, int expectedLength)
        {
            long start = Captured;
            print();
            for (int i = 0; i < 150 && Captured < start + expectedLength; i++)
                Thread.Sleep(100);
            return File.ReadAllBytes(CaptureFile).Skip((int)start).ToArray();
        }

        [Fact]
        public void PrintTestPage_sends_the_character_set_then_the_label_and_labels_go_out_in_code_page_1251()
        {
            var printer = new LabelPrinter();
            // The character-set job has no line end; each label job starts with 008's "\n" and
            // ends its lines with Mono's NewLine, "\n".
            string expected = "I8,C,001" + "\nN\nX0,0,1,812,406\nA15,193,0,3,1,1,N,\"LabelCapture\"\nB15,213,0,UA0,2,4,20,B,\"12345678\"\nP1\n"
                + "\nN\nA10,10,0,3,1,1,N,\"Проба\"\nP1\n";
            byte[] bytes = Encoding.GetEncoding(1251).GetBytes(expected);

            Assert.Equal(bytes, CaptureOf(() =>
            {
                printer.PrintTestPage(Queue);
                printer.Print(printer.CreateLabelBuilder().TextElement("Проба").At(10, 10));
            }, bytes.Length));
        }

        [Fact]
        public void Print_to_a_queue_that_does_not_exist_throws()
        {
            Assert.Throws<InvalidOperationException>(() => new Printer("NoSuchQueue").Print("N\n"));
        }
    }
}
