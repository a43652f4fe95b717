/*
 * Lets label elements render themselves as an EPL2 instruction string.
 */
using BarcodePrinterBase.Label.Elements;

namespace Epl2Printer.Elements
{
    public interface IZebraElement
    {
        string ToZebraInstruction();
    }
}
