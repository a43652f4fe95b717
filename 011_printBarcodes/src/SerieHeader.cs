/*
 * Holds one immutable label and value line for the printed document, with optional foreground and
 * highlight colors that WordPrints applies to the value text only.
 */
namespace printBarcodes
{
    public class SerieHeader
    {
        public string Header { get; private set; }
        public string Value { get; private set; }        
        public SerieHeaderColor ForeColor { get; private set; }
        public SerieHeaderColor BackColor { get; private set; }
        /// <summary>
        /// True when either color is set; None on both means the value keeps the default font color
        /// and no highlight.
        /// </summary>
        public bool IsColored { get { return ForeColor != SerieHeaderColor.None || BackColor != SerieHeaderColor.None; } }

        public SerieHeader(string header, string value)
            : this(header, value, SerieHeaderColor.None, SerieHeaderColor.None)
        {
            
        }

        public SerieHeader(string header, string value, SerieHeaderColor foreColor, SerieHeaderColor backColor)
        {
            Header = header;
            Value = value;
            ForeColor = foreColor;
            BackColor = backColor;
        }
    }
}
