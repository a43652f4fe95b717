using System;
using BarcodePrinterBase.Label.Elements;
using BarcodePrinterBase.Label.Codes;

namespace Epl2Printer.Elements
{
    public class ZebraBarcodeElement : BarcodeElement, IZebraElement
    {
        public ZebraBarcodeElement()
        {
            X = 0;
            Y = 0;
            Rotation = ElementRotation.NO_ROTATION;
            Type = BarcodeType.UPC_A;
            NarrowBarWidth = 2;
            WideBarWidth = 4;
            Height = 20;
            PrintHumanReadableCode = true;
        }

        #region Interface members
        /// <summary>
        /// The type code is looked up by the enum's integer value, so the order of barcodeTypeCodes
        /// must match the BarcodeType order, and a value past the end throws
        /// IndexOutOfRangeException. The data is quoted, a backslash or quote in it escaped by a
        /// backslash.
        /// </summary>
        public string ToZebraInstruction()
        {
            return string.Format(/*B     - X Position  - Y Position  - Orientation - barcode  - Narrow Width  - Wide Width - Height - Print <HumanReadble> Code Flag - Barcode Data*/
                                "B{0},{1},{2},{3},{4},{5},{6},{7},\"{8}\"",
                                X, Y, (int)Rotation, barcodeTypeCodes[(int)Type],  NarrowBarWidth, WideBarWidth, Height, PrintHumanReadableCode == true ? "B" : "N", Data?.Replace("\\", "\\\\").Replace("\"", "\\\""));
        }

        /// <summary>
        /// Estimated as 11 modules per character; for example, 12 digits with a narrow bar of 2
        /// give 264 dots. UPCE_Add5 is halved, and any other type gives 0. A null Data throws.
        /// </summary>
        public override int Width
        {
            get
            {
                int len = 0;
                switch (Type)
                {
                    case BarcodeType.UPC_A:
                        len = Data.Length * 11 * NarrowBarWidth; break; //rough estimates
                    case BarcodeType.UPC_E:
                    case BarcodeType.UPC_E_2_digit_addon:
                        len = Data.Length * 11 * NarrowBarWidth; break; //rough estimates

                    case BarcodeType.UPC_E_5_digit_addon:
                         len = Data.Length * 11 * NarrowBarWidth/2; break; //rough estimates
                }
                return len;
            }
        }
        #endregion

        #region Zebra printer specifics constants and functions
        //barcode printer specific code for each barcode type
        private static readonly string[] barcodeTypeCodes = new string[] 
        {
        	"3" ,
            "3C",
            "9" ,
            "0" ,
            "1" ,
            "1A",
            "1B",
            "1C",
            "1D",
            "K" ,
            
            "E80",
            "E82",
            "E85",
            "E30",
            "E32",
            "E35",
            
            "2G",
            "2" ,
            "2C",
            "2D",
            
            "P" ,
            "PL",
            
            "J" ,
            
            "1E",
            
            "UA0",
            "UA2",
            "UA5",
            "UE0",
            "UE2",
            "UE5",
          
            "2U",
            
            "L" ,
            "M" ,
       };

        #endregion 
    }
}
