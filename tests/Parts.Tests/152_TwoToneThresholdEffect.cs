/*
 * Renders three grey pixels through the two-tone threshold and checks one below, one between and
 * one above the two thresholds.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class TwoToneThresholdTests
    {
        [Fact]
        public void MapsBrightnessOntoTheTwoColoursBetweenTheThresholds()
        {
            // Thresholds 100 and 200, black to white, plain average: 50 is below (black), 220
            // above (white), 150 halfway between (127).
            using (Surface src = new Surface(3, 1))
            {
                src[0, 0] = ColorBgra.FromBgr(50, 50, 50);
                src[1, 0] = ColorBgra.FromBgr(150, 150, 150);
                src[2, 0] = ColorBgra.FromBgr(220, 220, 220);
                using (Surface dst = Host.Render("152_TwoToneThresholdEffect", src, "Amount1=100", "Amount2=200", "Amount4=Amount4Option3", "Amount5=Amount5Option2"))
                {
                    Assert.Equal(ColorBgra.Black, dst[0, 0]);
                    // 150 lies (150 - 100) / (200 - 100) = 0.5 of the way between the thresholds;
                    // 0.5 * 255 = 127.5, and the expected 127 shows it ends up rounded down.
                    Assert.Equal(ColorBgra.FromBgr(127, 127, 127), dst[1, 0]);
                    Assert.Equal(ColorBgra.White, dst[2, 0]);
                }
            }
        }
    }
}
