using DeviceDriverLib;
using Xunit;

namespace DeviceDriverLib.Tests
{
    /// <summary>
    /// Settings text must read back into a derived type, so a driver's own members survive the
    /// round trip along with the base ones.
    /// </summary>
    public class CalculationSettingsTests
    {
        /// <summary>
        /// A driver's settings add their own members, as Cfx96's do.
        /// </summary>
        public class DriverSettings : CalculationSettings
        {
            public MRParameters MRParameters { get; set; } = new MRParameters();

            public double BaselineShift { get; set; }
        }

        [Fact]
        public void SettingsTextReadsBackEqual()
        {
            var settings = new DriverSettings { ThreasholdNtc = 123.45, IsCalculateThreasholdNtc = true, BaselineShift = 0.1 };
            settings.ProcessingParams.MinSignalToNoise = 7;
            string text = settings.ToString();

            var read = CalculationSettings.CreateFromString<DriverSettings>(text);

            // Comparing the rewritten text catches any member that reads back at its default but
            // is not asserted below.
            Assert.Equal(text, read.ToString());
            Assert.Equal(123.45, read.ThreasholdNtc);
            Assert.True(read.IsCalculateThreasholdNtc);
            Assert.Equal(0.1, read.BaselineShift);
            Assert.Equal(7, read.ProcessingParams.MinSignalToNoise);
        }

        /// <summary>
        /// Null, empty text, text that is not XML and XML with another root all give null instead
        /// of an exception.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("not settings")]
        [InlineData("<Other />")]
        public void UnreadableTextGivesNull(string text)
        {
            Assert.Null(CalculationSettings.CreateFromString<DriverSettings>(text));
        }
    }
}
