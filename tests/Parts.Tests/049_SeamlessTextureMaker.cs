/*
 * Tests the seamless texture maker with images whose pixels encode their own coordinates. Blue
 * holds x and green holds y, and Source reads them back, so each check states which source pixel a
 * destination pixel sampled. The cases cover mirror mode on the whole image and a selection offset
 * from the origin with flips or diagonal axes. Offsetting the selection checks that the arithmetic
 * is done relative to the selection, not the image.
 */
using System.Drawing;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class SeamlessTextureMakerTests
    {
        /// <summary>Each pixel names its own place: blue is x, green is y.</summary>
        private static Surface Coordinates(int width, int height)
        {
            // Coordinates are stored in bytes, so width and height must stay at or below 256.
            Surface surface = new Surface(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    surface[x, y] = ColorBgra.FromBgra((byte)x, (byte)y, 0, 255);
            return surface;
        }

        private static Point Source(ColorBgra pixel)
        {
            return new Point(pixel.B, pixel.G);
        }

        private static Surface Render(Surface src, params string[] settings)
        {
            // A 20x10 selection away from the origin: half sizes 10 and 5.
            StartOptions options = new StartOptions { Selection = new Rectangle(10, 10, 20, 10) };
            return Host.Render("049_SeamlessTextureMaker", null, src, options, settings);
        }

        [Fact]
        public void MirrorShrinksTheImageIntoEachQuarterMirrored()
        {
            using (Surface src = Coordinates(20, 10))
            using (Surface dst = Host.Render("049_SeamlessTextureMaker", src))
            {
                // 20x10 mirrored into quarters: the top-left quarter reads (2x, 2y), so (3, 2)
                // samples (6, 4).
                Assert.Equal(new Point(6, 4), Source(dst[3, 2]));
                // The bottom-right quarter reads mirrored: 2 * (19 - 15) = 8 and 2 * (9 - 7) = 4.
                Assert.Equal(new Point(8, 4), Source(dst[15, 7]));
            }
        }

        [Fact]
        public void FlipMirrorsInsideAnOffsetSelection()
        {
            // (12,11) samples (14,12); flipped both ways inside x 10..29, y 10..19: (25,17).
            using (Surface src = Coordinates(40, 30))
            using (Surface dst = Render(src, "Flip=Both"))
            {
                // Local (2, 1) scales to (4, 2), which is (14, 12); flipping inside x 10..29 and y
                // 10..19 gives 10 + 29 - 14 = 25 and 10 + 19 - 12 = 17.
                Assert.Equal(new Point(25, 17), Source(dst[12, 11]));
            }
        }

        [Fact]
        public void DiagonalAxesReadInsideAnOffsetSelection()
        {
            // (16,11) swaps to (12,13) across the top-left diagonal, to (12,17) across the
            // top-right one; mirror mode then samples (14,16) and (14,14).
            using (Surface src = Coordinates(40, 30))
            {
                // Diag1 and Diag2 differ only in which diagonal of the selection the coordinates
                // are reflected across before the mirror sampling.
                using (Surface dst = Render(src, "Axis=Diag1"))
                {
                    Assert.Equal(new Point(14, 16), Source(dst[16, 11]));
                }
                using (Surface dst = Render(src, "Axis=Diag2"))
                {
                    Assert.Equal(new Point(14, 14), Source(dst[16, 11]));
                }
            }
        }
    }
}
