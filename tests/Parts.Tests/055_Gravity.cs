/*
 * Tests the Gravity part, which moves opaque pixels toward one side. Pixels fall in order and the
 * vacated cells turn transparent. The second test turns on Sim, which erases similar lines. It
 * uses three distinct colours, so every line must survive, including the first row or column, for
 * right and down gravity.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class GravityTests
    {
        private const string Part = "055_Gravity";

        [Fact]
        public void OpaquePixelsFallDownAndTheVacatedTopGoesTransparent()
        {
            // One column: opaque A, transparent, opaque B, transparent; down gravity packs A and B
            // at the bottom in order.
            ColorBgra a = ColorBgra.Red, b = ColorBgra.Blue;
            // A one-pixel column keeps the result to a single stack: A at row 0, a gap at 1, B at
            // 2, a gap at 3.
            using (Surface src = Host.Filled(1, 4, ColorBgra.TransparentBlack))
            {
                src[0, 0] = a;
                src[0, 2] = b;
                using (Surface dst = Host.Render(Part, src, "Orientation=Down"))
                {
                    // The top two cells are vacated by the fall and must be transparent.
                    Assert.Equal(0, dst[0, 0].A);
                    Assert.Equal(0, dst[0, 1].A);
                    // A stays above B, so falling keeps the order of the pixels.
                    Assert.Equal(a, dst[0, 2]);
                    Assert.Equal(b, dst[0, 3]);
                }
            }
        }

        [Fact]
        public void ErasingSimilarLinesKeepsTheFirstColumnAndRowOnRightAndDownGravity()
        {
            // Three different opaque pixels all stay; the first one must not be lost.
            ColorBgra[] colours = { ColorBgra.Red, ColorBgra.Green, ColorBgra.Blue };
            // The row and column hold the same three colours, one for right gravity and one for
            // down.
            using (Surface row = Host.Filled(3, 1, ColorBgra.Black))
            using (Surface column = Host.Filled(1, 3, ColorBgra.Black))
            {
                for (int i = 0; i < 3; i++)
                {
                    row[i, 0] = colours[i];
                    column[0, i] = colours[i];
                }
                // With Sim on, no two of these lines are alike, so none may be erased; index 0 is
                // the one most at risk.
                using (Surface right = Host.Render(Part, row, "Orientation=Right", "Sim=true"))
                using (Surface down = Host.Render(Part, column, "Orientation=Down", "Sim=true"))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Assert.Equal(colours[i], right[i, 0]);
                        Assert.Equal(colours[i], down[0, i]);
                    }
                }
            }
        }
    }
}
