/*
 * Checks the chess board render by colour alone: a valid start position gives strokes only in the
 * primary colour, and a bad FEN gives only the red error line. CountTints sorts pixels by tint, so
 * the assertions need no exact shapes.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ChessFENTests
    {
        /// <summary>
        /// A pixel counts as reddish or bluish when that channel beats green by more than 50, so
        /// white, greys and black fall into neither count.
        /// </summary>
        private static void CountTints(Surface dst, out int reddish, out int bluish)
        {
            reddish = bluish = 0;
            for (int y = 0; y < dst.Height; y++)
            {
                for (int x = 0; x < dst.Width; x++)
                {
                    ColorBgra c = dst[x, y];
                    if (c.R > c.G + 50) reddish++;
                    if (c.B > c.G + 50) bluish++;
                }
            }
        }

        [Fact]
        public void DrawsTheBoardInThePrimaryColourAndAFenErrorInRed()
        {
            // The start position is drawn in the primary colour (blue) only; a FEN whose first
            // character is no piece, digit or slash gives just the red error line.
            using (Surface src = Host.Filled(300, 300, ColorBgra.White))
            {
                int reddish, bluish;
                using (Surface dst = Host.Render("021_ChessFEN", null, src, new StartOptions { PrimaryColor = ColorBgra.Blue }, "Amount2=false"))
                {
                    CountTints(dst, out reddish, out bluish);
                    Assert.Equal(0, reddish);
                    Assert.True(bluish > 100);
                    // The bottom-right corner stays white, so the board does not cover the whole
                    // 300 x 300 canvas.
                    Assert.Equal(ColorBgra.White, dst[299, 299]);
                }
                using (Surface dst = Host.Render("021_ChessFEN", null, src, new StartOptions { PrimaryColor = ColorBgra.Blue },
                    "Amount2=false", "Amount4=false", "Amount5=x"))
                {
                    CountTints(dst, out reddish, out bluish);
                    Assert.True(reddish > 20);
                    // Not one bluish pixel here, so once the FEN fails no board is drawn in the
                    // primary colour at all.
                    Assert.Equal(0, bluish);
                }
            }
        }
    }
}
