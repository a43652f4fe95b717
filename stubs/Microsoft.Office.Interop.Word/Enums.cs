// Stand-in for Microsoft Word's interop assembly (see Application.cs): the enumeration members that
// 011_printBarcodes uses, with Word's values.
namespace Microsoft.Office.Interop.Word
{
    public enum WdColorIndex
    {
        wdAuto = 0,
        wdBlack = 1,
        wdBlue = 2,
        wdTurquoise = 3,
        wdBrightGreen = 4,
        wdPink = 5,
        wdRed = 6,
        wdYellow = 7,
        wdWhite = 8,
        wdDarkBlue = 9,
        wdTeal = 10,
        wdGreen = 11,
        wdViolet = 12,
        wdDarkRed = 13,
        wdDarkYellow = 14,
        wdGray50 = 15,
        wdGray25 = 16
    }

    public enum WdDocumentType { wdTypeDocument = 0 }

    public enum WdSaveOptions { wdDoNotSaveChanges = 0 }

    public enum WdDefaultTableBehavior { wdWord9TableBehavior = 1 }

    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1 }

    public enum WdLineSpacing { wdLineSpaceSingle = 0, wdLineSpaceMultiple = 5 }

    public enum WdLineStyle { wdLineStyleNone = 0, wdLineStyleSingle = 1 }

    public enum WdRulerStyle { wdAdjustNone = 0 }

    public enum WdRowHeightRule { wdRowHeightExactly = 2 }

    /// <summary>
    /// A table is fixed until a behaviour is given.
    /// </summary>
    public enum WdAutoFitBehavior { wdAutoFitFixed = 0, wdAutoFitContent = 1 }
}
