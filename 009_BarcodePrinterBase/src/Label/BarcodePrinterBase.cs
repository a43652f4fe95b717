/*
 * Builds label layouts in two stages. LabelExpresionBuilder records elements through fluent calls,
 * and each call marks how the element added last is to be placed; subclasses supply the concrete
 * text, barcode and border elements. GetElements replays the records into a LabelBuilder sized to
 * the label. That builder turns each placement kind into X and Y, relative to the element before
 * it for line kinds, and returns the elements ordered top to bottom, then left to right. The
 * element interfaces and enums carry the values that elements hold.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using BarcodePrinterBase.Label;
using BarcodePrinterBase.Label.Elements;
using Utilities.PrintHelpers;

namespace BarcodePrinterBase.Label
{
    /// <summary>
    /// Each placement call applies only to the element added last and does nothing before any
    /// element exists. Placement is resolved later by GetElements, which reads the stored kinds and
    /// offsets each time, so the same recorded label can be laid out again for another label size.
    /// </summary>
    public abstract class LabelExpresionBuilder
    {
        
            /// <summary>
            /// Target of every placement call; set by Add and never cleared.
            /// </summary>
            private ILabelElement lastElement;

            /// <summary>
            /// Subclasses create the concrete elements, and these measure text and barcode size;
            /// the builder only fills in Data.
            /// </summary>
            public abstract BarcodeElement CreateBarcodeElement();

            public abstract TextElement CreateTextElement();

            /// <summary>
            /// Parameter order is x, y, height, width; BorderElement() passes zeros and lets Fill
            /// set the size.
            /// </summary>
            public abstract BorderElement CreateBorderElement(int x, int y, int h, int w);

            /// <summary>
            /// Passes a fresh object to the hook; note that h comes before w.
            /// </summary>
            public IEnumerable<ILabelElement> GetElements(int h, int w) { return GetElements(h, w, new object()); }

            /// <summary>
            /// Hook run once per layout, before any element is placed; the base ignores point.
            /// </summary>
            protected virtual void initBeforeGetElements(object point) { }

            /// <summary>
            /// Replays every recorded element into a new LabelBuilder of size h by w, in the
            /// dictionary's enumeration order. Line kinds read the element enumerated just before,
            /// so that order decides the result. Elements are moved in place, and the sorted list
            /// is returned.
            /// </summary>
            public IEnumerable<ILabelElement> GetElements(int h, int w, object point)
            {
                LabelBuilder builder = new LabelBuilder(h, w);
                initBeforeGetElements(point);
                foreach (var item in elements)
                {
                    // Add must come first: it snapshots the previous element's X, Y and Height,
                    // which the line kinds below start from.
                    builder.Add(item.Key);
                    // Absolute has no case, so such elements keep the X and Y given to At or to
                    // their constructor.
                    switch (item.Value)
                    {
                        // Example: a label 200 high and 400 wide with an element 30 high and 100
                        // wide gives X 150 and Y 85.
                        case LabelPosition.Center: builder.AtCenter(); break;
                        // Y stays as given to AtHorizontalCenter(y); only X is computed.
                        case LabelPosition.HorizontalCenter: builder.AtHorizontalCenter(); break;
                        // X stays as given to AtVerticalCenter(x); only Y is computed.
                        case LabelPosition.VerticalCenter: builder.AtVerticalCenter(); break;
                        // Line kinds take the offsets stored by AtLine. Example: previous element
                        // at Y 40 with height 30 and offsets (0, 5) gives Y 75, with X equal to the
                        // previous X.
                        case LabelPosition.NextLine: builder.AtNextLine(lineOffsets[item.Key].X, lineOffsets[item.Key].Y); break;
                        // PrevLine places the element above the previous one by its own height.
                        // Example: previous Y 100, this element 20 high, offsets (0, 5) give Y 75.
                        case LabelPosition.PrevLine: builder.AtPrevLine(lineOffsets[item.Key].X, lineOffsets[item.Key].Y); break;
                        // Fill keeps the margin held in X and Y on every side and takes the rest of
                        // the label. Only ILabelElementEx elements are changed; others keep their
                        // values.
                        case LabelPosition.Fill: builder.At(item.Key.X, item.Key.Y, builder.Height - 2 * item.Key.Y, builder.Width - 2 * item.Key.X); break;
                    }
                }
                // Reading Elements sorts the list before returning it.
                return builder.Elements;
            }

            /// <summary>
            /// Marks the element Absolute until a placement call follows. Dictionary.Add throws
            /// ArgumentException if the same instance is added twice.
            /// </summary>
            public LabelExpresionBuilder Add(ILabelElement element)
            {
                elements.Add(element, LabelPosition.Absolute);
                lastElement = element;
                return this;
            }

            /// <summary>
            /// Overwrites any earlier kind for that element; used by the kinds that need no stored
            /// value.
            /// </summary>
            private LabelExpresionBuilder AtPosition(LabelPosition pos)
            {
                if (lastElement != null) elements[lastElement] = pos;
                return this;
            }

            public LabelExpresionBuilder AtCenter() { return AtPosition(LabelPosition.Center); }

            /// <summary>
            /// Sets X now, so it survives layout; GetElements computes only Y.
            /// </summary>
            public LabelExpresionBuilder AtVerticalCenter(int x)
            {
                if (lastElement != null)
                {
                    lastElement.X = x;
                    elements[lastElement] = LabelPosition.VerticalCenter;
                }
                return this;
            }

            /// <summary>
            /// Sets Y now; GetElements computes only X.
            /// </summary>
            public LabelExpresionBuilder AtHorizontalCenter(int y)
            {
                if (lastElement != null)
                {
                    lastElement.Y = y;
                    elements[lastElement] = LabelPosition.HorizontalCenter;
                }
                return this;
            }

            /// <summary>
            /// Writes X and Y straight into the element without changing its kind, so an element
            /// already marked Center or with a line kind is still moved by GetElements.
            /// </summary>
            public LabelExpresionBuilder At(int x, int y)
            {
                if (lastElement != null)
                {
                    lastElement.X = x;
                    lastElement.Y = y;
                }
                return this;
            }
            
            /// <summary>
            /// Zero offsets put the element directly below the previous one, at the same X.
            /// </summary>
            public LabelExpresionBuilder AtNextLine() { return AtLine(0, 0, LabelPosition.NextLine); }
            
            public LabelExpresionBuilder AtNextLine(int yOffset) { return AtLine(0, yOffset, LabelPosition.NextLine); }
            
            public LabelExpresionBuilder AtNextLine(int xOffset, int yOffset) { return AtLine(xOffset, yOffset, LabelPosition.NextLine); }

            /// <summary>
            /// Stores the offsets apart from X and Y, so that every GetElements starts from them.
            /// </summary>
            private LabelExpresionBuilder AtLine(int xOffset, int yOffset, LabelPosition pos)
            {
                // Both dictionaries are written together, so every element with a line kind has
                // the offset entry that GetElements indexes.
                if (lastElement != null)
                {
                    elements[lastElement] = pos;
                    lineOffsets[lastElement] = new Point(xOffset, yOffset);
                }
                return this;
            }

            /// <summary>
            /// PrevLine subtracts yOffset, so a positive offset moves the element further up.
            /// </summary>
            public LabelExpresionBuilder AtPrevLine() { return AtLine(0, 0, LabelPosition.PrevLine); }
            public LabelExpresionBuilder AtPrevLine(int yOffset) { return AtLine(0, yOffset, LabelPosition.PrevLine); }
            public LabelExpresionBuilder AtPrevLine(int xOffset, int yOffset) { return AtLine(xOffset, yOffset, LabelPosition.PrevLine); }

            /// <summary>
            /// The element stays Absolute, at whatever X and Y the created element has, until a
            /// placement call follows.
            /// </summary>
            public LabelExpresionBuilder BarcodeElement(string value)
            {
                BarcodeElement be = CreateBarcodeElement();
                be.Data = value;
                Add(be);
                return this;
            }

            public LabelExpresionBuilder TextElement(string value)
            {
                TextElement te = CreateTextElement();
                te.Data = value;
                Add(te);
                return this;
            }

            /// <summary>
            /// Keeps the given position and size; no Fill is applied.
            /// </summary>
            public LabelExpresionBuilder BorderElement(int x, int y, int h, int w)
            {
                Add(CreateBorderElement(x, y, h, w));
                return this;
            }

            /// <summary>
            /// A zero margin makes Fill stretch the border over the whole label.
            /// </summary>
            public LabelExpresionBuilder BorderElement()
            {
                Add(CreateBorderElement(0, 0, 0, 0)).AtPosition(LabelPosition.Fill);
                return this;
            }

            /// <summary>
            /// Example: margin 10 on a label 200 high and 400 wide gives X 10, Y 10, height 180 and
            /// width 380.
            /// </summary>
            public LabelExpresionBuilder BorderElement(int margin)
            {
                Add(CreateBorderElement(margin, margin, 0, 0)).AtPosition(LabelPosition.Fill);
                return this;
            }

            /// <summary>
            /// Maps each element to its placement kind; GetElements walks it in enumeration order.
            /// </summary>
            protected readonly Dictionary<ILabelElement, LabelPosition> elements = new Dictionary<ILabelElement, LabelPosition>();

            /// <summary>
            /// Holds offsets for NextLine and PrevLine elements only; an entry left from an earlier
            /// line call is ignored once the element's kind changes.
            /// </summary>
            private readonly Dictionary<ILabelElement, Point> lineOffsets = new Dictionary<ILabelElement, Point>();

            protected LabelExpresionBuilder() { }

            /// <summary>
            /// Places elements one at a time on a label of fixed height and width. Each positioning
            /// call acts on the element added last, relative to the label edges or to the element
            /// before it.
            /// </summary>
            public class LabelBuilder
            {
                private readonly int height;
                public int Height { get { return height; } }

                private readonly int width;
                public int Width { get { return width; } }

                /// <summary>
                /// Previous element's position and height, copied by Add. All are zero until a
                /// second element is added, so a first element placed on NextLine lands at its
                /// offsets.
                /// </summary>
                private int lastx = 0;
                private int lasty = 0;
                private int lastHeight;
                private ILabelElement lastElement;

                private readonly List<ILabelElement> elements = new List<ILabelElement>();

                public LabelBuilder(int height, int width)
                {
                    this.height = height;
                    this.width = width;
                }

                public IEnumerable<ILabelElement> Elements
                {
                    get
                    {
                        // Sorts in place by Y, then X, on every read. Example: (10, 50), (5, 20),
                        // (0, 50) becomes (5, 20), (0, 50), (10, 50). List.Sort is not stable, so
                        // elements with equal X and Y may swap.
                        elements.Sort((a, b) =>
                        {
                            if (a.Y < b.Y) return -1;
                            else if (a.Y > b.Y) return 1;
                            else if (a.X < b.X) return -1;
                            else if (a.X > b.X) return 1;
                            else return 0;
                        });
                        return elements;
                    }
                }

                /// <summary>
                /// Snapshots the element added before this one, at its position after its own
                /// placement, then makes the new element current.
                /// </summary>
                public LabelBuilder Add(ILabelElement element)
                {
                    if (lastElement != null)
                    {
                        lastHeight = lastElement.Height;
                        lastx = lastElement.X;
                        lasty = lastElement.Y;
                    }
                    lastElement = element;
                    elements.Add(element);
                    return this;
                }

                /// <summary>
                /// X uses the passed width and Y the element's own height. Integer division rounds
                /// toward zero, so an element larger than the label gets a negative coordinate, for
                /// example width 100 and elmWidth 121 give X -10.
                /// </summary>
                public LabelBuilder AtCenter(int elmWidth)
                {
                    return (lastElement != null) ?
                        At((width - elmWidth) / 2, (height - lastElement.Height) / 2) : this;
                }

                public LabelBuilder AtCenter()
                {
                    return (lastElement != null) ?
                        AtCenter(lastElement.Width) : this;
                }

                /// <summary>
                /// Sets Y to the given value as well as centering X.
                /// </summary>
                public LabelBuilder AtHorizontalCenter(int y, int elmWidth)
                {
                    return (lastElement != null) ?
                        At((width - elmWidth) / 2, y) : this;
                }

                /// <summary>
                /// Leaves Y as it is.
                /// </summary>
                public LabelBuilder AtHorizontalCenter()
                {
                    return (lastElement != null) ?
                        MoveX((width - lastElement.Width) / 2) : this;
                }

                public LabelBuilder AtHorizontalCenter(int elmWidth)
                {
                    return (lastElement != null) ?
                        MoveX((width - elmWidth) / 2) : this;
                }

                /// <summary>
                /// Sets X to the given value and centers Y.
                /// </summary>
                public LabelBuilder AtVerticalCenter(int x)
                {
                    return lastElement != null ?
                        At(x, (height - lastElement.Height) / 2) : this;
                }

                public LabelBuilder AtVerticalCenter()
                {
                    return lastElement != null ?
                        MoveY((height - lastElement.Height) / 2) : this;
                }

                /// <summary>
                /// Does nothing before any element is added.
                /// </summary>
                public LabelBuilder At(int x, int y)
                {
                    if (lastElement != null)
                    {
                        MoveX(x);
                        MoveY(y);
                    }
                    return this;
                }

                /// <summary>
                /// Only ILabelElementEx elements are moved and resized; any other element is left
                /// untouched, including its X and Y.
                /// </summary>
                public LabelBuilder At(int x, int y, int h, int w)
                {
                    var ex = lastElement as ILabelElementEx;
                    if (ex != null)
                    {
                        MoveX(x);
                        MoveY(y);
                        ex.Width = w;
                        ex.Height = h;
                    }
                    return this;
                }

                /// <summary>
                /// Has no null check, so an element must have been added. It also updates lastx, so
                /// a later line call on the same element starts from this X; the next Add
                /// overwrites it with that element's X.
                /// </summary>
                public LabelBuilder MoveX(int x)
                {
                    lastx = x;
                    lastElement.X = x;
                    return this;
                }

                public LabelBuilder MoveY(int y)
                {
                    lasty = y;
                    lastElement.Y = y;
                    return this;
                }

                public LabelBuilder AtNextLine() { return AtNextLine(0, 0); }
                public LabelBuilder AtNextLine(int yOffset) { return AtNextLine(0, yOffset); }
                /// <summary>
                /// Example: previous element at (20, 40) with height 30 and offsets (5, 10) gives X
                /// 25, Y 80.
                /// </summary>
                public LabelBuilder AtNextLine(int xOffset, int yOffset) { return At(lastx + xOffset, lasty + yOffset + lastHeight); }

                public LabelBuilder AtPrevLine() { return AtPrevLine(0, 0); }
                public LabelBuilder AtPrevLine(int yOffset) { return AtPrevLine(0, yOffset); }
                /// <summary>
                /// Uses the current element's height, not the previous one's, so its bottom edge
                /// ends yOffset above the previous element's top.
                /// </summary>
                public LabelBuilder AtPrevLine(int xOffset, int yOffset) { return At(lastx + xOffset, lasty - yOffset - (lastElement == null ? 0 : lastElement.Height)); }
            }

            /// <summary>
            /// Absolute means the element keeps its own X and Y; GetElements resolves every other
            /// kind.
            /// </summary>
            public enum LabelPosition
            {
                Absolute,
                Center,
                VerticalCenter,
                HorizontalCenter,
                NextLine,
                PrevLine,
                Fill
            }

        
    }
}
namespace BarcodePrinterBase.Label
{
    /// <summary>
    ///  A basic label element used by label builder.
    /// </summary>
    /// <remarks>
    /// Use LabelBuilder to create labels.
    /// </remarks>
    public interface ILabelElement
    {
        /// <summary>
        /// Represents coordinates of the label area from the upper left corner;
        /// </summary>
        /// <example>
        /// X = 25 and Y = 15;
        ///    |         label           |
        /// ___|_________________________|
        ///    |25                       |
        ///    |15                       |
        ///    |     label elmement      |
        ///    |                         |
        ///  --|-------------------------|
        ///    |                         |
        /// </example>
        int X { get; set; }
        int Y { get; set; }
        /// <summary>
        /// Read-only here; layout resizes only ILabelElementEx elements.
        /// </summary>
        int Height { get; }
        int Width { get; }
    }
    public interface ILabelElementEx : ILabelElement
    {
        /// <summary>
        /// Hides the read-only members with settable ones, so Fill can resize the element.
        /// </summary>
        new int Height { get; set; }
        new int Width { get; set; }
    }
}
namespace BarcodePrinterBase.Label
{
    namespace Elements
    {
        /// <summary>
        /// Height and Width come from subclasses, so centering and line placement depend on how
        /// they measure the text.
        /// </summary>
        public abstract class TextElement : ILabelElement
        {
            public abstract int Height { get; }
            public abstract int Width { get; }
            public int X { get; set; }
            public int Y { get; set; }
            public Codes.ElementRotation Rotation { get; set; }
            /// <summary>
            /// Defaults to 0, which matches no StandardFont member, until set.
            /// </summary>
            public Codes.StandardFont Font { get; set; }
            public bool IsReverse { get; set; }
            public string Data { get; set; }
        }
    }
}
namespace BarcodePrinterBase.Label.Elements
{
    /// <summary>
    /// One settable Height and Width serve both interfaces, so Fill can resize the border.
    /// </summary>
    public class BorderElement : ILabelElementEx
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int Thickness { get; set; }
        public BorderElement(int x, int y, int h, int w)
        {
            X = x;
            Y = y;
            Height = h;
            Width = w;
        }
        /// <summary>
        /// Thickness is 0 unless this constructor is used.
        /// </summary>
        public BorderElement(int x, int y, int h, int w, int thickness) : this(x, y, h, w) { Thickness = thickness; }
    }
}
namespace BarcodePrinterBase.Label
{
    namespace Elements
    {
        /// <summary>
        /// Width comes from the subclass, while Height is set by the caller.
        /// </summary>
        public abstract class BarcodeElement : ILabelElement
        {
            public abstract int Width { get; }
            public int X { get; set; }
            public int Y { get; set; }
            public Codes.ElementRotation Rotation { get; set; }
            public Codes.BarcodeType Type { get; set; }
            public int NarrowBarWidth { get; set; }
            public int WideBarWidth { get; set; }
            public int Height { get; set; }
            public bool PrintHumanReadableCode { get; set; }
            public string Data { get; set; }
        }
    }
}
namespace BarcodePrinterBase.Label
{
    namespace Codes
    {
        /// <summary>
        /// Specifies the types of barcode that can be printed
        /// </summary>
        public enum BarcodeType
        {
            Code_39_std_or_extended,
            Code_39_with_check_digit,
            Code_93,
            Code_128_UCC_Serial_Shipping_Container_Code,
            Code_128_auto_A_B_C_modes,
            Code_128_mode_A,
            Code_128_mode_B,
            Code_128_mode_C,
            Code_128_with_Deutsche_Post_check_digit,
            Codabar,
            EAN8,
            EAN8_2_digit_addon,
            EAN8_5_digit_addon,
            EAN13,
            EAN13_2_digit_addon,
            EAN13_5_digit_addon,
            German_Post_Code,
            Interleaved_2_of_5,
            Interleaved_2_of_5_with_mod_10_check_digit,
            Interleaved_2_of_5_with_human_readable_check_digit,
            Postnet_5_9_11_13_digit,
            Planet_11_13_digit,
            Japanese_Postnet,
            UCC_EAN_128,
            UPC_A,
            UPC_A_2_digit_addon,
            UPC_A_5_digit_addon,
            UPC_E,
            UPC_E_2_digit_addon,
            UPC_E_5_digit_addon,
            UPC_Interleaved_2_of_5,
            Plessey_MSI1_with_mod_10_check_digit,
            MSI3_with_mod_10_check_digit
        }
        /// <summary>
        /// Specifies the amount of rotation
        /// </summary>
        /// <remarks>
        /// ROTATE_90_DEGREES - Specifies 90 degree clockwise rotation a bit like portrait
        /// ROTATE_180_DEGREES - Specifies 180 degree clockwise rotation a bit like upside-down
        /// ROTATE_270_DEGREES - Specifies 270 degree clockwise rotation a bit like portrait upside-down
        /// </remarks>
        public enum ElementRotation
        {
            /// <summary>
            /// NO_ROTATION is 0, the default Rotation of text and barcode elements.
            /// </summary>
            NO_ROTATION,
            ROTATE_90_DEGREES,
            ROTATE_180_DEGREES,
            ROTATE_270_DEGREES
        };
        /// <summary>
        /// A larger value means a larger font, from SMALLEST at 1 to LARGEST at 5.
        /// </summary>
        public enum StandardFont
        {
            LARGEST = 5,
            LARGE = 4,
            NORMAL = 3,
            SMALL = 2,
            SMALLEST = 1
        };
        /// <summary>
        /// The first parameter of EPL2's character set command (I p1,p2,p3): 8-bit data, so that
        /// code pages such as C (Windows 1251) can be selected.
        /// </summary>
        public enum AlfabetCode
        {
            Latin9 = 8
        }
    }
}
