/*
 * Builds a Word document through COM interop for printing barcodes. It contains centered bold
 * title lines, a list of labelled values that can be colored, a parameters caption with a bordered
 * two-column table, and a barcodes caption with a borderless one-column table. PrintBarcodes
 * writes everything through a single Range and keeps a running character offset, so each inserted
 * run can be selected and formatted on its own. SerieHeaderColor lets callers choose Word color
 * indexes without referencing interop types, and ConvertFromSerieHeaderColor translates those
 * choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using System.Globalization;

namespace printBarcodes
{
    /// <summary>
    /// Color choices for a serie header value; each name except None has a Word color index of the
    /// same name, and None means that color is left untouched.
    /// </summary>
    public enum SerieHeaderColor
    {
        None,
        Black,
        Blue,
        Turquoise,
        BrightGreen,
        Pink,
        Red,
        Yellow,
        White,
        DarkBlue,
        Teal,
        Green,
        Violet,
        DarkRed,
        DarkYellow,
        Gray50,
        Gray25
    }

    /// <summary>
    /// Single operation that renders titles, serie lines, a values table and a barcodes table into
    /// one document.
    /// </summary>
    public interface IWordPrints
    {
        void PrintBarcodes(IEnumerable<string> headers, List<SerieHeader> serieHeaders, List<KeyValuePair<string, string>> valuesToPrint, List<string> barcodes, string parametersStr, string barcodesSrt);
    }

    public class WordPrints : IWordPrints
    {
        /// <summary>
        /// Culture is forced to en-US for the whole build and restored on success or failure; Word
        /// is left open and visible for the user to print, or quit without saving on failure.
        /// </summary>
        public void PrintBarcodes(IEnumerable<string> headers, List<SerieHeader> serieHeaders, List<KeyValuePair<string, string>> valuesToPrint, List<string> barcodes, string parametersStr, string barcodesSrt)
        {
            var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // Word starts hidden so the document is built off screen; it becomes visible only at
            // the end of a successful build.
            Microsoft.Office.Interop.Word.Application appWord = new Microsoft.Office.Interop.Word.ApplicationClass { Visible = false };
            string cellsFontName = "Times New Roman";
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                appWord.Visible = false;

                object missing = Type.Missing;
                object isTemplate = false;
                object documentType = WdDocumentType.wdTypeDocument;
                object visible = true;
                // Passing Type.Missing as the template gives Word's default template; the document
                // is added as a plain, visible document.
                Microsoft.Office.Interop.Word.Document docWord = appWord.Documents.Add(ref missing, ref isTemplate, ref documentType, ref visible);

                object start = 0;
                object defaultTableBehavior = null;
                // Collapsed range at the document start; the formatting set on it below applies to
                // the text inserted next, and this same Range object is repositioned for every
                // later block.
                Microsoft.Office.Interop.Word.Range rngWordDoc = docWord.Range(ref start, ref start);
                rngWordDoc.Font.Name = cellsFontName;
                object typeTable = WdDefaultTableBehavior.wdWord9TableBehavior;
                rngWordDoc.Text = "";
                rngWordDoc.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                rngWordDoc.ParagraphFormat.LeftIndent = 0;
                rngWordDoc.ParagraphFormat.RightIndent = 0;
                rngWordDoc.ParagraphFormat.SpaceBefore = 0;
                rngWordDoc.ParagraphFormat.SpaceAfter = 0;
                rngWordDoc.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceMultiple;
                rngWordDoc.ParagraphFormat.LineSpacing = 16;

                // end1 is the running character offset where the next run starts; after each
                // insertion the range is set over just that run so the font applies only there.
                var end1 = rngWordDoc.End;
                foreach (var header in headers)
                {
                    rngWordDoc.InsertAfter(header);
                    rngWordDoc.InsertParagraphAfter();

                    // The +1 covers the paragraph mark; e.g. a 5-character header starting at 0
                    // gives the range 0..6, and the next header starts at 6.
                    var end2 = end1 + header.Length + 1;
                    rngWordDoc.SetRange(end1, end2);
                    rngWordDoc.Font.Name = cellsFontName;
                    rngWordDoc.Font.Size = 14;
                    rngWordDoc.Font.Bold = 1;
                    end1 = end2;
                }
                // Blank paragraph separating the titles from the serie lines; end1 is advanced
                // past its mark and the range collapsed there.
                rngWordDoc.InsertParagraphAfter();
                end1++;
                rngWordDoc.SetRange(end1, end1);

                // Serie lines are left-aligned with single spacing, unlike the centered titles.
                rngWordDoc.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphLeft;
                rngWordDoc.ParagraphFormat.LineSpacingRule = WdLineSpacing.wdLineSpaceSingle;
                rngWordDoc.ParagraphFormat.LineSpacing = 12;
                foreach (var serieHeader in serieHeaders)
                {
                    // Label in bold, then value in regular weight on the same line; e.g. a label
                    // of length 8 at offset 40 spans 40..48, and the value starts at 48.
                    rngWordDoc.InsertAfter(serieHeader.Header);
                    var end2 = end1 + serieHeader.Header.Length;
                    rngWordDoc.SetRange(end1, end2);
                    rngWordDoc.Font.Name = cellsFontName;
                    rngWordDoc.Font.Size = 12;
                    rngWordDoc.Font.Bold = 1;
                    end1 = end2;

                    rngWordDoc.InsertAfter(serieHeader.Value);
                    end2 = end1 + serieHeader.Value.Length;
                    rngWordDoc.SetRange(end1, end2);
                    rngWordDoc.Font.Name = cellsFontName;
                    rngWordDoc.Font.Size = 12;
                    rngWordDoc.Font.Bold = 0;
                    // Colors go on the value run only: ForeColor as the font color, BackColor as
                    // the highlight.
                    if (serieHeader.IsColored)
                    {
                        if (serieHeader.ForeColor != SerieHeaderColor.None)
                        {
                            rngWordDoc.Font.ColorIndex = ConvertFromSerieHeaderColor(serieHeader.ForeColor);
                        }
                        if (serieHeader.BackColor != SerieHeaderColor.None)
                        {
                            rngWordDoc.HighlightColorIndex = ConvertFromSerieHeaderColor(serieHeader.BackColor);
                        }
                    }
                    end1 = end2;

                    // One paragraph per serie header; end1++ skips its mark.
                    rngWordDoc.InsertParagraphAfter();
                    end1++;
                    rngWordDoc.SetRange(end1, end1);
                }

                // Blank paragraph, then the parameters caption in bold, with the range collapsed
                // at its end where the values table is inserted.
                rngWordDoc.InsertParagraphAfter();
                end1++;
                rngWordDoc.SetRange(end1, end1);
                rngWordDoc.InsertAfter(parametersStr);
                var end2_ = end1 + parametersStr.Length;
                rngWordDoc.SetRange(end1, end2_);
                rngWordDoc.Font.Name = cellsFontName;
                rngWordDoc.Font.Size = 12;
                rngWordDoc.Font.Bold = 1;
                end1 = end2_;
                rngWordDoc.SetRange(end1, end1);


                // One row per value pair and two bordered columns; the second column is fixed at
                // 70 points.
                Microsoft.Office.Interop.Word.Table tblWord = docWord.Tables.Add(rngWordDoc, valuesToPrint.Count, 2, ref defaultTableBehavior, ref typeTable);
                tblWord.Borders.Enable = 1;
                tblWord.Borders.OutsideLineStyle = WdLineStyle.wdLineStyleSingle;
                tblWord.Columns[2].SetWidth(70, WdRulerStyle.wdAdjustNone);

                /// Write the values in a table
                for (int i = 0; i < valuesToPrint.Count; i++)
                {
                    // Word rows and cells are 1-based; row 1 holds the first pair, which is set in
                    // bold as the table header.
                    var colls = tblWord.Rows[i + 1].Cells;
                    colls[1].Range.Text = valuesToPrint[i].Key;
                    colls[2].Range.Text = valuesToPrint[i].Value;
                    if (i == 0)
                    {
                        colls[1].Range.Font.Bold = 1;
                        colls[2].Range.Font.Bold = 1;
                    }
                }


                // Continue one character past the table's end, open a new paragraph there, then
                // write the barcodes caption in bold.
                end1 = tblWord.Range.End + 1;
                rngWordDoc.SetRange(end1, end1);
                rngWordDoc.InsertParagraphAfter();
                rngWordDoc.SetRange(end1, end1);
                rngWordDoc.InsertAfter(barcodesSrt);
                end2_ = end1 + barcodesSrt.Length;
                rngWordDoc.SetRange(end1, end2_);
                rngWordDoc.Font.Name = cellsFontName;
                rngWordDoc.Font.Size = 12;
                rngWordDoc.Font.Bold = 1;
                // The +1 skips the paragraph mark so the second table starts after the caption.
                end1 = end2_ + 1;
                rngWordDoc.SetRange(end1, end1);

                // One row per barcodes entry, in a single column with no borders.
                tblWord = docWord.Tables.Add(rngWordDoc, barcodes.Count, 1, ref defaultTableBehavior, ref typeTable);
                tblWord.Borders.Enable = 0;
                tblWord.Borders.OutsideLineStyle = WdLineStyle.wdLineStyleNone;

                for (int i = 0; i < barcodes.Count; i++)
                {
                    var row = tblWord.Rows[i + 1];
                    var cell = row.Cells[1].Range;

                    cell.Text = barcodes[i];
                    // Narrows the cell range from the running offset to the end of the written
                    // text while advancing end1 by the text length; the extra 2 steps over the
                    // end-of-cell marker.
                    cell.SetRange(end1, end1 += barcodes[i].Length);
                    end1 += 2;
                    cell.Select();
                    // Entries at even indexes use the Code 128 font at 32 pt in a row of exact
                    // fixed height; odd indexes are small centered Arial text, so the rows
                    // alternate between barcode and plain text.
                    if (i % 2 == 0)
                    {
                        cell.Font.Name = "Code 128";
                        cell.Font.Size = 32;
                        row.Height = 35.43307f;
                        row.HeightRule = WdRowHeightRule.wdRowHeightExactly;
                    }
                    else
                    {
                        cell.Font.Name = "Arial";
                        cell.Font.Size = 8;
                        cell.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                    }
                }

                // Columns shrink to fit their contents before Word is shown.
                tblWord.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitContent);
                rngWordDoc.Select();
                appWord.Visible = true;
                System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
            }
            catch (Exception)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                // Quitting without saving discards the half-built document, and throw keeps the
                // original exception and stack trace for the caller.
                object doNotSave = WdSaveOptions.wdDoNotSaveChanges, missing = Type.Missing;
                appWord.Quit(ref doNotSave, ref missing, ref missing);
                throw;
            }
        }

        /// <summary>
        /// Maps each named color to the Word color index of the same name; None and any undefined
        /// value fall to wdAuto, Word's automatic color.
        /// </summary>
        private static Microsoft.Office.Interop.Word.WdColorIndex ConvertFromSerieHeaderColor(SerieHeaderColor color)
        {
            switch (color)
            {
                case SerieHeaderColor.Black:
                    return WdColorIndex.wdBlack;
                case SerieHeaderColor.Blue:
                    return WdColorIndex.wdBlue;
                case SerieHeaderColor.BrightGreen:
                    return WdColorIndex.wdBrightGreen;
                case SerieHeaderColor.DarkBlue:
                    return WdColorIndex.wdDarkBlue;
                case SerieHeaderColor.DarkRed:
                    return WdColorIndex.wdDarkRed;
                case SerieHeaderColor.DarkYellow:
                    return WdColorIndex.wdDarkYellow;
                case SerieHeaderColor.Gray25:
                    return WdColorIndex.wdGray25;
                case SerieHeaderColor.Gray50:
                    return WdColorIndex.wdGray50;
                case SerieHeaderColor.Green:
                    return WdColorIndex.wdGreen;
                case SerieHeaderColor.Pink:
                    return WdColorIndex.wdPink;
                case SerieHeaderColor.Red:
                    return WdColorIndex.wdRed;
                case SerieHeaderColor.Teal:
                    return WdColorIndex.wdTeal;
                case SerieHeaderColor.Turquoise:
                    return WdColorIndex.wdTurquoise;
                case SerieHeaderColor.Violet:
                    return WdColorIndex.wdViolet;
                case SerieHeaderColor.White:
                    return WdColorIndex.wdWhite;
                case SerieHeaderColor.Yellow:
                    return WdColorIndex.wdYellow;
                case SerieHeaderColor.None:
                default:
                    return WdColorIndex.wdAuto;
            }
        }
    }
}
