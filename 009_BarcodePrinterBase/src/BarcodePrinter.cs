/*
 * Abstract printer base: Initialize binds a named printer and records whether its settings are
 * valid, while subclasses supply the label builder and the printing. PrintTestPage initializes,
 * builds a full-label border, the printer name at X 15 centered vertically and a barcode on the
 * next line, then prints.
 */
using System.Drawing.Printing;
using BarcodePrinterBase.Label;
using BarcodePrinterBase.Label.Elements;
using Utilities.PrintHelpers;

namespace BarcodePrinterBase
{
    public abstract class BarcodePrinter
    {
        protected Printer printer;
        protected PrinterSettings printerSettings;

        private bool initiliazed = false;
        public bool Initialized { get => initiliazed;private set => initiliazed = value; }
        public abstract string Name { get; }

        public abstract LabelExpresionBuilder CreateLabelBuilder();

        public virtual bool Initialize(string printerName)
        {
            printerSettings = new PrinterSettings() { PrinterName = printerName };
            printer = new Printer(printerName);
            // IsValid is false when the name matches no installed printer.
            Initialized = printerSettings.IsValid;
            return Initialized;
        }

        public void PrintTestPage(string printerName)
        {
            Initialize(printerName);
            LabelExpresionBuilder builder = CreateLabelBuilder();
            builder.BorderElement().
                TextElement(printerName).AtVerticalCenter(15).
                BarcodeElement("12345678").AtNextLine();
            Print(builder);
        }

        public abstract void Print(LabelExpresionBuilder builder);
    }
    public enum Align
    {
        Left,
        Center,
        Right
    }
}
