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
	        Rotation = ElementRotation.NO_ROTATION;
	        Font = StandardFont.NORMAL;
	        VerticalMultiplier = 1;
	        HorizontalMultiplier = 1;
	        IsReverse = false;
        }

        #region Interface members
        /// <summary>
        /// The font and rotation enums are written as their integer values, so those values must
        /// equal the printer's codes. The data is quoted, a backslash or quote in it escaped by a backslash.
        /// </summary>
        public string ToZebraInstruction()
        {
            return string.Format("A{0},{1},{2},{3},{4},{5},{6},\"{7}\"", X, Y, (int)Rotation, 
                                (int)Font, HorizontalMultiplier, VerticalMultiplier, IsReverse == true ? "R" : "N" , Data?.Replace("\\", "\\\\").Replace("\"", "\\\""));
        }
        #endregion

        
        #region Abstract properties
        /// <summary>
        /// Height in dots of the font times the vertical multiplier; a font not listed gives 0.
        /// </summary>
        public override int Height
        {
            get
            {
                int height = 0;
                switch (Font)
                {
                    case StandardFont.LARGEST:   height = 48; break;
                    case StandardFont.LARGE:     height = 24; break;
                    case StandardFont.NORMAL:    height = 20; break;
                    case StandardFont.SMALL:     height = 16; break;
                    case StandardFont.SMALLEST:  height = 12; break;
                }
                return height * VerticalMultiplier;
            }
        }

        /// <summary>
        /// Width in dots of the whole text: one character's width times the horizontal multiplier
        /// and the number of characters; a font not listed gives 0.
        /// </summary>
        public override int Width
        {
            get
            {
                int width = 0;
                switch (Font)
                {
                    case StandardFont.LARGEST:   width = 32; break;
                    case StandardFont.LARGE:     width = 14; break;
                    case StandardFont.NORMAL:    width = 12; break;
                    case StandardFont.SMALL:     width = 10; break;
                    case StandardFont.SMALLEST:  width = 8; break;
                }
                return width * HorizontalMultiplier * (Data?.Length ?? 0);
            }
        }
        #endregion
    }
}
