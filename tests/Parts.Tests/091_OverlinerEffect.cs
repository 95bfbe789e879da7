/*
 * Checks the Overliner effect: where dark meets light, the dark side of the edge takes the primary
 * colour and the light side takes the secondary. It also checks that the blur divides by the sum
 * of its kernel weights and clamps the result to 0..255.
 */
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class OverlinerTests
    {
        [Fact]
        public void PaintsTheDarkerSideOfAnEdgeDarkAndTheLighterSideLight()
        {
            using (Surface src = Host.Filled(4, 4, ColorBgra.Black))
            {
                // Columns 2 and 3 are white on black, which gives one vertical edge between x = 1
                // and x = 2.
                for (int y = 0; y < 4; y++) { src[2, y] = ColorBgra.White; src[3, y] = ColorBgra.White; }
                using (Surface dst = Host.Render("091_OverlinerEffect", null, src, new StartOptions { PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.Blue }))
                {
                    // Column 0 is not next to the edge, so it keeps the source black.
                    Assert.Equal(ColorBgra.Black, dst[0, 1]);
                    // The black pixel beside the edge takes the primary colour, red.
                    Assert.Equal(ColorBgra.Red, dst[1, 1]);
                    // The white pixel beside the edge takes the secondary colour, blue.
                    Assert.Equal(ColorBgra.Blue, dst[2, 1]);
                }
            }
        }

        [Fact]
        public void BlurDividesByTheKernelsWeightsAndClamps()
        {
            // Eight neighbours at weight 1 and the centre at 2 sum to 10: a flat area keeps its value.
            using (Surface src = Host.Filled(3, 3, ColorBgra.FromBgr(100, 100, 100)))
            using (Surface dst = Host.Render("091_OverlinerEffect", src, "Amount14=2"))
            {
                Assert.Equal(ColorBgra.FromBgr(100, 100, 100), dst[1, 1]);
            }
            // Weights -1 and 20 (sum 12) on a white dot: the centre gives 425 and a corner -21.
            using (Surface src = Host.Filled(3, 3, ColorBgra.Black))
            {
                src[1, 1] = ColorBgra.White;
                using (Surface dst = Host.Render("091_OverlinerEffect", src, "Amount14=2", "Amount16=-1", "Amount17=20",
                    "Amount4=false", "Amount5=false", "Amount6=false", "Amount7=false"))
                {
                    Assert.Equal(ColorBgra.White, dst[1, 1]);
                    Assert.Equal(ColorBgra.Black, dst[0, 0]);
                }
            }
        }
    }
}
