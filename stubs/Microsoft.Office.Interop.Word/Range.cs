// Stand-in for Microsoft Word's interop assembly (see Application.cs): ranges and their formatting.
using System;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// [Start, End) over the document's positions. A range does not follow edits made elsewhere;
    /// InsertAfter and setting Text extend or replace its own span.
    /// </summary>
    public class Range
    {
        private readonly Document document;

        internal Range(Document document, int start, int end)
        {
            this.document = document;
            SetRange(start, end);
        }

        internal int Start { get; private set; }
        public int End { get; private set; }

        public Font Font => new Font(this);
        public ParagraphFormat ParagraphFormat => new ParagraphFormat(this);

        /// <summary>
        /// Replaces the text of the range; end of cell and end of row marks stay.
        /// </summary>
        public string Text
        {
            set
            {
                for (int i = End - 1; i >= Start; i--)
                    if (!Document.IsMark(document.Characters[i].Value))
                        document.Characters.RemoveAt(i);
                End = Start;
                InsertAfter(value);
            }
        }

        public WdColorIndex HighlightColorIndex { set => Apply(c => c.Highlight = value); }

        public void SetRange(int Start, int End)
        {
            this.Start = Start;
            this.End = End;
        }

        public void InsertAfter(string Text)
        {
            document.Insert(End, Text);
            End += Text.Length;
        }

        public void InsertParagraphAfter() => InsertAfter(Document.ParagraphMark.ToString());

        /// <summary>
        /// The stand-in has no cursor to move.
        /// </summary>
        public void Select() { }

        /// <summary>
        /// Formats each character of the range; a collapsed range in an empty paragraph formats its
        /// mark, which text typed there then takes.
        /// </summary>
        internal void Apply(Action<Character> format)
        {
            var characters = document.Characters;
            if (Start == End && Start < characters.Count && Document.IsParagraphEnd(characters[Start].Value)
                && (Start == 0 || Document.IsMark(characters[Start - 1].Value)))
                format(characters[Start]);
            for (int i = Start; i < End && i < characters.Count; i++)
                format(characters[i]);
        }

        /// <summary>
        /// Formats the mark of every paragraph that the range touches.
        /// </summary>
        internal void ApplyToParagraphs(Action<Character> format)
        {
            int last = document.ParagraphEnd(Math.Max(Start, End - 1));
            for (int i = document.ParagraphEnd(Start); i <= last; i++)
                if (Document.IsParagraphEnd(document.Characters[i].Value))
                    format(document.Characters[i]);
        }
    }

    public class Font
    {
        private readonly Range range;

        internal Font(Range range)
        {
            this.range = range;
        }

        public string Name { set => range.Apply(c => c.FontName = value); }
        public float Size { set => range.Apply(c => c.Size = value); }
        public int Bold { set => range.Apply(c => c.Bold = value); }
        public WdColorIndex ColorIndex { set => range.Apply(c => c.Color = value); }
    }

    /// <summary>
    /// Only the alignment is kept: indents and spacing do not show in plain text.
    /// </summary>
    public class ParagraphFormat
    {
        private readonly Range range;

        internal ParagraphFormat(Range range)
        {
            this.range = range;
        }

        public WdParagraphAlignment Alignment { set => range.ApplyToParagraphs(c => c.Alignment = value); }
        public float LeftIndent { set { } }
        public float RightIndent { set { } }
        public float SpaceBefore { set { } }
        public float SpaceAfter { set { } }
        public WdLineSpacing LineSpacingRule { set { } }
        public float LineSpacing { set { } }
    }
}
