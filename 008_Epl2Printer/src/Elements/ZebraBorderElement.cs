/*
 * Draws a box as an EPL2 X command, turning position and size into end coordinates; thickness
 * defaults to 1.
 */
using BarcodePrinterBase.Label.Elements;

namespace Epl2Printer.Elements
{
    public class ZebraBorderElement : BorderElement , IZebraElement
    {
        public ZebraBorderElement(int x, int y, int h, int w) : base(x, y, h, w) { Thickness = 1; }
        public ZebraBorderElement(int x, int y, int h, int w, int thickness) : base(x, y, h, w, thickness) { }


        public string ToZebraInstruction()
        {
            // X=10, Y=20, Width=100, Height=50 and thickness 1 give "X10,20,1,110,70".
            return string.Format(/*X     - X Position  - Y Position  - line thicknes - X-end- Y-end*/
                     "X{0},{1},{2},{3},{4}", X, Y, Thickness, X+ Width, Y+ Height);
        }
    }
}
