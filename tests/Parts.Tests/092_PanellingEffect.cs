/*
 * Checks the Panelling effect: the image is shifted with wrap-around, and with Stop set the move
 * ends where the first opaque pixel reaches the border.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class PanellingTests
    {
        [Fact]
        public void ShiftsTheImageWithWrapAround()
        {
            using (Surface src = Host.Filled(4, 2, ColorBgra.Black))
            {
                src[3, 0] = ColorBgra.Red;
                using (Surface dst = Host.Render("092_PanellingEffect", src, "MoveHori=1", "MoveVert=1"))
                {
                    // Red at (3,0) moved by (1,1) runs past the right edge at x = 4, so it wraps
                    // to column 0 of row 1.
                    Assert.Equal(ColorBgra.Red, dst[0, 1]);
                    // The red pixel's old place is filled with black shifted in from elsewhere.
                    Assert.Equal(ColorBgra.Black, dst[3, 0]);
                }
            }
        }

        [Fact]
        public void StopAtTheBorderCountsTheFirstOpaquePixel()
        {
            // One opaque pixel at x = 5 of 10: a large move to the right stops it at the last column.
            using (Surface src = Host.Filled(10, 5, ColorBgra.TransparentBlack))
            {
                src[5, 2] = ColorBgra.Red;
                using (Surface dst = Host.Render("092_PanellingEffect", src, "MoveHori=100", "Stop=true"))
                {
                    // 5 + 100 would go far past the edge, so the move is cut to 4 and ends at
                    // column 9.
                    Assert.Equal(ColorBgra.Red, dst[9, 2]);
                }
            }
        }
    }
}
