/*
 * Checks that the default linear gradient blends red at the top into blue at the bottom. The
 * primary colour's weight is (50 - y + 50) / 100, so the weight is 1 at y = 0, 0.5 at y = 50, and
 * 0.01 at y = 99.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class GradientsgaloreEffectTests
    {
        [Fact]
        public void LinearGradientRunsFromThePrimaryColourAtTheTopToTheSecondaryAtTheBottom()
        {
            // Centred, angle 0, "1 into 2" over a height of 100: the grey level is (50 - y + 50) / 100.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.Blue };
            using (Surface src = Host.Filled(10, 100, ColorBgra.White))
            using (Surface dst = Host.Render("054_GradientsgaloreEffect", null, src, options))
            {
                Assert.Equal(ColorBgra.Red, dst[5, 0]);
                // Weight 0.5 gives 127 of red and 127 of blue.
                Assert.Equal(ColorBgra.FromBgra(127, 0, 127, 255), dst[5, 50]);
                // Weight 0.01 gives red 2 and blue 252.
                Assert.Equal(ColorBgra.FromBgra(252, 0, 2, 255), dst[5, 99]);
            }
        }
    }
}
