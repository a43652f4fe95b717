using BarcodePrinterBase.Label.Elements;
using BarcodePrinterBase.Label.Codes;
namespace Epl2Printer.Elements
{
    public class ZebraTextElement : TextElement, IZebraElement
    {
        private int m_xMul;
        private int m_yMul;

        public int HorizontalMultiplier
        {
            get { return m_xMul; }
            set { m_xMul = value;}
        }

        public int VerticalMultiplier
        {
            get { return m_yMul; }
            set { m_yMul = value;}
        }

        public ZebraTextElement()
        {
            X = 0;
	        Y =0;
	        Rotation = ElementRotation.N;
	        Font = StandardFont.SWI_20;
	        VerticalMultiplier = 1;
	        HorizontalMultiplier = 1;
	        IsReverse = false;
        }

        #region Interface members
        /// <summary>
        /// The font and rotation enums are written as their integer values, so those values must
        /// equal the printer's codes. The data is quoted without escaping.
        /// </summary>
        public string ToZebraInstruction()
        {
            return string.Format("A{0},{1},{2},{3},{4},{5},{6},\"{7}\"", X, Y, (int)Rotation, 
                                (int)Font, HorizontalMultiplier, VerticalMultiplier, IsReverse == true ? "R" : "N" , Data);
        }
        #endregion

        
        #region Abstract properties
        /// <summary>
        /// Height in dots of one character at multiplier 1; a font not listed gives 0. The
        /// multipliers are not applied.
        /// </summary>
        public override int Height
        {
            get
            {
                int height = 0;
                switch (Font)
                {
                    case StandardFont.VIP_24_48: height = 48; break;
                    case StandardFont.CAR_12_24: height = 24; break;
                    case StandardFont.SWI_20:    height = 20; break;
                    case StandardFont.PSC_1_16:  height = 16; break;
                    case StandardFont.ZEB_12:    height = 12; break;
                }
                return height;
            }
        }

        /// <summary>
        /// Width in dots of one character at multiplier 1, not of the whole text; a font not listed
        /// gives 0.
        /// </summary>
        public override int Width
        {
            get
            {
                int width = 0;
                switch (Font)
                {
                    case StandardFont.VIP_24_48: width = 32; break;
                    case StandardFont.CAR_12_24: width = 14; break;
                    case StandardFont.SWI_20:    width = 12; break;
                    case StandardFont.PSC_1_16:  width = 10; break;
                    case StandardFont.ZEB_12:    width = 8; break;
                }
                return width;
            }
        }
        #endregion
    }
}
