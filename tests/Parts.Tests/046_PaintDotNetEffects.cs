/*
 * Tests a resize that squeezes the image to half its width, taking red, green and blue from three
 * neighbouring source pixels. At the right edge, where the third pixel is missing, the blue
 * channel falls back to an average.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SubLcdResizeTests
    {
        [Fact]
        public void SqueezesToHalfWidthTakingRedGreenBlueFromNeighbouringPixels()
        {
            using (Surface src = new Surface(6, 2))
            {
                // Pixel x on row 1 has blue 10x + 1, green 10x + 2 and red 10x + 3, so each
                // channel shows which column it came from.
                for (int x = 0; x < 6; x++) src[x, 1] = ColorBgra.FromBgra((byte)(10 * x + 1), (byte)(10 * x + 2), (byte)(10 * x + 3), 255);
                using (Surface dst = Host.Render("046_PaintDotNetEffects", src))
                {
                    // Column 0: red of 0, green of 1, blue of 2; the last column averages blues 4 and 5.
                    Assert.Equal(ColorBgra.FromBgra(21, 12, 3, 255), dst[0, 1]);
                    // Output column 2 starts at source column 4: red 43 from pixel 4, green 52
                    // from pixel 5, blue (41 + 51) / 2 = 46.
                    Assert.Equal(ColorBgra.FromBgra(46, 52, 43, 255), dst[2, 1]);
                    // Column 4 lies beyond the new half width of 3, so it keeps the source.
                    Assert.Equal(src[4, 1], dst[4, 1]);
                }
            }
        }
    }
}
