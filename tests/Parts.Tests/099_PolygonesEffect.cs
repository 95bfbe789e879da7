/*
 * Checks that the Polygones effect outlines a regular polygon fitted to the selection, with a
 * black border and white inside and outside.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class PolygonesTests
    {
        [Fact]
        public void DrawsTheRegularPolygonInTheSelection()
        {
            // Four edges turned 45 degrees: a square of radius 19 around (20,20), sides at 6.6 and 33.4.
            using (Surface src = Host.Filled(40, 40, ColorBgra.White))
            using (Surface dst = Host.Render("099_PolygonesEffect", src, "Quantity=4", "Rotation=45", "BWidth=3", "AntiA=false"))
            {
                // The right side at 33.4 drawn with a 3-wide pen covers column 33.
                Assert.Equal(ColorBgra.Black, dst[33, 20]);
                Assert.Equal(ColorBgra.Black, dst[20, 7]);
                // The centre lies inside the square, so it stays white.
                Assert.Equal(ColorBgra.White, dst[20, 20]);
                // Column 37 lies beyond the side at 33.4.
                Assert.Equal(ColorBgra.White, dst[37, 20]);
            }
        }
    }
}
