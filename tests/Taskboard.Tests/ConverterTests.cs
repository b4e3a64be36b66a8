/*
 * Calls the value converters' Convert and ConvertBack directly, with a null target type and
 * parameter and the invariant culture.
 */
using System.Globalization;
using System.Windows;
using WP7Utils;
using Xunit;

namespace Taskboard.Tests
{
    public class ConverterTests
    {
        static readonly CultureInfo culture = CultureInfo.InvariantCulture;

        [Fact]
        public void VisibilityConverters()
        {
            var visibility = new VisibilityConverter();
            Assert.Equal(Visibility.Visible, visibility.Convert(true, null, null, culture));
            Assert.Equal(Visibility.Collapsed, visibility.Convert(false, null, null, culture));
            // ConvertBack is expected to turn Collapsed back into false; the inverted converter
            // below turns it into true.
            Assert.Equal(false, visibility.ConvertBack(Visibility.Collapsed, null, null, culture));

            var inverted = new InvertedVisibilityConverter();
            Assert.Equal(Visibility.Collapsed, inverted.Convert(true, null, null, culture));
            Assert.Equal(true, inverted.ConvertBack(Visibility.Collapsed, null, null, culture));
        }

        [Fact]
        public void OpacityAndCheckedConverters()
        {
            var opacity = new OpacityBooleanConverter();
            // Assert.Equal compares boxed values here, so false must give the double 1.0; an int 1
            // would not be equal.
            Assert.Equal(0.5, opacity.Convert(true, null, null, culture));
            Assert.Equal(1.0, opacity.Convert(false, null, null, culture));

            var check = new BoolToCheckedConverter();
            // A null nullable bool is expected to pass through Convert as null rather than become
            // false.
            Assert.Null(check.Convert(null, null, null, culture));
            Assert.Equal(true, check.ConvertBack((bool?)true, null, null, culture));
        }
    }
}
