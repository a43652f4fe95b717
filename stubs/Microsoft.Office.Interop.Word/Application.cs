// Stand-in for Microsoft Word's interop assembly (Microsoft.Office.Interop.Word): Word is a host
// program that cannot run here and no package registry serves its interop. Only the members that
// 011_printBarcodes calls are declared. A document keeps its text, each character's font, size,
// bold, colour and highlight, each paragraph's alignment, and its tables; when the application is
// made visible, every document is written to the console as plain text, as Word would show it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        private bool visible;

        public Documents Documents { get; } = new Documents();

        /// <summary>
        /// Making the application visible shows its documents: each is written to the console.
        /// </summary>
        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (value)
                    foreach (var document in Documents.List)
                        Console.Out.Write(document.ToPlainText());
            }
        }

        /// <summary>
        /// Closes every document; the stand-in keeps no files, so nothing is saved.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => Documents.List.Clear();
    }

    public class ApplicationClass : Application { }

    public class Documents
    {
        internal readonly List<Document> List = new List<Document>();

        /// <summary>
        /// Always a new blank document; templates are not modelled.
        /// </summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            var document = new Document();
            List.Add(document);
            return document;
        }
    }

    /// <summary>
    /// One character of the main story, counted as Word counts positions: paragraph marks, end of
    /// cell marks and end of row marks take one position each. Character formatting is kept on
    /// every character, paragraph formatting on the mark that ends the paragraph or cell.
    /// </summary>
    internal class Character
    {
        public char Value;
        public Table Table;
        public string FontName = "Calibri";
        public float Size = 11;
        public int Bold;
        public WdColorIndex Color;
        public WdColorIndex Highlight;
        public WdParagraphAlignment Alignment;

        public Character With(char value)
        {
            var copy = (Character)MemberwiseClone();
            copy.Value = value;
            return copy;
        }
    }

    public class Document
    {
        internal const char ParagraphMark = '\r', CellMark = '\a', RowMark = '\b';
        internal readonly List<Character> Characters = new List<Character> { new Character { Value = ParagraphMark } };

        public Tables Tables => new Tables(this);

        public Range Range(ref object Start, ref object End) => new Range(this, (int)Start, (int)End);

        internal static bool IsParagraphEnd(char c) => c == ParagraphMark || c == CellMark;

        internal static bool IsMark(char c) => IsParagraphEnd(c) || c == RowMark;

        /// <summary>
        /// Index of the mark that ends the paragraph holding position, or the last mark.
        /// </summary>
        internal int ParagraphEnd(int position)
        {
            int index = Characters.FindIndex(Math.Min(position, Characters.Count - 1), c => IsParagraphEnd(c.Value));
            return index < 0 ? Characters.Count - 1 : index;
        }

        /// <summary>
        /// New text takes the formatting of the character before it in its paragraph, or at the start
        /// of a paragraph that of the character after it; a new paragraph mark takes the paragraph
        /// formatting of the paragraph it splits.
        /// </summary>
        internal void Insert(int position, string text)
        {
            var source = position > 0 && (position == Characters.Count || !IsMark(Characters[position - 1].Value))
                ? Characters[position - 1] : Characters[position];
            var alignment = Characters[ParagraphEnd(position)].Alignment;
            Characters.InsertRange(position, text.Select(c =>
            {
                var character = source.With(c);
                if (IsParagraphEnd(c)) character.Alignment = alignment;
                return character;
            }));
        }

        internal string ToPlainText()
        {
            var text = new StringBuilder();
            for (int i = 0; i < Characters.Count;)
            {
                var table = Characters[i].Table;
                if (table == null)
                {
                    int end = ParagraphEnd(i);
                    text.AppendLine(Paragraph(i, end));
                    i = end + 1;
                    continue;
                }
                text.AppendLine(table.Describe());
                for (int row = 1; row <= table.RowCount; row++)
                    text.AppendLine($"  row {row}{table.Rows[row].Describe()}: " + string.Join(" | ",
                        Enumerable.Range(1, table.ColumnCount).Select(column =>
                        {
                            var cell = table.Rows[row].Cells[column].Range;
                            return Paragraph(cell.Start, cell.End - 1);
                        })));
                i = table.Range.End;
            }
            return text.ToString();
        }

        /// <summary>
        /// "alignment: " then each run of equally formatted text, e.g.
        /// center: "Title" Times New Roman 14 bold + "42" Times New Roman 12 Red on Yellow
        /// </summary>
        private string Paragraph(int start, int mark)
        {
            var runs = new List<string>();
            for (int i = start, next; i < mark; i = next)
            {
                string format = Format(Characters[i]);
                for (next = i; next < mark && Format(Characters[next]) == format; next++) { }
                runs.Add($"\"{new string(Characters.GetRange(i, next - i).Select(c => c.Value).ToArray())}\" {format}");
            }
            return (Name(Characters[mark].Alignment).ToLowerInvariant() + ": " + string.Join(" + ", runs)).TrimEnd();
        }

        private static string Format(Character c) => string.Format(CultureInfo.InvariantCulture, "{0} {1}{2}{3}{4}",
            c.FontName, c.Size, c.Bold != 0 ? " bold" : "", c.Color != WdColorIndex.wdAuto ? " " + Name(c.Color) : "",
            c.Highlight != WdColorIndex.wdAuto ? " on " + Name(c.Highlight) : "");

        /// <summary>
        /// Drops Word's "wd" and "wdAlignParagraph" prefixes: wdRed gives Red.
        /// </summary>
        internal static string Name(Enum value) => value.ToString().Replace("wdAlignParagraph", "").Replace("wd", "");
    }
}
