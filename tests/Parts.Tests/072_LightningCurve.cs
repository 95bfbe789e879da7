/*
 * Checks the lightning curve effect in two ways. With displacement 0 and equal widths, one stroke
 * in the primary colour runs straight down from the centre. Two renders with the same seed text
 * match pixel for pixel, while a seed that differs by one letter gives a different image.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class LightningCurveTests
    {
        [Fact]
        public void WithNoDisplacementDrawsAStraightLineFromStartToEnd()
        {
            // Start (0,0) is the centre (50,50), end (0,0.5) is (50,75); both colours default to
            // the primary colour.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red };
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("072_LightningCurve", null, src, options, "Displacement=0", "StartWidth=4", "EndWidth=4"))
            {
                // (50,60) lies on the line x = 50, between the ends at y = 50 and y = 75.
                Assert.Equal(ColorBgra.Red, dst[50, 60]);
                // Ten pixels to the left is beyond a stroke width of 4, so the white source shows.
                Assert.Equal(ColorBgra.White, dst[40, 60]);
                // y = 80 is past the end point at 75, so the stroke must not run beyond it.
                Assert.Equal(ColorBgra.White, dst[50, 80]);
            }
        }

        [Fact]
        public void TheSameRandomizationCodeGivesTheSameLines()
        {
            using (Surface src = Host.Filled(60, 60, ColorBgra.White))
            using (Surface a = Host.Render("072_LightningCurve", src, "Number=3", "UserSeed=abc"))
            using (Surface b = Host.Render("072_LightningCurve", src, "Number=3", "UserSeed=abc"))
            using (Surface c = Host.Render("072_LightningCurve", src, "Number=3", "UserSeed=abd"))
            {
                // Both flags start true and are ANDed with each pixel's equality, so a single
                // differing pixel clears a flag.
                bool same = true, sameAsOther = true;
                for (int y = 0; y < 60; y++)
                {
                    for (int x = 0; x < 60; x++)
                    {
                        same &= a[x, y] == b[x, y];
                        sameAsOther &= a[x, y] == c[x, y];
                    }
                }
                Assert.True(same);
                // The seed for c differs from the one for a only in its last character, so at
                // least one pixel must differ.
                Assert.False(sameAsOther);
            }
        }
    }
}
