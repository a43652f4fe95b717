/*
 * Holds the label elements to print as a settable sequence.
 */
using System.Collections.Generic;
using BarcodePrinterBase.Label;

namespace BarcodePrinterBase
{
    public class BarcodePrintOptions
    {
        public IEnumerable<ILabelElement> Elements { get; set; }
    }
}
