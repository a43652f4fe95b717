/*
 * Turns a label builder's elements into one EPL2 command string and sends it to the printer. Print
 * converts the default paper size into dots and asks the builder for elements at that size. It
 * writes one instruction per element between a leading N line and a closing P1 line. Initialize
 * sends its character-set command only after the base initialization succeeds.
 */
using System.Text;
using System.Drawing.Printing;

using Epl2Printer.Elements;
namespace Epl2Printer
{
    #region Zebra specifics
    /// <summary>
    /// Supplies the Zebra element types, each of which implements IZebraElement, so Print's cast of
    /// every element it creates succeeds.
    /// </summary>
    public class ZebraLabelBuilder : BarcodePrinterBase.Label.LabelExpresionBuilder
    {
        public override BarcodePrinterBase.Label.Elements.BarcodeElement CreateBarcodeElement()
        {
            return new ZebraBarcodeElement();
        }
        public override BarcodePrinterBase.Label.Elements.TextElement CreateTextElement()
        {
            return new ZebraTextElement();
        }
        public override BarcodePrinterBase.Label.Elements.BorderElement CreateBorderElement(int x, int y, int h, int w)
        {
            return new ZebraBorderElement(x, y, h, w);
        }
    }
    #endregion
    
    /// <summary>
    /// PrinterBase Factory for EPL2 printers.
    /// </summary>
    public class Epl2LanguagePrinter : BarcodePrinterBase.BarcodePrinter
    {
        #region Protected printer specific comands constants
        private const string START_NEW_PRINT_JOB = "\nN";
        private const string PRINT_ONE_COPY = "P1";
        #endregion

        #region Printer Factory Methods
        public override BarcodePrinterBase.Label.LabelExpresionBuilder CreateLabelBuilder()
        {
            return new ZebraLabelBuilder();
        }
        public override bool Initialize(string printerName)
        {
            if (base.Initialize(printerName))//must be called
            {
                // The Latin9 enum is written as its integer value.
                printer.Print(string.Format("I{0},{1},{2}", (int)BarcodePrinterBase.Label.Codes.AlfabetCode.Latin9, "C", "001"));
                return true;
            }
            else
                return false;
        }
        public override void Print(BarcodePrinterBase.Label.LabelExpresionBuilder builder)
        {
            // PaperSize is in hundredths of an inch and resolution in dots per inch, so this gives
            // dots; a 400 paper height at 203 dpi gives 812, truncated by integer division.
            int height = ((printerSettings.DefaultPageSettings.PaperSize.Height * printerSettings.DefaultPageSettings.PrinterResolution.Y) / 100);
            int width = ((printerSettings.DefaultPageSettings.PaperSize.Width * printerSettings.DefaultPageSettings.PrinterResolution.X) / 100);

            StringBuilder stringBldr = new StringBuilder();
            // The leading newline plus AppendLine's own line break puts an empty line before N.
            stringBldr.AppendLine(START_NEW_PRINT_JOB);
            // The typed foreach casts each element, so an element lacking IZebraElement throws
            // InvalidCastException.
            foreach (IZebraElement element in builder.GetElements(height, width))
                stringBldr.AppendLine(element.ToZebraInstruction());
            stringBldr.AppendLine(PRINT_ONE_COPY);
            printer.Print(stringBldr.ToString());
        }
        #endregion

        #region Interface overriding functions
        public override string Name
        {
            get { return "EPL2 Compatible Barcode Printers"; }
        }
        #endregion
    }
}
