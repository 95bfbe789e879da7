/*
 * Tests a one-level Haar transform on a 2x2 image, where each quarter is one pixel. The average
 * goes to (0, 0), horizontal detail to (1, 0), vertical detail to (0, 1) and diagonal detail to
 * (1, 1). Detail is stored with zero at 127. The second test selects only the bottom row and
 * expects the same bottom values as the full image.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class HaarTransformEffectTests
    {
        [Fact]
        public void WritesTheAverageAndTheThreeDetailsIntoTheQuarters()
        {
            // White top row, black bottom row: average 127, no horizontal or diagonal detail
            // (510.5 / 4 = 127), full vertical detail (1020.5 / 4 = 255).
            using (Surface src = Host.Filled(2, 2, ColorBgra.Black))
            {
                // The top row is white and the bottom row stays black, so only vertical detail is
                // non-zero.
                src[0, 0] = ColorBgra.White;
                src[1, 0] = ColorBgra.White;
                using (Surface dst = Host.Render("056_HaarTransformEffect", src))
                {
                    ColorBgra mid = ColorBgra.FromBgr(127, 127, 127);
                    Assert.Equal(mid, dst[0, 0]);
                    Assert.Equal(mid, dst[1, 0]);
                    Assert.Equal(ColorBgra.White, dst[0, 1]);
                    // 127 in the horizontal and diagonal quarters means no detail.
                    Assert.Equal(mid, dst[1, 1]);
                }
            }
        }

        [Fact]
        public void ASelectionInTheLowerHalfGetsItsDetails()
        {
            // As above, but only the bottom row is selected: its details are still written.
            using (Surface src = Host.Filled(2, 2, ColorBgra.Black))
            {
                src[0, 0] = ColorBgra.White;
                src[1, 0] = ColorBgra.White;
                // Only row 1 is selected.
                StartOptions options = new StartOptions { Selection = new System.Drawing.Rectangle(0, 1, 2, 1) };
                using (Surface dst = Host.Render("056_HaarTransformEffect", null, src, options))
                {
                    // The bottom details equal the full-image ones, so they are still computed
                    // from the unselected top row.
                    Assert.Equal(ColorBgra.White, dst[0, 1]);
                    Assert.Equal(ColorBgra.FromBgr(127, 127, 127), dst[1, 1]);
                }
            }
        }
    }
}
