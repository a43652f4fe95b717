using System.Linq;
using Epl2Printer;
using Epl2Printer.Elements;
using Xunit;

namespace Epl2Printer.Tests
{
    public class LabelTests
    {
        /// <summary>
        /// Positions are worked out only when GetElements is given a size, so one builder can be
        /// laid out for several label sizes.
        /// </summary>
        private static string[] Layout(ZebraLabelBuilder builder, int height, int width)
        {
            return builder.GetElements(height, width).Cast<IZebraElement>().Select(e => e.ToZebraInstruction()).ToArray();
        }

        /// <summary>
        /// One description laid out for a 4" x 2" label and then for a 2.25" x 1.25" label at 203 dpi.
        /// </summary>
        [Fact]
        public void A_label_is_placed_for_each_size_and_turned_into_EPL2_lines()
        {
            var builder = new ZebraLabelBuilder();
            builder.BorderElement(10)
                .TextElement("Serie 42").AtCenter()
                .BarcodeElement("12345678").AtNextLine(5)
                .TextElement("Top").AtHorizontalCenter(30)
                .TextElement("Left").At(20, 40)
                .TextElement("Above").AtPrevLine(2);

            // At 812 x 406 dots the border's far corner is 10 dots in (802, 396). Lines come out
            // in order of vertical position, not in the order the elements were added.
            Assert.Equal(new[]
            {
                "X10,10,1,802,396",
                "A20,18,0,3,1,1,N,\"Above\"",
                "A388,30,0,3,1,1,N,\"Top\"",
                "A20,40,0,3,1,1,N,\"Left\"",
                "A358,193,0,3,1,1,N,\"Serie 42\"",
                "B358,218,0,UA0,2,4,20,B,\"12345678\"",
            }, Layout(builder, 406, 812));
            // The same builder at 456 x 253 moves only the centred elements and the border's
            // corner. Absolute and line-relative positions stay as they were.
            Assert.Equal(new[]
            {
                "X10,10,1,446,243",
                "A20,18,0,3,1,1,N,\"Above\"",
                "A210,30,0,3,1,1,N,\"Top\"",
                "A20,40,0,3,1,1,N,\"Left\"",
                "A180,116,0,3,1,1,N,\"Serie 42\"",
                "B180,141,0,UA0,2,4,20,B,\"12345678\"",
            }, Layout(builder, 253, 456));
        }

        [Fact]
        public void A_quote_or_backslash_in_the_data_is_escaped_in_the_quoted_field()
        {
            var builder = new ZebraLabelBuilder();
            builder.TextElement("2\" x 1\\4").At(10, 10).BarcodeElement("A\"1").At(10, 40);

            // Each quote and backslash inside a quoted field gets a backslash in front of it.
            Assert.Equal(new[] { "A10,10,0,3,1,1,N,\"2\\\" x 1\\\\4\"", "B10,40,0,UA0,2,4,20,B,\"A\\\"1\"" },
                Layout(builder, 406, 812));
        }
    }
}
