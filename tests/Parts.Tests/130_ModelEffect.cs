/*
 * Renders the part over a white 100 x 100 image and counts pure black pixels. The count must be at
 * least half of the 10000 and below all of them, so some pixels are not black.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ModelEffectTests
    {
        [Fact]
        public void TurnsTheImageBlackWithScatteredBrightStars()
        {
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("130_ModelEffect", src))
            {
                int black = 0;
                for (int y = 0; y < 100; y++)
                {
                    for (int x = 0; x < 100; x++) if (dst[x, y] == ColorBgra.Black) black++;
                }
                Assert.InRange(black, 5000, 9999);
            }
        }
    }
}
