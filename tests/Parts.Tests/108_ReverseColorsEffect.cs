/*
 * Checks Reverse Colors: a channel is inverted (255 minus the value) only when its value lies
 * within that channel's own range.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ReverseColorsTests
    {
        [Fact]
        public void InvertsTheChannelsWhoseValueLiesInTheirRange()
        {
            // Red inverted within 100..200; alpha by default within 1..254, so 255 stays.
            using (Surface src = Host.Filled(2, 1, ColorBgra.FromBgra(10, 20, 150, 64)))
            {
                // This red value is out of range and this alpha sits at 255, so this pixel tests
                // the not-inverted case.
                src[1, 0] = ColorBgra.FromBgra(10, 20, 250, 255);
                using (Surface dst = Host.Render("108_ReverseColorsEffect", src, "Amount1=true", "Amount2=100", "Amount3=200"))
                {
                    // Red 150 is within 100..200, so it becomes 255 − 150 = 105, and alpha 64 is
                    // within 1..254, so it becomes 191.
                    Assert.Equal(ColorBgra.FromBgra(10, 20, 105, 191), dst[0, 0]);
                    // Red 250 is above 200 and alpha 255 is above 254, so both stay as they are.
                    Assert.Equal(ColorBgra.FromBgra(10, 20, 250, 255), dst[1, 0]);
                }
            }
        }
    }
}
